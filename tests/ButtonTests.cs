using UnityEngine;
using Xunit;

public class ButtonTests : Scene {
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

	[Fact]
	public void SwitchPanelDragCancelsAndClosesItselfWhenNotParent(){
		GameObject panel = Obj("panel"), target = Obj("target", null, false);
		GameObject btn = Obj("btn", panel);
		UISprite sprite = btn.AddComponent<UISprite>();
		ButtonSwitchPanel sw = btn.AddComponent<ButtonSwitchPanel>();
		sw.targetPanel = target;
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
