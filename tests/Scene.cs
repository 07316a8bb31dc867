using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene with a fresh clock; Obj builds what a scene would hold.
public abstract class Scene : IDisposable {
	protected Scene(){
		Host.Reset();
		DarkTonic.MasterAudio.MasterAudio.played.Clear();
	}

	protected static GameObject Obj(string name, GameObject parent = null, bool active = true){
		GameObject go = new GameObject(name);
		go.SetActive(active);
		if(parent != null) go.transform.parent = parent.transform;
		return go;
	}

	protected static string LastSound { get { var p = DarkTonic.MasterAudio.MasterAudio.played; return p.Count == 0 ? null : p[p.Count-1]; } }

	public virtual void Dispose(){
		Assert.Empty(Host.errors);
	}
}
