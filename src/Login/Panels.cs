using UnityEngine;
using System.Collections.Generic;
using ZallaDexLogin;

public enum FriendPanelType { MyList, Search, Invite, Battle }

//the player's saved state
public class MjSave {
	public static MjSave instance = new MjSave();
	public string playerName;
	public int level;
	public int coin;
	public int gem;
	public int credit;
	public static void earnCurrency(InGameCurrency currency, int amount){
		if(currency == InGameCurrency.coin)
			instance.coin += amount;
		else if(currency == InGameCurrency.gem)
			instance.gem += amount;
		else
			instance.credit += amount;
	}
}

public class MjFriend {
	public static Texture2D DefaultPortrait = new Texture2D(1, 1);
}

public class SendMail : MonoBehaviour {
	public static int sendID;
}

public class ExistFriendPanel : MonoBehaviour {
	public static GameObject SendMail;
}

public class CheckinButt : MonoBehaviour {
	public UILabel qtyLabel;
	public UISprite itemSprite;
	public UISprite tick;
	public void Setup(string item, int qty){}
}

public class CheckinTab : MonoBehaviour {
	public static SpriteInfo[] currencySpriteInfo = new SpriteInfo[0];
	public static string[] currencyString = new string[0];
	public static Dictionary<string, SpriteInfo> itemSpriteInfo = new Dictionary<string, SpriteInfo>();
}

public class TrophyReward {
	public int amount;
	public int rewardType;
	public int rewardEnum;
	public string item;
}

public class TrophyData {
	public string TrophyName;
	public TrophyReward reward;
	public bool collected;
	public bool achieved;
	public string progress;
}

public class TrophyPanel : MonoBehaviour {
	public static TrophyData[] Trophy = new TrophyData[0];

	//the player's trophies as the game server sends them
	public static void Load(SimpleJSON.JSONNode list){
		Trophy = new TrophyData[list.Count];
		for(int i = 0; i < Trophy.Length; i++){
			SimpleJSON.JSONNode t = list[i], r = t["reward"];
			Trophy[i] = new TrophyData(){ TrophyName = t["TrophyName"], achieved = t["achieved"].AsBool, collected = t["collected"].AsBool, progress = t["progress"],
				reward = new TrophyReward(){ amount = r["amount"].AsInt, rewardType = r["rewardType"].AsInt, rewardEnum = r["rewardEnum"].AsInt, item = r["item"] } };
		}
	}
}
