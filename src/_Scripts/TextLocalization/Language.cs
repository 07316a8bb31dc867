/*
 * Looks up fixed zh-TW texts by key and formats how long ago a time was, measured against the game
 * server's clock.
 */
using System;
using System.Collections.Generic;

namespace TextLocalization {
	public static class Language {
		static Dictionary<string, string> zhTW = new Dictionary<string, string>(){
			{"guildChatGreet", "歡迎來到公會聊天室!"},
			{"cannotAfford", "金幣不足"},
			{"lastLogin", "上次登入: "},
			{"daysAgo", "天前"},
			{"hoursAgo", "小時前"},
			{"minutesAgo", "分鐘前"},
			{"lessMinutes", "剛剛"},
			{"askDeleteFriend", "確定刪除這位好友？"},
			{"collect", "領取"},
			{"collected", "已領取"},
			{"earn", "獲得"},
			{"coin", "金幣"},
			{"gem", "寶石"},
			{"credit", "點數"},
			{"TLE00000", "無稱號"},
			{"TLE00001", "雀士"},
			{"TLE00002", "雀豪"},
			{"TLE00003", "雀聖"},
			{"TLE00004", "雀王"},
			{"TLE00005", "雀神"},
			{"TLE00006", "雀帝"},
			{"pet01", "招財貓"},
			{"pet01des", "每局多得金幣"},
		};

		//the zh-TW text of a key; an unknown key reads as itself
		public static string text(string key){
			string value;
			// A null key skips the lookup and is returned as null.
			if(key != null && zhTW.TryGetValue(key, out value))
				return value;
			return key;
		}

		//how long ago, by the server's clock
		public static string timeSince(DateTime time){
			// Before any reply sets ServerTime it is DateTime.MinValue, so diff is negative and
			// the result is the lessMinutes text.
			TimeSpan diff = ZallaDexLogin.GameServer.ServerTime - time;
			// Counts are truncated by the int cast: a gap of 2.5 hours fails the days test and
			// gives 2 followed by the hoursAgo text.
			if(diff.TotalDays >= 1)
				return (int)diff.TotalDays + text("daysAgo");
			if(diff.TotalHours >= 1)
				return (int)diff.TotalHours + text("hoursAgo");
			if(diff.TotalMinutes >= 1)
				return (int)diff.TotalMinutes + text("minutesAgo");
			return text("lessMinutes");
		}
	}
}
