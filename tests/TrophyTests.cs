/*
 * Signs in as a player from the sample data and builds the trophy and title panels from wired
 * templates. Tests check each row's reward, label, button sprite and collider against that
 * player's trophies. They also check that collecting pays out on both the client and the server
 * data.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// 阿明's trophies: win10 (20,000 coins) and kong10 (title TLE00003) to collect, win100 under way,
// firstWin collected; the title TLE00001 owned.
public class TrophyTests : ServerScene {
	TrophyButt[] Open(){
		TrophyPanel panel = Obj("trophies", null, false).AddComponent<TrophyPanel>();
		TrophyButt row = Wire(Obj("row", panel.gameObject).AddComponent<TrophyButt>());
		row.rewardSprite = Wire(Obj("reward", row.gameObject).AddComponent<CheckinButt>());
		// The collect button gets a collider so that tests can read whether the panel enables it.
		row.collectButton.gameObject.AddComponent<BoxCollider>();
		panel.template = row;
		panel.gameObject.SetActive(true);
		return Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).GetComponent<TrophyButt>()).ToArray();
	}

	[Fact]
	public void TrophiesShowTheirStateAndRewards(){
		SignIn("阿明");
		TrophyButt[] rows = Open();
		Assert.Equal(4, rows.Length);
		Assert.Equal(("x2萬", "Coin", "領取", "ShowBtn_Red", true, false), (rows[0].rewardSprite.qtyLabel.text, rows[0].rewardSprite.itemSprite.spriteName,
			rows[0].collectLabel.text, rows[0].collectButton.spriteName, rows[0].collectButton.collider.enabled, rows[0].rewardSprite.tick.enabled));
		Assert.Equal(("x5", "Gem", "10/100", "ShowBtn_Gray", false), (rows[1].rewardSprite.qtyLabel.text, rows[1].rewardSprite.itemSprite.spriteName,
			rows[1].collectLabel.text, rows[1].collectButton.spriteName, rows[1].collectButton.collider.enabled));
		Assert.Equal(("", "TLE00003", "coin", "TLE00003"), (rows[2].rewardSprite.qtyLabel.text, rows[2].rewardSprite.itemSprite.spriteName, rows[0].rewardSprite.item, rows[2].rewardSprite.item));
		Assert.Equal(("已領取", true, false), (rows[3].collectLabel.text, rows[3].rewardSprite.tick.enabled, rows[3].collectButton.collider.enabled));
		// Rows sit 100 units apart, going downwards.
		Assert.Equal(-100, rows[1].transform.localPosition.y);
	}

	[Fact]
	public void CollectingPaysTheReward(){
		// A fifth trophy, already achieved and paying 5 gems, is added to the server data before
		// sign-in, so it shows as rows[4].
		server.data["players"][0]["trophies"].AsArray().Add(JsonNode.Parse("{\"TrophyName\": \"gem5\", \"reward\": {\"amount\": 5, \"rewardType\": 0, \"rewardEnum\": 1, \"item\": \"\"}, \"achieved\": true, \"collected\": false, \"progress\": \"\"}"));
		SignIn("阿明");
		TrophyButt[] rows = Open();
		rows[0].Collect();
		Until(() => !Loading.isShowing);
		// The 20,000-coin reward brings both the client's coins and the server's record for player
		// 1 to 70,000.
		Assert.Equal((70000, 70000), (MjSave.instance.coin, (int)Player(1)["coin"]));
		Assert.Equal("獲得 2萬 金幣", notice.text);
		Assert.Equal("Get", LastSound);
		Assert.True(TrophyPanel.Trophy[0].collected && rows[0].rewardSprite.tick.enabled);
		Assert.Equal(("已領取", "ShowBtn_Gray", false), (rows[0].collectLabel.text, rows[0].collectButton.spriteName, rows[0].collectButton.collider.enabled));
		rows[4].Collect();
		Until(() => !Loading.isShowing);
		Assert.Equal((15, "獲得 5 寶石"), (MjSave.instance.gem, notice.text));
		rows[2].Collect();
		Until(() => !Loading.isShowing);
		Assert.Equal("獲得 [0000D4]雀聖", notice.text);
		// The title reward is recorded on the server as one TLE00003 item.
		Assert.Equal(1, (int)Player(1)["items"]["TLE00003"]);

		rows[1].Collect();
		Until(() => !Loading.isShowing);
		// rows[1] is not achieved yet, so collecting it changes nothing.
		Assert.False(TrophyPanel.Trophy[1].collected || rows[1].rewardSprite.tick.enabled);
		Assert.Equal("10/100", rows[1].collectLabel.text);
	}

	[Fact]
	public void TitlesLaidOutGreyedAndNamed(){
		SignIn("阿明");
		TitlePanel panel = Obj("titles", null, false).AddComponent<TitlePanel>();
		panel.template = Wire(Obj("title", panel.gameObject).AddComponent<TitleSprite>());
		panel.gameObject.SetActive(true);
		TitleSprite[] all = Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).GetComponent<TitleSprite>()).ToArray();
		Assert.Equal(new[]{ "TLE00001", "TLE00002", "TLE00003", "TLE00004", "TLE00005", "TLE00006" }, all.Select(t => t.sprite.spriteName));
		// Titles lay out four to a row from x -288 in steps of 192, with rows 70 units apart
		// starting at y 200.
		Assert.Equal(new Vector3(-288 + 192, 200, 0), all[1].transform.localPosition);
		Assert.Equal(new Vector3(-288, 130, 0), all[4].transform.localPosition);
		Assert.Equal(Color.white, all[0].sprite.color);
		// An unowned title is greyed on a bronze back, while the owned all[0] stays white.
		Assert.Equal(("TitleBack_Bronze", Color.gray, Color.gray), (all[1].back.spriteName, all[1].sprite.color, all[1].back.color));
		UICamera.Press(all[1].gameObject);
		Assert.Equal("雀豪", UITooltip.shown);
		// Pressing a title shows its name as a tooltip until the panel closes.
		panel.gameObject.SetActive(false);
		Assert.Null(UITooltip.shown);
		// After rows[2]'s title is collected and the panel reopens, all[2] shows at full colour.
		Open()[2].Collect();
		Until(() => !Loading.isShowing);
		panel.gameObject.SetActive(true);
		Assert.Equal((Color.white, Color.white), (all[2].sprite.color, all[2].back.color));
	}
}
