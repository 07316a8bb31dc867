/*
 * Hands out copies of named templates and reuses released ones. GetObj takes the most recently
 * released copy for a key, or instantiates the template with that name and records its key. It
 * then parents the copy under the pool and activates it. Release deactivates an object and, only
 * if the pool made it, puts it back on its key's free list. GFX moves itself to a point and calls
 * Release after its duration.
 */
using UnityEngine;
using System.Collections.Generic;

//hands out copies of its templates by name, reusing the released ones
public class ObjectPool : MonoBehaviour {
	public static ObjectPool instance;
	public MBehaviour[] templates = new MBehaviour[0];
	Dictionary<string, List<MBehaviour>> free = new Dictionary<string, List<MBehaviour>>();
	Dictionary<MBehaviour, string> keys = new Dictionary<MBehaviour, string>();

	void Awake(){
		instance = this;
	}

	public T GetObj<T>(string key) where T : Component {
		MBehaviour obj = null;
		List<MBehaviour> list;
		if(free.TryGetValue(key, out list) && list.Count > 0){
			obj = list[list.Count-1];
			list.RemoveAt(list.Count-1);
		}
		else{
			// When several templates share the name, the last match is used, since the loop does
			// not stop at the first one.
			for(int i=0;i<templates.Length;i++)
				if(templates[i].name == key)
					obj = Instantiate(templates[i]) as MBehaviour;
			if(obj == null)
				return null;
			obj.name = key;
			keys[obj] = key;
		}
		obj.transform.parent = transform;
		obj.gameObject.SetActive(true);
		return obj.GetComponent<T>();
	}

	public void Release(MBehaviour obj){
		obj.gameObject.SetActive(false);
		string key;
		if(!keys.TryGetValue(obj, out key))
			return;
		if(!free.ContainsKey(key))
			free[key] = new List<MBehaviour>();
		// A second Release of the same object does not list it twice, so GetObj cannot hand it out
		// to two callers.
		if(!free[key].Contains(obj))
			free[key].Add(obj);
	}
}

//an effect shown at a place, released when it's done
public class GFX : MBehaviour {
	public float duration = 1f;
	public void Setup(Vector3 worldPos){
		transform.position = worldPos;
		SetActive(true);
		Invoke("Release", duration);
	}
}
