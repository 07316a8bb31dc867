/*
 * Fills a seat tag with a player name and one of four wind sprites, so wind must be between 0 and
 * 3.
 */
using UnityEngine;

public class MjNameTag : MBehaviour {
	public UISprite windSprite;
	public UILabel nameLabel;
	public UILabel[] otherLabels = new UILabel[0];
	public UISprite[] otherSprites = new UISprite[0];
	static string[] sprites = new string[]{"PICmaj58", "PICmaj59","PICmaj60","PICmaj61"};
	public void Setup(string name, int wind){
		nameLabel.text = name;
		windSprite.spriteName = sprites[wind];
		gameObject.SetActive(true);
	}
	public void Setup(string name, string score, int wind, bool showPic){
		nameLabel.text = name;
		windSprite.spriteName = sprites[wind];
		gameObject.SetActive(true);
		// This overload needs at least one entry in otherLabels and otherSprites.
		otherLabels[0].text = score;
		otherSprites[0].enabled = showPic;
	}
}
