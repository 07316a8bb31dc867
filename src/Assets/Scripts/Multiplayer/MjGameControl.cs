using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using SimpleJSON;
using ZalladexConnection;

//the table: the wall, the seats, the turns and the end of a round
public class MjGameControl : MBehaviour
{
	public enum UserMode { Single, Net }
	public static MjGameControl instance;
	public static UserMode GameMode = UserMode.Single;
	public static int chain;							//rounds the dealer kept
	public static int round;							//prevailing wind
	public static int[] TileLeft = new int[34];			//copies of each face not yet seen
	public static string[] soundID = new string[]{"_a","_b","_c","_d"};	//voice of each seat
	public static bool singleFlower;					//7 flowers end the round
	public static bool isPoolEmpty;						//the last tile was drawn
	public static int[] stackedWall;					//the next round deals this wall instead of a shuffled one (replays)
	public static int reserve = 16;						//tiles left in the wall when the round ends

	private static List<int> wall = new List<int>();
	private static MjTile reserved;						//the sure-win tile held for the player

	public MjHand[] players = new MjHand[4];
	public GameObject cheatButton;
	public CountDownLabel waitAction;
	public bool melding;
	public int lastMeld;

	public MjNameTag[] nameTags = new MjNameTag[4];
	public string[] names = new string[]{"玩家","東城","南宮","西門"};
	public MeldButton[] meldButtons = new MeldButton[5];	//kong, pong, chows
	public MeldButton winButton, reachButton, kongButton, passButton;
	public GameObject godmodePanel;
	public UILabel changeLabel, tileLeftLabel, resultLabel;
	public int claimSeconds = 8;

	[System.NonSerialized] public bool gameOver;
	[System.NonSerialized] public int winner = -1;	//seat that won, -1 none
	[System.NonSerialized] public int tai;
	[System.NonSerialized] public int[] points;
	public int dealer;
	private int turn;
	private int[] winds = new int[4];
	private int changeCount;
	private bool humanRobs;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		if (GameMode==UserMode.Single)
			NewRound();
		else
			JoinTable();
	}

	#region Wall
	private static int Drawable { get { return wall.Count-reserve; } }

	private static MjTile Take(int idx)
	{
		if (Drawable<=0)
			return (MjTile)0;
		MjTile t = (MjTile)wall[idx];
		wall.RemoveAt(idx);
		if (Drawable<=0)
			isPoolEmpty = true;
		return t;
	}
	//the first drawable index with a face or suit that fits, -1 if none
	private static int Find(System.Func<MjTile,bool> fits)
	{
		for (int i=0;i<Drawable;i++)
			if (fits((MjTile)wall[i]))
				return i;
		return -1;
	}
	private static MjTile TakeFirst(System.Func<MjTile,bool> fits)
	{
		int idx = Find(fits);
		return Take(idx<0?0:idx);
	}

	public static MjTile TopTile { get { return Take(0); } }
	public static MjTile BottomTile { get { return Drawable<=0 ? (MjTile)0 : Take(wall.Count-1); } }
	//the player's cheated draw: the held sure-win tile, or one of the asked suit
	public static MjTile ReservedTile
	{
		get
		{
			CheatDraw suit = CheatControl.cheatDraw;
			CheatControl.cheatDraw = CheatDraw.none;
			if ((int)reserved!=0 && Drawable>0)
			{
				MjTile t = reserved;
				reserved = (MjTile)0;
				return t;
			}
			return TakeFirst(x=>x.suit==(int)suit-1);
		}
	}
	//a tile of suit 0-2, or an honour for 3
	public static MjTile CheatTile(int type)
	{
		return TakeFirst(x=>x.suit==type);
	}
	//a tile that pairs one of these, else the top one
	public static MjTile FindTile(List<MjTile> tiles, out bool paired)
	{
		int idx = Find(x=>tiles.Any(t=>t.face==x.face));
		paired = idx>=0;
		return Take(idx<0?0:idx);
	}
	//a tile that doesn't work with the hand
	public static MjTile BadTile(MjHand hand)
	{
		return TakeFirst(x=>!x.isFlower && !hand.Hand.Any(t=>(int)t!=0 && t.suit==x.suit && System.Math.Abs(t.face-x.face)<=2));
	}
	//puts the tile back into the wall and gives another
	public static MjTile SwapTile(int tile)
	{
		MjTile t = TopTile;
		wall.Insert(Random.Range(0, Drawable+1), tile);
		return t;
	}
	//holds a tile of these faces for the player's next draw
	public static void ReserveTile(List<int> faces)
	{
		int idx = Find(x=>faces.Contains(x.face));
		if (idx<0)
			return;
		reserved = (MjTile)wall[idx];
		wall.RemoveAt(idx);
		CheatControl.cheatDraw = (CheatDraw)(reserved.suit+1);
	}
	//new tiles for the picked ones, which go back into the wall
	public static List<MjTile> SwapTiles(List<MjTile> tiles)
	{
		List<MjTile> result = new List<MjTile>();
		foreach (MjTile t in tiles)
			result.Add(SwapTile((int)t));
		return result;
	}
	public static void playSoundList(List<string> sounds)
	{
		foreach (string s in sounds)
			MasterAudio.PlaySoundAndForget(s);
	}
	#endregion

	#region Round
	public void NewRound()
	{
		StopAllCoroutines();
		StartCoroutine(PlayRound());
	}

	private IEnumerator PlayRound()
	{
		gameOver = false;
		winner = -1;
		tai = 0;
		points = null;
		isPoolEmpty = false;
		reserved = (MjTile)0;
		for (int f=0;f<34;f++)
			TileLeft[f] = 4;
		wall = stackedWall!=null ? stackedWall.ToList() : Enumerable.Range(1, 144).OrderBy(x=>Random.value).ToList();
		stackedWall = null;
		MjDiscard.instance.Clear();
		HideOffers();
		resultLabel.text = string.Empty;
		for (int s=0;s<4;s++)
		{
			players[s].Clear();
			winds[s] = (s-dealer+4)%4;
			nameTags[s].Setup(names[s], winds[s]);
		}
		for (int s=0;s<4;s++)
			players[(dealer+s)%4].StartingHand(winds[(dealer+s)%4]);
		while (players.Any(p=>!p.started))
			yield return null;

		turn = dealer;
		bool drawn = true;								//the dealer starts with 17 tiles
		bool played = false;							//a CPU that claimed has discarded already
		while (!gameOver)
		{
			MjHand hand = players[turn];
			if (played)
				played = false;
			else if (turn==0)
			{
				if (!drawn)
					yield return hand.Draw();
				if (!gameOver)
					yield return StartCoroutine(HumanTurn());
			}
			else
			{
				yield return hand.AiTurn();
				if (humanRobs)
					players[0].Win();
			}
			if (gameOver)
				break;
			UpdateTileLeft();

			int claimer = -1;
			yield return StartCoroutine(Claims(turn, MjDiscard.LastTile, s=>claimer=s));
			drawn = claimer>=0;
			played = claimer>0;
			turn = claimer>=0 ? claimer : (turn+1)%4;
		}
	}

	//the human's own turn: win, reach and kong offered, then a discard
	private IEnumerator HumanTurn()
	{
		MjHand hand = players[0];
		while (!gameOver)
		{
			List<MjTile> kongList;
			int check = hand.ReachCheck(out kongList);
			bool canWin = check.HasBit(0) || check.HasBit(3);
			if (canWin && hand.auto)
			{
				hand.Win();
				yield break;
			}
			if (check!=0 && !hand.auto)
			{
				lastMeld = 0;
				melding = true;
				Vector3 pos = Vector3.zero;
				if (canWin)
					Offer(winButton, ref pos, hand.Hand[16].sprite, 1);
				if (check.HasBit(1))
					Offer(reachButton, ref pos, null, 2);
				if (check.HasBit(2))
					Offer(kongButton, ref pos, kongList[0].sprite, 3);
				Offer(passButton, ref pos, null, 0);
				while (melding && !gameOver)
					yield return null;
				if (lastMeld==1)
				{
					hand.Win();
					yield break;
				}
				if (lastMeld==2)
					hand.Reach();
				if (lastMeld==3)
				{
					yield return hand.DrawKong(kongList[0]);
					continue;
				}
			}
			hand.GiveDiscardTurn();
			while (hand.discardTurn && !gameOver)
				yield return null;
			yield break;
		}
	}

	//the other seats' claims on a discard: win first, then pong and kong, then the next seat's chow
	private IEnumerator Claims(int thrower, MjTile tile, System.Action<int> claimed)
	{
		int[] checks = new int[4];
		for (int s=0;s<4;s++)
			if (s!=thrower)
				checks[s] = players[s].MeldableCheck(tile, s!=(thrower+1)%4);
		int[] order = new int[]{(thrower+1)%4, (thrower+2)%4, (thrower+3)%4};
		List<int> candidates = new List<int>();
		foreach (int mask in new int[]{1<<5, 3, 7<<2})
			foreach (int s in order)
				if ((checks[s]&mask)!=0 && !candidates.Contains(s))
					candidates.Add(s);
		foreach (int s in candidates)
		{
			if (s!=0)
			{
				int bit = 0;
				while (!checks[s].HasBit(bit))
					bit++;
				claimed(s);
				if (bit==5)
					players[s].Win();
				else
					yield return players[s].AiMeld(tile, bit);
				yield break;
			}
			if (players[0].auto)
			{
				if (!checks[0].HasBit(5))
					continue;
				claimed(0);
				players[0].Win();
				yield break;
			}
			yield return StartCoroutine(OfferClaims(tile, checks[0]));
			if (lastMeld==0)
				continue;
			claimed(0);
			if (lastMeld==6)
				players[0].Win();
			else
				yield return players[0].Meld(tile, lastMeld-1);
			yield break;
		}
	}

	//the human's choices on a discard, timed by waitAction; lastMeld = the meld bit + 1, 0 for a pass
	private IEnumerator OfferClaims(MjTile tile, int check)
	{
		lastMeld = 0;
		melding = true;
		Vector3 pos = Vector3.zero;
		Sprite[] s = TileSprite.instance.sprites;
		int f = tile.face;
		if (check.HasBit(5))
			Offer(winButton, ref pos, tile.sprite, 6);
		for (int b=0;b<5;b++)
		{
			if (!check.HasBit(b))
				continue;
			MeldButton button = meldButtons[b];
			int choice = b+1;
			button.action = ()=>Choose(choice);
			if (b<2)
				button.SetupPong(pos, tile.sprite);
			else
				button.SetupChow(pos, new Sprite[]{s[f+2-b], s[f+3-b], s[f+4-b]});
			pos += Vector3.right*200f;
		}
		Offer(passButton, ref pos, null, 0);
		waitAction.Setup(claimSeconds, ()=>Choose(0));
		while (melding)
			yield return null;
	}

	private void Offer(MeldButton button, ref Vector3 pos, Sprite face, int choice)
	{
		button.action = ()=>Choose(choice);
		button.SetupPong(pos, face);
		pos += Vector3.right*200f;
	}

	private void Choose(int choice)
	{
		lastMeld = choice;
		melding = false;
		waitAction.Shutdown();
		HideOffers();
	}

	private void HideOffers()
	{
		foreach (MeldButton b in meldButtons.Concat(new MeldButton[]{winButton, reachButton, kongButton, passButton}))
			b.SetActive(false);
	}

	//a CPU seat that wins on the kong's tile, 0 when the human may rob it, -1 for none
	public int RobKongCheck(int face)
	{
		for (int s=1;s<4;s++)
			if (s!=turn && players[s].reachFace.Contains(face))
				return s;
		if (turn!=0 && players[0].reachFace.Contains(face))
			return 0;
		return -1;
	}

	public void ShowRobKong()
	{
		lastMeld = 0;
		melding = true;
		humanRobs = false;
		Vector3 pos = Vector3.zero;
		Offer(winButton, ref pos, MjDiscard.LastTile.sprite, 1);
		winButton.action = ()=>{ humanRobs = true; Choose(1); };
		Offer(passButton, ref pos, null, 0);
		waitAction.Setup(claimSeconds, ()=>Choose(0));
	}

	//the wall ran out: a drawn game
	public void OutOfTile()
	{
		if (gameOver)
			return;
		gameOver = true;
		resultLabel.text = "流局";
		chain++;
		for (int s=0;s<4;s++)
			players[s].Lose();
	}

	//the seat with this wind won
	public void endGame(int wind)
	{
		if (gameOver)
			return;
		gameOver = true;
		humanRobs = false;
		winner = System.Array.IndexOf(winds, wind);
		StartCoroutine(showResult());
	}

	private IEnumerator showResult()
	{
		yield return null;								//the winner has taken the winning tile
		points = players[winner].GetPoints();
		int[] worth = new int[]{1, 2, 4, 5, 8, 16};
		tai = 0;
		for (int k=0;k<6;k++)
			tai += points[k].BitCount()*worth[k];
		for (int s=0;s<4;s++)
			if (s!=winner)
				players[s].Lose();
		resultLabel.text = names[winner] + " 胡牌 " + tai + "台";
		if (winner==dealer)
			chain++;
		else
		{
			chain = 0;
			dealer = (dealer+1)%4;
			if (dealer==0)
				round = (round+1)%4;
		}
	}

	private void UpdateTileLeft()
	{
		tileLeftLabel.text = Drawable.ToString();
	}
	#endregion

	#region God mode
	//the tile change at the deal: pick tiles, then finish or let the time run out
	public void EnableGodmode(bool multi)
	{
		changeCount = 0;
		changeLabel.text = "0";
		godmodePanel.SetActive(true);
		if (!multi)
			waitAction.Setup(20, FinishCheat);
	}

	public void AddChangeTile(int delta)
	{
		changeCount += delta;
		changeLabel.text = changeCount.ToString();
	}

	public void FinishCheat()
	{
		waitAction.Shutdown();
		godmodePanel.SetActive(false);
		players[0].SwapTiles();
		players[0].busyCheating = false;
	}
	#endregion

	#region Online
	private Queue<JSONNode> netEvents = new Queue<JSONNode>();
	private int netLeft;

	//joins a table of the table server; its events are played one after the other
	public void JoinTable()
	{
		MultiplayerNetwork.instance.onEvent = e=>netEvents.Enqueue(e);
		MultiplayerNetwork.instance.Connect();
		Send("join", "name", names[0]);
		StartCoroutine(NetLoop());
	}

	private void Send(string evnt, params string[] fields)
	{
		TcpFormPlain form = new TcpFormPlain();
		form.AddField("evnt", evnt);
		for (int i=0;i<fields.Length;i+=2)
			form.AddField(fields[i], fields[i+1]);
		MultiplayerNetwork.instance.Query(form);
	}

	private IEnumerator NetLoop()
	{
		while (true)
		{
			while (netEvents.Count==0)
				yield return null;
			JSONNode e = netEvents.Dequeue();
			int seat = e["seat"].AsInt;
			bool silent = e["silent"].AsBool;				//catching up after joining late
			MjTile tile = (MjTile)e["tile"].AsInt;
			switch ((string)e["evnt"])
			{
			case "deal":
				gameOver = false;
				winner = -1;
				resultLabel.text = string.Empty;
				MjDiscard.instance.Clear();
				HideOffers();
				netLeft = 144;
				dealer = e["dealer"].AsInt;
				for (int s=0;s<4;s++)
				{
					players[s].Clear();
					winds[s] = (s-dealer+4)%4;
					players[s].SetWind(winds[s]);
					nameTags[s].Setup(names[s], winds[s]);
					players[s].StartingHand(e["hands"][s]);
				}
				for (int s=0;s<4;s++)
				{
					if (silent)
						players[s].BeginSilent();
					else
						players[s].Begin();
				}
				while (players.Any(p=>!p.started))
					yield return null;
				Send("ready");
				break;
			case "draw":
				if (silent)
					players[seat].DrawSilent(e["tiles"]);
				else
					yield return players[seat].Draw(e["tiles"]);
				break;
			case "turn":
				players[seat].GiveDiscardTurn();
				break;
			case "throw":
				if (silent)
					players[seat].ThrowSilent(tile);
				else
					yield return players[seat].Throw(tile);
				if (seat!=0 && !silent)
					yield return StartCoroutine(NetClaims(seat, tile));
				break;
			case "meld":
				if (silent)
					players[seat].MeldSilent(tile, e["type"].AsInt);
				else
					yield return players[seat].Meld(tile, e["type"].AsInt);
				break;
			case "swap":
				players[0].Swap(Ints(e["old"]), Ints(e["new"]));
				players[0].finishMultiSwapTile();
				break;
			case "chat":
				EmojiControl.Instance.ShowMsg(seat, e["msg"]);
				break;
			case "end":
				if (e["winner"].AsInt<0)
					OutOfTile();
				break;
			}
		}
	}

	private static int[] Ints(JSONNode list)
	{
		int[] result = new int[list.Count];
		for (int i=0;i<result.Length;i++)
			result[i] = list[i].AsInt;
		return result;
	}

	//the human's claim on another seat's throw goes to the server, a pass too; meld types are 1<<bit
	private IEnumerator NetClaims(int thrower, MjTile tile)
	{
		int check = players[0].MeldableCheck(tile, thrower!=3);
		lastMeld = check.HasBit(5) ? 6 : 0;
		if (check!=0 && !players[0].auto)
			yield return StartCoroutine(OfferClaims(tile, check));
		if (lastMeld==0)
			Send("pass");
		else
			Send("meld", "type", (1<<(lastMeld-1)).ToString(), "tile", ((int)tile).ToString());
	}

	public void DrawMultiTile(int count)
	{
		netLeft -= count;
		tileLeftLabel.text = netLeft.ToString();
	}

	public void SendThrow(int tile)
	{
		Send("throw", "tile", tile.ToString());
	}
	#endregion
}
