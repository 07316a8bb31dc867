using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MjGameControl : MBehaviour
{
	public enum UserMode { Single, Net }
	public static MjGameControl instance;
	public static UserMode GameMode = UserMode.Single;
	public static int chain;
	public static int round;
	public static int[] TileLeft = new int[34];
	public static string[] soundID = new string[]{"_a","_b","_c","_d"};
	public static bool singleFlower;
	public static bool isPoolEmpty;

	public MjHand[] players = new MjHand[4];
	public GameObject cheatButton;
	public CountDownLabel waitAction;
	public bool melding;
	public int lastMeld;

	public static MjTile TopTile { get { return (MjTile)0; } }
	public static MjTile BottomTile { get { return (MjTile)0; } }
	public static MjTile ReservedTile { get { return (MjTile)0; } }
	public static MjTile CheatTile(int type){ return (MjTile)0; }
	public static MjTile FindTile(List<MjTile> tiles, out bool paired){ paired = false; return (MjTile)0; }
	public static MjTile BadTile(MjHand hand){ return (MjTile)0; }
	public static MjTile SwapTile(int tile){ return (MjTile)tile; }
	public static void ReserveTile(List<int> faces){}
	public static List<MjTile> SwapTiles(List<MjTile> tiles){ return tiles; }
	public static void playSoundList(List<string> sounds){}

	void Awake(){ instance = this; }
	public void DrawMultiTile(int count){}
	public void EnableGodmode(bool multi){}
	public void FinishCheat(){}
	public void SendThrow(int tile){}
	public void OutOfTile(){}
	public void AddChangeTile(int delta){}
	public int RobKongCheck(int face){ return -1; }
	public void ShowRobKong(){}
	public void endGame(int wind){}
}
