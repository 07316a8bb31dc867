// Stand-in for the game's server (players, guilds, friends, guild chat, trophies, items), kept in
// memory from a JSON file and answered over HTTP on loopback. Not the real server: sign-in takes
// the player's name, and a Facebook picture is a blank 1x1 PNG.
//   dotnet run --project stubs/GameServer -- [data.json] [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub {
	public class Server {
		public JsonObject data;
		DateTime? clock;
		public DateTime now { get { return clock ?? DateTime.Now; } set { clock = value; } }	// the server's clock; a test may fix it
		HttpListener listener;
		public int port;

		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

		public Server(string json){ data = JsonNode.Parse(json).AsObject(); }

		public static void Main(string[] args){
			string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "sample.json");
			Server s = new Server(File.ReadAllText(path));
			s.Start(args.Length > 1 ? int.Parse(args[1]) : 8080);
			Console.WriteLine("game server on http://127.0.0.1:" + s.port + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		// listens on loopback; port 0 picks a free one
		public void Start(int port = 0){
			if(port == 0){
				TcpListener l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				port = ((IPEndPoint)l.LocalEndpoint).Port;
				l.Stop();
			}
			this.port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() => {
				while(listener.IsListening){
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); } catch { return; }
					try { lock(this) Handle(ctx); }
					catch(Exception ex){ Console.Error.WriteLine(ex); try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch(ObjectDisposedException){} }
				}
			}){ IsBackground = true }.Start();
		}

		public void Stop(){ listener.Close(); }

		JsonArray Players { get { return data["players"].AsArray(); } }
		JsonArray Guilds { get { return data["guilds"].AsArray(); } }
		JsonArray Friendships { get { return data["friendships"].AsArray(); } }
		JsonArray Chats { get { return data["chats"].AsArray(); } }
		JsonNode Player(int id){ return Players.FirstOrDefault(p => (int)p["id"] == id); }
		JsonNode Guild(int id){ return Guilds.FirstOrDefault(g => (int)g["guildID"] == id); }
		static string Name(JsonNode p){ return ((string)p["nick"]).Split('|')[0]; }
		IEnumerable<JsonNode> Members(int guildID){ return Players.Where(p => (int)p["guildID"] == guildID && (int)p["guildRole"] < 99); }

		void Handle(HttpListenerContext ctx){
			Dictionary<string, string> f = new Dictionary<string, string>();
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			foreach(string pair in (ctx.Request.Url.Query.TrimStart('?') + "&" + body).Split('&', StringSplitOptions.RemoveEmptyEntries)){
				string[] kv = pair.Split('=');
				f[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			string path = ctx.Request.Url.AbsolutePath.Trim('/');
			byte[] reply;
			if(path == "pic"){
				bool known = Players.Any(p => (string)p["fbid"] != "" && (string)p["fbid"] == f["fbid"]);
				ctx.Response.StatusCode = known ? 200 : 404;
				reply = known ? blankPng : new byte[0];
			}
			else {
				JsonObject res = new JsonObject();
				string error = null;
				try {
					JsonNode me = path == "signin" ? Players.FirstOrDefault(p => Name(p) == f["player"]) : Player(int.Parse(f["pid"]));
					if(me == null) throw new InvalidOperationException("no such player");
					switch(path){
					case "signin": res["trophies"] = me["trophies"].DeepClone(); break;
					case "guild": GuildAction(me, f, res); break;
					case "friend": FriendAction(me, f, res); break;
					case "trophy": Collect(me, f["arg"]); res["items"] = me["items"].DeepClone(); break;
					case "chatread": ReadChat(me, int.Parse(f["lastID"]), res); break;
					case "chatsend": res["message"] = SendChat(me, f["msg"]).ToString(); break;
					default: throw new InvalidOperationException("unknown action " + path);
					}
					if(path != "trophy") PlayerState(me, res);	// the client adds the reward itself
				}
				catch(Exception ex) when(ex is InvalidOperationException || ex is KeyNotFoundException || ex is FormatException){ error = ex.Message; }
				res["error"] = error;
				reply = Encoding.UTF8.GetBytes(res.ToJsonString());
			}
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		}

		void PlayerState(JsonNode me, JsonObject res){
			JsonNode g = Guild((int)me["guildID"]);
			res["player"] = new JsonObject{
				["id"] = (int)me["id"], ["nick"] = (string)me["nick"], ["level"] = (int)me["level"], ["coin"] = (int)me["coin"],
				["gem"] = (int)me["gem"], ["credit"] = (int)me["credit"], ["guildID"] = (int)me["guildID"], ["guildRole"] = (int)me["guildRole"],
				["guildTime"] = (string)me["guildTime"], ["guildName"] = g == null ? "" : (string)g["guildName"] };
			res["serverTime"] = now.ToString("s");
			res["items"] = me["items"].DeepClone();
			int id = (int)me["id"];
			res["friends"] = new JsonArray(Friendships.Where(x => (int)x["to"] == id || (bool)x["accepted"] && (int)x["from"] == id)
				.Select(x => FriendJson((int)x["from"] == id ? (int)x["to"] : (int)x["from"], id)).ToArray());
			res["invites"] = new JsonArray(Friendships.Where(x => (int)x["from"] == id && !(bool)x["accepted"])
				.Select(x => FriendJson((int)x["to"], id)).ToArray());
		}

		JsonNode Friendship(int a, int b){
			return Friendships.FirstOrDefault(x => (int)x["from"] == a && (int)x["to"] == b || (int)x["from"] == b && (int)x["to"] == a);
		}

		// friendship as the viewer sees it: 0 they asked, 1 not friends or asked by the viewer, 2 friends
		JsonNode FriendJson(int id, int viewer){
			JsonNode p = Player(id), fs = Friendship(id, viewer);
			int state = fs == null ? 1 : (bool)fs["accepted"] ? 2 : (int)fs["from"] == id ? 0 : 1;
			return new JsonObject{ ["id"] = id, ["fbid"] = (string)p["fbid"], ["friendship"] = state, ["hero"] = new JsonObject{ ["type"] = (string)p["hero"] },
				["pet"] = p["pet"]?.DeepClone(), ["nick"] = (string)p["nick"], ["level"] = (int)p["level"], ["lastSeen"] = (string)p["lastSeen"] };
		}

		void FriendAction(JsonNode me, Dictionary<string, string> f, JsonObject res){
			int id = (int)me["id"];
			string act = f["act"];
			if(act == "search"){
				res["searched"] = new JsonArray(Players.Where(p => (int)p["id"] != id && Name(p).Contains(f["arg"])).Select(p => FriendJson((int)p["id"], id)).ToArray());
				return;
			}
			int other = int.Parse(f["arg"]);
			if(Player(other) == null) throw new InvalidOperationException("no such player");
			JsonNode fs = Friendship(id, other);
			switch(act){
			case "add":
				if(fs == null) Friendships.Add(new JsonObject{ ["from"] = id, ["to"] = other, ["accepted"] = false });
				else if((int)fs["from"] == other) fs["accepted"] = true;
				break;
			case "confirm":
				if(fs == null || (int)fs["from"] != other) throw new InvalidOperationException("no request");
				fs["accepted"] = true;
				break;
			case "delete":
			case "cxlAdd":
				if(fs == null) throw new InvalidOperationException("not friends");
				Friendships.Remove(fs);
				break;
			}
		}

		JsonObject GuildJson(JsonNode g, bool withMembers){
			int gid = (int)g["guildID"];
			JsonNode master = Members(gid).FirstOrDefault(p => (int)p["guildRole"] == 5);
			JsonObject o = new JsonObject{ ["guildID"] = gid, ["guildName"] = (string)g["guildName"], ["guildMaster"] = master == null ? "" : (string)master["nick"],
				["weekly"] = (int)g["weekly"], ["memberCount"] = Members(gid).Count(p => (int)p["guildRole"] > 0), ["level"] = (int)g["level"], ["motto"] = (string)g["motto"] };
			if(withMembers)
				o["members"] = new JsonArray(Members(gid).Select(p => (JsonNode)new JsonObject{ ["id"] = (int)p["id"], ["nick"] = (string)p["nick"],
					["role"] = (int)p["guildRole"], ["level"] = (int)p["level"], ["score"] = (int)p["score"], ["loginTime"] = (string)p["lastSeen"] }).ToArray());
			return o;
		}

		void GuildAction(JsonNode me, Dictionary<string, string> f, JsonObject res){
			int role = (int)me["guildRole"], gid = (int)me["guildID"];
			bool inGuild = gid > 0 && role > 0 && role < 99;
			JsonNode member = f.ContainsKey("memberID") ? Player(int.Parse(f["memberID"])) : null;
			string arg = f.ContainsKey("arg") ? f["arg"] : "";
			Func<string, Exception> no = msg => new InvalidOperationException(msg);
			switch(f["act"]){
			case "list":
			case "search":
				res["guilds"] = new JsonArray(Guilds.Where(g => ((string)g["guildName"]).Contains(arg)).OrderByDescending(g => (int)g["weekly"]).Select(g => (JsonNode)GuildJson(g, false)).ToArray());
				return;
			case "create":
				if(inGuild) throw no("already in a guild");
				if(Guilds.Any(g => (string)g["guildName"] == arg)) throw no("name taken");
				if((int)me["coin"] < 10000) throw no("cannot afford");
				int newID = Guilds.Max(g => (int)g["guildID"]) + 1;
				Guilds.Add(new JsonObject{ ["guildID"] = newID, ["guildName"] = arg, ["level"] = 1, ["weekly"] = 0, ["motto"] = "" });
				me["coin"] = (int)me["coin"] - 10000;
				Join(me, newID, 5);
				break;
			case "join":
				int target = int.Parse(f["guildID"]);
				if(inGuild || Guild(target) == null) throw no("cannot join");
				if(Members(target).Count(p => (int)p["guildRole"] > 0) >= 36) throw no("guild full");
				Join(me, target, 0);
				break;
			case "cxlJoin":
				if(role != 0) throw no("no application");
				Join(me, 0, 0);
				break;
			case "leave":
				if(!inGuild || role == 5) throw no("cannot leave");
				Join(me, gid, 99);
				break;
			case "disband":
				if(role != 5) throw no("not the master");
				foreach(JsonNode p in Members(gid).ToArray()) Join(p, gid, 99);
				Guilds.Remove(Guild(gid));
				break;
			case "memberList":
				break;
			case "motto":
				if(role != 5) throw no("not the master");
				Guild(gid)["motto"] = arg;
				break;
			default:
				if(member == null || (int)member["guildID"] != gid) throw no("not a member");
				int theirs = (int)member["guildRole"];
				bool mine = member == me;
				switch(f["act"]){
				case "approve": if(theirs != 0 || role < 2) throw no("not allowed"); member["guildRole"] = 1; break;
				case "reject": if(theirs != 0 || role < 2) throw no("not allowed"); Join(member, 0, 0); break;
				case "promote": if(theirs != 1 || role != 5) throw no("not allowed"); member["guildRole"] = 2; break;
				case "demote": if(theirs != 2 || role != 5 && !mine) throw no("not allowed"); member["guildRole"] = 1; break;
				case "transfer": if(theirs != 2 || role != 5) throw no("not allowed"); member["guildRole"] = 5; me["guildRole"] = 2; break;
				case "kick": if(theirs < 1 || theirs >= role || role < 2) throw no("not allowed"); Join(member, gid, 99); break;
				default: throw no("unknown guild action");
				}
				break;
			}
			JsonNode mine2 = Guild((int)me["guildID"]);
			if(mine2 != null) res["guild"] = GuildJson(mine2, true);
		}

		void Join(JsonNode p, int guildID, int role){
			p["guildID"] = guildID;
			p["guildRole"] = role;
			p["guildTime"] = now.ToString("s");
		}

		void Collect(JsonNode me, string name){
			JsonNode t = me["trophies"].AsArray().FirstOrDefault(x => (string)x["TrophyName"] == name);
			if(t == null || !(bool)t["achieved"] || (bool)t["collected"]) throw new InvalidOperationException("cannot collect");
			t["collected"] = true;
			JsonNode r = t["reward"];
			string[] currency = { "coin", "gem", "credit" };
			if((int)r["rewardType"] == 0) me[currency[(int)r["rewardEnum"]]] = (int)me[currency[(int)r["rewardEnum"]]] + (int)r["amount"];
			else me["items"][(string)r["item"]] = (int)r["amount"];
		}

		// the guild's lines after lastID, newest first
		void ReadChat(JsonNode me, int lastID, JsonObject res){
			int gid = (int)me["guildID"];
			res["array"] = new JsonArray(Chats.Where(c => (int)c["guildID"] == gid && (int)c["chatID"] > lastID).Reverse().Select(c => c.DeepClone()).ToArray());
		}

		public int SendChat(JsonNode me, string msg){
			int id = Chats.Count == 0 ? 1 : Chats.Max(c => (int)c["chatID"]) + 1;
			Chats.Add(new JsonObject{ ["chatID"] = id, ["guildID"] = (int)me["guildID"], ["nick"] = (string)me["nick"], ["msg"] = msg });
			return id;
		}
	}
}
