using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using SimpleJSON;

public class MjHand : MBehaviour
{
	private MjTile[] tiles = new MjTile[17];
	private List<MjTile> flowers = new List<MjTile>();
	private List<MjTile> kongs = new List<MjTile>();
	private List<bool> kongShow = new List<bool>();
	/// <summary>
	/// Static, so every hand shares the count of east's discards. Reach uses it to detect a
	/// first-turn reach: round 0 for east, round 1 for others, i.e. after east's first discard.
	/// </summary>
	private static int round;
	private bool clicked = true;

	private SpriteSet[] sprites = new SpriteSet[17];
	private List<SpriteSet> flowerSprites = new List<SpriteSet>();
	private List<SpriteSet> kongSprites = new List<SpriteSet>();

	public GameObject eastSprite,chainSprite,reachSprite;       //unity references
	public UILabel chainLabel;				                    
	public GameObject winThunder;			                    
	public bool discardTurn;				                    //whose turn
	public int seat;						                    //0,1,2,3 acc to direction
	public int cheat=0;						                    //0 for not cheating, otherwise the forced tile value
	public bool auto;						                    //whether to auto throw tiles or not for CPU players
	public int aimode;						                    //which AI playing for cpu's
	public int aggressive;					                    //AI aggressiveness setting for cpu's
	private int wind;						                    //player's wind
	[System.NonSerialized]
	public bool started;                                        //allow/disallow certain actions
	private int handStart;	                                    //whether taken 0,3,6,9,12 tiles
	private int poolIdx;										//sorting order of the next tile sprite
	private Vector3[] tilePos;					                //position of each hand-tile
	private Vector3 gfxPos;						                //position of animation text
	private MjAI ai;							                //the corresponding AI for CPU players
	private bool aiNoReach=false;				                //case where AI player tochange. rnd set when game starts
	private List<MjTile[]>[] aiMeldPairs;		                //the result of AI analyzing possible meld tiles
	[System.NonSerialized]
	public List<int> reachFace = new List<int>();	            //face value of tiles to win after reach
	private List<int> frozenFace = new List<int>();				//face of tile that player can't throw on his next turn
	private List<List<int>> tileFeed=new List<List<int>>();		//tiles drawn in order, only used for replays
	private List<int> exposedTiles = new List<int>();			//tiles that player hand that can seen in review mode
	private GFX gfx;											//in-game animation effect. i.e. PONG! CHOW!

	private bool justDrawn,afterKong,turnOneReach;				//state during a round of hand
	private int reached;										//0 no reach, 1 reach declared, 2 reach locked

	public static float winTooMuch = 0f;						//extra rate of drawing bad tile
	/// <summary>
	/// Static, because the kong declarer sets it while the robbing player's GetPoints reads it.
	/// Clear on any hand resets it.
	/// </summary>
	private static bool robKingWin = false;						
	private static SpriteSet newTile;							//temp variable used in creating tiles
	private List<int> chTile = new List<int>();					//list of pre-rolled cheat tiles
	private static Color yellow = new Color (1f,0.9843f,0.61718f);	//selected color
	[System.NonSerialized]
	public bool busyCheating = false;

	//this hand tiles
	public MjTile[] Hand{ get { return tiles;} }
	public int flowerCount { get { return flowers.Count;} }
	//clear the chain label when switching screen
	void OnDisable()
	{
		chainLabel.text = string.Empty;
	}

	#region Tile Position
	//position of flowers in hand depending on direction
	private Vector3 flowerPos(int idx)
	{
		switch(seat)
		{
		case 0:
			// Flower index starts at 1, since callers pass the count after adding. Example seat 0,
			// first flower: x = 0.97 - 7.59 = -6.62.
			return Vector3.up*2.99f+Vector3.right*(0.97f*idx-7.59f);
		case 1:
			return Vector3.right*1.54f+Vector3.up*(-0.684f*idx+1.684f);
		case 2:
			return Vector3.up*-1.54f+Vector3.right*(-1.07f*idx+6f);
		default:
			return Vector3.right*-1.54f+Vector3.up*(0.684f*idx-1f);
		}
	}

	//position of kongs in hand depending on direction
	private Vector3 kongPos(int idx)
	{
		switch(seat)
		{
		case 0:
			// Kong top tiles sit over the middle slot of set idx, after the meld offsets already
			// applied to tilePos.
			return Vector3.up*0.79f+tilePos[idx*3+1];
		case 1:
			return Vector3.up*0.444f+tilePos[idx*3+1];
		case 2:
			return Vector3.up*0.47f+tilePos[idx*3+1];
		default:
			return Vector3.up*0.444f+tilePos[idx*3+1];
		}
	}
	#endregion

	#region Unity
	void Awake()
	{
		switch(seat)
		{
		case 0:
			gfxPos = this.transform.position+Vector3.up*3f;
			float offset = 1.64f;
			// Slot 16 has an extra gap for the drawn tile. Seat 0: slot 15 is at 11.36 and slot 16
			// at 13.53, a step of 2.17 instead of 1.64.
			tilePos = new Vector3[]{
				Vector3.right*(offset*-8f-0.12f),
				Vector3.right*(offset*-7f-0.12f),
				Vector3.right*(offset*-6f-0.12f),
				Vector3.right*(offset*-5f-0.12f),
				Vector3.right*(offset*-4f-0.12f),
				Vector3.right*(offset*-3f-0.12f),
				Vector3.right*(offset*-2f-0.12f),
				Vector3.right*(offset*-1f-0.12f),
				Vector3.right*(offset*0f-0.12f),
				Vector3.right*(offset*1f-0.12f),
				Vector3.right*(offset*2f-0.12f),
				Vector3.right*(offset*3f-0.12f),
				Vector3.right*(offset*4f-0.12f),
				Vector3.right*(offset*5f-0.12f),
				Vector3.right*(offset*6f-0.12f),
				Vector3.right*(offset*7f-0.12f),
				Vector3.right*(offset*8f+0.41f)
			};
			break;
		case 1:
			gfxPos = this.transform.position+Vector3.right*3f;
			offset = -0.667f;
			tilePos = new Vector3[]{
				Vector3.up*(offset*-8f),
				Vector3.up*(offset*-7f),
				Vector3.up*(offset*-6f),
				Vector3.up*(offset*-5f),
				Vector3.up*(offset*-4f),
				Vector3.up*(offset*-3f),
				Vector3.up*(offset*-2f),
				Vector3.up*(offset*-1f),
				Vector3.up*(offset*0f),
				Vector3.up*(offset*1f),
				Vector3.up*(offset*2f),
				Vector3.up*(offset*3f),
				Vector3.up*(offset*4f),
				Vector3.up*(offset*5f),
				Vector3.up*(offset*6f),
				Vector3.up*(offset*7f),
				Vector3.up*(offset*8f-0.2f)
			};
			for (int t = 0; t < tilePos.Length; t++)
				tilePos[t] += Vector3.right * 0.1f;
			break;
		case 2:
			gfxPos = this.transform.position-Vector3.up*3f;
			offset = -0.95f;
			tilePos = new Vector3[]{
				Vector3.right*(offset*-8f),
				Vector3.right*(offset*-7f),
				Vector3.right*(offset*-6f),
				Vector3.right*(offset*-5f),
				Vector3.right*(offset*-4f),
				Vector3.right*(offset*-3f),
				Vector3.right*(offset*-2f),
				Vector3.right*(offset*-1f),
				Vector3.right*(offset*0f),
				Vector3.right*(offset*1f),
				Vector3.right*(offset*2f),
				Vector3.right*(offset*3f),
				Vector3.right*(offset*4f),
				Vector3.right*(offset*5f),
				Vector3.right*(offset*6f),
				Vector3.right*(offset*7f),
				Vector3.right*(offset*8f-0.35f)
			};
			break;
		case 3:
			gfxPos = this.transform.position-Vector3.right*3f;
			offset = 0.667f;
			tilePos = new Vector3[]{
				Vector3.up*(offset*-8f),
				Vector3.up*(offset*-7f),
				Vector3.up*(offset*-6f),
				Vector3.up*(offset*-5f),
				Vector3.up*(offset*-4f),
				Vector3.up*(offset*-3f),
				Vector3.up*(offset*-2f),
				Vector3.up*(offset*-1f),
				Vector3.up*(offset*0f),
				Vector3.up*(offset*1f),
				Vector3.up*(offset*2f),
				Vector3.up*(offset*3f),
				Vector3.up*(offset*4f),
				Vector3.up*(offset*5f),
				Vector3.up*(offset*6f),
				Vector3.up*(offset*7f),
				Vector3.up*(offset*8f+0.2f)
			};
			for (int t = 0; t < tilePos.Length; t++)
				tilePos[t] -= Vector3.right * 0.1f;
			break;
		}
	}

	//cleanup all this-round only variable
	public void Clear()
	{
		if (seat == 0)
			CheatControl.Reset ();
		for (int t=0;t<17;t++)
		{
			// Slots holding 0 have no live sprite to release.
			if ((int)tiles[t] != 0)
				sprites[t].Release();
			tiles[t]=(MjTile)0;
		}
		winThunder.SetActive(false);
		discardTurn=false;
		started = false;
		justDrawn=false;
		afterKong=false;
		robKingWin=false;
		turnOneReach=false;
		reached=0;
		handStart=0;
		poolIdx=0;
		flowers.Clear();
		kongs.Clear();
		kongShow.Clear();
		chTile.Clear ();
		exposedTiles.Clear();
		// Each round uses the feed at index 0, so the finished round's feed is dropped.
		if (tileFeed.Count>0)
			tileFeed.RemoveAt(0);

		for (int t=0;t<flowerSprites.Count;t++)
		{
			flowerSprites[t].Release();
		}
		for (int t=0;t<kongSprites.Count;t++)
		{
			kongSprites[t].Release();
		}
		flowerSprites.Clear();
		kongSprites.Clear();

		eastSprite.SetActive(false);
		chainSprite.SetActive(false);
		reachSprite.SetActive(false);
		chainLabel.text = string.Empty;
		// Meld and kong steps add offsets to tilePos in place. Rebuilding it here keeps the next
		// round from starting with shifted slots.
		Awake();
	}
	#endregion

	#region Opening hand

	//entry point of summon this-round tiles
	public void StartingHand(int _wind)
	{
		this.enabled = true;
		wind = _wind;
		//update east marker on the table
		StartCoroutine(openSequence(wind==0));
	}
	//different animation for multi/replay
	public void StartingHand(int _wind, MjTile[] _tiles)
	{
		this.enabled = true;
		wind = _wind;
		StartCoroutine(openSequence(wind==0, _tiles));
	}
	//for owner switch when reconnected or when new round/host transfer
	public void SetWind(int _wind)
	{
		wind = _wind;
		eastSprite.SetActive(wind==0);
	}
	//internal use by replay because each hand is pre-defined
	private int fetchTile()
	{
		// An empty feed returns 0, which callers treat as no tile.
		if (tileFeed[0].Count<1)
		{
			return 0;
		}
		int ans = tileFeed[0][0];
		tileFeed[0].RemoveAt(0);
		return ans;
	}
	//the moment each player received their first battch of tiles in multi
	public void StartingHand(JSONNode hand)
	{
		tileFeed.Add(new List<int>());
		for (int t=0;t<hand.Count;t++)
			tileFeed[0].Add(hand[t].AsInt);
		MjGameControl.instance.DrawMultiTile(hand.Count);
	}
	//not for the UX, only for game logic completion whem player want to escape
	public void BeginSilent()
	{
		Awake ();//reset positions

		for (int i=0;i<16;i+=4)//regular 4 tiles for each batch
		{
			for (int j=i;j<i+4;j++)
			{
				tiles[j] = (MjTile)fetchTile();			//take one tile
				sprites[j] = StandTile.SetFace(tiles[j].sprite,this.transform,tilePos[j],GetTapTrigger(j));	//summon the tile
			}
		}
		if (wind==0)									//one extra tile for east wind player
		{
			justDrawn = true;
			tiles[16] = (MjTile)fetchTile();			//take one tile
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));//summon the tile
		}
		else
			tiles[16] = (MjTile)0;

		//don't have to sound and animate this time coz its silent
		ReplaceFlowerSilent ();
		SortTile ();
		started = true;				//governs when player can manually throw the tile
	}
	//used in single/multi. tiles are not pre-defined
	public void Begin()
	{
		StartCoroutine(openMulti());
	}
	#region Regular Open Sequences
	private IEnumerator openMulti()
	{
		for (int i=0;i<16;i+=4)			//regular 4 tiles for each batch
		{
			for (int j=i;j<i+4;j++)
			{
				tiles[j] = (MjTile)fetchTile();			//take one tile
				sprites[j] = StandTile.SetFace(tiles[j].sprite,this.transform,tilePos[j],GetTapTrigger(j));	//summon the tile
			}
			MasterAudio.PlaySoundAndForget("tile");//play tile sound for each group
			yield return new WaitForSeconds(0.4f);	//not the realist, but its looks better this way
		}
		if (wind==0)						//one extra tile for east player
		{
			justDrawn = true;
			tiles[16] = (MjTile)fetchTile();				//take one tile
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));	//summon the tile
			MasterAudio.PlaySoundAndForget("tile");	//play tile sound for each group
		}
		else
			tiles[16] = (MjTile)0;

		yield return StartCoroutine (ReplaceFlower());	//check and replace flowers
		SortTile();										//sort tile color set
		if (MainHall.godMode==3)					//god mode is in full force in multi mode
		{
			MjGameControl.instance.EnableGodmode(true);	//display "ready" or "start" button to execute godmode
			// East holds 17 tiles at the start, everyone else 16.
			int end = (int)tiles[16]==0?16:17;		//if you take deserved east 14 tiles only instead of 13
			for (int t=0;t<end;t++)
			{
				sprites[t].SetAction(GetCheatPicker(t));//assign the cheat picker action
			}
			MjGameControl.instance.waitAction.Setup(20, MjGameControl.instance.FinishCheat);//selection timer
		}
		started = true;				//governs when player can manually throw the tile
	}
	//fired when multi player finish changing their tiles
	public void finishMultiSwapTile()
	{
		SortTile();
		if (seat!=0)	//only for yourself
			return;

		int end = (int)tiles[16]==0?16:17;
		for (int t=0;t<end;t++)
		{
			sprites[t].SetAction(GetTapTrigger(t));
			sprites[t].sprite[1].color = Color.white;
		}
	}

	//for single player mode, special sequence for god mode
	private IEnumerator openSequence(bool east)
	{
		if (seat>0)		//for CPU only, set difficulty level
			aimode = MjConfig.Instance.GetAI(MainHall.activeStage);

		if (east)		//display east marker, linked with master controller
		{
			eastSprite.SetActive(true);
			if (MjGameControl.chain>0)
			{
				chainSprite.SetActive(true);
				chainLabel.text = MjGameControl.chain.ToString();
			}
			round = 0;	//the counter for east turn reach
		}

		List<MjCheat> chCases = new List<MjCheat> ();	//cheat cases
		int cheatPairs=0;					//how many pairs player will have
		bool onlyPairs=false;				//case where palyer only get pairs but no tile with suit

		// Random.Range(9,20) gives 9..19. Stages below 9 never set this and stages 19 and above
		// always do. Example: stage 14 sets it for 6 of the 11 rolls.
		aiNoReach = MainHall.activeStage >= Random.Range(9,20);	//anti change tiles
		if (seat==0)								//perform cheating for your sake
		{
			chCases = MjConfig.Instance.getCheatByStage(MainHall.activeStage);	//get the stage config

			if (chCases.Count>0)							//if this stage has cheats
			{
				int chCase = 0;								//which case to selected
				float percent = Random.Range(0f,1f);		//determine case percent

				// Picks a case by walking cumulative percentages. Example: cases 0.5, 0.3, 0.2 and
				// roll 0.65 leave 0.15 after the first, so case 1 is chosen. If the percentages
				// add up to less than the roll, chCase stays 0.
				for (int c=0;c<chCases.Count;c++)			//roll the case
				{
					if (percent>chCases[c].percent)
						percent-=chCases[c].percent;
					else
					{
						chCase = c;
						break;
					}
				}

				int cheatType=0;					//which banker cheat?
				int cheatTypeCount=0;				//how many of it?
				int cheatWinds=0;					//how many wind?
				int cheatCount=0;					//how many overall?
				if (chCases[chCase].type >= 0)		//some banker tile needed
				{
					if (chCases[chCase].type<3)				//which type specified
						cheatType = chCases[chCase].type;
					else
						cheatType = Random.Range (0,3);		//or randomly pick one

					if (chCases[chCase].typeMax>0)			//if it's min~max points
						cheatTypeCount = Random.Range (
							chCases[chCase].typeMin,
							chCases[chCase].typeMax+1);
					else									//if it's  point only
						cheatTypeCount = chCases[chCase].typeMin;
				}
				if (chCases[chCase].windMin >= 0)		//how many wind?
				{
					if (chCases[chCase].windMax>0)			//if it's min~max
						cheatWinds = Random.Range (
							chCases[chCase].windMin,
							chCases[chCase].windMax+1);
					else									//if it's point only
						cheatWinds = chCases[chCase].windMin;
				}

				// Taken before pairs are subtracted, so each slot a pair frees from the banker or
				// wind counts is filled with -1 below. That slot is later filled by FindTile with
				// a mate.
				cheatCount = cheatTypeCount + cheatWinds;	//total handtile count
				//if it's pairs
				cheatPairs = Random.Range(chCases[chCase].pairMin,chCases[chCase].pairMax+1);
				if (cheatPairs>0)
				{
					//pairs could come out of banker set or wind set
					int cheatPairsA = 0;	//#pairs in banker
					int cheatPairsB = 0;	//#pairs in wind

					//either both wind and banker are there
					if (cheatTypeCount>0 && cheatWinds>0)
					{
						// Random.Range over ints excludes the max, hence +1. This splits the pairs
						// between the banker and wind groups anywhere from all-banker to all-wind.
						cheatPairsA = Random.Range(0,cheatPairs+1);	//random pairs to banker
						cheatTypeCount-=cheatPairsA;				//at least #pairs are in banker	
						cheatPairsB = cheatPairs - cheatPairsA;		//pairs must be in wind
						cheatWinds-=cheatPairsB;					//at least #pairs are in wind
					}
					//or only banker is there
					else if (cheatTypeCount>0)
						cheatTypeCount -= cheatPairs;
					//or only wind there
					else if (cheatWinds>0)
						cheatWinds -= cheatPairs;
					//or no banker no wind, only pairs
					else
						onlyPairs = true;
				}

				//now try to fill up cheat container
				for (int c=0;c<cheatCount;c++)
				{
					//fill in banker until #total banker
					if (cheatTypeCount>0)
					{
						chTile.Add(cheatType);
						cheatTypeCount--;
					}
					//then fill wind if any
					else if (cheatWinds>0)
					{
						chTile.Add(3);
						cheatWinds--;
					}
					//leftover are left blank
					else
						chTile.Add(-1);
				}
				//all other slots are blank
				for (int c=cheatCount;c<16;c++)
					chTile.Add(-1);

				//shuffle reserved tiles
				System.Random rnd = new System.Random();
				// Shuffled so the forced tiles land at random slots instead of filling the first
				// batches.
				chTile = chTile.OrderBy(x=>rnd.Next()).ToList();
			}
		}

		List<MjTile> cheatedTiles = new List<MjTile>();	//for pairs
		for (int k=0;k<4;k++)			//each batch worth 4 tiles
		{
			for (int i=k*4;i<k*4+4;i++)
			{
				if (chTile.Count>i && chTile[i]>-1)	//if there's cheat condition then draw it
				{
					tiles[i] = MjGameControl.CheatTile(chTile[i]);
					cheatedTiles.Add(tiles[i]);
				}
				//if pairs pending and have enough existing tile as pair candidate
				else if (cheatPairs>0 && cheatedTiles.Count>=cheatPairs)	
				{
					bool paired;
					tiles[i] = MjGameControl.FindTile(cheatedTiles, out paired);
					if (paired)
						cheatPairs--;
				}
				else	//normal draw
				{
					tiles[i] = MjGameControl.TopTile;
					// With no banker or wind tiles, ordinary draws become the pair candidates.
					if (onlyPairs)
						cheatedTiles.Add(tiles[i]);
				}
				sprites[i] = StandTile.SetFace(tiles[i].sprite,this.transform,tilePos[i],GetTapTrigger(i));
			}
			MasterAudio.PlaySoundAndForget("tile");	//each batch play a sound
			yield return new WaitForSeconds(0.4f);
		}

		if (east)
		{
			justDrawn = true;
			tiles[16] = MjGameControl.TopTile;
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
			MasterAudio.PlaySoundAndForget("tile");
		}
		else
			tiles[16] = (MjTile)0;

		yield return StartCoroutine (ReplaceFlower());
		SortTile();
		if (seat==0)
		{
			//special cheats for player's hand
			if (MainHall.godMode==1 || MainHall.godMode==2)
			{
				busyCheating = true;
				MjGameControl.instance.EnableGodmode(false);
				int end = east?17:16;
				for (int t=0;t<end;t++)
				{
					sprites[t].SetAction(GetCheatPicker(t));
				}
				// Waits until the cheat selection ends; the extra frame lets the swapped tiles
				// settle before sorting.
				while(busyCheating)
				{
					yield return null;
				}
				yield return null;
				SortTile();
				//restore the regular tap actions
				for (int t=0;t<end;t++)
				{
					sprites[t].SetAction(GetTapTrigger(t));
					sprites[t].sprite[1].color = Color.white;
				}
			}
		}
		started = true;				//governs when player can manually throw the tile

		if (seat==0)//player only, for reach anticipation
		{
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			if (!east)
			{
				// Only hands without the extra opening tile record a wait here. East gets its wait
				// from its first discard.
				if (ai.callingFace.ContainsKey(999))
					reachFace = ai.callingFace[999];
				else
					reachFace.Clear();
			}
		}
		if (seat>0 && !east)//cpu only, for reach anticipation
		{
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			aiMeldPairs = ai.GetMeldable(ai.TileToThrow);
			if (ai.callingFace.ContainsKey(999))
				reachFace = ai.callingFace[999];
			else
				reachFace.Clear();
		}
	}
	//entry point for replays draw, bypass normal open sequence
	private IEnumerator openSequence(bool east, MjTile[] startTiles)
	{
		if (seat>0)
			aimode = MjConfig.Instance.GetAI(MainHall.activeStage);

		if (east)
		{
			eastSprite.SetActive(true);
			if (MjGameControl.chain>0)
			{
				chainSprite.SetActive(true);
				chainLabel.text = MjGameControl.chain.ToString();
			}
			round = 0;
		}

		aiNoReach = MainHall.activeStage >= Random.Range(9,20);
		int tileIdx=0;
		for (int i=0;i<16;i+=4)
		{
			for (int j=i;j<i+4;j++)
			{
				tiles[j] = startTiles[tileIdx];
				tileIdx++;
				sprites[j] = StandTile.SetFace(tiles[j].sprite,this.transform,tilePos[j],GetTapTrigger(j));
			}
			MasterAudio.PlaySoundAndForget("tile");
			yield return new WaitForSeconds(0.4f);
		}
		if (east)
		{
			justDrawn = true;
			tiles[16] = MjGameControl.TopTile;
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
			MasterAudio.PlaySoundAndForget("tile");
		}
		else
			tiles[16] = (MjTile)0;

		yield return StartCoroutine (ReplaceFlower());
		SortTile();
		if (seat==0 && MainHall.godMode==2)//different type of god mode here
		{
			busyCheating = true;
			MjGameControl.instance.EnableGodmode(true);
			int end = east?17:16;
			for (int t=0;t<end;t++)
			{
				sprites[t].SetAction(GetCheatPicker(t));
			}
			while(busyCheating)
			{
				yield return null;
			}
			yield return null;
			SortTile();
			for (int t=0;t<end;t++)
			{
				sprites[t].SetAction(GetTapTrigger(t));
				sprites[t].sprite[1].color = Color.white;
			}
		}
		started = true;

		if (seat==0)
		{
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			if (!east)
			{
				if (ai.callingFace.ContainsKey(999))
					reachFace = ai.callingFace[999];
				else
					reachFace.Clear();
			}
		}
		if (seat>0 && !east)
		{
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			aiMeldPairs = ai.GetMeldable(ai.TileToThrow);
			if (ai.callingFace.ContainsKey(999))
				reachFace = ai.callingFace[999];
			else
				reachFace.Clear();
		}
	}
	#endregion Opening Hand Sequence
	#endregion

	#region Action
	//entry point to give turn to a player
	public void GiveDiscardTurn()
	{
		//for single and multi mode, multi have extra check to determine the caller is multiplayer network
		if (MjGameControl.GameMode==MjGameControl.UserMode.Net)
		{
			//if this player is in God mode and not in reach
			if (MainHall.godMode==3 && reached==0)
				MjGameControl.instance.cheatButton.SetActive(true);
			//when you're locked in reach, don't wait for player input, just throw the drawn tile
			if (reached==2)
			{
				// Online, a locked reach throws the drawn tile without waiting for input.
				MjGameControl.instance.SendThrow((int)tiles[16]);
				discardTurn = false;
			}
			else//it's multi and game just started, or other player or cpu played a move, so it's my turn now, I move!
			{
				discardTurn = true;
				clicked = false;
			}
		}
		else
		{
			//we arrived here for sure
			discardTurn = true;

			//locked in reach, throw the drawn tile
			if (reached==2)
			{
				Invoke("delayedDiscard",0.5f);
			}
			else if (auto)//auto play throws the AI's pick
			{
				MjTile thrw = ai.TileToThrow;
				// The scan stops before 16. If the AI's pick isn't found in the concealed slots,
				// thrwIdx ends at 16, the drawn tile.
				int thrwIdx = handStart;
				while(thrwIdx<16)
				{
					if ((int)tiles[thrwIdx]==(int)thrw)
						break;
					else
						thrwIdx++;
				}
				TapTile(thrwIdx);
			}
			else	//normal game, wait for player input
			{
				// Frozen faces are greyed and lose their collider so they can't be tapped. This is
				// skipped while reach is being declared, because Reach has already greyed the
				// non-waiting tiles.
				if (reached!=1)//disallow throw anything if last meld didn't use all tile
				{
					for (int t=handStart;t<17;t++)
						if (frozenFace.Contains(tiles[t].face))
						{
							sprites[t].sprite[0].color = Color.grey;
							sprites[t].sprite[1].color = Color.grey;
							sprites[t].collider.enabled = false;
						}
				}

				clicked = false;
				if (MainHall.godMode==2 && reached==0)//view other's hand
				{
					if (CheatControl.ShowDanger)
						ShowLosingTiles();
					MjGameControl.instance.cheatButton.SetActive(true);
				}
			}
		}
	}
	private void delayedDiscard()
	{
		StartCoroutine(discardSequence(16));
	}

	//replace flowers without animation
	private void ReplaceFlowerSilent()
	{
		if ((int)tiles[16]==0){this.enabled=false;}
		int flowerCount=0;
		for (int t=handStart;t<17;t++)
			if (tiles[t].isFlower)
				flowerCount++;

		if (flowerCount==0)
			return;

		int end = (int)tiles[16]==0?16:17;
		while(true)
		{
			flowerCount = 0;
			if ((int)tiles[16]==0){this.enabled=false;}
			for (int t=handStart;t<17;t++)
			{
				if (tiles[t].isFlower)
				{
					flowers.Add(tiles[t]);
					// Flowers go to the flower row and their slots empty; AlignTile and FillHand
					// then refill from the pool until a pass finds no flowers.
					flowerSprites.Add (FlowerTile.SetFace (flowers [flowers.Count - 1].sprite, this.transform, flowerPos (flowers.Count)));
					flowerCount++;
					tiles [t] = (MjTile)0;
					sprites[t].Release();
				}
			}

			if (flowerCount==0)
				break;
			AlignTile ();
			FillHand (end);
		}
	}
	//replace flowers with animation
	private IEnumerator ReplaceFlower()
	{
		if ((int)tiles[16]==0){this.enabled=false;}
		int flowerCount=0;
		for (int t=handStart;t<17;t++)
			if (tiles[t].isFlower)
				flowerCount++;

		if (flowerCount==0)
			yield break;

		yield return new WaitForSeconds(0.5f);
		// Taken before the loop, so a hand without a slot-16 tile is refilled to 16 slots only and
		// gains no tile.
		int end = (int)tiles[16]==0?16:17;
		while(true)
		{
			flowerCount = 0;
			if ((int)tiles[16]==0){this.enabled=false;}
			for (int t=handStart;t<17;t++)
			{
				if (tiles[t].isFlower)
				{
					flowers.Add(tiles[t]);
					flowerSprites.Add (FlowerTile.SetFace (flowers [flowers.Count - 1].sprite, this.transform, flowerPos (flowers.Count)));
					flowerCount++;
					tiles [t] = (MjTile)0;
					sprites[t].Release();
				}
			}
			MasterAudio.PlaySoundAndForget("tile");

			if (flowerCount==0)
				break;
			yield return new WaitForSeconds(0.5f);
			AlignTile ();
			yield return new WaitForSeconds(0.5f);
			FillHand (end);
			yield return new WaitForSeconds(0.5f);
		}
	}
	//close the gaps left by removed tiles. no animation
	private void AlignTile()
	{
		// Packs the concealed tiles leftward so the empty slots end up on the right. Each empty
		// slot shifts every later tile and sprite one place left, re-aims its tap action at the
		// new index, and clears slot 16.
		int temp = 0;
		for (int t=handStart;t<16;t++)
		{
			if ((int)tiles[t]==0)
			{
				temp = 0;
				for (int u=t+1;u<17;u++)
				{
					sprites[u-1] = sprites[u];						//transfer tilepos
					tiles[u-1] = tiles[u];							//transfer mjtiles
					
					if ((int)tiles[u]!=0)
					{
						sprites[u-1].transform.localPosition = tilePos[u-1];	//adjust current tile placement
						sprites[u-1].action = GetTapTrigger(u-1);
						temp=1;												//flag to adjust reverse counter
					}
				}
				tiles[16] = (MjTile)0;											//clear-up the emptied right end
				// If a real tile was shifted into slot t, step back so the next pass re-checks t.
				// It may have received another empty. If only empties followed, temp is 0 and the
				// scan moves on.
				t-=temp;														//alter forloop counter
			}
		}
	}
	//start sequence of player drawing a tile. finish with game logics and AI call if its CPU
	public Coroutine Draw()
	{
		if (CheatControl.ShowDanger)
			CheatControl.ShowDanger = false;

		return StartCoroutine(drawSequence());
	}
	private IEnumerator drawSequence(bool afterMeld=false)
	{
		if (afterMeld)
		{
			if ((int)tiles[16]==0)
			{
				yield return new WaitForSeconds(0.5f);
				// Replacement after a meld: the reserved tile under a cheat draw, otherwise the
				// end of the pool.
				if (seat==0 && CheatControl.cheatDraw!=CheatDraw.none)
					tiles[16] = MjGameControl.ReservedTile;
				else
					tiles[16] = MjGameControl.BottomTile;
				if ((int)tiles[16]==0)
				{
					MjGameControl.instance.OutOfTile();	//when tile pool enters reserved zone, the game ends
					yield break;
				}
				poolIdx=16;												//for setting new tile side color
				sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));

				justDrawn = true;
				afterKong = true;
			}
		}
		else
		{
			frozenFace.Clear();
			if (seat==0 && winTooMuch>0f && Random.value>0.2f)
			{
				float badLuck = 0.6f;
				if (ai!=null)
				switch(ai.combo[0].Count+handStart/3)
				{
				case 7:
					badLuck = 0.97f;
					break;
				case 8:
					badLuck = 0.95f;
					break;
				case 9:
					badLuck = 0.9f;
					break;
				case 10:
					badLuck = 0.85f;
					break;
				case 11:
					badLuck = 0.8f;
					break;
				}
				if (CheatControl.cheatDraw!=CheatDraw.none)
					tiles[16] = MjGameControl.ReservedTile;
				else if (Random.value < badLuck)
					tiles[16] = MjGameControl.BadTile(this);
				else
					tiles[16] = MjGameControl.TopTile;
			}
			else if (seat==0 && CheatControl.cheatDraw!=CheatDraw.none)
			{
				tiles[16] = MjGameControl.ReservedTile;
			}
			else
				tiles[16] = MjGameControl.TopTile;

			//forced tile if set
			if (cheat>0)
			{
				tiles[16] = (MjTile)cheat;
				cheat = 0;
			}
			if ((int)tiles[16]==0)
			{
				MjGameControl.instance.OutOfTile();	//when tile pool enters reserved zone, the game ends
				yield break;
			}
			poolIdx=16;												//for setting new tile side color
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));

			justDrawn = true;
			afterKong = false;
		}

		yield return StartCoroutine (ReplaceFlower());				//replace flowers if any
		if (seat==0)
		{
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();											//analyze new hand
		}
	}
	//for multiplayer real time, after received draw message from server
	public void DrawSilent(JSONNode newTile)
	{
		if (seat==0 && CheatControl.cheatDraw!=CheatDraw.none)
		{
			int _suit = ((MjTile)newTile[0].AsInt).suit;
			// A cheat draw stays active until the server sends a tile of the requested suit
			// (0..4). Only the first tile in the message is checked.
			switch(CheatControl.cheatDraw)
			{
			case CheatDraw.character:
				if (_suit == 0)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.bamboo:
				if (_suit == 1)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.circle:
				if (_suit == 2)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.wind:
				if (_suit == 3)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.flower:
				if (_suit == 4)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			}
		}
		for (int t=0;t<newTile.Count;t++)
		{
			tiles[16] = (MjTile)newTile[t].AsInt;
			poolIdx=16;												//for setting new tile side color
			if ((int)tiles[16]==0){return;}
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
			// A message may carry flowers followed by their replacements. Each flower leaves slot
			// 16 so the next entry can fill it.
			if (tiles[16].isFlower)
			{
				flowers.Add(tiles[16]);
				flowerSprites.Add (FlowerTile.SetFace (flowers [flowers.Count - 1].sprite, this.transform, flowerPos (flowers.Count)));
				tiles[16] = (MjTile)0;
				sprites[16].Release();
			}
		}
		// The pool count drops by every tile in the message, flowers included.
		MjGameControl.instance.DrawMultiTile(newTile.Count);
	}
	//for multi but tile message came one after one tile slowly
	public Coroutine Draw(JSONNode newTile)
	{
		return StartCoroutine(drawSeq(newTile));
	}
	private IEnumerator drawSeq(JSONNode newTile)
	{
		if (seat==0 && CheatControl.cheatDraw!=CheatDraw.none)
		{
			int _suit = ((MjTile)newTile[0].AsInt).suit;
			switch(CheatControl.cheatDraw)
			{
			case CheatDraw.character:
				if (_suit == 0)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.bamboo:
				if (_suit == 1)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.circle:
				if (_suit == 2)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.wind:
				if (_suit == 3)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			case CheatDraw.flower:
				if (_suit == 4)
					CheatControl.cheatDraw = CheatDraw.none;
				break;
			}
		}
		for (int t=0;t<newTile.Count;t++)
		{
			MjGameControl.instance.DrawMultiTile(1);
			tiles[16] = (MjTile)newTile[t].AsInt;
			poolIdx=16;												//for setting new tile side color
			if ((int)tiles[16]==0){yield break;}
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
			if (tiles[16].isFlower)
			{
				yield return new WaitForSeconds(0.5f);
				flowers.Add(tiles[16]);
				flowerSprites.Add (FlowerTile.SetFace (flowers [flowers.Count - 1].sprite, this.transform, flowerPos (flowers.Count)));
				tiles[16] = (MjTile)0;
				sprites[16].Release();
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	//start sequence of AI action. finish with game logic and call on self when gets another turn after drawing
	public Coroutine AiTurn()
	{
		return StartCoroutine(AiTurnSequence());
	}
	//ai subroutine
	private IEnumerator AiTurnSequence(bool afterMeld = false)
	{
		// A CPU with nothing in slot 16 draws first, using a replacement draw after a meld.
		if ((int)tiles[16]==0)								//draw a new tile if never draw
			yield return StartCoroutine(drawSequence(afterMeld));

		yield return new WaitForSeconds(0.5f);				//do thinking every turn
		// Still empty after the draw means the pool ran out and OutOfTile already ended the game.
		if ((int)tiles[16]==0)								//draw-end, gameover
			yield break;
		// A locked reach cannot change its hand: it wins if the drawn face is in reachFace, or
		// else throws the drawn tile.
		if (reached==2)
		{
			if (reachFace.Contains(tiles[16].face))	//final draw is the wanted tile. Win!
				Win();
			else
				yield return StartCoroutine(discardSequence(16));
			yield break;
		}
		ai = new MjAI(tiles, handStart, aimode, aggressive);
		ai.Analyze();								//process this turn's tiles, select which tile to throw and a few other things

		MjTile thrw = ai.TileToThrow;				//which tile to throw
		// As in GiveDiscardTurn, a pick not found among slots handStart..15 falls through to slot
		// 16, the drawn tile.
		int thrwIdx=handStart;
		while(thrwIdx<16)
		{
			if ((int)tiles[thrwIdx]==(int)thrw)
				break;
			else
				thrwIdx++;
		}

		//meld what?
		aiMeldPairs = ai.GetMeldable(thrw);
		List<MjTile> l;
		int reachCheck = ReachCheck (out l);
		if (reachCheck.HasBit(0))					//win check, win means no meld or reach or discard
		{
			Win();
			yield break;
		}
		//point would be lost
		if (aiNoReach)
		{
			//prevent losing points!
			List<int> forbidden = new List<int>();
			for (int p=0;p<4;p++)
			{
				if (MjGameControl.instance.players[p]!=this && MjGameControl.instance.players[p].reachFace.Count>0)
					forbidden.AddRange(MjGameControl.instance.players[p].reachFace);
			}
			if (forbidden.Count>0)						//if there's winnable tiles from other players, 
			{
				thrw = ai.NoLoseThrow(forbidden);		//then change tile or discard not those tiles
				if ((int)thrw>0)						//then determine
				{
					thrwIdx=handStart;
					while(thrwIdx<16)
					{
						if ((int)tiles[thrwIdx]==(int)thrw)
							break;
						else
							thrwIdx++;
					}
				}
			}
		}

		if (reachCheck.HasBit(1) && !aiNoReach)					//per determination, reach
		{
			Reach();
			yield return StartCoroutine(discardSequence(thrwIdx));
		}
		else if (reachCheck.HasBit(2))						//per determination, kong
		{
			yield return DrawKong(l[0]);
		}
		else
		{
			// Before discarding, a throw that matches an exposed pong is turned into a kong
			// instead.
			for (int t=0;t<handStart;t+=3)			//have pair fill in hand?
				if (tiles[t].face==tiles[t+1].face && tiles[t].face==thrw.face)
				{	//yes, kong!
					yield return DrawKong(thrw);
					yield break;
				}
			yield return StartCoroutine(discardSequence(thrwIdx));
		}

		if (MainHall.godMode==2)		//display CPU hand immediately, this is for your roleplaying
			RevealHand();
	}
	#endregion
	#region Tile Actions

	//fill up tiles blank caused by meld/kong
	private void FillHand(int end=17)
	{
		if (MjGameControl.GameMode==MjGameControl.UserMode.Net)
		{
			for (int t=handStart;t<end;t++)
			{
				if ((int)tiles[t]==0)								//found a blank
				{
					tiles[t] = (MjTile)fetchTile();			//fill with the next fed tile
					poolIdx=t;										//for set side color
					if ((int)tiles[t]==0){return;}
					sprites[t] = StandTile.SetFace(tiles[t].sprite,this.transform,tilePos[t],GetTapTrigger(t));							//generate
				}
			}
		}
		else
		{
			for (int t=handStart;t<end;t++)
			{
				if ((int)tiles[t]==0)								//found a blank
				{
					// Replacements come from the end of the pool; a 0 means the reserved zone was
					// reached.
					tiles[t] = MjGameControl.BottomTile;					//fill with the last tile in pool
					poolIdx=t;										//for set side color
					if ((int)tiles[t]==0)
					{
						MjGameControl.instance.OutOfTile();	//when tile pool enters reserved zone, the game ends
						return;
					}
					sprites[t] = StandTile.SetFace(tiles[t].sprite,this.transform,tilePos[t],GetTapTrigger(t));
					// Filling slot 16 counts as drawing after a kong for scoring.
					if (t==16)										//if meld with draw tile, than mark it
					{
						justDrawn=true;
						afterKong=true;
					}
				}
			}
		}
	}

	//align tile to front, for prettiness
	private void SortTile()
	{
		// Sorts only the concealed part, handStart..16. Sprite objects stay in their slots; only
		// the face images of non-empty slots are repainted. So a sprite can end up showing a tile
		// that was moved from another slot.
		MjTile[] temp = new MjTile[17-handStart];
		for (int t=handStart;t<17;t++)
		{
			temp[t-handStart] = tiles[t];
		}
		System.Array.Sort(temp);
		for (int t=handStart;t<17;t++)
		{
			tiles[t] = temp[t-handStart];
			if ((int)tiles[t]!=0)
			{
				sprites[t].sprite[0].sprite = tiles[t].sprite;
			}
		}
		// Side seats stack tiles, so draw order must follow slot order: seat 1 uses 2+t (later
		// slots on top), seat 3 uses 22-t (earlier slots on top). Without this, a sort leaves
		// overlaps drawn in the old order.
		if (seat==1)
			for (int t=handStart;t<17;t++)
				if ((int)tiles[t]!=0)
					sprites[t].sprite[1].sortingOrder = 2+t;
		if (seat==3)
			for (int t=handStart;t<17;t++)
				if ((int)tiles[t]!=0)
					sprites[t].sprite[1].sortingOrder = 22-t;
	}

	//return the action that will throw the tile. inited as off
	private GenericTrigger GetTapTrigger(int idx)
	{
		// CPU seats get no tap action, so their tiles can't be thrown by touch.
		if (seat>0)
			return null;
		return ()=>
		{
			TapTile(idx);
		};
	}
	//cheat selection
	private GenericTrigger GetCheatPicker(int idx)
	{
		return ()=>{PickTile(idx);};
	}
	//cheat selection toggle
	private void PickTile(int idx)
	{
		// The colour is the selection state. SwapTiles later treats any non-white tile as
		// selected.
		if (sprites[idx].sprite[1].color==Color.white)
		{
			sprites[idx].sprite[1].color = yellow;
			MjGameControl.instance.AddChangeTile(1);
		}
		else
		{
			sprites[idx].sprite[1].color = Color.white;
			MjGameControl.instance.AddChangeTile(-1);
		}
	}
	//swap selected tile in cheat mode
	public void Swap(int[] tilesToSwap, int[] newTiles)
	{
		// Each old value replaces the first matching slot only, so duplicate values need one entry
		// each.
		for (int s=0;s<tilesToSwap.Length;s++)
		{
			for (int t=0;t<tiles.Length;t++)
			{
				if ((int)tiles[t]==tilesToSwap[s])
				{
					tiles[t] = (MjTile)newTiles[s];
					sprites[t].sprite[0].sprite = tiles[t].sprite;
					sprites[t].sprite[1].color = Color.white;
					break;
				}
			}
		}
	}

	public void SwapTiles()
	{
		if (MjGameControl.GameMode==MjGameControl.UserMode.Net)
		{
			string swaps = string.Empty;
			// Online, the selected tile values go to the server as a comma-separated list. The
			// replacements come back later.
			for (int t=0;t<17;t++)
			{
				if ((int)tiles[t]!=0 && sprites[t].sprite[1].color!=Color.white)
				{
					if (swaps==string.Empty)
					{
						swaps = ((int)tiles[t]).ToString();
					}
					else
					{
						swaps += ',' + ((int)tiles[t]).ToString();
					}
				}
			}
			ZalladexConnection.TcpFormPlain msg = new ZalladexConnection.TcpFormPlain();
			msg.AddField("evnt","swap");
			msg.AddField("tiles",swaps);
			ZalladexConnection.MultiplayerNetwork.instance.Query(msg);
		}
		else
		{
			List<MjTile> swapp = new List<MjTile>();
			List<int> swap = new List<int>();
			for (int t=0;t<17;t++)
			{
				if ((int)tiles[t]!=0 && sprites[t].sprite[1].color!=Color.white)
				{
					swapp.Add(tiles[t]);
					swap.Add(t);
				}
			}
			// Replacements come back in the order they were sent, so swap[] maps each one to its
			// slot.
			swapp = MjGameControl.SwapTiles(swapp);
			for (int t=0;t<swap.Count;t++)
			{
				tiles[swap[t]] = swapp[t];
				sprites[swap[t]].SetFace(tiles[swap[t]].sprite,this.transform,tilePos[swap[t]]);
				sprites[swap[t]].sprite[1].color = Color.white;
			}
		}
	}

	//execute tile throw, counterpart with throwByOther
	public void TapTile(int idx)
	{
		// discardTurn must be set, and a tap is taken once per turn. clicked blocks repeats unless
		// auto is on.
		if (!discardTurn || (clicked && !auto))				//if your turn and ready for action, else skip call
			return;

		if (reached==2)					//tiles are locked after reach
			return;
		// While reach is being declared, only tiles that leave a wait may go; that throw locks
		// reach.
		if (reached==1)					//only win-point tiles can be thrown when declaring reach
		{
			if (!ai.callingFace.ContainsKey(tiles[idx].face))
				return;
			reached = 2;
			if (seat==0)
			{
				for (int t=handStart;t<17;t++)
				{
					sprites[t].sprite[0].color = Color.white;
					sprites[t].sprite[1].color = Color.white;
				}
			}
		}
		// Undo the frozen-face greying and re-enable colliders for every concealed slot.
		if (frozenFace.Count>0)			//unlock the tiles frozen after meld
		{
			for (int t=handStart;t<17;t++)
			{
				sprites[t].sprite[0].color = Color.white;
				sprites[t].sprite[1].color = Color.white;
				sprites[t].collider.enabled = true;
			}
		}
		clicked = true;

		// Online, the server applies the throw; locally, the discard runs at once.
		if (MjGameControl.GameMode==MjGameControl.UserMode.Net)
		{
			discardTurn = false;
			MjGameControl.instance.cheatButton.SetActive(false);
			MjGameControl.instance.SendThrow((int)tiles[idx]);
		}
		else
		{
			playDiscardTile(idx);
			StartCoroutine(discardSequence(idx));							//exec discard
		}
	}
	private void playDiscardTile(int idx)
	{
		playDiscardTile(tiles[idx]);
	}
	private void playDiscardTile(MjTile tile)
	{
		if ((int)tile==0)
			return;
		List<string> soundList = new List<string>();
		if (tile.isFlower)
		{
			soundList.Add("flower"+MjGameControl.soundID[seat]);
		}
		else
		{
			string str;
			if (tile.isWind)
			{
				switch(tile.face)
				{
				case 27:
					soundList.Add("ewind"+MjGameControl.soundID[seat]);
					break;
				case 28:
					soundList.Add("swind"+MjGameControl.soundID[seat]);
					break;
				case 29:
					soundList.Add("wwind"+MjGameControl.soundID[seat]);
					break;
				case 30:
					soundList.Add("nwind"+MjGameControl.soundID[seat]);
					break;
				case 31:
					soundList.Add("r"+MjGameControl.soundID[seat]);
					break;
				case 32:
					soundList.Add("g"+MjGameControl.soundID[seat]);
					break;
				case 33:
					soundList.Add("w"+MjGameControl.soundID[seat]);
					break;
				}
			}
			else
			{
				str = (tile.face%9+1).ToString();
				if (tile.isCharacter)
					soundList.Add(str+"word"+MjGameControl.soundID[0]);
				else if (tile.isCircle)
					soundList.Add(str+"circle"+MjGameControl.soundID[0]);
				else
					soundList.Add(str+"bamboo"+MjGameControl.soundID[0]);
			}
		}
		MjGameControl.playSoundList(soundList);
	}

	//execute tile throw when online multiplayer
	public void ThrowSilent(MjTile tile)
	{
		MjDiscard.instance.Discard(tile);					//flip instance order, assign last "discard" to slot 16
		int idx=handStart;
		// Finds the thrown tile among the concealed slots. If it isn't there, idx stops at 16, the
		// drawn tile, and the assignment below just clears it.
		while ((int)tiles[idx]!=(int)tile && idx<16)
			idx++;
		// The drawn tile moves into the thrown tile's slot. Its sprite still shows the old face
		// until SortTile repaints it.
		tiles[idx] = tiles[16];
		tiles[16] = (MjTile)0;
		sprites[16].Release();
		AlignTile();
		SortTile();
	}
	//counterpart with throwByUser, execute tileactions when AI draw win-points tiles (tsumo)
	public Coroutine Throw(MjTile tile)
	{
		MjGameControl.instance.cheatButton.SetActive(false);
		playDiscardTile(tile);

		if (seat==0)
			return StartCoroutine(discardSequence(tile));
		return StartCoroutine(throwSequence(tile));
	}
	private IEnumerator throwSequence(MjTile tile)
	{
		yield return new WaitForSeconds(0.5f);				//player can see other tiles

		MjDiscard.instance.Discard(tile);					//flip instance order, assign last "discard" to slot 16
		int idx=handStart;
		while ((int)tiles[idx]!=(int)tile && idx<16)
			idx++;
		// Same slot swap as ThrowSilent, with a pause on each side so the move can be seen.
		tiles[idx] = tiles[16];
		tiles[16] = (MjTile)0;								//switch tile slot with previous draw
		sprites[16].Release();

		yield return new WaitForSeconds(0.5f);				//player can see other tiles
		AlignTile ();										//flip tiles
		SortTile();											//sort tiles by color set index
	}
	private IEnumerator discardSequence(MjTile t)
	{
		int idx=0;
		while ((int)tiles[idx]!=(int)t && idx<16)
			idx++;
		MjDiscard.instance.Discard(tiles[idx]);
		tiles[idx]=(MjTile)0;
		sprites[idx].Release();

		yield return new WaitForSeconds(0.5f);

		AlignTile();
		SortTile();
	}
	//execute tile actions to move tile
	private IEnumerator discardSequence(int idx)						//move tile from one to discard pool
	{
		MjGameControl.instance.cheatButton.SetActive(false);
		if (wind==0)
			round++;

		justDrawn=false;
		if ((int)tiles[idx]==0)											//the selected tile is gone?
			yield break;

		MjDiscard.instance.Discard(tiles[idx]);
		// A CPU already locked in reach keeps its existing wait.
		if (seat==0 || reached<2)
		{
			// reachFace holds the faces this hand waits on after this discard. Other hands read it
			// to detect a win on discard and to avoid feeding it.
			if (ai.callingFace.ContainsKey(tiles[idx].face))				//current discard has callable effect for other players
			{
				reachFace = ai.callingFace[tiles[idx].face];
			}
			else
				reachFace.Clear();

			// The reach-declaring discard is the one that locks the hand.
			if (reached==1)
				reached=2;													//the reach discard locks the hand
			if (CheatControl.SureWin && seat==0 && reached==2)
			{
				CheatControl.SureWin = false;
				PlayGFX ("SP003");
				MjGameControl.ReserveTile(reachFace);
			}
		}

		tiles[idx]=(MjTile)0;
		sprites[idx].Release();
		yield return new WaitForSeconds(0.5f);						//delay for a while, also wait for pooler to release the sprite
		AlignTile();
		SortTile();													//sort the hand

		discardTurn=false;
	}

	//check whether it's possible to call kong/reach from a player
	public int ReachCheck(out List<MjTile> gongList)
	{
		gongList = new List<MjTile>();
		if (seat>0)		//cpu kong check method is unique, so separate the flow completely
		{
			if (ai.complete.Count>0 || kongs.Count>=4 || flowers.Count==8 || (flowers.Count==7 && MjGameControl.singleFlower))
				return 1;								//eligible win
			if (reached==2)									//already reached don't do anything
				return 0;
			if (ai.reachDiscard.Count>0)					//for now don't meld if its optional discard type
				return 2;									//eligible smtn

			if (aiMeldPairs==null)						//null check
				return 0;
			for (int i=0;i<aiMeldPairs[0].Count;i++)
			{
				if (aiMeldPairs[0][i].Length==4)					//four of a kind, kong
				{
					gongList.Add(aiMeldPairs[0][i][0]);
					// The kong tile is packed above bit 3, so HasBit(2) still reads as a kong.
					// Example: tile value 5 gives 4 + 80 = 84.
					return 4+((int)aiMeldPairs[0][i][0]<<4);
				}
			}
			return 0;
		}
		else
		{
			int ans = 0;
			// Only a self-drawn tile counts here; wins on another player's discard come from
			// MeldableCheck's bit 5.
			if (justDrawn && ai.complete.Count>0)						//win can only hit when draw
				ans++;
			if (reached==2)												//for player only. reachable win
				return ans;
			
			for (int i=0;i<ai.reachDiscard.Count;i++)			//reach check here
			{
				if (kongs.Count>0)
				{
					for (int j=0;j<kongs.Count;j++)					//exclude what has been kong before
					{
						if (kongs[j].face == ai.reachDiscard[i].face)
							continue;
					}
				}
				ans+=2;				//reach possible
				break;
			}

			int fidx = MjStatic.FindIndexOfFace(tiles,tiles[16].face,handStart);
			// The concealed part is sorted, so three held copies start at fidx and end at fidx+2;
			// with the drawn tile that makes four. fidx < 14 keeps fidx+2 at or before slot 15.
			if (fidx<14 && tiles[fidx+2].face==tiles[16].face)		//drawn tile makes four of a kind
			{
				ans |= 0x04;										//can draw kong
				gongList.Add(tiles[16]);
			}
			// In the sorted concealed part, equal faces three slots apart mean four in a row, a
			// concealed kong without the drawn tile. The same face can be added more than once.
			for (int t=15;t>=handStart+3;t--)						//circle around again for independent tiles
				if (tiles[t].face==tiles[t-3].face)
				{
					ans |= 0x04;
					gongList.Add(tiles[t]);
				}
			// Melded sets sit in steps of 3 below handStart. Equal first two faces mark a pong,
			// which can become a kong if a fourth copy is still held.
			for (int t=0;t<handStart;t+=3)							//pong set that can be upgraded to kong
				if (tiles[t].face == tiles[t+1].face &&
				    MjStatic.FindIndexOfFace(tiles,tiles[t].face,handStart)>-1)
				{
					ans |= 0x04;
					gongList.Add(tiles[t]);
				}

			if (kongs.Count==4 || flowers.Count==8 || (flowers.Count==7 && MjGameControl.singleFlower))
				ans |= 0x08;										//end-game result!

			return ans;
		}
	}
	//check whether it's possible to meld a discarded tile
	public int MeldableCheck(MjTile tile, bool pongOnly=false)
	{
		if (seat>0)		//cpu pong check method is unique, so separate the flow completely
		{
			if (aiMeldPairs==null)					//null check
				return 0;
			if (reachFace.Contains(tile.face))		//win! exclusive check if draw is win tile
				return 1<<5;
			if (reached==2)									//already reached don't do anything
				return 0;

			if (!pongOnly)							//chow check is by rule so assume it's no optional tile discarded
			{
				for (int i=0;i<aiMeldPairs[2].Count;i++)
				{
					if (aiMeldPairs[2][i][0].face+1 == tile.face)
						return 1<<3;					//begins are last in the chart
				}
				for (int i=0;i<aiMeldPairs[3].Count;i++)
				{
					if (aiMeldPairs[3][i][0].face%9==0)	//special right edge tiles
					{
						if (aiMeldPairs[3][i][0].face+2 == tile.face)			//the chow before
							return 1<<4;
					}
					else if (aiMeldPairs[3][i][0].face-1 == tile.face)		//the chow after
						return 1<<2;
				}
				for (int i=0;i<aiMeldPairs[4].Count;i++)
				{
					if (aiMeldPairs[4][i][0].face+2 == tile.face)	//the chow before
						return 1<<4;
					if (aiMeldPairs[4][i][0].face-1 == tile.face)	//the chow after				
						return 1<<2;
				}
			}
			for (int i=0;i<aiMeldPairs[0].Count;i++)
			{
				if (aiMeldPairs[0][i][0].face == tile.face)	//exact same tiles
					return 1<<0;
			}
			for (int i=0;i<aiMeldPairs[1].Count;i++)
			{
				if (aiMeldPairs[1][i][0].face == tile.face)	//exact same tiles
					return 1<<1;
			}
			return 0;
		}
		else
		{
			if (CheatControl.ChowAll)
				pongOnly = false;								//cheating for ease of gameplay
			int ans = 0;				 
			if (reachFace.Contains(tile.face))							//win! exclusive check if draw is win tile
				ans += 1<<5;
			if (reached==2)												//already reached don't do anything
				return ans;
			
			int idx = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			if (idx>=0)
			{
				if (idx+2<tiles.Length && tiles[idx+2].face==tile.face)	//there's pairs straight
					ans++;
				if (idx+1<tiles.Length && tiles[idx+1].face==tile.face)				//no 4 quad
					ans+=1<<1;
			}

			if (pongOnly)												//no chow condition
				return ans;

			if (!tile.isWind)											//purely association
			{
				// face%9 is the rank within a suit of 9. These limits keep a run inside one suit.
				// Example: face 7 has rank 7 (the 8), so no chow with faces 8 and 9 from the next
				// suit is offered.
				if (tile.face%9<7 && 
				    MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart)>-1 &&	
				    MjStatic.FindIndexOfFace(tiles,tile.face+2,handStart)>-1)	//00x, chi before
					ans+=1<<2;
				if (tile.face%9<8 && tile.face%9>0 && 
				    MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart)>-1 &&
				    MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart)>-1)	//0x0, chi at sides
					ans+=1<<3;
				if (tile.face%9>1 && 
				    MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart)>-1 &&
				    MjStatic.FindIndexOfFace(tiles,tile.face-2,handStart)>-1)	//xx0, chi after
					ans+=1<<4;
			}
			return ans;
		}
	}

	//counterpart with ThrowSilent execute meld tile actions when AI throw win-tile and is called by others
	public Coroutine AiMeld(MjTile tile,int meldType)
	{
		return StartCoroutine(AiMeldSequence(tile,meldType));
	}
	private IEnumerator AiMeldSequence(MjTile tile,int meldType)
	{
		yield return new WaitForSeconds(0.5f);				//player can see other tiles
		yield return StartCoroutine(MeldSequence(tile,meldType));
		yield return StartCoroutine(AiTurnSequence(true));

		//god mode should take precedence
		if (MainHall.godMode==2)	//did we cheat successfully in dual mode?
			RevealHand();
	}

	//execute tile actions to meld tiles
	public void MeldSilent(MjTile tile, int meldType)
	{
		if (meldType == 32)
		{
			Win();
			return;
		}
		MjDiscard.instance.RemoveLast ();
		if (meldType>1)
		{
			tiles[16] = tile;
			poolIdx=16;
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
		}

		int[] set = new int[3];
		// Multiplayer meld codes are bit values that match MeldableCheck's answer bits: 1 kong, 2
		// pong, 4/8/16 chow with the claimed tile low/middle/high. 32 is a win and was handled
		// above.
		switch(meldType)
		{
		case 1:						//got kong!
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = set[0]+2;
			// A kong makes every copy known. A pong subtracts 2, and a chow the two held tiles.
			// The claimed tile itself is not subtracted here.
			MjGameControl.TileLeft[tile.face] = 0;
			kongs.Add(tile);								//register this kong
			kongShow.Add(true);
			break;
		case 2:						//got pong!
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = 16;
			MjGameControl.TileLeft[tile.face]-=2;
			break;
		case 4:						//meld the down tile!
			set[0] = 16;
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+2,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face+2]--;
			break;
		case 8:						//meld the previous tile!
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[1] = 16;
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face-1]-=1;
			break;
		case 16:					//meld the 2nd before!
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-2,handStart);
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[2] = 16;
			MjGameControl.TileLeft[tile.face-2]--;
			MjGameControl.TileLeft[tile.face-1]-=1;
			break;
		}
		Vector3 newpos;
		switch(seat)
		{
		case 0:
			// The offset tightens each newly melded set toward the left, shrinking as more sets
			// exist. Example seat 0: handStart 0 gives -0.22; handStart 3 gives -0.12.
			newpos = (2.2f-handStart/3f)*-0.1f*Vector3.right;
			break;
		case 1:
			newpos = (5f-handStart/3f)*0.1f*Vector3.up;
			break;
		case 2:
			newpos = (5f-handStart/3f)*0.1f*Vector3.right;
			break;
		default:
			newpos = (5f-handStart/3f)*-0.1f*Vector3.up;
			break;
		}
		poolIdx=handStart;
		// Moves the three slots named in set[] into handStart..handStart+2 by swapping. When a
		// swap moves a tile that is still waiting in set[], its index is redirected to where it
		// went. Example: handStart 0, set {16,4,5}. Slot 0 swaps with 16, then slot 1 with 4, then
		// slot 2 with 5. Slot 16 ends up holding the old slot-0 tile as a concealed tile.
		for (int i=handStart;i<handStart+3;i++)			//after max place needed to swap
		{
			if (i==set[i-handStart])							//no cross slot needed. Just move drag
			{
				tilePos[i]+=newpos;
				if (seat==0)
				{
					// For seat 0, the outer tiles of each set are pulled 0.12 toward the middle
					// tile.
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
			else
			{
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				//if swap with previous index that we've moved over
				if (i==set[0])
					set[0] = set[i-handStart];
				if (i==set[1])
					set[1] = set[i-handStart];
				if (i==set[2])
					set[2] = set[i-handStart];
				tilePos[i]+=newpos;
				if (seat==0)
				{
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
		}
		if (meldType==1)								//for kong, add a tile on top to display all set
		{
			// kongPos has to use handStart before the += 3 below, so it points at this set's
			// middle slot.
			kongSprites.Add(KongTile.SetFace(tile.sprite,
			                                 this.transform,
			                                 kongPos(handStart/3)));
		}
		handStart+=3;									//add the hand boundary. now tiles will be displayed as melded set
		SortTile();										//align them to cm
	}

	//animation and game logic
	public Coroutine Meld(MjTile tile, int meldType)	
	{
		//single mode uses local meld types, multi uses the server's
		if (MjGameControl.GameMode!=MjGameControl.UserMode.Net)
			return StartCoroutine(MeldSequence(tile, meldType));
		return StartCoroutine(MeldSequenceMulti(tile, meldType));
	}
	private IEnumerator MeldSequenceMulti(MjTile tile, int meldType)
	{
		if (meldType == 32)
		{
			Win();
			yield break;
		}
		MjDiscard.instance.RemoveLast ();

		// Codes above 1 (pong, chow) use slot 16 for the claimed tile; code 1 (kong) does not.
		if (meldType>1)
		{
			tiles[16] = tile;							//copy target tile to extra slot
			poolIdx=16;
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
		}
		//make it easy to display
		int[] set = new int[3];
		switch(meldType)
		{
		case 1:						//got kong!
			PlayGFX ("kong");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = set[0]+2;
			MjGameControl.TileLeft[tile.face] = 0;
			kongs.Add(tile);								//register this kong
			kongShow.Add(true);
			break;
		case 2:						//got pong!
			PlayGFX ("pong");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = 16;
			MjGameControl.TileLeft[tile.face]-=2;
			break;
		case 4:						//meld the down tile!
			PlayGFX ("chow");
			set[0] = 16;
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+2,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face+2]--;
			break;
		case 8:						//meld the previous tile!
			PlayGFX ("chow");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[1] = 16;
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face-1]-=1;
			break;
		case 16:					//meld the 2nd before!
			PlayGFX ("chow");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-2,handStart);
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[2] = 16;
			MjGameControl.TileLeft[tile.face-2]--;
			MjGameControl.TileLeft[tile.face-1]-=1;
			break;
		}
		Vector3 newpos;
		switch(seat)
		{
		case 0:
			newpos = (2.2f-handStart/3f)*-0.1f*Vector3.right;
			break;
		case 1:
			newpos = (5f-handStart/3f)*0.1f*Vector3.up;
			break;
		case 2:
			newpos = (5f-handStart/3f)*0.1f*Vector3.right;
			break;
		default:
			newpos = (5f-handStart/3f)*-0.1f*Vector3.up;
			break;
		}
		poolIdx=handStart;
		for (int i=handStart;i<handStart+3;i++)			//after max place needed to swap
		{
			if (i==set[i-handStart])							//no cross slot needed. Just move drag
			{
				tilePos[i]+=newpos;
				if (seat==0)
				{
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
			else
			{
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				//if swap with previous index that we've moved over
				if (i==set[0])
					set[0] = set[i-handStart];
				if (i==set[1])
					set[1] = set[i-handStart];
				if (i==set[2])
					set[2] = set[i-handStart];
				tilePos[i]+=newpos;
				if (seat==0)
				{
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
		}
		if (meldType==1)								//for kong, add a tile on top to display all set
		{
			kongSprites.Add(KongTile.SetFace(tile.sprite,
			                                 this.transform,
			                                 kongPos(handStart/3)));
		}
		handStart+=3;									//add the hand boundary. now tiles will be displayed as melded set
		SortTile();										//align them to cm

		MasterAudio.PlaySoundAndForget("tile");			//play sound
		yield return new WaitForSeconds(0.5f);
	}
	private IEnumerator MeldSequence(MjTile tile, int meldType)
	{
		MjDiscard.instance.RemoveLast ();
		// Pong and chow put the claimed tile in slot 16 so set[] can point at it. Kong (code 0)
		// uses the three held tiles and shows the claimed one as a separate kong sprite.
		if (meldType>0)
		{
			tiles[16] = tile;							//copy target tile to extra slot
			poolIdx=16;									//for setting new tile side color
			sprites[16] = StandTile.SetFace(tiles[16].sprite,this.transform,tilePos[16],GetTapTrigger(16));
		}
		//make it easy to display
		int[] set = new int[3];
		// Single-player meld codes are bit positions: 0 kong, 1 pong, 2 chow with the claimed tile
		// lowest, 3 chow with it in the middle, 4 chow with it highest. MeldSilent and
		// MeldSequenceMulti take the server's bit values (1, 2, 4, 8, 16, and 32 for a win)
		// instead. Passing one scheme to the other routine melds the wrong set.
		switch(meldType)
		{
		case 0:						//got kong!
			PlayGFX ("kong");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = set[0]+2;
			MjGameControl.TileLeft[tile.face] = 0;
			kongs.Add(tile);								//register this kong
			kongShow.Add(true);
			break;
		case 1:						//got pong!
			PlayGFX ("pong");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
			set[1] = set[0]+1;
			set[2] = 16;
			// A pong freezes only its own face.
			frozenFace.Add(tile.face);
			MjGameControl.TileLeft[tile.face]-=2;
			break;
		case 2:						//meld the down tile!
			PlayGFX ("chow");
			set[0] = 16;
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+2,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face+2]--;
			frozenFace.Add(tile.face);
			// After a chow the claimed face cannot be thrown next turn, and neither can the face
			// three away at the open end while it stays in the same suit. Example: claim 3 with 4
			// and 5, and both 3 and 6 are frozen. GiveDiscardTurn greys them out; TapTile clears
			// the grey.
			if (tile.face%9<6)
				frozenFace.Add(tile.face+3);
			break;
		case 3:						//meld the previous tile!
			PlayGFX ("chow");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[1] = 16;
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face+1,handStart);
			MjGameControl.TileLeft[tile.face+1]--;
			MjGameControl.TileLeft[tile.face-1]--;
			frozenFace.Add(tile.face);
			break;
		case 4:					//meld the 2nd before!
			PlayGFX ("chow");
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face-2,handStart);
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face-1,handStart);
			set[2] = 16;
			MjGameControl.TileLeft[tile.face-2]--;
			MjGameControl.TileLeft[tile.face-1]--;
			frozenFace.Add(tile.face);
			// Mirror of the low-end chow: claim 6 with 4 and 5, and 6 and 3 are frozen when face%9
			// > 2.
			if (tile.face%9>2)
				frozenFace.Add(tile.face-3);
			break;
		}
		Vector3 newpos;
		switch(seat)
		{
		case 0:
			newpos = (2.2f-handStart/3f)*-0.1f*Vector3.right;
			break;
		case 1:
			newpos = (5f-handStart/3f)*0.1f*Vector3.up;
			break;
		case 2:
			newpos = (5f-handStart/3f)*0.1f*Vector3.right;
			break;
		default:
			newpos = (5f-handStart/3f)*-0.1f*Vector3.up;
			break;
		}
		poolIdx=handStart;
		for (int i=handStart;i<handStart+3;i++)			//after max place needed to swap
		{
			if (i==set[i-handStart])							//no cross slot needed. Just move drag
			{
				tilePos[i]+=newpos;
				if (seat==0)
				{
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
			else
			{
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				//if swap with previous index that we've moved over
				if (i==set[0])
					set[0] = set[i-handStart];
				if (i==set[1])
					set[1] = set[i-handStart];
				if (i==set[2])
					set[2] = set[i-handStart];
				tilePos[i]+=newpos;
				if (seat==0)
				{
					if (i%3==2)
						tilePos[i] += Vector3.right * -0.12f;
					else if (i%3==0)
						tilePos[i] += Vector3.right * 0.12f;
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
			}
		}
		if (meldType==0)								//for kong, add a tile on top to display all set
		{
			kongSprites.Add(KongTile.SetFace(tile.sprite,
			                                 this.transform,
			                                 kongPos(handStart/3)));
		}
		handStart+=3;									//add the hand boundary. now tiles will be displayed as melded set
		SortTile();										//align them to cm

		MasterAudio.PlaySoundAndForget("tile");			//play sound
		// CPU hands skip the draw here; AiMeldSequence runs AiTurnSequence(true), which draws only
		// if slot 16 is empty.
		if (seat>0)
			yield break;
		
		// drawSequence(true) only draws when slot 16 is empty. After a pong or chow, slot 16 holds
		// a displaced hand tile, so only a kong, which leaves slot 16 untouched, gets a
		// replacement here.
		yield return StartCoroutine(drawSequence(true));//get a tile after meld

	}

	//draw kong
	public void DrawKong(int face)
	{
		MasterAudio.PlaySoundAndForget("tile");
		// All four copies are now accounted for, so none are left.
		MjGameControl.TileLeft[face] = 0;
		int idx;
		for (int t=0;t<handStart;t+=3)		//check visible set
		{
			if (tiles[t].face==face)
			{
				idx = MjStatic.FindIndexOfFace(tiles,face,handStart);
				kongs.Add(tiles[idx]);
				kongShow.Add(true);
				kongSprites.Add (KongTile.SetFace
				                 (tiles[idx].sprite, 
				                	this.transform, 
				 					kongPos(t/3)));
				tiles[idx]=(MjTile)0;
				sprites[idx].Release();
				AlignTile();
				SortTile();
				return;
			}
		}

		int[] set = new int[3];
		set[0] = MjStatic.FindIndexOfFace(tiles,face,handStart);		//for concealed kong. find 3 occurences of this tile
		set[1] = MjStatic.FindIndexOfFace(tiles,face,set[0]+1);
		set[2] = MjStatic.FindIndexOfFace(tiles,face,set[1]+1);
		idx = MjStatic.FindIndexOfFace(tiles,face,set[2]+1);			//find the 4th for kong
		Vector3 newpos;
		switch(seat)
		{
		case 0:
			newpos = (2.2f-handStart/3f)*-0.1f*Vector3.right;
			break;
		case 1:
			newpos = (5f-handStart/3f)*0.1f*Vector3.up;
			break;
		case 2:
			newpos = (5f-handStart/3f)*0.1f*Vector3.right;
			break;
		default:
			newpos = (5f-handStart/3f)*-0.1f*Vector3.up;
			break;
		}
		poolIdx=handStart;
		for (int t=handStart;t<handStart+3;t++)			//do the old melding like there won't be a 4th
		{
			if (t==set[t-handStart])
			{
				tilePos[t]+=newpos;
				if (seat==0)
				{
					if (t%3==2)
						tilePos[t] += Vector3.right * -0.12f;
					else if (t%3==0)
						tilePos[t] += Vector3.right * 0.12f;
				}
				sprites[t].Release();
				sprites[t] = DownTile.SetFace(tiles[t].sprite,this.transform,tilePos[t]);
			}
			else
			{
				MjTile tmp = tiles[t];
				tiles[t] = tiles[set[t-handStart]];
				tiles[set[t-handStart]] = tmp;
				//if swap with previous index that we've moved over
				if (t==set[0])
					set[0] = set[t-handStart];
				if (t==set[1])
					set[1] = set[t-handStart];
				if (t==set[2])
					set[2] = set[t-handStart];
				tilePos[t]+=newpos;
				if (seat==0)
				{
					if (t%3==2)
						tilePos[t] += Vector3.right * -0.12f;
					else if (t%3==0)
						tilePos[t] += Vector3.right * 0.12f;
				}
				sprites[t].Release();
				sprites[t] = DownTile.SetFace(tiles[t].sprite,this.transform,tilePos[t]);
			}
		}
		kongs.Add(tiles[idx]);
		kongShow.Add(false);
		// Seat 0 sees its own concealed kong face up; other seats show it hidden.
		if (seat==0)
		{
			kongSprites.Add (KongTile.SetFace
				             (tiles[idx].sprite, 
				              this.transform, 
				              kongPos(handStart/3)));
		}
		else
		{
			kongSprites.Add (KongHideTile.SetFace
				             (tiles[idx].sprite, 
				              this.transform, 
				              kongPos(handStart/3)));
		}
		tiles[idx]=(MjTile)0;
		sprites[idx].Release();
		handStart+=3;

		AlignTile();
		SortTile();
	}
	//need to call before discard so AI won't discard that face
	public Coroutine DrawKong(MjTile tile)
	{
		return StartCoroutine(DrawKongSequence(tile));
	}
	private IEnumerator DrawKongSequence(MjTile tile)
	{
		MasterAudio.PlaySoundAndForget("tile");
		MjGameControl.TileLeft[tile.face] = 0;				//clean up all instances remaining
		int idx;
		bool upgraded = false;								//a visible pong became the kong
		// An exposed pong of this face is upgraded by moving the held fourth copy onto it. A
		// robbed kong ends here without a replacement draw.
		for (int t=0;t<handStart;t+=3)						//check visible set
		{
			if (tiles[t].face==tile.face)
			{
				idx = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
				kongs.Add(tiles[idx]);
				kongShow.Add(true);
				kongSprites.Add (KongTile.SetFace
				                 (tiles[idx].sprite, 
				                	this.transform, 
				 					kongPos(t/3)));
				tiles[idx]=(MjTile)0;
				sprites[idx].Release();
				// A positive result names the seat that wins by robbing. Zero asks seat 0 through
				// the rob-kong prompt and waits while melding lasts. Other values mean nobody
				// robs.
				int robber = MjGameControl.instance.RobKongCheck(tile.face);
				if (robber>0)
				{
					yield return new WaitForSeconds(0.5f);
					// The kong tile goes into discard history invisibly, so the robber's Win,
					// which pulls MjDiscard.LastTile into its empty slot 16, receives it.
					MjDiscard.instance.DiscardInvis(kongs[kongs.Count-1]);					//add the needed discard tile to history
					kongSprites [kongSprites.Count - 1].Release ();
					robKingWin = true;
					MjGameControl.instance.players[robber].Win();
					yield break;
				}
				else if (robber==0)
				{
					MjDiscard.instance.DiscardInvis(kongs[kongs.Count-1]);					//add the needed discard tile to history
					MjGameControl.instance.ShowRobKong ();
					while (MjGameControl.instance.melding)
						yield return null;
					// lastMeld 0 means the rob was declined: the invisible discard is taken back
					// and the upgrade stands. Otherwise the rob went ahead and the kong's top
					// sprite is removed.
					if (MjGameControl.instance.lastMeld==0)
						MjDiscard.instance.RemoveLast ();
					else
					{
						robKingWin = true;
						kongSprites [kongSprites.Count - 1].Release ();
						yield break;
					}
				}
				upgraded = true;
				break;
			}
		}
		
		if (!upgraded)
		{
			int[] set = new int[3];
			set[0] = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);		//for concealed kong. find 3 occurences of this tile
			set[1] = MjStatic.FindIndexOfFace(tiles,tile.face,set[0]+1);
			set[2] = MjStatic.FindIndexOfFace(tiles,tile.face,set[1]+1);
			idx = MjStatic.FindIndexOfFace(tiles,tile.face,set[2]+1);			//find the 4th for kong
			Vector3 newpos;
			switch(seat)
			{
			case 0:
				newpos = (2.2f-handStart/3f)*-0.1f*Vector3.right;
				break;
			case 1:
				newpos = (5f-handStart/3f)*0.1f*Vector3.up;
				break;
			case 2:
				newpos = (5f-handStart/3f)*0.1f*Vector3.right;
				break;
			default:
				newpos = (5f-handStart/3f)*-0.1f*Vector3.up;
				break;
			}
			poolIdx=handStart;
			for (int i=handStart;i<handStart+3;i++)			//do the old melding like there won't be a 4th
			{
				if (i==set[i-handStart])
				{
					tilePos[i]+=newpos;
					if (seat==0)
					{
						if (i%3==2)
							tilePos[i] += Vector3.right * -0.12f;
						else if (i%3==0)
							tilePos[i] += Vector3.right * 0.12f;
					}
					sprites[i].Release();
					sprites[i] = DownTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
				}
				else
				{
					MjTile tmp = tiles[i];
					tiles[i] = tiles[set[i-handStart]];
					tiles[set[i-handStart]] = tmp;
					//if swap with previous index that we've moved over
					if (i==set[0])
						set[0] = set[i-handStart];
					if (i==set[1])
						set[1] = set[i-handStart];
					if (i==set[2])
						set[2] = set[i-handStart];
					tilePos[i]+=newpos;
					if (seat==0)
					{
						if (i%3==2)
							tilePos[i] += Vector3.right * -0.12f;
						else if (i%3==0)
							tilePos[i] += Vector3.right * 0.12f;
					}
					sprites[i].Release();
					sprites[i] = DownTile.SetFace(tiles[i].sprite,this.transform,tilePos[i]);
				}
			}
			kongs.Add(tiles[idx]);
			kongShow.Add(false);
			if (seat==0)
			{
				kongSprites.Add (KongTile.SetFace
					             (tile.sprite, this.transform, kongPos(handStart/3)));
			}
			else
			{
				kongSprites.Add (KongHideTile.SetFace
					             (tile.sprite, this.transform, kongPos(handStart/3)));
			}
			tiles[idx]=(MjTile)0;
			sprites[idx].Release();
			handStart+=3;
		}
		
		AlignTile();
		SortTile();

		// A kong always continues into a new draw, through the AI turn for CPUs.
		if (seat>0)
			yield return AiTurnSequence();
		else
			yield return StartCoroutine(drawSequence(true));
	}

	//display win tile, ask chatbox to prepare winning
	public void Win()
	{
		MjGameControl.instance.cheatButton.SetActive (false);
		MasterAudio.PlaySoundAndForget("tile");
		winThunder.SetActive(false);
		MjGameControl.instance.endGame(wind);					//pop the chat box
		reached = 0;
		poolIdx=handStart;
		for (int t=handStart;t<16;t++)						//reveal the tiles
		{
			sprites[t].Release();
			sprites[t] = WinTile.SetFace(tiles[t].sprite,this.transform,tilePos[t]);
		}
		// An empty slot 16 means the win is on a discard, so the last discard is taken into the
		// hand.
		if ((int)tiles[16]!=0)
			sprites[16].Release();
		else
		{											//win by discard, take the last discard into the hand
			tiles[16]=MjDiscard.LastTile;
			MjDiscard.instance.RemoveLast();
		}
		sprites[16] = PongTile.SetFace(tiles[16].sprite,this.transform,tilePos[16]);
	}
	//pwned!
	public void Lose()
	{
		poolIdx=handStart;
		for (int t=handStart;t<16;t++)						//reveal the tiles
		{
			sprites[t].Release();
			sprites[t] = PongTile.SetFace(tiles[t].sprite,this.transform,tilePos[t]);
		}
		if ((int)tiles[16]!=0)
		{
			// Slot 16 may be filled without a sprite, so the release is guarded.
			if (sprites[16]!=null)
				sprites[16].Release();
			sprites[16] = PongTile.SetFace(tiles[16].sprite,this.transform,tilePos[16]);
		}
	}

	//display and register player gone into reach mode
	public void Reach()
	{
		reachSprite.SetActive(true);
		reached = 1;
		PlayGFX("reach");

		if (wind==0)
		{
			// East reaches on its first turn before any discard (round 0). Other seats reach after
			// east's first discard (round 1). handStart 0 also requires no melds.
			if (handStart==0 && round==0)
				turnOneReach = true;
		}
		else
			if (handStart==0 && round==1)
				turnOneReach = true;

		//lock other tiles from the player
		if (seat==0)
		{
			// Online play builds no ai during draws, so one is built here to know which tiles keep
			// a wait.
			if (MjGameControl.GameMode==MjGameControl.UserMode.Net)
			{
				ai = new MjAI(tiles, handStart, 1, 0);
				ai.Analyze();
			}
			bool found = false;
			for (int t=handStart;t<17;t++)
			{
				if (!ai.callingFace.ContainsKey(tiles[t].face))
				{
					sprites[t].sprite[0].color = Color.grey;
					sprites[t].sprite[1].color = Color.grey;
				}
				else
					found = true;
			}
			// If no tile keeps a wait, everything is un-greyed so the hand is not left fully
			// locked.
			if (!found)
			{
				for (int t=handStart;t<17;t++)
				{
					sprites[t].sprite[0].color = Color.white;
					sprites[t].sprite[1].color = Color.white;
				}
			}
		}
	}

	//calculate points for each applicable rule
	public int[] GetPoints()
	{
		int[] result = new int[6];
		ai = new MjAI(tiles, handStart, 1, 0);
		ai.Analyze();						//natural win, validate win rule

		// Eight flowers, seven flowers, or four kongs count even when the hand is not complete; in
		// that case only that flag is returned.
		if (flowers.Count==8)				//the ultimate flower bonus
		{
			result[4] |= 1<<2;
			if (ai.complete.Count==0)
				return result;
		}
		if (flowers.Count==7)				//lost flower bonus
		{
			result[4] |= 1<<3;
			if (ai.complete.Count==0)
				return result;
		}
		if (kongs.Count==4)					//the ultimate kong
		{
			result[4] |= 1<<1;
			if (ai.complete.Count==0)
				return result;
		}
		// A single waiting face earns this flag.
		if (reachFace.Count==1)
		{
			result[0] |= 1<<5;				//only bonus if have a wait
		}

		//needed for win-by-oneself identification
		int concNum = (handStart/3) - kongShow.Count(x=>(x==false));
		
		//win categories
		if (justDrawn)						//win by oneself
		{
			result[0] |= 1<<19;
			if (afterKong)					//win after drawn kong
				result[0] |= 1<<3;
		}
		// concNum is the number of open sets: melded sets (handStart/3) minus concealed kongs. 0
		// means no open meld; 5 means all five set places were filled by open melds.
		if (concNum==0)				
		{
			result[0] |= 1<<20;				//win by concealed kong
			if (justDrawn)
				result[0] |= 1<<21;			//win by concealed kong by your own hand
			if (wind==0 && round==0)
				result[5] |= 1<<1;			//win by east concealed kong
			if (wind>0 && round==1)
				result[5] |= 1<<2;			//win by xx concealed kong
		}
		if (concNum==5)
		{
			if (justDrawn)
				result[0] |= 1<<4;			//win by self draw 4 toward concealed kong
			else
				result[1] |= 1<<3;			//win by hit 4 toward concealed kong
		}
		if (MjGameControl.isPoolEmpty)
		{
			if (justDrawn)
				result[0] |= 1<<1;			//win by last tile draw, ocean treasure
			else
				result[0] |= 1<<2;			//win by last tile hit, ocean moon catch
		}
		if (robKingWin)
		{
			result[0] |= 1<<22;				//win by rob kong
		}

		// Skipped when either flower-count flag is set. The two groups of four consecutive flower
		// codes each score all four together; otherwise the code at offset wind within the group
		// is the player's own.
		if ((!result[4].HasBit(2)) && (!result[4].HasBit(3)))	//this will cancel the effect of unluck kong
		{
			//monopolize flower give higher base point then others
			if (flowers.Contains((MjTile)0x89) && flowers.Contains((MjTile)0x8A) && flowers.Contains((MjTile)0x8B) && flowers.Contains((MjTile)0x8C))
				result[1] |= 1<<2;
			else if (flowers.Contains((MjTile)(0x89+wind)))						//win by player wind flower!
			{
				// Example: wind 2 sets bit 11 for the first flower group, and bit 15 below for the
				// second.
				result[0] |= 1<<(9+wind);
			}
			if (flowers.Contains((MjTile)0x8D) && flowers.Contains((MjTile)0x8E) && flowers.Contains((MjTile)0x8F) && flowers.Contains((MjTile)0x90))
				result[1] |= 1<<2;
			else if (flowers.Contains((MjTile)(0x8D+wind)))	//win by player wind flower!
			{
				result[0] |= 1<<(13+wind);
			}
		}

		if (turnOneReach)						//bonus for reach on turn 1
		{
			if (wind==0)
				result[4] |= 1<<8;
			else
				result[2] |= 1<<1;
		}

		bool hasPong=false;
		bool hasChow=false;
		int meldCount=0;
		int suitInTiles=0;
		// Indexed by face minus 0x1B, so faces 27..33 map to 0..6. playDiscardTile shows 27..30 as
		// the four winds and 31..33 as the three dragons. Each entry holds the length of that
		// face's set.
		int[] windCount = new int[7];			//count no of wind sets
		for (int i=0;i<handStart;i+=3)
		{				//get number of different suits in winning hand
			// One bit per suit. The later checks read it: 0x08 alone (suit 3 only) is one flag, a
			// single bit is another, and two bits including bit 3 is a suit plus suit 3.
			suitInTiles |= 1<<tiles[i].suit;
			
			// Melded sets keep three slots even for a kong, so an exposed honour set always counts
			// as 3 here.
			if (tiles[i].face==tiles[i+1].face)
			{
				hasPong=true;
				if (tiles[i].isWind)
					windCount[tiles[i].face-0x1B]=3;
			}
			else
				hasChow=true;
		}
		MjAiSet set = ai.GetBestSet(hasPong,hasChow);
		for (int i=0;i<set.Count;i++)
		{
			suitInTiles |= 1<<set[i][0].suit;

			if (set[i][0].isWind)
			{
				windCount[set[i][0].face-0x1B]=set[i].Length;
				if (set[i].Length==3)
				{
					hasPong=true;
					// On a discard win, a set completed by the claimed tile in slot 16 is not
					// counted as concealed.
					if (justDrawn || set[i][0].face!=tiles[16].face)	//exclude winning meld
						meldCount++;
				}
			}
			else
			{
				if (set[i].Length==3)//pong with exclusion
				{
					if (set[i][0].face==set[i][1].face)
					{
						hasPong=true;
						if (justDrawn || set[i][0].face!=tiles[16].face)	//exclude winning meld
							meldCount++;
					}
					else
						hasChow=true;
				}
			}
		}
		if (windCount[4]>2)
			result[0]|=1<<6;
		if (windCount[5]>2)
			result[0]|=1<<7;
		if (windCount[6]>2)
			result[0]|=1<<8;
		if (windCount[MjGameControl.round]>2)			//center wind
			result[0]|=1<<17;
		if (windCount[wind]>2)
			result[0]|=1<<18;
		
		// Concealed kongs also count as concealed sets.
		meldCount+=kongShow.Count(x=>(x==false));
		int windChars = windCount[0]+windCount[1]+windCount[2]+windCount[3];
		int dragonChars = windCount[4]+windCount[5]+windCount[6];

		// With sets counting 3 and a pair 2: 12 means four wind sets, 11 means three sets plus a
		// wind pair.
		if (windChars>11)		//little four wind
			result[5]|=1<<3;
		else if (windChars==11)
			result[4]|=1<<6;
		// 9 means all three dragon sets; 8 means two sets plus a dragon pair.
		if (dragonChars>8)		//little three dragon
			result[4]|=1<<7;
		else if (dragonChars==8)
			result[2]|=1<<3;

		//meld count
		switch(meldCount)
		{
		case 3:
			result[1]|=1<<1;
			break;	
		case 4:
			result[3]|=1<<1;
			break;
		case 5:
			result[4]|=1<<9;
			break;
		}
		//x tile for yaku!
		if (suitInTiles==0x08)
			result[4]|=1<<4;
		else if (suitInTiles.BitCount()==1)
			result[4]|=1<<5;
		else if (suitInTiles.BitCount()==2 && suitInTiles.HasBit(3))
			result[2]|=1<<4;

		//overall winning kind
		if (!hasChow)				//win by all pong
			result[2]|=1<<2;
		else if (!hasPong)			//win by all chow
			result[1]|=1<<4;

		return result;
	}
	#endregion

	#region GFX
	public void PlayGFX(string gfxName)
	{
		// The previous effect is released only if it is still active.
		if (gfx!=null && gfx.gameObject.activeSelf)
			gfx.Release();
		gfx = ObjectPool.instance.GetObj<GFX> (gfxName);
		if (gfx != null)
			gfx.Setup (gfxPos);
		//most gfx come with sound, except these
		if (gfxName!="lose")
			MasterAudio.PlaySoundAndForget (gfxName+MjGameControl.soundID[seat]);
	}
	public void PlayGFXNoSound(string gfxName)
	{
		if (gfx!=null && gfx.gameObject.activeSelf)
			gfx.Release();
		gfx = ObjectPool.instance.GetObj<GFX> (gfxName);
		if (gfx != null)
			gfx.Setup (gfxPos);
	}
	//spy on one player in review mode
	public void Spy(int count = -1)
	{
		List<int> tileNames = new List<int>();
		for (int t=handStart;t<16;t++)
		{
			tileNames.Add((int)tiles[t]);
		}
		//remove some of the tiles
		if (count>-1)
		{
			// A count of -1 reveals every concealed tile; otherwise random tiles are dropped until
			// count remain.
			while (tileNames.Count>count)
				tileNames.RemoveAt(UnityEngine.Random.Range(0,tileNames.Count));
		}
		//register the exposed tiles
		foreach(int t in tileNames)
		{
			if (!exposedTiles.Contains(t))
				exposedTiles.Add(t);
		}
		RevealHand();
	}
	//show what's in player's hand
	private void RevealHand()
	{
		for (int i=handStart;i<16;i++)
		{
			// Visibility is per tile value, so every copy of an exposed value shows. Exposures add
			// up until Clear.
			sprites[i].sprite[0].enabled = exposedTiles.Contains((int)tiles[i]);
			if (seat==1 || seat==3)
				sprites[i].sprite[2].enabled = exposedTiles.Contains((int)tiles[i]);
		}
	}
	#endregion

	#region Route:ConditionChecks
	//execute swap draw tile according to save
	public void SwapDraw()
	{
		tiles[16] = MjGameControl.SwapTile((int)tiles[16]);
		sprites[16].sprite[0].sprite = tiles[16].sprite;
		ai = new MjAI(tiles, handStart, aimode, aggressive);
		ai.Analyze();						//natural win, validate win rule
	}

	//display winning tiles on my hand when cheatd
	public void ShowLosingTiles()
	{
		List<int> ofaces = new List<int>();
		for (int p=1;p<4;p++)
		{
			ofaces.AddRange(MjGameControl.instance.players[p].reachFace);
		}
		for (int i=0;i<17;i++)
		{
			if (ofaces.Contains(tiles[i].face))
			{
				sprites[i].sprite[1].color = yellow;
				sprites[i].sprite[0].color = Color.white;
			}
		}
	}
	#endregion

	#region Template sprites
	private SpriteSet StandTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				return ObjectPool.instance.GetObj<SpriteSet>("stand");
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("standL");
				newTile.sprite[0].enabled = false;
				// This getter has a side effect. For seats 1 and 3 it consumes poolIdx as the draw
				// order and advances it. Callers set poolIdx to the target slot just before use,
				// or the new tile is layered wrongly.
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				newTile.sprite[2].enabled = false;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("standU");
				newTile.sprite[0].enabled = false;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("standR");
				newTile.sprite[0].enabled = false;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				newTile.sprite[2].enabled = false;
				poolIdx++;
				return newTile;
			}
		}
	}
	private SpriteSet PongTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}
	private SpriteSet WinTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}
	private SpriteSet DownTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedown");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
				return newTile;
			}
		}
	}
	private SpriteSet KongTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				// Kong top tiles use 30/31, above every standing tile order (2..18 on seat 1,
				// 6..22 on seat 3).
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			}
		}
	}
	private SpriteSet KongHideTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			}
		}
	}
	private SpriteSet FlowerTile
	{
		get
		{
			switch(seat)
			{
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one*0.65f;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[1].sortingOrder = 2+flowers.Count;
				newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder+1;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[1].sortingOrder = 6-flowers.Count;
				newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder+1;
				return newTile;
			}
		}
	}
	#endregion
}
