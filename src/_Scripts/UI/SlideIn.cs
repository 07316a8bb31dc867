/*
 * Position-only tween like FadeIn: slides the object in from origPos + flyInOrigin on each enable,
 * and out again when the static Dismiss fires, then deactivates it. Every enabled instance hooks
 * slideOut into the shared trigger, so one Dismiss sends them all out.
 */
using UnityEngine;
using System.Collections;

public class SlideIn : MBehaviour {
	private static GenericTrigger trigger;
	private float flyInTimer;
	public float flyInSpeed;
	public Vector3 flyInOrigin;	
	private bool init = false;
	private Vector3 origPos;
	private Vector3 startPos;
	
	public GameObject scrollView;
	bool scrollViewed = false;
	
	public static void Dismiss(){
		if(trigger!=null)
			trigger();
	}
	
	void OnEnable(){
		if(!init)
			initialize();
		
		trigger += slideOut;
		StartCoroutine(tween());
	}
	
	void OnDisable(){
		trigger -= slideOut;
	}
	
	public void initialize(){
		// origPos is read only once, on the first enable; later position changes are not picked
		// up.
		origPos = transform.localPosition;
		startPos = origPos + flyInOrigin;
		init = true;
		scrollViewed = scrollView != null;
	}

	IEnumerator tween(bool flyin = true){
		flyInTimer = 0;
		
		if (scrollViewed && flyin) 
			scrollView.SetActive (false);
		
		while(flyInTimer <= 1){
			flyInTimer += Time.unscaledDeltaTime * flyInSpeed;
			if(flyin){
				transform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);				
			}else{
				transform.localPosition = Vector3.Lerp(origPos, startPos, flyInTimer);
			}
			yield return null;
		}
		
		if(scrollViewed) scrollView.SetActive(flyin);
		if(!flyin)
			gameObject.SetActive(false);
	}
	
	void slideOut(){
		// Stops a slide-in that is still running so only the slide-out moves the transform.
		StopAllCoroutines();
		StartCoroutine(tween(false));
	}
}
