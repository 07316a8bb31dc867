using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene with a fresh clock; Obj builds what a scene would hold.
public abstract class Scene : IDisposable {
	protected Scene(){
		Host.Reset();
		UICamera.fallThrough = null;
		DarkTonic.MasterAudio.MasterAudio.played.Clear();
	}

	protected static GameObject Obj(string name, GameObject parent = null, bool active = true){
		GameObject go = new GameObject(name);
		go.SetActive(active);
		if(parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// fills a component's empty widget, object and transform fields with new children named after them
	protected static T Wire<T>(T c) where T : Component {
		foreach(System.Reflection.FieldInfo f in c.GetType().GetFields()){
			// Only unset fields declared on the component's own type are filled; inherited fields
			// are left alone.
			if(f.GetValue(c) != null || f.DeclaringType != c.GetType()) continue;
			// A UIWidget field gets a UISprite, a concrete widget.
			Type type = f.FieldType == typeof(UIWidget) ? typeof(UISprite) : f.FieldType;
			if(type == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.gameObject));
			else if(type == typeof(Transform)) f.SetValue(c, Obj(f.Name, c.gameObject).transform);
			else if(typeof(Component).IsAssignableFrom(type) && (type.Assembly == typeof(UIRect).Assembly || type.Assembly == typeof(Component).Assembly)){
				GameObject go = Obj(f.Name, c.gameObject);
				// UIInput gets a collider, which the chat enables once it has loaded.
				if(type == typeof(UIInput)) go.AddComponent<BoxCollider>();
				f.SetValue(c, go.AddComponent(type));
			}
		}
		return c;
	}

	// runs frames until done, for at most a few seconds of real time while a server answers
	protected static void Until(Func<bool> done, float dt = 0.1f){
		System.Diagnostics.Stopwatch w = System.Diagnostics.Stopwatch.StartNew();
		// Sleeping yields to the server thread, and the five-second real-time cap bounds a hang.
		while(!done() && w.ElapsedMilliseconds < 5000){ Host.Frame(dt); System.Threading.Thread.Sleep(1); }
		// Checking again makes a timeout fail the test.
		Assert.True(done());
	}

	protected static string LastSound { get { var p = DarkTonic.MasterAudio.MasterAudio.played; return p.Count == 0 ? null : p[p.Count-1]; } }

	public virtual void Dispose(){
		// Any error logged during the test fails it.
		Assert.Empty(Host.errors);
	}
}
