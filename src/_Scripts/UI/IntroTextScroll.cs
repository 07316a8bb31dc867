/*
 * Scrolls the intro text from its start position to targetPos, waits finishWaitTime, fades its
 * colour alpha to zero and then loads scene nextScene.
 */
using UnityEngine;
using System.Collections;

public class IntroTextScroll : MBehaviour {
	public float speed = 1, pressedSpeed = 1; 
	public float fadeSpeed = 1;
	public Vector3 targetPos;
	Vector3 startPos;
	float currentSpeed;
	public float finishWaitTime;
	float waiting;
	public int nextScene;

	void Start(){
		startPos = transform.localPosition;
		currentSpeed = speed;
		StartCoroutine(rollout());
	}

	/// <summary>
	/// Holding a press switches the scroll to pressedSpeed; any press or release during the final
	/// wait zeroes waiting and so ends the wait.
	/// </summary>
	void OnPress(bool pressed){
		currentSpeed = pressed ? pressedSpeed : speed;
		waiting = 0;
	}

	IEnumerator rollout(){
		float timer = 0;
		while(timer<=1){
			timer += currentSpeed * Time.deltaTime;
			transform.localPosition = Vector3.Lerp(startPos, targetPos, timer);
			yield return null;
		}
		waiting = finishWaitTime;
		while(waiting>0){
			waiting -= Time.deltaTime;
			yield return null;
		}
		
		// fading
		timer = 0;
		UIWidget text = GetComponent<UIWidget>();
		Color startC = text.color;
		Color endC = startC;
		endC.a = 0;
		while(timer<=1){
			timer += fadeSpeed * Time.deltaTime;
			text.color = Color.Lerp(startC, endC, timer);
			yield return null;
		}
		
		Application.LoadLevel(nextScene);
	}
}
