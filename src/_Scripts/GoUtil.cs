/*
 * Delay runs a trigger after a wait, using a coroutine on a single GoUtil object that is made on
 * first use and kept across scene loads.
 */
using UnityEngine;
using System.Collections;

public class GoUtil : MonoBehaviour {
	private static GoUtil instance;

	//calls the trigger once after the given seconds
	public static void Delay(GenericTrigger trigger, float seconds, bool ignoreTimeScale){
		if(instance == null){
			GameObject go = new GameObject("GoUtil");
			instance = go.AddComponent<GoUtil>();
			DontDestroyOnLoad(go);
		}
		instance.StartCoroutine(instance.delay(trigger, seconds, ignoreTimeScale));
	}

	IEnumerator delay(GenericTrigger trigger, float seconds, bool ignoreTimeScale){
		float timer = 0;
		// Zero or fewer seconds call the trigger at once, inside Delay, because a coroutine runs
		// up to its first yield when it is started.
		while(timer < seconds){
			yield return null;
			timer += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		}
		trigger();
	}
}
