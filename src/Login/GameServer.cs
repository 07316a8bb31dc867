/*
 * Posts forms to the game server over HTTP and copies each successful JSON reply into static state
 * before the caller's callback runs. Each query wrapper builds a WWWForm, Query adds the player's
 * id and name, and Run starts the request as a coroutine on one hidden GameServer object that it
 * creates on first use and keeps across scene loads. The query coroutine hands network errors, and
 * replies carrying an error field, straight to the callback without touching state. Otherwise
 * Apply updates playerInfo, the friend and guild arrays, items, server time and trophies, and only
 * then is the callback called. Most wrappers pass the error as both callback arguments, so success
 * arrives as (null, null) and callers read the static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace ZallaDexLogin {
	public delegate void ServerCallback(string error, string message);

	public enum FriendAction { search, delete, add, confirm, cxlAdd }
	/// <summary>
	/// Each name is sent as the act field through ToString, so renaming a member changes what the
	/// server receives.
	/// </summary>
	public enum GuildAction { list, search, create, join, cxlJoin, memberList, motto, approve, reject, leave, disband, promote, demote, transfer, kick }
	public enum ChatChannel { Guild }

	public class PlayerInfo {
		public int id;
		public int guildID;
		public int guildRole;		//0 applicant, 1 member, 2 officer, 5 master, 99 left
		public DateTime guildTime;	//when the guild state last changed
		public string guildName;
	}

	public class Guild {
		public int guildID;
		public string guildName;
		public string guildMaster;	//nick|title
		public int weekly;
		public int memberCount;
		public int level;
		public string motto;
		public GuildMember[] members = new GuildMember[0];
	}

	public class GuildMember {
		public int id;
		public string nick;
		public int role;
		public int level;
		public int score;
		public DateTime loginTime;
	}

	public class Hero {
		public string type;
	}

	public class Pet {
		public string type;
		public int level;
	}

	public class Friend {
		public int id;
		public string fbid;
		public int friendship;		//0 asked me, 1 not a friend yet, 2 friends
		public Hero hero = new Hero();
		public Pet pet = new Pet();
		public string nick;			//name|title
		public int level;
		public DateTime lastSeen;
	}

	//the game server's client: each query posts a form and updates the state here before the callback
	public class GameServer : MonoBehaviour {
		/// <summary>
		/// Query appends the action name to this, so it must end with a slash: "signin" posts to
		/// address + "signin".
		/// </summary>
		public static string address = "http://127.0.0.1:8080/";	//the server, a setting
		public static string player = "阿明";						//who signs in, a setting

		/// <summary>
		/// Filled by Apply from the player node of a reply; its id stays 0 until then, and that 0
		/// is what Query sends as pid before sign-in.
		/// </summary>
		public static PlayerInfo playerInfo = new PlayerInfo();
		/// <summary>
		/// Stays DateTime.MinValue until a reply carries serverTime; Language.timeSince measures
		/// against it.
		/// </summary>
		public static DateTime ServerTime;
		public static JSONNode ItemList = new JSONClass();
		public static Friend[] FriendList = new Friend[0];
		public static Friend[] InviteList = new Friend[0];
		public static Friend[] FriendSearched = new Friend[0];
		public static Guild[] GuildSearched = new Guild[0];
		public static Guild GuildDetails;

		private static GameServer runner;

		public static void SignIn(ServerCallback cb){
			Query("signin", new WWWForm(), (error, json) => cb(error, error));
		}

		public static void friendQuery(FriendAction action, string arg, ServerCallback cb){
			WWWForm form = new WWWForm();
			form.AddField("act", action.ToString());
			form.AddField("arg", arg);
			Query("friend", form, (error, json) => cb(error, error));
		}

		public static void guildQuery(GuildAction action, ServerCallback cb){
			// Uses the guildID from the last Apply, so it is only meaningful after sign-in; the
			// arg field goes out empty.
			guildQuery(action, playerInfo.guildID, string.Empty, cb);
		}
		public static void guildQuery(GuildAction action, string arg, ServerCallback cb){
			guildQuery(action, playerInfo.guildID, arg, cb);
		}
		public static void guildQuery(GuildAction action, int guildID, ServerCallback cb){
			guildQuery(action, guildID, string.Empty, cb);
		}
		public static void guildQuery(GuildAction action, int guildID, string arg, ServerCallback cb){
			WWWForm form = new WWWForm();
			form.AddField("act", action.ToString());
			form.AddField("guildID", guildID);
			form.AddField("arg", arg);
			Query("guild", form, (error, json) => cb(error, error));
		}
		/// <summary>
		/// Unlike the other overloads this sends memberID and no arg field.
		/// </summary>
		public static void guildQuery(GuildAction action, int guildID, int memberID, ServerCallback cb){
			WWWForm form = new WWWForm();
			form.AddField("act", action.ToString());
			form.AddField("guildID", guildID);
			form.AddField("memberID", memberID);
			Query("guild", form, (error, json) => cb(error, error));
		}

		public static void trophyQuery(string trophy, ServerCallback cb){
			WWWForm form = new WWWForm();
			form.AddField("arg", trophy);
			Query("trophy", form, (error, json) => cb(error, error));
		}

		//message is the new line's chat id
		public static void sendChat(string msg, ChatChannel channel, ServerCallback cb){
			WWWForm form = new WWWForm();
			form.AddField("channel", channel.ToString());
			form.AddField("msg", msg);
			// On error the message is null; on success it is the reply's message field.
			Query("chatsend", form, (error, json) => cb(error, error == null ? (string)json["message"] : null));
		}

		//lines after lastID, newest first in json["array"]
		public static void readChat(Action<string, JSONClass> cb, ChatChannel channel, int lastID = 0){
			WWWForm form = new WWWForm();
			form.AddField("channel", channel.ToString());
			form.AddField("lastID", lastID);
			// On a network failure json is null, so cb gets (error, null); a server error arrives
			// with the whole reply.
			Query("chatread", form, (error, json) => cb(error, json as JSONClass));
		}

		public static void LoadFbProfilePic(string fbid, Action<string, Texture2D> cb){
			// Bypasses Query: a plain GET with the fbid escaped into the URL, no pid or player
			// fields and no Apply.
			Run(loadPic(address + "pic?fbid=" + Uri.EscapeDataString(fbid), cb));
		}

		static IEnumerator loadPic(string url, Action<string, Texture2D> cb){
			WWW www = new WWW(url);
			yield return www;
			cb(www.error, www.error == null ? www.texture : null);
		}

		static void Query(string action, WWWForm form, Action<string, JSONNode> done){
			form.AddField("pid", playerInfo.id);
			form.AddField("player", player);
			Run(query(address + action, form, done));
		}

		static void Run(IEnumerator routine){
			// The runner is made once and kept by DontDestroyOnLoad, so coroutines started from
			// any scene keep running after it unloads.
			if(runner == null){
				GameObject go = new GameObject("GameServer");
				runner = go.AddComponent<GameServer>();
				DontDestroyOnLoad(go);
			}
			runner.StartCoroutine(routine);
		}

		static IEnumerator query(string url, WWWForm form, Action<string, JSONNode> done){
			WWW www = new WWW(url, form);
			yield return www;
			if(www.error != null){
				done(www.error, null);
				yield break;
			}
			JSONNode json = JSONNode.Parse(www.text);
			// A failed action returns before Apply, so the static state is left exactly as it was.
			if(json["error"] != null){
				done((string)json["error"], json);
				yield break;
			}
			// Apply runs before done so the callback already sees the new lists and player values.
			Apply(json);
			done(null, json);
		}

		//takes what the server sent into the state
		static void Apply(JSONNode json){
			JSONNode p = json["player"];
			if(p != null){
				playerInfo.id = p["id"].AsInt;
				playerInfo.guildID = p["guildID"].AsInt;
				playerInfo.guildRole = p["guildRole"].AsInt;
				// DateTime.Parse throws on text it cannot read, which ends the coroutine before
				// done is called.
				playerInfo.guildTime = DateTime.Parse(p["guildTime"]);
				playerInfo.guildName = p["guildName"];
				// Nicks are name|title; only the part before the first bar is kept, so
				// "ab|TLE00002" gives "ab".
				MjSave.instance.playerName = ((string)p["nick"]).Split('|')[0];
				MjSave.instance.level = p["level"].AsInt;
				MjSave.instance.coin = p["coin"].AsInt;
				MjSave.instance.gem = p["gem"].AsInt;
				MjSave.instance.credit = p["credit"].AsInt;
			}
			// Each top-level key is optional: an absent one leaves its static field unchanged,
			// while a present list replaces the whole array.
			if(json["serverTime"] != null) ServerTime = DateTime.Parse(json["serverTime"]);
			if(json["items"] != null) ItemList = json["items"];
			if(json["friends"] != null) FriendList = Friends(json["friends"]);
			if(json["invites"] != null) InviteList = Friends(json["invites"]);
			if(json["searched"] != null) FriendSearched = Friends(json["searched"]);
			if(json["guilds"] != null){
				GuildSearched = new Guild[json["guilds"].Count];
				for(int i=0;i<GuildSearched.Length;i++)
					GuildSearched[i] = ToGuild(json["guilds"][i]);
			}
			if(json["guild"] != null) GuildDetails = ToGuild(json["guild"]);
			if(json["trophies"] != null) TrophyPanel.Load(json["trophies"]);
		}

		static Guild ToGuild(JSONNode g){
			Guild guild = new Guild(){ guildID = g["guildID"].AsInt, guildName = g["guildName"], guildMaster = g["guildMaster"], weekly = g["weekly"].AsInt,
				memberCount = g["memberCount"].AsInt, level = g["level"].AsInt, motto = g["motto"] };
			guild.members = new GuildMember[g["members"].Count];
			for(int i=0;i<guild.members.Length;i++){
				JSONNode m = g["members"][i];
				guild.members[i] = new GuildMember(){ id = m["id"].AsInt, nick = m["nick"], role = m["role"].AsInt, level = m["level"].AsInt,
					score = m["score"].AsInt, loginTime = DateTime.Parse(m["loginTime"]) };
			}
			return guild;
		}

		static Friend[] Friends(JSONNode list){
			// A new array is built each time, so code still holding the old FriendList keeps the
			// old entries.
			Friend[] friends = new Friend[list.Count];
			for(int i=0;i<friends.Length;i++){
				JSONNode f = list[i];
				friends[i] = new Friend(){ id = f["id"].AsInt, fbid = f["fbid"], friendship = f["friendship"].AsInt, nick = f["nick"],
					level = f["level"].AsInt, lastSeen = DateTime.Parse(f["lastSeen"]) };
				// Friend creates hero and pet in its field initializers, so these writes need no
				// null check.
				friends[i].hero.type = f["hero"]["type"];
				friends[i].pet.type = f["pet"]["type"];
				friends[i].pet.level = f["pet"]["level"].AsInt;
			}
			return friends;
		}
	}
}
