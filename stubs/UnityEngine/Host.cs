// The host's part of the Unity stand-in, not Unity's API: it keeps the scene, runs the life cycle
// (Awake, OnEnable/OnDisable, Start, Update), coroutines and invokes, and runs one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal class Pending { public MonoBehaviour owner; public string method; public float at; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Pending> invokes = new List<Pending>();
		internal static HashSet<GameObject> persistent = new HashSet<GameObject>();
		public static List<Touch> touches = new List<Touch>();
		public static List<string> openedURLs = new List<string>();
		public static List<Exception> errors = new List<Exception>();
		public static int frameCount { get; private set; }

		// forgets the scene (but what DontDestroyOnLoad keeps) and the clock
		public static void Reset(){
			objects.RemoveAll(o => !persistent.Contains(o.transform.root.gameObject));
			behaviours.RemoveAll(b => !persistent.Contains(b.transform.root.gameObject));
			coroutines.Clear(); invokes.Clear();
			touches.Clear(); openedURLs.Clear(); errors.Clear();
			frameCount = 0;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0;
		}

		// one frame of dt seconds: Start, Update, then coroutines and invokes that are due
		public static void Frame(float dt = 1f/30f){
			frameCount++;
			Time.deltaTime = Time.unscaledDeltaTime = dt;
			Time.time += dt;
			foreach(MonoBehaviour mb in behaviours.ToArray())
				if(mb.live && !mb.started){ mb.started = true; Call(mb, "Start", null); }
			foreach(MonoBehaviour mb in behaviours.ToArray())
				if(mb.live && mb.started) Call(mb, "Update", null);
			foreach(Coroutine c in coroutines.ToArray()){
				if(c.done || frameCount < c.resumeFrame || Time.time + 1e-4f < c.waitUntil) continue;
				if(c.waitFor != null && !c.waitFor.done) continue;
				c.waitFor = null;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach(Pending p in invokes.ToArray()){
				if(Time.time + 1e-4f < p.at) continue;
				invokes.Remove(p);
				if(p.owner.gameObject.activeInHierarchy) Call(p.owner, p.method, null);
			}
		}

		// runs frames until the given seconds have passed
		public static void Run(float seconds, float dt = 1f/30f){
			for(float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
		}

		// as Unity's serializer does, a script's strings and arrays are never null
		internal static void Attach(GameObject go, Component c){
			c.go = go;
			go.components.Add(c);
			if(!(c is MonoBehaviour)) return;
			behaviours.Add((MonoBehaviour)c);
			foreach(FieldInfo f in Serialized(c.GetType()))
				if(f.GetValue(c) == null && f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
				else if(f.GetValue(c) == null && f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		}

		static IEnumerable<FieldInfo> Serialized(Type type){
			for(Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		// brings every behaviour under go in line with its active and enabled state
		internal static void Refresh(GameObject go){
			bool active = go.activeInHierarchy;
			foreach(Component c in go.components.ToArray()){
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null) continue;
				if(active && !mb.awoken){ mb.awoken = true; Call(mb, "Awake", null); }
				bool live = go.activeInHierarchy && mb.enabled;
				if(live == mb.live) continue;
				mb.live = live;
				Call(mb, live ? "OnEnable" : "OnDisable", null);
				if(!go.activeInHierarchy) StopCoroutines(mb);
			}
			foreach(Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine){
			Coroutine c = new Coroutine{ owner = owner };
			// An inactive owner gets back a finished coroutine and no error is raised, whereas
			// Unity logs an error and does not start the coroutine.
			if(!owner.gameObject.activeInHierarchy){ c.done = true; return c; }
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner){
			foreach(Coroutine c in coroutines)
				if(c.owner == owner) c.done = true;
			invokes.RemoveAll(p => p.owner == owner);
		}

		// runs the coroutine to its next yield and notes what it waits for
		static void Step(Coroutine c){
			while(!c.done){
				if(c.stack.Count == 0){ c.done = true; return; }
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch(Exception ex){ Fail(ex); c.done = true; return; }
				if(!more){ c.stack.Pop(); continue; }
				object y = e.Current;
				if(y is IEnumerator){ c.stack.Push((IEnumerator)y); continue; }
				if(y is Coroutine){
					if(((Coroutine)y).done) continue;
					c.waitFor = (Coroutine)y;
					return;
				}
				if(y is WaitForSeconds){ c.waitUntil = Time.time + ((WaitForSeconds)y).seconds; return; }
				// Any other yielded value, WaitForEndOfFrame included, resumes on the next frame;
				// Unity resumes WaitForEndOfFrame at the end of the same frame.
				c.resumeFrame = frameCount + 1;
				return;
			}
		}

		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		public static MethodInfo FindMethod(Type type, string name, bool withArg){
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if(methods.TryGetValue(key, out found)) return found;
			for(Type t = type; t != null && found == null; t = t.BaseType)
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(m.Name == name && m.GetParameters().Length == (withArg ? 1 : 0)){ found = m; break; }
			if(found == null && withArg) found = FindMethod(type, name, false);
			methods[key] = found;
			return found;
		}

		// calls a method by name, as Unity's messages do; false when there is none
		public static bool Call(object target, string name, object arg){
			MethodInfo m = FindMethod(target.GetType(), name, arg != null);
			if(m == null) return false;
			try { m.Invoke(target, m.GetParameters().Length == 1 ? new object[]{ arg } : null); }
			catch(TargetInvocationException ex){ Fail(ex.InnerException); }
			return true;
		}

		static void Fail(Exception ex){
			errors.Add(ex);
			Console.Error.WriteLine(ex);
		}

		// Instantiate: clones the hierarchy; references into the original point at the clone's objects
		internal static Object Clone(Object original){
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach(KeyValuePair<Object, Object> kv in map)
				if(kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map){
			GameObject go = new GameObject(src.name);
			go.mActive = src.mActive;
			go.layer = src.layer;
			// Only local position, local scale and yaw are copied, and the clone has no parent. A
			// template that sits under a parent therefore lands at its local position in world
			// space, while Unity's Instantiate uses the original's world position and rotation.
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.yaw = src.transform.yaw;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach(Component c in src.components){
				if(c is Transform) continue;
				Component dst = (Component)Activator.CreateInstance(c.GetType());
				if(c is Behaviour) ((Behaviour)dst).mEnabled = ((Behaviour)c).mEnabled;
				Attach(go, dst);
				map[c] = dst;
			}
			foreach(Transform child in src.transform.children){
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.mParent = go.transform;
				go.transform.children.Add(cg.transform);
			}
			return go;
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map){
			foreach(FieldInfo f in Serialized(src.GetType()))
				f.SetValue(dst, MapValue(f.GetValue(src), map));
		}

		static object MapValue(object v, Dictionary<Object, Object> map){
			Object o = v as Object;
			if(o != null){ Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = v as Array;
			if(a != null){
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++) n.SetValue(MapValue(a.GetValue(i), map), i);
				return n;
			}
			// A nested serializable object is copied with MemberwiseClone, and only its public
			// fields are remapped. A private serialized reference inside it keeps pointing at the
			// original, whereas Unity's Instantiate would point it at the clone.
			if(v != null && v.GetType().IsClass && v.GetType().IsSerializable && !(v is string) && !(v is IList)){
				object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				foreach(FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) f.SetValue(n, MapValue(f.GetValue(v), map));
				return n;
			}
			if(v is IList && v.GetType().IsGenericType){
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach(object e in (IList)v) n.Add(MapValue(e, map));
				return n;
			}
			return v;
		}
	}
}
