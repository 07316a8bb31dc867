/*
 * Load fills the static Trophy array from the server's JSON list, with one TrophyData and one
 * TrophyReward per entry. TrophyPanel shows that array on enable. The template serves as the first
 * row, and further copies are stacked below it under the same parent. Each row is set up with its
 * index, or hidden when it is past the count. CheckinButt shows a reward's quantity, and
 * CheckinTab holds SpriteInfo tables for the currencies and for item codes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrophyReward {
	public int amount;
	public int rewardType;		//0 currency, else an item
	public int rewardEnum;		//the InGameCurrency
	public string item;
}

public class TrophyData {
	public string TrophyName;
	public TrophyReward reward;
	public bool collected;
	public bool achieved;
	public string progress;
}

//the player's trophies, one TrophyButt each
public class TrophyPanel : MBehaviour {
	public static TrophyData[] Trophy = new TrophyData[0];
	public TrophyButt template;
	public float rowHeight = 100f;
	List<TrophyButt> rows = new List<TrophyButt>();

	//the player's trophies as the game server sends them
	public static void Load(SimpleJSON.JSONNode list){
		Trophy = new TrophyData[list.Count];
		for(int i = 0; i < Trophy.Length; i++){
			SimpleJSON.JSONNode t = list[i], r = t["reward"];
			Trophy[i] = new TrophyData(){ TrophyName = t["TrophyName"], achieved = t["achieved"].AsBool, collected = t["collected"].AsBool, progress = t["progress"],
				reward = new TrophyReward(){ amount = r["amount"].AsInt, rewardType = r["rewardType"].AsInt, rewardEnum = r["rewardEnum"].AsInt, item = r["item"] } };
		}
	}

	void OnEnable() {
		if(rows.Count == 0)
			rows.Add(template);
		for(int i = rows.Count; i < Trophy.Length; i++) {
			TrophyButt row = GameObject.Instantiate(template) as TrophyButt;
			row.transform.parent = template.transform.parent;
			row.transform.localScale = template.transform.localScale;
			// Row i sits i times rowHeight below the template, so with the default height row 2 is
			// 200 units down.
			row.transform.localPosition = template.transform.localPosition + Vector3.up * -rowHeight * i;
			rows.Add(row);
		}
		for(int i = 0; i < rows.Count; i++) {
			// Rows are never destroyed, so the list keeps its largest size and hides the rows it
			// does not need.
			rows[i].SetActive(i < Trophy.Length);
			if(i < Trophy.Length)
				rows[i].Setup(i);
		}
	}
}

//a reward's picture and quantity
public class CheckinButt : MonoBehaviour {
	public UILabel qtyLabel;
	public UISprite itemSprite;
	public UISprite tick;
	public string item;

	//a negative quantity leaves the label as it is
	public void Setup(string _item, int qty){
		item = _item;
		if(qty >= 0)
			qtyLabel.text = 'x' + qty.ToString("N0");
	}
}

public class CheckinTab : MonoBehaviour {
	/// <summary>
	/// Both currency tables follow the InGameCurrency numbering: coin 0, gem 1, credit 2.
	/// </summary>
	public static SpriteInfo[] currencySpriteInfo = new SpriteInfo[]{
		new SpriteInfo("Coin", 60, 60), new SpriteInfo("Gem", 60, 56), new SpriteInfo("Credit", 56, 56) };
	public static string[] currencyString = new string[]{ "coin", "gem", "credit" };
	public static Dictionary<string, SpriteInfo> itemSpriteInfo = new Dictionary<string, SpriteInfo>(){
		{"TLE00001", new SpriteInfo("TLE00001", 120, 40)}, {"TLE00002", new SpriteInfo("TLE00002", 120, 40)},
		{"TLE00003", new SpriteInfo("TLE00003", 120, 40)}, {"TLE00004", new SpriteInfo("TLE00004", 120, 40)},
		{"TLE00005", new SpriteInfo("TLE00005", 120, 40)}, {"TLE00006", new SpriteInfo("TLE00006", 120, 40)},
	};
}
