/*
 * Plays online rounds against a table server on loopback. Start builds the tile id order the
 * server deals from, starts the server, points the client at its port and switches the game to Net
 * mode before building the table. It then runs frames until the player may discard. Tests drive
 * each round by clicking the player's tile sprites and meld buttons, and wait on shared singletons
 * such as the discard pile. Dispose stops the server and puts the static mode and god mode back,
 * since those statics outlive each test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalladexConnection;

// The online table: the client in Net mode against the table server stand-in on loopback.
public class NetTests : Scene {
	// the player's scattered 17 (a pair of 5m, no honours but N)
	static readonly int[] Mine = { 4,4, 0,8, 9,17, 18,26, 1,6, 10,15, 19,24, 2,12, 30 };
	TableServerStub.TableServer server;
	MjGameControl game;
	MjHand me { get { return game.players[0]; } }

	// the player's hand, the other seats' from the back of the ids, then the draws
	void Start(params int[] draws){
		// Tile ids are face*4 + copy + 1, where copies counts how many of each face are placed so
		// far: Mine's two 4s become ids 17 and 18.
		int[] copies = new int[34];
		List<int> front = Mine.Take(16).Select(f => f*4 + copies[f]++ + 1).ToList();
		// The other seats are dealt from id 136 downwards, skipping every face the player holds or
		// will draw, so no other seat gets a copy of those faces.
		List<int> rest = Enumerable.Range(1, 136).Where(id => !Mine.Concat(draws).Contains((id-1)/4)).Reverse().ToList();
		front.AddRange(rest.Take(48));
		// After the other seats' 48 ids come the player's 17th tile and then the draws, in order.
		front.Add(Mine[16]*4 + copies[Mine[16]]++ + 1);
		front.AddRange(draws.Select(f => f*4 + copies[f]++ + 1));
		front.AddRange(Enumerable.Range(1, 144).Except(front));
		server = new TableServerStub.TableServer(front);
		server.Start();
		MultiplayerNetwork.port = server.port;
		MjGameControl.GameMode = MjGameControl.UserMode.Net;
		game = Table.Build();
		game.transform.parent.gameObject.SetActive(true);
		Until(() => me.discardTurn);
	}

	void Tap(int face){
		for(int i = 0; i < me.transform.childCount; i++){
			SpriteSet s = me.transform.GetChild(i).GetComponent<SpriteSet>();
			if(s != null && s.gameObject.activeSelf && s.action != null && s.sprite[0].sprite == TileSprite.instance.sprites[face]){ UICamera.Click(s.gameObject); return; }
		}
		Assert.Fail("no tile " + face);
	}

	public override void Dispose(){
		server.Stop();
		MjGameControl.GameMode = MjGameControl.UserMode.Single;
		MainHall.godMode = 0;
		base.Dispose();
	}

	[Fact]
	public void JoinDealThrowsAndChat(){
		// The test expects each other seat to throw what it draws. After the player's 30 the pile
		// reads 30, 31, 32, 33, the player's own draw 27 sits in the 17th slot, and the tiles-left
		// count falls by those four draws from 79 to 75.
		Start(31, 32, 33, 27);
		Assert.Equal(Mine.OrderBy(f => f), me.Hand.Select(t => t.face));
		Assert.All(game.players.Skip(1), p => Assert.Equal(16, p.Hand.Count(t => (int)t != 0)));
		Assert.Equal("79", game.tileLeftLabel.text);
		Tap(30);
		Until(() => me.discardTurn && MjDiscard.instance.Tiles.Count == 4);
		Assert.Equal(new[]{ 30, 31, 32, 33 }, MjDiscard.instance.Tiles.Select(t => t.face));
		Assert.Equal(27, me.Hand[16].face);
		Assert.Equal("75", game.tileLeftLabel.text);

		GameObject b = Obj("emoji");
		b.AddComponent<EmojiButton>().msg = "E07";
		UICamera.Click(b);
		Until(() => EmojiControl.Instance.chatEmo[0].gameObject.activeSelf);
		Assert.Equal("Alto_Express_7", EmojiControl.Instance.chatEmo[0].spriteName);
	}

	[Fact]
	public void PlayerPongsAnotherSeatsThrow(){
		Start(4);
		Tap(30);
		Until(() => game.meldButtons[1].gameObject.activeSelf);
		Host.Frame();
		UICamera.Click(game.meldButtons[1].gameObject);
		Until(() => me.discardTurn);
		Assert.Equal(new[]{ 4, 4, 4 }, me.Hand.Take(3).Select(t => t.face));
		Assert.Equal(new[]{ 30 }, MjDiscard.instance.Tiles.Select(t => t.face));
		Tap(0);
		Until(() => MjDiscard.instance.Tiles.Count == 2);
	}

	[Fact]
	public void GodModeSwapsThePickedTilesThroughTheServer(){
		MainHall.godMode = 3;
		Start();
		Assert.True(game.godmodePanel.activeSelf);
		int[] picked = { (int)me.Hand.First(t => t.face == 30), (int)me.Hand.First(t => t.face == 0) };
		Tap(30);
		Tap(0);
		Assert.Equal("2", game.changeLabel.text);
		UICamera.Click(game.godmodePanel.transform.GetChild(0).gameObject);
		Until(() => !me.Hand.Any(t => picked.Contains((int)t)));
		Assert.Equal(17, me.Hand.Count(t => (int)t != 0));
		Assert.True(game.cheatButton.activeSelf);
		int first = me.Hand[0].face;
		Tap(first);
		Until(() => MjDiscard.instance.Tiles.Count > 0 && MjDiscard.instance.Tiles[0].face == first);
	}

	[Fact]
	public void RoundEndsWhenTheWallIsDone(){
		Start();
		server.reserve = 144 - 65;
		Tap(30);
		Until(() => game.gameOver);
		Assert.Equal("流局", game.resultLabel.text);
	}
}
