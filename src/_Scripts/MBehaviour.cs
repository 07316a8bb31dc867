using UnityEngine;

//base of the game's behaviours: pooled objects go back to the ObjectPool
public class MBehaviour : MonoBehaviour {
	public void SetActive(bool active){
		gameObject.SetActive(active);
	}

	public void Release(){
		ObjectPool.instance.Release(this);
	}
}
