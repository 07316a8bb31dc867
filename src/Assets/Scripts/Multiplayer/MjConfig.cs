using System.Collections.Generic;

//one way a stage deals the player's hand
public class MjCheat
{
	public float percent;				//chance of this case
	public int type = -1;				//banker suit 0-2, 3 any of them, -1 none
	public int typeMin, typeMax;		//how many of the banker suit, max 0 for exactly min
	public int windMin = -1, windMax;	//how many honours, -1 none
	public int pairMin, pairMax;		//how many pairs
}

public class MainHall
{
	public static int activeStage;		//the stage being played
	public static int godMode;			//0 off, 1/2 change tiles at the deal (2 with the cheat button), 3 online
}

public enum CheatDraw { none, character, bamboo, circle, wind, flower }

//the player's cheats for this round
public static class CheatControl
{
	public static bool ShowDanger;		//show the tiles others win on
	public static CheatDraw cheatDraw;	//the suit of the next draw
	public static bool SureWin;			//after reach, the next draw wins
	public static bool ChowAll;			//chow from any seat

	public static void Reset()
	{
		ShowDanger = false;
		cheatDraw = CheatDraw.none;
		SureWin = false;
		ChowAll = false;
	}

	//the cheat panel's buttons
	public static void Danger()
	{
		ShowDanger = true;
		MjGameControl.instance.players[0].ShowLosingTiles();
	}
	public static void DrawSuit(int suit)
	{
		cheatDraw = (CheatDraw)suit;
	}
	public static void WinAfterReach()
	{
		SureWin = true;
	}
	public static void ChowFromAll()
	{
		ChowAll = true;
	}
}

public class MjConfig
{
	public static MjConfig Instance = new MjConfig();

	//CPU skill by stage, the last one for every later stage
	private int[] stageAI = new int[]{0, 0, 0, 1, 1, 1, 1, 1, 1, 1};

	//how each stage deals the player's hand
	private Dictionary<int, List<MjCheat>> stageCheats = new Dictionary<int, List<MjCheat>>(){
		{0, new List<MjCheat>(){
			new MjCheat(){percent = 0.6f, type = 3, typeMin = 6, typeMax = 9, windMin = 0, windMax = 2, pairMin = 1, pairMax = 2},
			new MjCheat(){percent = 0.4f, type = -1, windMin = -1, pairMin = 3, pairMax = 4},
		}},
		{1, new List<MjCheat>(){
			new MjCheat(){percent = 1f, type = 3, typeMin = 5, typeMax = 7, windMin = 2, pairMin = 1, pairMax = 1},
		}},
	};

	//title id -> its back sprite
	public Dictionary<string, string> titleBack = new Dictionary<string, string>(){
		{"TLE00000", "TitleBack_None"},
		{"TLE00001", "TitleBack_Bronze"},
		{"TLE00002", "TitleBack_Bronze"},
		{"TLE00003", "TitleBack_Silver"},
		{"TLE00004", "TitleBack_Silver"},
		{"TLE00005", "TitleBack_Gold"},
		{"TLE00006", "TitleBack_Gold"},
	};

	public int GetAI(int stage)
	{
		return stageAI[System.Math.Min(System.Math.Max(stage, 0), stageAI.Length-1)];
	}

	public List<MjCheat> getCheatByStage(int stage)
	{
		List<MjCheat> cheats;
		if (stageCheats.TryGetValue(stage, out cheats))
			return cheats;
		return new List<MjCheat>();
	}
}
