/*
 * Plays single-player rounds on the table scene from a stacked wall. The constructor resets the
 * static game settings and seeds Unity's random so CPU play repeats. Start turns the chosen hands
 * and draws into stackedWall and activates the table, and tests then advance frames and click
 * tiles or buttons. Until here counts frames rather than real time, waiting up to 3000 frames of
 * 0.1 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Single-player rounds on the example's table scene, driven by frames and taps.
public class TableTests : Scene {
	// seat 1 waits on P, seat 2 on 4s/7p, seat 3 holds honour pairs
	static readonly int[] S1 = { 9,10,11, 12,13,14, 15,16,17, 18,19,20, 21,22,23, 33 };
	static readonly int[] S2 = { 0,0,0, 1,1,1, 7,7,7, 8,8,8, 12,12, 24,24 };
	static readonly int[] S3 = { 27,27, 28,28, 29,29, 31,31, 32,32, 13,13, 25,25, 21,21 };
	// the dealer's hands: scattered with a pair of 5m; one tile from winning on W
	static readonly int[] Scattered = { 4,4, 0,8, 9,17, 18,26, 27,28,29,30,31,32, 11,20, 3 };
	static readonly int[] Waiting = { 0,1,2, 3,4,5, 6,7,8, 9,10,11, 12,13,14, 29, 30 };

	MjGameControl game;
	MjHand me { get { return game.players[0]; } }

	public TableTests(){
		MjGameControl.GameMode = MjGameControl.UserMode.Single;
		MjGameControl.chain = MjGameControl.round = 0;
		MjGameControl.reserve = 16;
		MainHall.godMode = 0;
		MainHall.activeStage = 5;
		UnityEngine.Random.seed = 7;
		game = Table.Build();
	}

	// the dealt hands (the dealer's 17 first), the draws after them, then the rest without flowers
	static int[] Wall(int[] dealer, int[][] others, params int[] draws){
		// copies counts each face already placed, so a face listed k times gets ids face*4+1 to
		// face*4+k; a face listed more than four times across the hands and draws would run into
		// the next face's ids.
		int[] copies = new int[34];
		List<int> wall = new List<int>();
		int[][] hands = { dealer, others[0], others[1], others[2] };
		// Deals in four rounds of four: the dealer's tiles 0 to 3, then seat 1's 0 to 3, and so on
		// through each seat, then everyone's 4 to 7.
		for(int b = 0; b < 4; b++)
			for(int s = 0; s < 4; s++)
				for(int i = b*4; i < b*4+4; i++) wall.Add(hands[s][i]*4 + copies[hands[s][i]]++ + 1);
		foreach(int f in new[]{ dealer[16] }.Concat(draws)) wall.Add(f*4 + copies[f]++ + 1);
		// Only ids 1 to 136 fill the tail, so the wall holds every id up to 136 exactly once.
		wall.AddRange(Enumerable.Range(1, 136).Except(wall));
		return wall.ToArray();
	}

	int[] seat1 = S1, seat2 = S2, seat3 = S3;
	void Start(int[] dealer, params int[] draws){
		MjGameControl.stackedWall = Wall(dealer, new[]{ seat1, seat2, seat3 }, draws);
		game.transform.parent.gameObject.SetActive(true);
	}

	static void Until(Func<bool> done, int frames = 3000){
		for(int i = 0; i < frames && !done(); i++) Host.Frame(0.1f);
		Assert.True(done());
	}

	void Press(Component button){
		Until(() => button.gameObject.activeSelf);
		Host.Frame(0.1f);
		UICamera.Click(button.gameObject);
	}

	// taps the player's tile of that face
	void Tap(int face){
		// Waits for the player's discard turn or god mode's tile picking, then lets one more frame
		// pass before the click.
		Until(() => me.discardTurn || me.busyCheating);
		Host.Frame(0.1f);
		UICamera.Click(Sprite(face).gameObject);
	}

	SpriteSet Sprite(int face){
		for(int i = 0; i < me.transform.childCount; i++){
			SpriteSet s = me.transform.GetChild(i).GetComponent<SpriteSet>();
			if(s != null && s.gameObject.activeSelf && s.action != null && s.sprite[0].sprite == TileSprite.instance.sprites[face]) return s;
		}
		return null;
	}

	static int[] Faces(MjHand hand, int from, int to){ return hand.Hand.Skip(from).Take(to-from).Select(t => t.face).ToArray(); }
	static int Count(MjHand hand){ return hand.Hand.Count(t => (int)t != 0); }

	[Fact]
	public void RoundPlaysToTheEndWithFlowersReplaced(){
		// auto lets the player's seat play itself, so the round runs to its end with no taps.
		me.auto = true;
		game.transform.parent.gameObject.SetActive(true);
		Until(() => game.gameOver && game.resultLabel.text != "", 20000);
		Assert.Contains(game.players, p => p.flowerCount > 0);
		List<int> seen = MjDiscard.instance.Tiles.Select(t => (int)t).ToList();
		foreach(MjHand p in game.players){
			Assert.InRange(Count(p), 16, 17);
			Assert.DoesNotContain(p.Hand, t => t.isFlower);
			seen.AddRange(p.Hand.Where(t => (int)t != 0).Select(t => (int)t));
		}
		// No tile id may appear twice among the discards and all the hands.
		Assert.Equal(seen.Count, seen.Distinct().Count());
		Assert.True(game.resultLabel.text == "流局" || game.winner >= 0);
	}

	[Fact]
	public void PlayerDiscardsByTapping(){
		Start(Scattered, 4);
		Tap(30);
		Until(() => MjDiscard.instance.Tiles.Count >= 2);
		Assert.Equal(30, MjDiscard.instance.Tiles[0].face);
		Assert.DoesNotContain(me.Hand, t => t.face == 30);
		Assert.Equal(16, Count(me));
		// Seat 1 draws the 4 and throws it straight after the player's 30.
		Assert.Equal(4, MjDiscard.instance.Tiles[1].face);
	}

	[Fact]
	public void PlayerPongsThroughTheButtonThenAddsTheKong(){
		Start(Scattered, 4, 30, 30, 2);
		Tap(30);
		Press(game.meldButtons[1]);
		Until(() => me.discardTurn);
		Assert.Equal(new[]{4, 4, 4}, Faces(me, 0, 3));
		Assert.Equal(30, MjDiscard.LastTile.face);
		// Of the four 5m, two were in hand and one was ponged from the pile, leaving one unseen.
		Assert.Equal(1, MjGameControl.TileLeft[4]);

		// Id 20 is face 4's fourth copy: 4*4 + 3 + 1.
		me.cheat = 4*4 + 4;                              // the fourth 5m is the next draw
		Tap(26);
		Press(game.kongButton);
		Until(() => me.discardTurn && !game.melding);
		Assert.Equal(17, Count(me));
		Assert.DoesNotContain(me.Hand.Skip(3), t => t.face == 4);
	}

	[Fact]
	public void CpuWaitingOnTheAddedKongRobsIt(){
		// The test expects this hand to win on the 4 that the player adds to its pong.
		seat2 = new[]{ 0,0,0, 7,7,7, 8,8,8, 12,12,12, 3, 24,24, 30 };
		Start(Scattered, 4, 30, 5, 2);
		Tap(30);
		Press(game.meldButtons[1]);
		me.cheat = 4*4 + 4;
		Tap(26);
		Press(game.kongButton);
		Until(() => game.resultLabel.text != "");
		Assert.Equal((2, 4), (game.winner, game.players[2].Hand[16].face));
		Assert.True(game.points[0].HasBit(22));
	}

	[Fact]
	public void PlayerRobsACpusAddedKong(){
		seat1 = new[]{ 9,10,11, 21,22,23, 24,25,26, 12,13, 28,28, 31,31, 33 };
		seat3 = new[]{ 17,17, 29,29, 32,32, 25,25, 21,21, 13,13, 33,33, 14,14 };
		// The player's four chows, a pair of 27 and 15 with 16 wait on 14 or 17. Seat 3's pair of
		// 17 is the pong whose added kong the player robs.
		Start(new[]{ 0,1,2, 3,4,5, 6,7,8, 18,19,20, 15,16, 27,27, 30 }, 17, 30, 30, 30, 17);
		Press(game.passButton);
		Tap(30);
		Press(game.passButton);								// the win on seat 1's 9s: seat 3 pongs it
		Until(() => !game.passButton.gameObject.activeSelf);
		Press(game.passButton);								// a chow of seat 3's 4p
		Until(() => !game.passButton.gameObject.activeSelf);
		Press(game.passButton);								// reach on the draw
		Tap(30);
		Press(game.winButton);
		Until(() => game.resultLabel.text != "");
		Assert.Equal((0, 17), (game.winner, me.Hand[16].face));
		Assert.True(game.points[0].HasBit(22));
	}

	[Fact]
	public void PlayerPassesAPong(){
		Start(Scattered, 4, 30);
		Tap(30);
		Press(game.passButton);
		Until(() => MjDiscard.instance.Tiles.Count >= 3);
		// Seat 1 throws the drawn 4; once the player passes, seat 2 draws and throws the next 30.
		Assert.Equal(new[]{30, 4, 30}, MjDiscard.instance.Tiles.Select(t => t.face));
		Assert.Equal(2, me.Hand.Count(t => t.face == 4));
		Assert.Equal(16, Count(me));
	}

	[Fact]
	public void PlayerChowsFromTheSeatBefore(){
		// Turning the 0 into a 2 gives the hand faces 2, 3 and two 4s. Seat 3 draws and throws the
		// 5, which the player, next in turn, chows as 3, 4, 5.
		Start(Scattered.Select(f => f == 0 ? 2 : f).ToArray(), 30, 30, 5);
		Tap(30);
		Press(game.meldButtons[4]);
		Until(() => me.discardTurn);
		Assert.Equal(new[]{3, 4, 5}, Faces(me, 0, 3));
		UICamera.Click(Sprite(2).gameObject);				// 3m is frozen by the chow
		Host.Run(1f);
		Assert.True(me.discardTurn && MjDiscard.instance.Tiles.All(t => t.face != 2));
	}

	void CpuClaims(int tap, int seat, params int[] meld){
		Start(Scattered);
		Tap(tap);
		// Waits until the claimer shows the meld and the pile holds only the tile it threw after
		// claiming.
		Until(() => game.players[seat].Hand[2].face == meld[2] && MjDiscard.instance.Tiles.Count == 1);
		Assert.Equal(meld, Faces(game.players[seat], 0, 3));
		Assert.Equal(16, Count(game.players[seat]));
		Assert.DoesNotContain(MjDiscard.instance.Tiles, t => t.face == tap);
	}

	[Fact]
	public void CpuPongs(){ CpuClaims(32, 3, 32, 32, 32); }

	[Fact]
	public void CpuKongsWithAReplacementTile(){ CpuClaims(8, 2, 8, 8, 8); }

	[Fact]
	public void CpuChowsFromTheSeatBefore(){
		seat1 = new[]{ 9,10, 13,14,15, 16,17, 18,19,20, 21,22,23, 27, 30, 33 };
		CpuClaims(11, 1, 9, 10, 11);
	}

	[Fact]
	public void PlayerKongsConcealedWithAReplacementTile(){
		Start(new[]{ 4,4,4,4, 0,8, 9,17, 18,26, 27,28,29,30,31,32, 11 });
		Press(game.kongButton);
		Until(() => me.discardTurn && !game.melding);
		Assert.Equal(new[]{4, 4, 4}, Faces(me, 0, 3));
		Assert.Equal(17, Count(me));
		Assert.DoesNotContain(me.Hand.Skip(3), t => t.face == 4);
	}

	[Fact]
	public void ReachLocksTheDiscards(){
		// Draws 30, 30 and 2 go to seats 1 to 3, and 16 is the player's next draw.
		Start(Waiting, 30, 30, 2, 16);
		Press(game.reachButton);
		Until(() => me.discardTurn);
		// Tile 0 is greyed after reach, and tapping it throws nothing within a second.
		Assert.Equal(Color.grey, Sprite(0).sprite[0].color);
		UICamera.Click(Sprite(0).gameObject);
		Host.Run(1f);
		Assert.Empty(MjDiscard.instance.Tiles);
		UICamera.Click(Sprite(30).gameObject);
		// Five throws: the player's 30, the 30, 30 and 2 from seats 1 to 3, then the player's
		// drawn 16, thrown with no tap.
		Until(() => MjDiscard.instance.Tiles.Count == 5);
		Assert.True(me.reachSprite.activeSelf);
		Assert.Equal(new[]{30, 30, 30, 2, 16}, MjDiscard.instance.Tiles.Select(t => t.face));
		Assert.Equal(new List<int>{29}, me.reachFace);
	}

	[Fact]
	public void SureWinHoldsTheWinningTileForTheDrawAfterReach(){
		MjGameControl.reserve = 0;						// the last W lies in the tail
		Start(Waiting, 30, 30, 2);
		Press(game.reachButton);
		CheatControl.WinAfterReach();
		Tap(30);
		Press(game.winButton);
		Until(() => game.resultLabel.text != "");
		Assert.Equal((0, 29), (game.winner, me.Hand[16].face));
		Assert.Contains("SP003_a", DarkTonic.MasterAudio.MasterAudio.played);
	}

	[Fact]
	public void SelfDrawnWinScoresItsTai(){
		Start(new[]{ 0,1,2, 3,4,5, 6,7,8, 9,10,11, 12,13,14, 24,24 });
		Press(game.winButton);
		Until(() => game.resultLabel.text != "");
		Assert.Equal(0, game.winner);
		// self-draw, concealed, concealed self-draw 1 each; all chows 2; the dealer's first draw 16
		Assert.Equal(21, game.tai);
		Assert.Equal("玩家 胡牌 21台", game.resultLabel.text);
		Assert.Equal(1, MjGameControl.chain);
	}

	[Fact]
	public void WinOnADiscardScoresItsTai(){
		Start(Waiting, 29);
		// The first offer is passed before the player throws. Seat 1 then draws and throws 29, the
		// one tile the player's hand waits on.
		Press(game.passButton);
		Tap(30);
		Press(game.winButton);
		Until(() => game.resultLabel.text != "");
		Assert.Equal(0, game.winner);
		Assert.Equal(29, me.Hand[16].face);
		// concealed 1, a single wait 1, all chows 2
		Assert.Equal(4, game.tai);
	}

	[Fact]
	public void WallRunningOutIsADrawnGame(){
		MjGameControl.reserve = 144 - 65 - 4;
		me.auto = true;
		game.transform.parent.gameObject.SetActive(true);
		Until(() => game.gameOver);
		Assert.Equal("流局", game.resultLabel.text);
		Assert.Equal(-1, game.winner);
		Assert.True(MjGameControl.isPoolEmpty);
	}

	[Fact]
	public void GodModeChangesPickedTilesAndShowsDanger(){
		MainHall.godMode = 2;
		int[] dealer = (int[])Scattered.Clone();
		// Swapping the 32 for a 33 puts in hand the tile seat 1 waits on, so Danger has a tile to
		// mark.
		dealer[13] = 33;
		Start(dealer, 4);
		Until(() => game.godmodePanel.activeSelf);
		// Casting a tile gives its id, so the exact picked copies can be checked gone after the
		// swap.
		int n = (int)me.Hand.First(t => t.face == 30), w = (int)me.Hand.First(t => t.face == 29);
		Tap(30);
		Tap(29);
		Assert.Equal("2", game.changeLabel.text);
		UICamera.Click(game.godmodePanel.transform.GetChild(0).gameObject);
		Until(() => me.discardTurn);
		Assert.False(game.godmodePanel.activeSelf);
		Assert.DoesNotContain(me.Hand, t => (int)t == n || (int)t == w);
		Assert.Equal(17, Count(me));
		Assert.True(game.cheatButton.activeSelf);

		CheatControl.Danger();
		// Danger tints the overlay of 33, the face seat 1 waits on, and leaves the 4 white.
		Assert.NotEqual(Color.white, Sprite(33).sprite[1].color);
		Assert.Equal(Color.white, Sprite(4).sprite[1].color);
	}

	[Fact]
	public void StageCheatDealsThePlayerHonours(){
		MainHall.activeStage = 1;
		// In this order the deal would take only ids 1 to 65, faces 0 to 16.
		MjGameControl.stackedWall = Enumerable.Range(1, 144).ToArray();
		game.transform.parent.gameObject.SetActive(true);
		Until(() => game.players.All(p => p.started));
		Assert.Contains(me.Hand, t => t.suit == 3);
		Assert.DoesNotContain(game.players[1].Hand, t => t.suit == 3);
	}
}
