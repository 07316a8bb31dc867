// Plays one round with seat 0 on auto and prints what the table shows at the end: against the
// CPU players (args: [seed]), or at the table server (args: net PORT), throwing each draw.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
	static string[] honours = { "E", "S", "W", "N", "C", "F", "P" };

	public static string Name(MjTile t){
		int f = t.face;
		if(f < 0) return "";
		if(f >= 34) return "f" + (f - 33);
		if(f >= 27) return honours[f - 27];
		return (f % 9 + 1) + "msp"[f / 9].ToString();
	}

	public static void Main(string[] args){
		bool net = args.Length > 1 && args[0] == "net";
		if(net){
			MjGameControl.GameMode = MjGameControl.UserMode.Net;
			ZalladexConnection.MultiplayerNetwork.port = int.Parse(args[1]);
		}
		else if(args.Length > 0) UnityEngine.Random.seed = int.Parse(args[0]);
		MjGameControl game = Table.Build();
		game.players[0].auto = true;
		game.transform.parent.gameObject.SetActive(true);
		for(int frame = 0; frame < 20000 && (!game.gameOver || game.resultLabel.text == ""); frame++){
			if(net && game.players[0].discardTurn) game.players[0].TapTile(16);
			Host.Frame(0.1f);
			if(net) System.Threading.Thread.Sleep(1);
		}
		for(int s = 0; s < 4; s++)
			Console.WriteLine(game.names[s] + ": " + string.Join(" ", game.players[s].Hand.Select(Name)).Trim() + " (" + game.players[s].flowerCount + " flowers)");
		Console.WriteLine(game.resultLabel.text);
	}
}
