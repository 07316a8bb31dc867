/*
 * Renders one achievement row from TrophyPanel.Trophy at a given index and lets the player collect
 * its reward. Setup fills the description, reward icon and quantity, then puts the collect button
 * in one of three states: collected, ready to collect, or showing progress text. Collect sends
 * trophyQuery with the stored name. OnCollect then marks the entry collected locally, credits
 * currency rewards, shows a notice and switches the button to the collected state.
 */
using DarkTonic.MasterAudio;
using TextLocalization;
using UnityEngine;
using ZallaDexLogin;

public class TrophyButt : MBehaviour {
	public CheckinButt rewardSprite;
	public UILabel desLabel;
	public UISprite collectButton;
	public UILabel collectLabel;

	/// <summary>
	/// Kept so the callback updates the same entry that Setup showed.
	/// </summary>
	int idx;
	string trophyName;
	public void Setup(int trophyIdx) {
		idx = trophyIdx;
		trophyName = TrophyPanel.Trophy[trophyIdx].TrophyName;
		desLabel.text = Language.text(TrophyPanel.Trophy[trophyIdx].TrophyName);
		// Amounts under 2 show no quantity; reward type 0 with enum 0 uses the coin formatter,
		// anything else grouped digits, so 1500 becomes x1,500.
		if(TrophyPanel.Trophy[trophyIdx].reward.amount < 2)
			rewardSprite.qtyLabel.text = string.Empty;
		else if(TrophyPanel.Trophy[trophyIdx].reward.rewardType == 0 && TrophyPanel.Trophy[trophyIdx].reward.rewardEnum == 0)
			rewardSprite.qtyLabel.text = 'x' + StringFunction.MjCoinString(TrophyPanel.Trophy[trophyIdx].reward.amount);
		else
			rewardSprite.qtyLabel.text = 'x' + TrophyPanel.Trophy[trophyIdx].reward.amount.ToString("N0");
		// Type 0 takes its sprite and label from CheckinTab's currency tables by rewardEnum; other
		// types look them up by item.
		if(TrophyPanel.Trophy[trophyIdx].reward.rewardType == 0) {
			NguiUtil.SetSprite(rewardSprite.itemSprite, CheckinTab.currencySpriteInfo[TrophyPanel.Trophy[trophyIdx].reward.rewardEnum]);
			rewardSprite.Setup(CheckinTab.currencyString[TrophyPanel.Trophy[trophyIdx].reward.rewardEnum], -1);
		} else {
			NguiUtil.SetSprite(rewardSprite.itemSprite, CheckinTab.itemSpriteInfo[TrophyPanel.Trophy[trophyIdx].reward.item]);
			rewardSprite.Setup(TrophyPanel.Trophy[trophyIdx].reward.item, -1);
		}
		rewardSprite.tick.enabled = TrophyPanel.Trophy[trophyIdx].collected;
		// Collected wins over achieved; only an achieved, uncollected trophy gets the active
		// sprite and a clickable collider.
		if(TrophyPanel.Trophy[trophyIdx].collected) {
			collectLabel.text = Language.text("collected");
			collectButton.spriteName = OFF;
			collectButton.collider.enabled = false;
		}
		else if(TrophyPanel.Trophy[trophyIdx].achieved) {
			collectLabel.text = Language.text("collect");
			collectButton.spriteName = ON;
			collectButton.collider.enabled = true;
		}
		else {
			// Otherwise the label shows the progress text and the button stays disabled.
			collectLabel.text = TrophyPanel.Trophy[trophyIdx].progress;
			collectButton.spriteName = OFF;
			collectButton.collider.enabled = false;
		}
	}

	private static string ON = "ShowBtn_Red";
	private static string OFF = "ShowBtn_Gray";

	public void Collect() {
		Loading.Show();
		GameServer.trophyQuery(trophyName, OnCollect);
	}

	void OnCollect(string error, string message) {
		Loading.Hide();
		if(error != null) return;
		// Marking the local entry lets a later Setup show the collected state.
		TrophyPanel.Trophy[idx].collected = true;
		var _r = TrophyPanel.Trophy[idx].reward;
		MasterAudio.PlaySoundAndForget("Get");
		if(_r.rewardType == 0) {
			// Only currency rewards are credited here; an item reward is only announced.
			MjSave.earnCurrency((InGameCurrency)_r.rewardEnum, _r.amount);
			if(_r.rewardEnum == 0)
				TextEffect.Notice(Language.text("earn") + ' ' + StringFunction.MjCoinString(_r.amount) + ' ' + Language.text(CheckinTab.currencyString[_r.rewardEnum]));
			else
				TextEffect.Notice(Language.text("earn") + ' ' + _r.amount.ToString("N0") + ' ' + Language.text(CheckinTab.currencyString[_r.rewardEnum]));
		} else {
			TextEffect.Notice(Language.text("earn") + " [0000D4]" + Language.text(_r.item));
		}
		// Applies the same button state as Setup's collected branch without re-running Setup.
		rewardSprite.tick.enabled = true;
		collectLabel.text = Language.text("collected");
		collectButton.spriteName = OFF;
		collectButton.collider.enabled = false;
	}
}
