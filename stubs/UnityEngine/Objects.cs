// Stand-in for Unity's scene objects (UnityEngine): GameObjects, components, transforms,
// colliders, renderers, camera and physics, run by the Host's frames. Not Unity: only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type){ this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public class Object {
		string mName;
		public virtual string name { get { return mName; } set { mName = value; } }
		public static Object Instantiate(Object original){ return Host.Clone(original); }
		public static void DontDestroyOnLoad(Object target){ Host.persistent.Add(target is Component ? ((Component)target).gameObject : (GameObject)target); }
		public override string ToString(){ return name; }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool mActive = true;
		Transform mTransform;
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name){
			this.name = name;
			mTransform = new Transform();
			mTransform.go = this;
			components.Add(mTransform);
			Host.objects.Add(this);
		}
		public Transform transform { get { return mTransform; } }
		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy { get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value){
			if(mActive == value) return;
			mActive = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type){
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if(GetComponent(req.type) == null) AddComponent(req.type);
			Component c = (Component)Activator.CreateInstance(type);
			Host.Attach(this, c);
			Host.Refresh(this);
			return c;
		}
		public T GetComponent<T>(){
			foreach(Component c in components)
				if(c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type){
			foreach(Component c in components)
				if(type.IsInstanceOfType(c)) return c;
			return null;
		}
		public void SendMessage(string methodName){ SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options){ SendMessage(methodName, null, options); }
		/// <summary>
		/// The options argument is ignored, so a message that no component answers passes silently
		/// even under RequireReceiver, where Unity reports an error.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver){
			if(!activeInHierarchy) return;
			foreach(Component c in components.ToArray())
				if(c is MonoBehaviour) Host.Call(c, methodName, value);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public override string name { get { return go.name; } set { go.name = value; } }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public T GetComponent<T>(){ return go.GetComponent<T>(); }
		public Component GetComponent(Type type){ return go.GetComponent(type); }
		public void SendMessage(string methodName, SendMessageOptions options){ go.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver){ go.SendMessage(methodName, value, options); }
	}

	// World position is the parents' positions added up; rotation is a turn about the up axis.
	public class Transform : Component {
		internal Transform mParent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public float yaw;

		public Vector3 position {
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}
		public Transform parent {
			get { return mParent; }
			set {
				Vector3 world = position;
				if(mParent != null) mParent.children.Remove(this);
				mParent = value;
				if(value != null) value.children.Add(this);
				position = world;
				Host.Refresh(go);
			}
		}
		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index){ return children[index]; }
		float rad { get { return yaw*(float)Math.PI/180f; } }
		public Vector3 right { get { return new Vector3((float)Math.Cos(rad), 0, -(float)Math.Sin(rad)); } }
		public Vector3 forward { get { return new Vector3((float)Math.Sin(rad), 0, (float)Math.Cos(rad)); } }
		public void RotateAround(Vector3 point, Vector3 axis, float angle){
			// Only the sign of the axis's y component is used, so every axis turns the object
			// about a vertical line through point, while Unity rotates about the given axis
			// itself.
			if(axis.y < 0) angle = -angle;
			float a = angle*(float)Math.PI/180f;
			Vector3 d = position - point;
			position = point + new Vector3(d.x*(float)Math.Cos(a) + d.z*(float)Math.Sin(a), d.y, -d.x*(float)Math.Sin(a) + d.z*(float)Math.Cos(a));
			yaw += angle;
		}
	}

	public class Behaviour : Component {
		internal bool mEnabled = true;
		public bool enabled {
			get { return mEnabled; }
			set { if(mEnabled == value) return; mEnabled = value; Host.Refresh(go); }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, live, started;
		public Coroutine StartCoroutine(IEnumerator routine){ return Host.StartCoroutine(this, routine); }
		public void StopAllCoroutines(){ Host.StopCoroutines(this); }
		public void Invoke(string methodName, float time){ Host.invokes.Add(new Host.Pending{ owner = this, method = methodName, at = Time.time + time }); }
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutine waitFor;
		internal float waitUntil;
		internal int resumeFrame;
		internal bool done;
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	public class Collider : Component {
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Vector3 ClosestPointOnBounds(Vector3 position){ return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		/// <summary>
		/// The box stays axis-aligned and ignores the transform's scale and yaw, whereas Unity's
		/// bounds enclose the scaled, rotated collider in world space.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Sprite : Object {
		public Sprite(string name){ this.name = name; }
	}

	public class Texture : Object {}

	public class Texture2D : Texture {
		public int width, height;
		public Texture2D(int width, int height){ this.width = width; this.height = height; }
	}

	// An orthographic camera looking down its forward axis.
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Vector3 ScreenToWorldPoint(Vector3 p){
			float unit = 2f*orthographicSize/Screen.height;
			return transform.position + transform.right*((p.x - Screen.width*0.5f)*unit) + Vector3.up*((p.y - Screen.height*0.5f)*unit) + transform.forward*p.z;
		}
		public Ray ScreenPointToRay(Vector3 p){ return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}

	public static class Physics {
		// hits the nearest enabled box collider on an active object whose layer is in the mask
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask){
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach(GameObject go in Host.objects.ToArray()){
				if(!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				Collider col = go.GetComponent<Collider>();
				if(col == null || !col.enabled) continue;
				float d;
				if(Hit(ray, col.bounds, out d) && d <= maxDistance && d < best){
					best = d;
					hitInfo.collider = col;
					hitInfo.distance = d;
				}
			}
			return hitInfo.collider != null;
		}
		static bool Hit(Ray r, Bounds b, out float dist){
			// Because tmin starts at 0, a ray whose origin lies inside a box hits it at distance
			// 0, while Unity's Raycast does not detect colliders that contain the origin.
			float tmin = 0, tmax = float.MaxValue;
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			dist = 0;
			for(int i = 0; i < 3; i++){
				if(Math.Abs(d[i]) < 1e-8f){
					if(o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i]-o[i])/d[i], t2 = (hi[i]-o[i])/d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if(tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Screen {
		/// <summary>
		/// These keep 1280 by 720 unless assigned, unlike Unity, where they report the actual
		/// screen size.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
	}

	public static class Input {
		public static int touchCount { get { return Host.touches.Count; } }
		public static Touch GetTouch(int index){ return Host.touches[index]; }
	}

	public static class Application {
		public static int loadedLevel;
		/// <summary>
		/// The URL is only recorded in Host's list and nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url){ Host.openedURLs.Add(url); }
		/// <summary>
		/// Only the index is stored and no scene is loaded, unlike Unity.
		/// </summary>
		public static void LoadLevel(int index){ loadedLevel = index; }
	}
}
