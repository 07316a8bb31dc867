using System.Collections.Generic;

//one way a stage deals the player's hand
public class MjCheat
{
	public float percent;				//chance of this case
	public int type = -1;				//banker suit 0-2, 3 any, -1 none
	public int typeMin, typeMax;		//how many of the banker suit
	public int windMin = -1, windMax;	//how many honours
	public int pairMin, pairMax;		//how many pairs
}

public class MainHall
{
	public static int activeStage;
	public static int godMode;
}

public enum CheatDraw { none, character, bamboo, circle, wind, flower }

public static class CheatControl
{
	public static bool ShowDanger;
	public static CheatDraw cheatDraw;
	public static bool SureWin;
	public static bool ChowAll;
	public static void Reset(){
		ShowDanger = false;
		cheatDraw = CheatDraw.none;
		SureWin = false;
		ChowAll = false;
	}
}

public class MjConfig
{
	public static MjConfig Instance = new MjConfig();
	public Dictionary<string, string> titleBack = new Dictionary<string, string>();
	public int GetAI(int stage){ return 1; }
	public List<MjCheat> getCheatByStage(int stage){ return new List<MjCheat>(); }
}
