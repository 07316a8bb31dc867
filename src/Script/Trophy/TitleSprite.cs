/*
 * Displays one title icon with its background, grayed when the player lacks the matching item, and
 * shows its localized text as a tooltip on press.
 */
using ZallaDexLogin;
using UnityEngine;

public class TitleSprite : MBehaviour {
	public UISprite back;
	public UISprite sprite;

	string trophy;
	public void Setup(string _trophy) {
		trophy = _trophy;
		sprite.spriteName = trophy;
		back.spriteName = MjConfig.Instance.titleBack[trophy];
		// Gray marks a title whose key gives null in GameServer.ItemList.
		if(GameServer.ItemList[trophy] == null) {
			sprite.color = Color.gray;
			back.color = Color.gray;
		} else {
			sprite.color = Color.white;
			back.color = Color.white;
		}
	}

	/// <summary>
	/// Only the press-down event shows the tooltip; release does nothing here.
	/// </summary>
	void OnPress(bool pressed) {
		if(pressed)
			UITooltip.Show(TextLocalization.Language.text(trophy));
	}
}
