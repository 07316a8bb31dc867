/*
 * Checks MjAI's hand analysis and MjTile's codes on hands built by Hand. Tiles before handStart
 * count as already melded. Analyze runs the analysis, and the facts read complete, callingFace,
 * reachDiscard, TileToThrow and the meld and set queries.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MjAITests {
	// a hand from faces (0-8 characters, 9-17 bamboo, 18-26 circles, 27-33 honours), each face's copies in turn
	static MjTile[] Hand(params int[] faces){
		// Slots past the given faces stay 0, the empty tile, whose face is -1.
		MjTile[] tiles = new MjTile[17];
		int[] copies = new int[34];
		for(int i = 0; i < faces.Length; i++)
			tiles[i] = (MjTile)(faces[i]*4 + copies[faces[i]]++ + 1);
		return tiles;
	}

	static MjAI Analyze(MjTile[] tiles, int handStart = 0, int aimode = 1){
		MjAI ai = new MjAI(tiles, handStart, aimode, 0);
		ai.Analyze();
		return ai;
	}

	[Fact]
	public void WinningHandsAreCompleteOthersNot(){
		// 123 456 789 characters, 111 bamboo, EEE, pair of red
		Assert.NotEmpty(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 27,27,27, 31,31)).complete);
		Assert.Empty(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 27,27,27, 31,32)).complete);
		// a pong of 9 bamboo melded before handStart, 14 concealed
		Assert.NotEmpty(Analyze(Hand(17,17,17, 0,1,2, 3,4,5, 6,7,8, 27,27,27, 31,31), 3).complete);
		// honours don't chow
		Assert.Empty(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 27,28,29, 31,31)).complete);
	}

	/// <summary>
	/// callingFace maps a discarded face to the faces that would complete the hand. These 16-tile
	/// hands discard nothing and use key 999. Faces 19 and 20 wait on 18 and 21.
	/// </summary>
	[Fact]
	public void WaitsOfAHandOneTileAway(){
		// single wait on the red pair's partner
		Assert.Equal(new List<int>{31}, Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 27,27,27, 31)).callingFace[999]);
		// an open 2-3 of circles waits on 1 and 4
		Assert.Equal(new List<int>{18, 21}, Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 31,31, 19,20)).callingFace[999]);
		// two tiles away: no waits
		Assert.False(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 31,31, 19,24)).callingFace.ContainsKey(999));
	}

	/// <summary>
	/// Discarding 33 is the only way to a waiting hand, so it is the lone reachDiscard and the
	/// chosen throw.
	/// </summary>
	[Fact]
	public void DiscardsThatLeaveAWaitingHand(){
		MjAI ai = Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 31,31, 19,20, 33));
		Assert.Equal(new[]{33}, ai.reachDiscard.Select(t => t.face));
		Assert.Equal(new List<int>{18, 21}, ai.callingFace[33]);
		Assert.Equal(33, ai.TileToThrow.face);
		Assert.Empty(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 31,31, 19,24, 33)).reachDiscard);
	}

	[Fact]
	public void MeldableGroupsByKind(){
		// 1111 char (four), 55 char pair, 1-3 bamboo gap, 8-9 circle edge, 3-4 bamboo open, white thrown
		MjAI ai = Analyze(Hand(0,0,0,0, 4,4, 9,11, 25,26, 20,21, 12,13, 29,30, 33));
		// GetMeldable returns five lists, one per kind, in the order four, pair, gap, edge, open.
		List<MjTile[]>[] m = ai.GetMeldable(ai.TileToThrow);
		Assert.Equal(5, m.Length);
		Assert.Equal(4, m[0].Single().Length);
		Assert.Contains(m[1], g => g[0].face == 4);
		Assert.Contains(m[2], g => g[0].face == 9 && g[1].face == 11);
		Assert.Contains(m[3], g => g[0].face == 25 && g[1].face == 26);
		Assert.Contains(m[4], g => g[0].face == 12 && g[1].face == 13);
	}

	/// <summary>
	/// The flags choose pongs or chows for 000 111 222. A non-winning hand gives no set.
	/// </summary>
	[Fact]
	public void BestSetFollowsTheMelds(){
		// 111 222 333 characters can be three pongs or three chows
		MjAI ai = Analyze(Hand(17,17,17, 0,0,0, 1,1,1, 2,2,2, 27,27,27, 31,31), 3);
		Assert.Equal(5, ai.GetBestSet(true, false).Count);
		Assert.Equal(3, ai.GetBestSet(true, false).Count(g => g.Length == 3 && g[0].face == g[1].face && g[0].face < 3));
		Assert.Equal(3, ai.GetBestSet(false, true).Count(g => g.Length == 3 && g[0].face != g[1].face));
		Assert.Empty(Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9,9, 27,27,27, 31,32)).GetBestSet(true, false));
	}

	/// <summary>
	/// NoLoseThrow skips the listed faces and gives the empty tile when all 34 are listed.
	/// </summary>
	[Fact]
	public void CpuKeepsSetsAndAvoidsForbiddenFaces(){
		// isolated north wind among sets and pairs
		MjAI ai = Analyze(Hand(0,1,2, 3,4,5, 6,7,8, 9,9, 12,12, 20,21,22, 30), 0, 0);
		Assert.Equal(30, ai.TileToThrow.face);
		MjTile safe = ai.NoLoseThrow(new List<int>{30});
		Assert.NotEqual(30, safe.face);
		Assert.NotEqual(0, (int)safe);
		Assert.Equal(0, (int)ai.NoLoseThrow(Enumerable.Range(0, 34).ToList()));
	}

	/// <summary>
	/// The empty tile sorts last, after even 137. Face 31 counts as isWind, with suit 3.
	/// </summary>
	[Fact]
	public void TilesSortWithEmptyLastAndKnowTheirSuit(){
		MjTile[] t = { (MjTile)0, (MjTile)137, (MjTile)5, (MjTile)0, (MjTile)1 };
		System.Array.Sort(t);
		Assert.Equal(new[]{1, 5, 137, 0, 0}, t.Select(x => (int)x));
		MjTile east = (MjTile)(27*4+1), red = (MjTile)(31*4+1), flower = (MjTile)0x90;
		Assert.True(east.isWind && red.isWind && !flower.isWind);
		Assert.Equal(3, red.suit);
		Assert.Equal(4, flower.suit);
		Assert.True(flower.isFlower);
		Assert.Equal(-1, ((MjTile)0).face);
		Assert.True(((MjTile)1).isCharacter);
		Assert.True(((MjTile)(18*4+1)).isCircle);
		Assert.Equal(1, ((MjTile)(9*4+1)).suit);
		Assert.Contains((MjTile)0x89, new List<MjTile>{(MjTile)0x89});
	}
}
