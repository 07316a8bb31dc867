/*
 * Tests the table UI pieces on the Scene base: countdown, meld button, name tag, tile sprite,
 * emoji bubbles and button. Time moves only through Host.Run and Host.Frame. A drag between press
 * and release cancels each clickable piece's action.
 */
using UnityEngine;
using Xunit;

public class MjUITests : Scene {
	static T Add<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	/// <summary>
	/// Setup shows the start number and counts down one step per second. Reaching 0 calls back
	/// once, and the label hides about 0.3 s later. Shutdown hides it without a callback, and
	/// Execute calls back at once and ends the countdown.
	/// </summary>
	[Fact]
	public void CountDownCallsBackThenHides(){
		CountDownLabel c = Add<CountDownLabel>(Obj("count", null, false));
		UILabel label = Add<UILabel>(c.gameObject);
		int called = 0;
		c.Setup(2, () => called++);
		Assert.Equal("2", label.text);
		// The run is 1.05 s rather than 1 s so it passes the one-second tick whatever the frame
		// step.
		Host.Run(1.05f);
		Assert.Equal("1", label.text);
		Host.Run(1.05f);
		Assert.Equal("0", label.text);
		Assert.Equal(1, called);
		Assert.True(c.gameObject.activeSelf);
		Host.Run(0.3f);
		Assert.False(c.gameObject.activeSelf);

		c.Setup(5, () => called++);
		c.Shutdown();
		Assert.False(c.gameObject.activeSelf);
		c.Setup(5, () => called++);
		c.Execute();
		Assert.Equal(2, called);
		Assert.False(c.gameObject.activeSelf);
		// Six seconds would outlast the 5-second countdown, yet the count stays 2.
		Host.Run(6f);
		Assert.Equal(2, called);

		// With up set, activating alone starts it counting up, showing 2 after 2.1 s.
		c.up = true;
		c.SetActive(true);
		Host.Run(2.1f);
		Assert.Equal("2", label.text);
	}

	/// <summary>
	/// SetupPong puts one sprite on all three faces, and SetupChow puts one sprite per face. A
	/// 4-pixel drag cancels the action, and a click runs it.
	/// </summary>
	[Fact]
	public void MeldButtonShowsFacesAndActsOnAPressNotADrag(){
		MeldButton b = Add<MeldButton>(Obj("meld", null, false));
		Add<UISprite>(b.gameObject);
		for(int i = 0; i < 3; i++) b.faces[i] = Add<UI2DSprite>(Obj("f" + i, b.gameObject));
		int acted = 0;
		b.action = () => acted++;
		Sprite one = new Sprite("1"), two = new Sprite("2"), three = new Sprite("3");
		b.SetupPong(new Vector3(1, 2, 0), one);
		Assert.True(b.gameObject.activeSelf);
		Assert.Equal(new Vector3(1, 2, 0), b.transform.localPosition);
		Assert.All(b.faces, f => Assert.Same(one, f.sprite2D));
		b.SetupChow(Vector3.zero, new[]{ one, two, three });
		Assert.Same(three, b.faces[2].sprite2D);
		Host.Frame();
		UICamera.Press(b.gameObject);
		UICamera.Drag(b.gameObject, new Vector2(4, 0));
		UICamera.Release(b.gameObject);
		Assert.Equal(0, acted);
		UICamera.Click(b.gameObject);
		Assert.Equal(1, acted);
	}

	/// <summary>
	/// The longer Setup also writes the score to otherLabels, and with false last it disables the
	/// picture sprite.
	/// </summary>
	[Fact]
	public void NameTagSetsNameWindScoreAndPicture(){
		MjNameTag tag = Add<MjNameTag>(Obj("tag", null, false));
		tag.windSprite = Add<UISprite>(Obj("wind"));
		tag.nameLabel = Add<UILabel>(Obj("name"));
		tag.Setup("玩家", 2);
		Assert.True(tag.gameObject.activeSelf);
		Assert.Equal(("玩家", "PICmaj60"), (tag.nameLabel.text, tag.windSprite.spriteName));
		tag.otherLabels = new[]{ Add<UILabel>(Obj("score")) };
		tag.otherSprites = new[]{ Add<UISprite>(Obj("pic")) };
		tag.Setup("東城", "1,000", 3, false);
		Assert.Equal(("東城", "PICmaj61", "1,000"), (tag.nameLabel.text, tag.windSprite.spriteName, tag.otherLabels[0].text));
		Assert.False(tag.otherSprites[0].enabled);
	}

	/// <summary>
	/// SetFace parents the tile under hand: local (1,0,0) under a hand at x 10 gives world
	/// (11,0,0), and the scale of 2 survives. Even a (1,1) drag cancels the action.
	/// </summary>
	[Fact]
	public void SpriteSetPlacesItsFaceAndActsOnAPress(){
		GameObject hand = Obj("hand");
		hand.transform.localPosition = new Vector3(10, 0, 0);
		SpriteSet set = Add<SpriteSet>(Obj("tile", null, false));
		set.sprite = new[]{ Add<SpriteRenderer>(Obj("s0", set.gameObject)), Add<SpriteRenderer>(Obj("s1", set.gameObject)) };
		set.transform.localScale = new Vector3(2, 2, 2);
		Sprite face = new Sprite("5m");
		int acted = 0;
		set.SetFace(face, hand.transform, new Vector3(1, 0, 0), () => acted++);
		Assert.True(set.gameObject.activeSelf);
		Assert.Same(face, set.sprite[0].sprite);
		Assert.Equal(new Vector3(11, 0, 0), set.transform.position);
		Assert.Equal(new Vector3(2, 2, 2), set.transform.localScale);
		UICamera.Press(set.gameObject);
		UICamera.Drag(set.gameObject, new Vector2(1, 1));
		UICamera.Release(set.gameObject);
		Assert.Equal(0, acted);
		UICamera.Click(set.gameObject);
		Assert.Equal(1, acted);
	}

	/// <summary>
	/// Builds four inactive text and emoji slots, a linear 0-to-1 scale curve, and a close button
	/// inside a panel.
	/// </summary>
	EmojiControl Emoji(){
		EmojiControl e = Add<EmojiControl>(Obj("emoji"));
		e.emoScale = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		for(int i = 0; i < 4; i++){
			e.chatText[i] = Add<UILabel>(Obj("t" + i, null, false));
			e.chatEmo[i] = Add<UISprite>(Obj("e" + i, null, false));
		}
		GameObject panel = Obj("panel");
		GameObject close = Obj("close", panel);
		Add<UISprite>(close);
		e.closeButton = Add<ButtonSwitchPanel>(close);
		e.closeButton.targetPanel = Obj("open", null, false);
		return e;
	}

	/// <summary>
	/// A T code writes text and an E code sets an emoji sprite. Text stays opaque for 0.5 s, fades
	/// by 1 s and hides by 1.5 s. The emoji scales by the curve, about half size at 0.5 s, then
	/// fades and hides 0.5 s after the text.
	/// </summary>
	[Fact]
	public void EmojiBubblesAppearFadeAndHide(){
		EmojiControl e = Emoji();
		e.ShowMsg(1, "T03");
		e.ShowMsg(2, "E05");
		Assert.Equal("準備聽牌!", e.chatText[1].text);
		Assert.True(e.chatText[1].gameObject.activeSelf);
		Assert.Equal("Alto_Express_5", e.chatEmo[2].spriteName);
		Host.Run(0.5f);
		Assert.Equal(1, e.chatText[1].alpha);
		Assert.InRange(e.chatEmo[2].transform.localScale.x, 0.3f, 0.7f);
		Host.Run(0.5f);
		Assert.True(e.chatText[1].alpha < 1);
		Host.Run(0.5f);
		Assert.False(e.chatText[1].gameObject.activeSelf);
		Assert.True(e.chatEmo[2].alpha < 1);
		Host.Run(0.5f);
		Assert.False(e.chatEmo[2].gameObject.activeSelf);
	}

	/// <summary>
	/// GameMode is static, so Single stays set for later facts unless something resets it. Only the
	/// click closes the emoji panel and opens the close button's target.
	/// </summary>
	[Fact]
	public void EmojiButtonSendsAndClosesThePanelOffline(){
		MjGameControl.GameMode = MjGameControl.UserMode.Single;
		Add<MjGameControl>(Obj("game")).enabled = false;
		EmojiControl e = Emoji();
		EmojiButton b = Add<EmojiButton>(Obj("b"));
		b.msg = "E01";
		UICamera.Press(b.gameObject);
		UICamera.Drag(b.gameObject, new Vector2(2, 2));
		UICamera.Release(b.gameObject);
		Assert.True(e.closeButton.transform.parent.gameObject.activeSelf);
		UICamera.Click(b.gameObject);
		Assert.False(e.closeButton.transform.parent.gameObject.activeSelf);
		Assert.True(e.closeButton.targetPanel.activeSelf);
	}
}
