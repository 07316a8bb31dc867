/*
 * Extension helpers for NGUI widgets plus a hidden, persistent runner that animates them. Fade and
 * size tweens are kept in per-widget dictionaries on NguiUtilCoroutine and all advance in its
 * Update, and the running bit mask lets Update return at once when nothing is queued. Tween
 * records come from small static pools: finished ones go back to the pool and Get reuses them.
 * Blink runs as a separate coroutine on the same runner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct SpriteInfo{
	public string spriteName;
	public int width;
	public int height;
	
	public SpriteInfo(string _name, int _width, int _height){
		spriteName = _name;
		width = _width;
		height = _height;
	}
}

public static class NguiUtil {
	/// <summary>
	/// Also enables the sprite, so a hidden sprite shows once it is assigned.
	/// </summary>
	public static void SetSprite(this UISprite sprite, SpriteInfo info){
		sprite.spriteName = info.spriteName;
		sprite.width = info.width;
		sprite.height = info.height;
		
		sprite.enabled = true;
	}
	
	public static void SetColor(this UIWidget widget, Color color){
		widget.color = color;
	}
	
	public static void SetColor(this UIWidget[] widget, Color color){
		for(int i=0; i<widget.Length; i++){
			widget[i].color = color;
		}
	}
	
	public static void SetText(this UILabel label, string text){
		label.text = text;
	}
	
	/// <summary>
	/// A widget not already fading goes from 0 to 1; a fade already in progress continues from its
	/// current value instead (see AddFade).
	/// </summary>
	public static void FadeIn(this UIWidget widget, float speed = 1f, bool ignoreTimeScale = true){
		NguiUtilCoroutine.instance.AddFade(widget, 0f, 1f, speed, ignoreTimeScale);
	}
	public static void FadeOut(this UIWidget widget, float speed = 1f, bool ignoreTimeScale = true){
		NguiUtilCoroutine.instance.AddFade(widget, 1f, 0f, speed, ignoreTimeScale);
	}
	/// <summary>
	/// Runs loop fade-in and fade-out cycles on scaled time, outside fadeList; e.g. speed 2 and
	/// loop 3 take about 3 seconds.
	/// </summary>
	public static void Blink(this UIWidget widget, float speed = 2, int loop = 3)
	{
		NguiUtilCoroutine.instance.StartCoroutine(NguiUtilCoroutine.instance.blink(widget, speed, loop));
	}
	/// <summary>
	/// scale is relative to the widget's first recorded size in oriSize, not its current size, so a
	/// scale of 1 returns it to that size.
	/// </summary>
	public static void TweenSize(this UIWidget widget, float scale, float speed = 1f, bool ignoreTimeScale = true){
		NguiUtilCoroutine.instance.AddSize(widget, scale, speed, ignoreTimeScale);
	}
	
	public static void SetLocalizedText(this UILabel label, string text){
		label.text = TextLocalization.Language.text(text);
	}
}

public class NguiUtilCoroutine : MonoBehaviour{
	private static NguiUtilCoroutine _instance;
	private static bool _init = false;
	
	/// <summary>
	/// Bit mask of active tween kinds: 1 for fades, 2 for sizes.
	/// </summary>
	private int running = 0;
	private class widgetFade{
		private float start;
		private float end;
		
		private bool ignoreTimeScale;
		private float speed;
		
		private float _timer;
		
		public widgetFade(float _start, float _end, float _speed, bool _ignore){
			start = _start;
			end = _end;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		/// <summary>
		/// Free list shared by all fades: Get takes from the front and reinitialises the record,
		/// and Release appends to it.
		/// </summary>
		private static List<widgetFade> pool = new List<widgetFade>();
		
		public static widgetFade Get(float start, float end, float speed, bool ignore)
		{
			if (pool.Count > 0)
			{
				widgetFade result = pool[0];
				result.Reuse(start, end, speed, ignore);
				
				pool.RemoveAt(0);
				
				return result;
			}
			return new widgetFade(start, end, speed, ignore);
		}
		
		public float timer{
			get{
				return _timer;
			}
		}
		public float result{
			get{
				return Mathf.Lerp(start, end, _timer);
			}
		}
		
		public void Reuse(float _start, float _end, float _speed, bool _ignore){
			start = _start;
			end = _end;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		public void Update(){
			_timer += (ignoreTimeScale? Time.unscaledDeltaTime : Time.deltaTime) * speed;
		}
		
		/// <summary>
		/// Retargets mid-tween: the current interpolated value becomes the new start and the timer
		/// restarts, so the value does not jump.
		/// </summary>
		public void Reset(float _end, float _speed, bool _ignore){
			start = result;
			end = _end;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		public void Release(){
			pool.Add(this);
		}
	}
	
	private class widgetSize{
		
		public Vector2 originalSize;
		private Vector2 start;
		private Vector2 end;
		
		private bool ignoreTimeScale;
		private float speed;
		
		private float _timer;
		
		/// <summary>
		/// The first size seen for a widget is stored in oriSize and reused on every later tween;
		/// e.g. a first size of 100x40 and scale 1.5 give an end of 150x60.
		/// </summary>
		public widgetSize(UIWidget widget, float scale, float _speed, bool _ignore){
			if(oriSize.ContainsKey(widget))
				originalSize = oriSize[widget];
			else{
				originalSize = widget.localSize;
				oriSize.Add(widget, originalSize);
			}
			start = widget.localSize;
			end = originalSize * scale;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		private static List<widgetSize> pool = new List<widgetSize>();
		
		public static widgetSize Get(UIWidget widget, float scale, float speed, bool ignore){
			if (pool.Count > 0)
			{
				widgetSize result = pool[0];
				result.Reuse(widget, scale, speed, ignore);
				
				pool.RemoveAt(0);
				
				return result;
			}
			return new widgetSize(widget, scale, speed, ignore);
		}
		
		public float timer{
			get{
				return _timer;
			}
		}
		public Vector2 result{
			get{
				return Vector2.Lerp(start, end, _timer);
			}
		}
		
		public void Reuse(UIWidget widget, float scale, float _speed, bool _ignore){
			if(oriSize.ContainsKey(widget))
				originalSize = oriSize[widget];
			else{
				originalSize = widget.localSize;
				oriSize.Add(widget, originalSize);
			}
			start = widget.localSize;
			end = originalSize * scale;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		public void Update(){
			_timer += (ignoreTimeScale? Time.unscaledDeltaTime : Time.deltaTime) * speed;
		}
		
		public void Reset(float scale, float _speed, bool _ignore){
			start = result;
			end = originalSize * scale;
			
			speed = _speed;
			
			ignoreTimeScale = _ignore;
			_timer = 0;
		}
		
		public void Release(){
			pool.Add(this);
		}
	}
	
	public static Dictionary<UIWidget, Vector2> oriSize = new Dictionary<UIWidget, Vector2>();
	
	private List<UIWidget> toRemove = new List<UIWidget>();
	private Dictionary<UIWidget, widgetFade> fadeList = new Dictionary<UIWidget, widgetFade>(); 
	private Dictionary<UIWidget, widgetSize> sizeList = new Dictionary<UIWidget, widgetSize>(); 
	
	/// <summary>
	/// First access creates a GameObject with this component and marks it DontDestroyOnLoad, so
	/// tweens keep running across scene loads.
	/// </summary>
	public static NguiUtilCoroutine instance{
		get{
			if(!_init){
				_init = true;
				
				GameObject go = new GameObject();
				_instance = go.AddComponent<NguiUtilCoroutine>();
				
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
	
	void Update(){
		if(running == 0) return;
		
		if(fadeList.Count>0){
			// Finished entries are collected in toRemove and deleted after the loop, because
			// removing from a Dictionary while enumerating it throws.
			foreach(KeyValuePair<UIWidget, widgetFade> kv in fadeList){
				kv.Value.Update();
				kv.Key.alpha = kv.Value.result;
				// Mathf.Lerp clamps, so the last step, with timer past 1, lands exactly on end.
				if(kv.Value.timer >= 1){
					kv.Value.Release();
					toRemove.Add(kv.Key);
				}
			}
			if(toRemove.Count>0){
				for(int i=0; i<toRemove.Count; i++){
					fadeList.Remove(toRemove[i]);
				}
				toRemove.Clear();
				if(fadeList.Keys.Count == 0)
					running &= ~1;
			}
		}
		
		if(sizeList.Count>0){
			foreach(KeyValuePair<UIWidget, widgetSize> kv in sizeList){
				kv.Value.Update();
				Vector2 result = kv.Value.result;
				// Dimensions are truncated to int, e.g. 150.7 becomes 150.
				kv.Key.SetDimensions((int)result.x, (int)result.y);
				if(kv.Value.timer >= 1){
					kv.Value.Release();
					toRemove.Add(kv.Key);
				}
			}
			if(toRemove.Count>0){
				for(int i=0; i<toRemove.Count; i++){
					sizeList.Remove(toRemove[i]);
				}
				toRemove.Clear();
				if(sizeList.Keys.Count == 0)
					running &= ~2;
			}
		}
	}
	
	/// <summary>
	/// A widget already fading keeps its record and ignores _start, carrying on from its current
	/// value; a new one gets a pooled record that starts at _start.
	/// </summary>
	public void AddFade(UIWidget widget, float _start, float _end, float _speed, bool _ignore){
		if(fadeList.ContainsKey(widget))
			fadeList[widget].Reset(_end, _speed, _ignore);
		else
			fadeList.Add(widget, widgetFade.Get(_start, _end, _speed, _ignore));
		
		running |= 1;
	}
	
	public void AddSize(UIWidget widget, float scale, float _speed, bool _ignore){
		if(sizeList.ContainsKey(widget))
			sizeList[widget].Reset(scale, _speed, _ignore);
		else
			sizeList.Add(widget, widgetSize.Get(widget, scale, _speed, _ignore));
		
		running |= 2;
	}
	
	public IEnumerator blink(UIWidget widget, float speed, int loop)
	{
		int i = 0;
		while (i < loop)
		{
			//Blink in   
			float timer = 0;
			while(timer < 1){
				timer += Time.deltaTime * speed;
				widget.alpha = Mathf.Lerp(0, 1, timer);
				yield return null;
			}
			
			//Blink out    
			timer = 0;
			while(timer < 1){
				timer += Time.deltaTime * speed;
				widget.alpha = Mathf.Lerp(1, 0, timer);
    			yield return null;
			}
			    
			i++;
		}
	}
}
