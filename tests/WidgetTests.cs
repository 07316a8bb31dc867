/*
 * Runs the UI effect components frame by frame and checks their values at set times. It covers
 * fade, slide and bounce entrances, tweens, the animated sprite, the intro scroll, the progress
 * colour, the scroll arrows, aspect-ratio fixing and the widget helper extensions. Each test
 * builds bare objects with Obj and Add, and Host.Run and Host.Frame advance time.
 */
using UnityEngine;
using Xunit;

public class WidgetTests : Scene {
	static T Add<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	[Fact]
	public void FadeInAndSlideInComeInAndDismissOut(){
		GameObject a = Obj("a", null, false), b = Obj("b", null, false), list = Obj("list");
		UISprite w = Add<UISprite>(a);
		FadeIn fade = Add<FadeIn>(a);
		fade.fadeInSpeed = fade.flyInSpeed = 2; fade.flyInOrigin = new Vector3(-100, 0, 0); fade.scrollView = list;
		SlideIn slide = Add<SlideIn>(b);
		slide.flyInSpeed = 2; slide.flyInOrigin = new Vector3(0, 100, 0);
		b.transform.localPosition = new Vector3(5, 5, 0);
		a.SetActive(true); b.SetActive(true);
		// The scroll view stays off while the entrance runs and turns on once it has finished.
		Assert.False(list.activeSelf);
		Host.Run(0.2f);
		Assert.InRange(w.alpha, 0.1f, 0.9f);
		Assert.True(w.transform.localPosition.x < 0);
		Host.Run(1f);
		Assert.Equal(1, w.alpha);
		Assert.Equal(Vector3.zero, w.transform.localPosition);
		Assert.Equal(new Vector3(5, 5, 0), b.transform.localPosition);
		Assert.True(list.activeSelf);
		FadeIn.Dismiss(); SlideIn.Dismiss();
		Host.Run(1f);
		Assert.False(a.activeSelf || b.activeSelf || list.activeSelf);
		// Dismiss deactivates all three objects and leaves b offset by its origin: (5,5) plus
		// (0,100).
		Assert.Equal(new Vector3(5, 105, 0), b.transform.localPosition);
	}

	[Fact]
	public void BounceTweenAndAnimatedSpriteRunByFrames(){
		GameObject go = Obj("go", null, false), list = Obj("list");
		UISprite w = Add<UISprite>(go);
		BounceIn bounce = Add<BounceIn>(go);
		bounce.fadeInSpeed = bounce.BounceInSpeed = 2;
		bounce.BounceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.5f), new Keyframe(1, 1));
		bounce.scrollView = list;
		go.SetActive(true);
		Host.Run(0.25f);
		// The curve peaks at 1.5 at its midpoint, which speed 2 reaches around 0.25 s, so the
		// scale is above 1.2 at that point.
		Assert.True(w.transform.localScale.x > 1.2f);
		Assert.False(list.activeSelf);
		Host.Run(1f);
		Assert.Equal(Vector3.one, w.transform.localScale);
		Assert.True(list.activeSelf);

		TweenSize size = Add<TweenSize>(Obj("size"));
		size.curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 3));
		size.speed = 1; size.baseSize = 2;
		Host.Frame(0.5f);
		Host.Frame(0.5f);
		// 4 is baseSize 2 times 2, the curve's value halfway between its keys of 1 and 3.
		Assert.Equal(4f, size.transform.localScale.x, 3);

		AnimatedSprite anim = Add<AnimatedSprite>(Obj("anim", null, false));
		anim.mySprite = w; anim.start = 1; anim.end = 3; anim.speed = 1;
		anim.gameObject.SetActive(true);
		string seen = w.spriteName;
		for(int i = 0; i < 5; i++){ Host.Frame(1f); seen += w.spriteName; }
		// Frames of 1 s step the sprite through 1, 2, 3 and back through 2, 1, 2: it runs from
		// start to end and then reverses.
		Assert.Equal("123212", seen);
	}

	[Fact]
	public void IntroTextScrollsWaitsFadesAndLoadsTheNextScene(){
		Application.loadedLevel = 0;
		GameObject go = Obj("intro", null, false);
		UILabel label = Add<UILabel>(go);
		IntroTextScroll intro = Add<IntroTextScroll>(go);
		intro.targetPos = new Vector3(0, 100, 0); intro.speed = 0.5f; intro.pressedSpeed = 2; intro.finishWaitTime = 1; intro.fadeSpeed = 2; intro.nextScene = 3;
		go.SetActive(true);
		Host.Run(0.5f);
		float slow = go.transform.localPosition.y;
		UICamera.Press(go);
		Host.Run(0.2f);
		// Holding the press switches to pressedSpeed, which moves the text more than 30 units in
		// 0.2 s.
		Assert.True(go.transform.localPosition.y - slow > 30);
		UICamera.Release(go);
		Host.Run(1f);
		Assert.Equal(100, go.transform.localPosition.y);
		Assert.Equal(1, label.alpha);
		// After finishWaitTime of 1 s at full alpha, the label fades out at fadeSpeed and then
		// scene 3 loads.
		Host.Run(2f);
		Assert.Equal(0, label.alpha);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void ProgressColourAndScrollArrowsFollowTheirValues(){
		GameObject bar = Obj("bar");
		UIProgressBar progress = Add<UIProgressBar>(bar);
		progress.value = 0.5f;
		ProgressBarColor pc = Add<ProgressBarColor>(bar);
		pc.sprite = Add<UISprite>(Obj("fill"));
		pc.gradient = new Gradient{ colorKeys = new[]{ new GradientColorKey(new Color(1, 0, 0), 0), new GradientColorKey(new Color(0, 1, 0), 1) } };
		Host.Frame();
		Assert.Equal(new Color(0.5f, 0.5f, 0), pc.sprite.color);

		UIScrollView view = Add<UIScrollView>(Obj("view"));
		view.horizontalScrollBar = progress;
		progress.value = 0;
		GameObject left = Obj("left"), right = Obj("right", null, false);
		ScrollViewArrows arrows = Add<ScrollViewArrows>(Obj("arrows", null, false));
		arrows.myScrollView = view; arrows.leftArrow = left; arrows.rightArrow = right;
		arrows.gameObject.SetActive(true);
		// At value 0 the left arrow hides and the right one shows; the arrows update again when
		// the view stops moving.
		Assert.False(left.activeSelf);
		Assert.True(right.activeSelf);
		progress.value = 1;
		view.onStoppedMoving();
		Assert.True(left.activeSelf);
		Assert.False(right.activeSelf);
	}

	[Fact]
	public void AspectRatioFixerOfEachType(){
		Screen.width = 768; Screen.height = 1024;
		AspectRatioFixer Fixer(AspectRatioFixer.fixerType type){
			GameObject go = Obj(type.ToString());
			Obj("child", go).transform.localPosition = new Vector3(10, 10, 0);
			AspectRatioFixer f = Add<AspectRatioFixer>(go);
			f.type = type;
			return f;
		}
		UISprite w = Add<UISprite>(Fixer(AspectRatioFixer.fixerType.scaleThis).gameObject);
		AspectRatioFixer all = Fixer(AspectRatioFixer.fixerType.scaleThisAndChildren);
		AspectRatioFixer move = Fixer(AspectRatioFixer.fixerType.repositionChildren);
		AspectRatioFixer both = Fixer(AspectRatioFixer.fixerType.scaleThisAndRepositionChildren);
		UISprite w2 = Add<UISprite>(both.gameObject);
		// The first frame records the 768 by 1024 screen. After the switch to 1280 by 720, each
		// type applies a factor of 4/3 on x: width 100 becomes 133, the scale becomes 4/3, and
		// child x 10 becomes 40/3.
		Host.Frame();
		Screen.width = 1280; Screen.height = 720;
		Assert.Equal(133, w.width);
		Assert.Equal(100, w.height);
		Assert.Equal(new Vector3(4f/3, 1, 1), all.transform.localScale);
		Assert.Equal(new Vector3(40f/3, 10, 0), move.transform.GetChild(0).localPosition);
		Assert.Equal(133, w2.width);
		Assert.Equal(new Vector3(40f/3, 10, 0), both.transform.GetChild(0).localPosition);
	}

	[Fact]
	public void NguiUtilSetsAndAnimatesWidgets(){
		UISprite s = Add<UISprite>(Obj("s"));
		UILabel l = Add<UILabel>(Obj("l"));
		s.SetSprite(new SpriteInfo("gem", 40, 30));
		Assert.Equal(("gem", 40, 30), (s.spriteName, s.width, s.height));
		new UIWidget[]{ s, l }.SetColor(Color.gray);
		Assert.Equal(Color.gray, l.color);
		l.SetText("hi");
		Assert.Equal("hi", l.text);
		l.SetLocalizedText("collect");
		// The key collect resolves to the same text that the trophy rows show on their collect
		// button.
		Assert.Equal("領取", l.text);
		s.FadeOut(2f);
		l.TweenSize(2f, 2f);
		Host.Run(0.25f);
		// FadeOut(2f) is part of the way at 0.25 s and done by 0.75 s, and TweenSize(2f, 2f) has
		// left the width at 200.
		Assert.InRange(s.alpha, 0.3f, 0.7f);
		Host.Run(0.5f);
		Assert.Equal(0, s.alpha);
		Assert.Equal(200, l.width);
		s.FadeIn();
		Host.Run(1.1f);
		Assert.Equal(1, s.alpha);
		l.alpha = 0;
		l.Blink(2, 1);
		Host.Run(0.45f);
		// Blink(2, 1) brings the alpha from 0 to near 1 within 0.45 s and back to 0 by 1.05 s.
		Assert.InRange(l.alpha, 0.8f, 1f);
		Host.Run(0.6f);
		Assert.Equal(0, l.alpha);
	}
}
