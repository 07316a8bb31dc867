/*
 * Each time the object is enabled, fades its UIWidget's alpha from 0 to 1 and scales it by
 * BounceCurve, keeping scrollView hidden until the animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BounceIn : MonoBehaviour {
	UIWidget myWidget;
	float fadeInTimer;
	float BounceTimer;
	public float fadeInSpeed;
	public float BounceInSpeed;
	public AnimationCurve BounceCurve;
	public GameObject scrollView;
	bool init=false;
	void OnEnable(){
		if(!init){
			initialize();
		}
		StartCoroutine(tween());
	}
	public void resetPos(){
		if(!init){
			initialize();
		}
		myWidget.cachedTransform.localScale=Vector3.one;
	}
	public void initialize(){
		myWidget=GetComponent<UIWidget>();
		init=true;
	}
	IEnumerator tween(){
		fadeInTimer = BounceTimer=0f;
		if(scrollView!=null)
			scrollView.SetActive(false);
		// The loop runs until both timers pass one, so the slower of fadeInSpeed and BounceInSpeed
		// sets the duration; the final scale is the curve's value just past one.
		while(fadeInTimer <=1f || BounceTimer <=1f){
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			BounceTimer += Time.deltaTime * BounceInSpeed;
			myWidget.alpha = Mathf.Lerp (0f,1f,fadeInTimer);
			myWidget.cachedTransform.localScale = Vector3.one * BounceCurve.Evaluate(BounceTimer);
			yield return null;
		}
		if(scrollView!=null)
			scrollView.SetActive(true);
	}
}
