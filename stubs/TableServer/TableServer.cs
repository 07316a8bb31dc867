// Stand-in for the online table server: seats one client at seat 0 (the dealer) with three seats
// of its own that throw what they draw, deals from a shuffled wall of 144 and sends draws and
// turns, relays throws, claims, swaps and chat, and ends the round on a win or an empty wall.
// Lines of JSON over TCP on loopback.   dotnet run --project stubs/TableServer -- [port] [seed]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace TableServerStub {
	public class TableServer {
		List<int> wall;
		Random rnd;
		public int reserve = 16;				// tiles left when the round ends
		public int port;
		TcpListener listener;
		StreamWriter writer;
		BlockingCollection<JsonNode> inbox = new BlockingCollection<JsonNode>();

		// the wall in dealing order (16 a seat from seat 0, the dealer's 17th, then the draws), or shuffled
		public TableServer(IEnumerable<int> stacked = null, int seed = 0){
			rnd = new Random(seed);
			wall = stacked != null ? stacked.ToList() : Enumerable.Range(1, 144).OrderBy(x => rnd.Next()).ToList();
		}

		public static void Main(string[] args){
			TableServer s = new TableServer(null, args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount);
			s.Start(args.Length > 0 ? int.Parse(args[0]) : 9000);
			Console.WriteLine("table server on 127.0.0.1:" + s.port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int port = 0){
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(() => {
				try { Serve(listener.AcceptTcpClient()); } catch(Exception ex) when(ex is SocketException || ex is IOException || ex is InvalidOperationException){}
			}){ IsBackground = true }.Start();
		}

		public void Stop(){ listener.Stop(); inbox.CompleteAdding(); }

		void Serve(TcpClient client){
			writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)){ AutoFlush = true };
			StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
			new Thread(() => {
				try {
					string line;
					while((line = reader.ReadLine()) != null){
						JsonNode m = JsonNode.Parse(line);
						string evnt = (string)m["evnt"];
						if(evnt == "chat") Send(new JsonObject{ ["evnt"] = "chat", ["seat"] = 0, ["msg"] = (string)m["msg"] });
						else if(evnt == "swap") Swap((string)m["tiles"]);
						else inbox.Add(m);
					}
				}
				catch(IOException){}
				inbox.CompleteAdding();
			}){ IsBackground = true }.Start();
			Play();
			client.Close();
		}

		void Send(JsonObject e){ lock(this) writer.WriteLine(e.ToJsonString()); }

		JsonNode Wait(params string[] kinds){
			JsonNode m;
			do m = inbox.Take(); while(!kinds.Contains((string)m["evnt"]));
			return m;
		}

		static bool Flower(int id){ return id > 136; }

		// a tile from the front, or the back for replacements, and the replacements of its flowers; null when the wall is done
		List<int> Draw(bool back = false){
			List<int> tiles = new List<int>();
			lock(this){
				if(wall.Count <= reserve) return null;
				do {
					tiles.Add(wall[back ? wall.Count-1 : 0]);
					wall.RemoveAt(back ? wall.Count-1 : 0);
					back = true;
				} while(Flower(tiles[tiles.Count-1]) && wall.Count > reserve);
			}
			return tiles;
		}

		static JsonArray Array(IEnumerable<int> ids){ return new JsonArray(ids.Select(x => (JsonNode)x).ToArray()); }

		void Play(){
			Wait("join");
			JsonArray hands = new JsonArray();
			List<int>[] dealt = new List<int>[4];
			for(int s = 0; s < 4; s++){ dealt[s] = wall.Take(16).ToList(); wall.RemoveRange(0, 16); }
			dealt[0].Add(wall[0]); wall.RemoveAt(0);
			for(int s = 0; s < 4; s++){
				List<int> feed = dealt[s].ToList(), last = dealt[s];
				for(int n; (n = last.Count(Flower)) > 0; feed.AddRange(last)){
					last = wall.Skip(wall.Count - n).Reverse().ToList();
					wall.RemoveRange(wall.Count - n, n);
				}
				hands.Add(Array(feed));
			}
			Send(new JsonObject{ ["evnt"] = "deal", ["dealer"] = 0, ["hands"] = hands });
			Wait("ready");
			int turn = 0;
			bool draw = false;								// the dealer starts with 17 tiles
			while(true){
				if(turn == 0){
					if(draw){
						List<int> mine = Draw();
						if(mine == null) break;
						Send(new JsonObject{ ["evnt"] = "draw", ["seat"] = 0, ["tiles"] = Array(mine) });
					}
					Send(new JsonObject{ ["evnt"] = "turn", ["seat"] = 0 });
					int thrown = int.Parse((string)Wait("throw")["tile"]);
					Send(new JsonObject{ ["evnt"] = "throw", ["seat"] = 0, ["tile"] = thrown });
					turn = 1;
					draw = true;
					continue;
				}
				List<int> tiles = Draw();
				if(tiles == null) break;
				Send(new JsonObject{ ["evnt"] = "draw", ["seat"] = turn, ["tiles"] = Array(tiles) });
				int tile = tiles[tiles.Count-1];
				Send(new JsonObject{ ["evnt"] = "throw", ["seat"] = turn, ["tile"] = tile });
				JsonNode reply = Wait("pass", "meld");
				turn = (turn+1)%4;
				if((string)reply["evnt"] == "pass") continue;
				int type = int.Parse((string)reply["type"]);
				Send(new JsonObject{ ["evnt"] = "meld", ["seat"] = 0, ["type"] = type, ["tile"] = tile });
				if(type == 32){
					Send(new JsonObject{ ["evnt"] = "end", ["winner"] = 0 });
					return;
				}
				turn = 0;
				draw = type == 1;
				if(draw){								// a kong's replacement comes from the back
					List<int> more = Draw(true);
					if(more == null) break;
					Send(new JsonObject{ ["evnt"] = "draw", ["seat"] = 0, ["tiles"] = Array(more) });
					draw = false;
				}
			}
			Send(new JsonObject{ ["evnt"] = "end", ["winner"] = -1 });
		}

		// new tiles from the front for the picked ones, which go back into the wall
		void Swap(string picked){
			int[] old = picked.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
			List<int> fresh = new List<int>();
			lock(this){
				foreach(int id in old){
					fresh.Add(wall[0]);
					wall.RemoveAt(0);
					wall.Insert(rnd.Next(wall.Count - reserve), id);
				}
			}
			Send(new JsonObject{ ["evnt"] = "swap", ["old"] = Array(old), ["new"] = Array(fresh) });
		}
	}
}
