// Stand-in for NGUI 3: the widgets and input that the game's scripts call, with UICamera's
// host calls (Press, Release, Click, Drag) in place of real touches. Nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIRect : MonoBehaviour {
	public Transform cachedTransform { get { return transform; } }
	public virtual float alpha { get; set; }
}

public class UIWidget : UIRect {
	public Color color = Color.white;
	public int depth;
	public int width = 100, height = 100;
	public override float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }
	public void SetDimensions(int w, int h){ width = w; height = h; }
}

public class UISprite : UIWidget {
	public string spriteName;
}

public class UILabel : UIWidget {
	public string text = string.Empty;
}

public class UI2DSprite : UIWidget {
	public Sprite sprite2D;
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

public class UIPanel : UIRect {
	[SerializeField] float mAlpha = 1f;
	public Vector2 clipOffset;
	public Vector4 baseClipRegion;
	public override float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UIProgressBar : MonoBehaviour {
	public float value;
}

public class UIScrollView : MonoBehaviour {
	public delegate void OnDragNotification();
	public OnDragNotification onStoppedMoving;
	public UIProgressBar horizontalScrollBar;
}

public class UIInput : MonoBehaviour {
	[SerializeField] string mValue = string.Empty;
	public bool isSelected;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public string value {
		get { return mValue; }
		set {
			if(mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

// Keeps its lines and shows them in its label, one a line.
public class UITextList : MonoBehaviour {
	public UILabel textLabel;
	List<string> lines = new List<string>();
	public void Clear(){ lines.Clear(); Show(); }
	public void Add(string text){ lines.Add(text); Show(); }
	void Show(){ if(textLabel != null) textLabel.text = string.Join("\n", lines); }
}

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	void OnClick(){ EventDelegate.Execute(onClick); }
}

// Calls a method by name on its target.
[System.Serializable]
public class EventDelegate {
	public MonoBehaviour target;
	public string methodName;
	/// <summary>
	/// The method is always called with no argument; NGUI's EventDelegate can also pass parameters.
	/// </summary>
	public EventDelegate(MonoBehaviour target, string methodName){ this.target = target; this.methodName = methodName; }
	public void Execute(){ if(target != null) Host.Call(target, methodName, null); }
	public static void Execute(List<EventDelegate> list){
		if(list == null) return;
		foreach(EventDelegate d in list.ToArray()) d.Execute();
	}
}

public static class UICamera {
	public static GameObject fallThrough;
	public static Vector2 lastTouchPosition;
	static bool dragged;

	// the host's input: a touch that goes down on a GameObject (null falls through)
	public static void Press(GameObject go){
		dragged = false;
		Target(go)?.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
	}
	public static void Release(GameObject go){
		go = Target(go);
		if(go == null) return;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if(!dragged) go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
	public static void Click(GameObject go){ Press(go); Release(go); }
	public static void Drag(GameObject go, Vector2 delta){
		dragged = true;
		lastTouchPosition += delta;
		Target(go)?.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
	// a disabled collider takes no touch; with no fallThrough nothing does
	static GameObject Target(GameObject go){
		// No raycast is done: the touch goes to the given object itself unless its collider is
		// disabled. NGUI's UICamera instead finds the object under the touch by raycasting.
		Collider col = go == null ? null : go.GetComponent<Collider>();
		return go == null || col != null && !col.enabled ? fallThrough : go;
	}
}

public static class UITooltip {
	public static string shown;
	public static void Show(string text){ shown = text; }
	public static void Hide(){ shown = null; }
}

public static class NGUIText {
	public static string StripSymbols(string text){
		// Only six-digit colours, [-] and the b, i, s and u tags are stripped. NGUI's version also
		// removes other codes such as [sub], [sup] and [url=...].
		return text == null ? null : Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-|/?[bisu])\]", string.Empty);
	}
}
