/*
 * Tests the UI button components by driving UICamera's Press, Drag, Release and Click on a Scene
 * base. Obj makes a named object under an optional parent and leaves it inactive when given false,
 * Host runs frames and records opened URLs, and LastSound holds the last sound played. Each fact
 * sets the fields a component reads before any input, then checks sprite colours, active flags,
 * the sound and the component's effect. Objects are often built inactive and activated only after
 * wiring, so enable-time work sees the fields.
 */
using UnityEngine;
using Xunit;

public class ButtonTests : Scene {
	/// <summary>
	/// A press and release with no drag acts like a click: the press greys the sprite, and the
	/// release brings back white, hides the button's parent panel, shows the inactive target and
	/// plays Click.
	/// </summary>
	[Fact]
	public void SwitchPanelClosesParentOpensTargetAndClicks(){
		GameObject panel = Obj("panel"), target = Obj("target", null, false);
		GameObject btn = Obj("btn", panel);
		UISprite sprite = btn.AddComponent<UISprite>();
		btn.AddComponent<ButtonSwitchPanel>().targetPanel = target;

		UICamera.Press(btn);
		Assert.Equal(Color.grey, sprite.color);
		UICamera.Release(btn);
		Assert.Equal(Color.white, sprite.color);
		Assert.False(panel.activeSelf);
		Assert.True(target.activeSelf);
		Assert.Equal("Click", LastSound);
	}

	/// <summary>
	/// A drag between press and release cancels the action, restoring white before the release; a
	/// later Click then runs it.
	/// </summary>
	[Fact]
	public void SwitchPanelDragCancelsAndClosesItselfWhenNotParent(){
		GameObject panel = Obj("panel"), target = Obj("target", null, false);
		GameObject btn = Obj("btn", panel);
		UISprite sprite = btn.AddComponent<UISprite>();
		ButtonSwitchPanel sw = btn.AddComponent<ButtonSwitchPanel>();
		sw.targetPanel = target;
		// With closeParent false, the switch hides the button's own object and the parent panel
		// stays active.
		sw.closeParent = false;

		UICamera.Press(btn);
		UICamera.Drag(btn, new Vector2(5, 0));
		Assert.Equal(Color.white, sprite.color);
		UICamera.Release(btn);
		Assert.True(btn.activeSelf);
		Assert.False(target.activeSelf);
		Assert.Null(LastSound);

		UICamera.Click(btn);
		Assert.False(btn.activeSelf);
		Assert.True(panel.activeSelf);
		Assert.True(target.activeSelf);
	}
}

public class MoreButtonTests : Scene {
	static T Add<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	/// <summary>
	/// ButtonSound plays only on release, not on press. The URL button greys on press and opens its
	/// URL through Host on release. Clicking CloseParentObject hides the panel all three buttons
	/// sit under.
	/// </summary>
	[Fact]
	public void SoundUrlAndCloseParentActOnRelease(){
		GameObject panel = Obj("panel");
		GameObject sound = Obj("sound", panel), url = Obj("url", panel), close = Obj("close", panel);
		Add<ButtonSound>(sound);
		Add<UISprite>(url); Add<ButtonURL>(url).URL = "http://example.com";
		Add<UISprite>(close); Add<CloseParentObject>(close);
		Host.Frame();
		UICamera.Press(sound);
		Assert.Null(LastSound);
		UICamera.Release(sound);
		Assert.Equal("Click", LastSound);
		UICamera.Press(url);
		Assert.Equal(Color.gray, url.GetComponent<UISprite>().color);
		UICamera.Release(url);
		// openedURLs holds exactly one entry, so the press opened nothing and the release opened
		// the URL once.
		Assert.Equal(new[]{ "http://example.com" }, Host.openedURLs);
		UICamera.Click(close);
		Assert.False(panel.activeSelf);
	}

	/// <summary>
	/// The bar rests at y 50 and starts transparent. One click fades and flies it in, the next
	/// fades and flies it out, and FadeInOut disables itself once a move is done.
	/// </summary>
	[Fact]
	public void FadeButtonTogglesTheBarOverFrames(){
		UISprite bar = Add<UISprite>(Obj("bar"));
		bar.transform.localPosition = new Vector3(0, 50, 0);
		FadeInOut fade = Add<FadeInOut>(bar.gameObject);
		fade.fadeInSpeed = fade.flyInSpeed = 2;
		fade.flyInOrigin = new Vector3(0, -100, 0);
		GameObject btn = Obj("btn");
		Add<UISprite>(btn); Add<FadeButton>(btn).fadeBar = fade;
		Host.Frame();
		Assert.Equal(0, bar.alpha);
		UICamera.Click(btn);
		Host.Run(0.2f);
		// The wide 0.1 to 0.9 range only checks that the fade is partway at 0.2 s, not its curve.
		Assert.InRange(bar.alpha, 0.1f, 0.9f);
		Host.Run(1f);
		Assert.Equal(1, bar.alpha);
		Assert.Equal(new Vector3(0, 50, 0), bar.transform.localPosition);
		Assert.False(fade.enabled);
		UICamera.Click(btn);
		Host.Run(1f);
		Assert.Equal(0, bar.alpha);
		// Fade-out ends at y -50, which is the resting 50 shifted by the origin's -100.
		Assert.Equal(new Vector3(0, -50, 0), bar.transform.localPosition);
	}

	/// <summary>
	/// OpenPanelButton closes the last opened panel before opening its own. ba opens a; bb closes
	/// a, opens b and selects the radio so its tab shows; bc with NoClose opens c beside b. The
	/// static Open(d) then closes b, and clicks play Click.
	/// </summary>
	[Fact]
	public void OpenPanelButtonClosesTheLastPanelUnlessNoClose(){
		GameObject a = Obj("a", null, false), b = Obj("b", null, false), c = Obj("c", null, false), d = Obj("d", null, false);
		GameObject tab = Obj("tab", null, false);
		ButtonRadioSwitchPanel radio = Add<ButtonRadioSwitchPanel>(Obj("radio"));
		radio.mySprite = Add<UISprite>(radio.gameObject);
		radio.myTab = tab;
		radio.siblings = new ButtonRadioSwitchPanel[0];
		// The buttons are created inactive, given their targets, then activated together, so
		// anything they do on enable already sees targetPanel, targetTab and NoClose.
		OpenPanelButton ba = Add<OpenPanelButton>(Obj("ba", null, false)), bb = Add<OpenPanelButton>(Obj("bb", null, false)), bc = Add<OpenPanelButton>(Obj("bc", null, false));
		ba.targetPanel = a; bb.targetPanel = b; bb.targetTab = radio; bc.targetPanel = c; bc.NoClose = true;
		foreach(OpenPanelButton x in new[]{ ba, bb, bc }) x.gameObject.SetActive(true);
		UICamera.Click(ba.gameObject);
		UICamera.Click(bb.gameObject);
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf && tab.activeSelf);
		UICamera.Click(bc.gameObject);
		Assert.True(b.activeSelf && c.activeSelf);
		OpenPanelButton.Open(d);
		Assert.False(b.activeSelf);
		Assert.True(d.activeSelf);
		Assert.Equal("Click", LastSound);
	}

	/// <summary>
	/// Both components are added while root is inactive, so activating root is what opens the
	/// sibling, shows the default child and hides the other child.
	/// </summary>
	[Fact]
	public void SiblingAndDefaultPanelsOpenOnEnable(){
		GameObject root = Obj("root", null, false);
		GameObject sibling = Obj("sibling", null, false);
		Add<OpenSiblingPanel>(root).sibling = sibling;
		GameObject other = Obj("other", root), def = Obj("default", root, false);
		Add<DefaultPanelSelect>(root).defaultPanel = def.transform;
		root.SetActive(true);
		Assert.True(sibling.activeSelf);
		Assert.True(def.activeSelf);
		Assert.False(other.activeSelf);
	}

	/// <summary>
	/// Pressing ButtonGeneric halves its sprite colour, turning (1, 0.5, 0.5) into (0.5, 0.25,
	/// 0.25). A drag-cancelled release runs the trigger zero times. A click runs it once, plays the
	/// set sound and restores the starting colour.
	/// </summary>
	[Fact]
	public void GenericButtonRunsSoundDelegatesAndTrigger(){
		GameObject btn = Obj("btn", null, false);
		UISprite sprite = Add<UISprite>(btn);
		sprite.color = new Color(1, 0.5f, 0.5f);
		ButtonGeneric b = Add<ButtonGeneric>(btn);
		GameObject target = Obj("target");
		b.onClick.Add(new EventDelegate(Add<CloseParentObject>(Obj("x", target)), "Start"));
		int triggered = 0;
		b.SetTrigger(() => triggered++);
		b.sound = "Get";
		btn.SetActive(true);
		UICamera.Press(btn);
		Assert.Equal(new Color(0.5f, 0.25f, 0.25f), sprite.color);
		UICamera.Drag(btn, new Vector2(3, 0));
		UICamera.Release(btn);
		Assert.Equal(0, triggered);
		UICamera.Click(btn);
		Assert.Equal(1, triggered);
		Assert.Equal("Get", LastSound);
		Assert.Equal(new Color(1, 0.5f, 0.5f), sprite.color);
		b.SetSprite("ok");
		Assert.Equal("ok", sprite.spriteName);
	}

	/// <summary>
	/// Radio buttons act on press. Pressing a shows tabA and turns siblings off: tabB hides and b's
	/// grey sprite is enabled. The sub-sprite follows a's state. Pressing the Controller c turns a
	/// off and shows child ctrlrIdx, p1, of the RadioSwitchPanels object. With toggle on, c also
	/// disables its own sprite and collider until a sibling's switchOn restores them.
	/// </summary>
	[Fact]
	public void RadioSwitchTurnsSiblingsOffInBothTypes(){
		GameObject tabA = Obj("tabA", null, false), tabB = Obj("tabB");
		GameObject panels = Obj("panels");
		Add<RadioSwitchPanels>(panels);
		GameObject p0 = Obj("p0", panels), p1 = Obj("p1", panels, false);
		ButtonRadioSwitchPanel a = Add<ButtonRadioSwitchPanel>(Obj("a")), b = Add<ButtonRadioSwitchPanel>(Obj("b")), c = Add<ButtonRadioSwitchPanel>(Obj("c"));
		SubRadioSprite sub = Add<SubRadioSprite>(Obj("sub"));
		sub.mySprite = Add<UISprite>(sub.gameObject);
		sub.onSprite = "on"; sub.offSprite = "off";
		foreach(ButtonRadioSwitchPanel x in new[]{ a, b, c }) x.mySprite = Add<UISprite>(x.gameObject);
		a.myTab = tabA; a.activeSprite = "A_on"; a.inactiveSprite = "A_off"; a.siblings = new[]{ b, c }; a.m_SubList = new[]{ sub };
		b.myTab = tabB; b.siblings = new[]{ a, c }; b.grey = Add<UISprite>(Obj("grey"));
		c.type = ButtonRadioSwitchPanel.RadioSwitchType.Controller; c.myTab = panels; c.ctrlrIdx = 1; c.siblings = new[]{ a, b };
		// The BoxCollider gives c.collider something to disable when the toggled Controller is
		// pressed.
		c.toggle = true; Add<BoxCollider>(c.gameObject);
		Host.Frame();
		UICamera.Press(a.gameObject);
		Assert.True(tabA.activeSelf);
		Assert.False(tabB.activeSelf);
		Assert.Equal("A_on", a.mySprite.spriteName);
		Assert.Equal("on", sub.mySprite.spriteName);
		Assert.True(b.grey.enabled);
		UICamera.Press(c.gameObject);
		Assert.False(tabA.activeSelf);
		Assert.Equal("A_off", a.mySprite.spriteName);
		Assert.Equal("off", sub.mySprite.spriteName);
		Assert.True(p1.activeSelf && !p0.activeSelf);
		Assert.False(c.mySprite.enabled || c.collider.enabled);
		b.switchOn();
		Assert.True(tabB.activeSelf);
		Assert.True(c.mySprite.enabled && c.collider.enabled);
	}

	/// <summary>
	/// Create with only a message writes it to description and hides all three currency sprites; No
	/// calls back false and hides the window. With an ItemCost, the message goes to halfDes, the
	/// price is formatted, only that currency's sprite shows, and the callback may be null.
	/// </summary>
	[Fact]
	public void ConfirmationWindowPlainAndPriced(){
		GameObject holder = Obj("holder", null, false);
		ConfirmationWindow w = Add<ConfirmationWindow>(holder);
		w.window = Obj("window", null, false);
		w.description = Add<UILabel>(Obj("d")); w.halfDes = Add<UILabel>(Obj("h")); w.priceLabel = Add<UILabel>(Obj("p"));
		w.gem = Add<UISprite>(Obj("gem")); w.coin = Add<UISprite>(Obj("coin")); w.credit = Add<UISprite>(Obj("credit"));
		// The fields are set while holder is inactive and applied by activating it. The static
		// Create then reaches this instance.
		holder.SetActive(true);
		GameObject yes = Obj("yes"), no = Obj("no");
		Add<UISprite>(yes); Add<ConfirmationButton>(yes).confirm = true;
		Add<UISprite>(no); Add<ConfirmationButton>(no);
		Host.Frame();
		bool? answer = null;
		ConfirmationWindow.Create("離開？", x => answer = x);
		Assert.True(w.window.activeSelf);
		Assert.Equal("離開？", w.description.text);
		Assert.False(w.coin.enabled || w.gem.enabled || w.credit.enabled);
		UICamera.Click(no);
		Assert.False(answer);
		Assert.False(w.window.activeSelf);
		ConfirmationWindow.Create("購買？", new ItemCost(InGameCurrency.coin, 12399), x => answer = x);
		Assert.Equal("購買？", w.halfDes.text);
		// 12399 coins show as 1.23萬. 12399 / 10000 is 1.2399, so the amount is cut to two
		// decimals, not rounded to 1.24.
		Assert.Equal("1.23萬", w.priceLabel.text);
		Assert.True(w.coin.enabled && !w.gem.enabled);
		UICamera.Click(yes);
		Assert.True(answer);
		ConfirmationWindow.Create("購買？", new ItemCost(InGameCurrency.gem, 30), null);
		Assert.Equal("30", w.priceLabel.text);
		Assert.True(w.gem.enabled && !w.coin.enabled);
	}

	/// <summary>
	/// Show and Hide nest: two Shows need two Hides before the label hides. A third Hide does not
	/// push the count below zero, since one Show afterwards shows it again.
	/// </summary>
	[Fact]
	public void LoadingCountsNestedShows(){
		GameObject label = Obj("label", null, false);
		Add<Loading>(Obj("loading")).loadingLabel = label;
		Loading.Show(); Loading.Show();
		Loading.Hide();
		Assert.True(label.activeSelf && Loading.isShowing);
		Loading.Hide(); Loading.Hide();
		Assert.False(label.activeSelf || Loading.isShowing);
		Loading.Show();
		Assert.True(label.activeSelf);
	}
}
