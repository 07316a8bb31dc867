/*
 * Cycles a UISprite through sprites named by consecutive integers from start to end and back,
 * stepping one frame whenever timer, scaled by speed, reaches one.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour {
	public int start,end;
	public UISprite mySprite;
	public float speed;
	int current;
	float timer;
	int next=1;
	
	void OnEnable () {
		current=start;
		mySprite.spriteName=current.ToString();
		timer=0f;
		next=1;
	}
	
	// Update is called once per frame
	void Update () {
		timer+=Time.deltaTime*speed;
		if(timer>=1f){
			timer=0f;
			current+=next;
			mySprite.spriteName=current.ToString();
			if(current+next>end||current+next<start)
				next*=-1;
		}
	}
}
