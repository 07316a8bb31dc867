using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZallaDexLogin {
	public delegate void ServerCallback(string error, string message);

	public enum FriendAction { search, delete, add, confirm, cxlAdd }
	public enum GuildAction { list, search, create, join, cxlJoin, memberList, motto, approve, reject, leave, disband, promote, demote, transfer, kick }
	public enum ChatChannel { Guild }

	public class PlayerInfo {
		public int id;
		public int guildID;
		public int guildRole;
		public DateTime guildTime;
		public string guildName;
	}

	public class Guild {
		public int guildID;
		public string guildName;
		public string guildMaster;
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

	public class Friend {
		public int id;
		public string fbid;
		public int friendship;
		public Hero hero = new Hero();
		public string nick;
		public int level;
		public DateTime lastSeen;
	}

	public static class GameServer {
		public static PlayerInfo playerInfo = new PlayerInfo();
		public static DateTime ServerTime;
		public static SimpleJSON.JSONNode ItemList = new SimpleJSON.JSONClass();
		public static Friend[] FriendList = new Friend[0];
		public static Friend[] InviteList = new Friend[0];
		public static Friend[] FriendSearched = new Friend[0];
		public static Guild[] GuildSearched = new Guild[0];
		public static Guild GuildDetails;

		public static void friendQuery(FriendAction action, string arg, ServerCallback cb){}
		public static void guildQuery(GuildAction action, ServerCallback cb){}
		public static void guildQuery(GuildAction action, string arg, ServerCallback cb){}
		public static void guildQuery(GuildAction action, int guildID, ServerCallback cb){}
		public static void guildQuery(GuildAction action, int guildID, string arg, ServerCallback cb){}
		public static void guildQuery(GuildAction action, int guildID, int memberID, ServerCallback cb){}
		public static void trophyQuery(string trophy, ServerCallback cb){}
		public static void sendChat(string msg, ChatChannel channel, ServerCallback cb){}
		public static void readChat(Action<string, SimpleJSON.JSONClass> cb, ChatChannel channel, int lastID = 0){}
		public static void LoadFbProfilePic(string fbid, Action<string, Texture2D> cb){}
	}
}
