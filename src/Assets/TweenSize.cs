/*
 * Loops localScale through curve as timer goes from 0 to 1, multiplied by baseSize.
 */
using UnityEngine;

public class TweenSize : MBehaviour {
	public AnimationCurve curve;
	public float speed;
	public float baseSize;
	float timer;
	
	void OnEnable () {
		timer=0f;
	}
	
	void Update () {
		transform.localScale=curve.Evaluate(timer)*baseSize*Vector3.one;
		if(timer>=1f)timer=0f;
		timer+=Time.deltaTime*speed;
	}
}
