/*
 * Fades and slides a widget or panel in from origPos + flyInOrigin each time it is enabled, and
 * out again when the static Dismiss fires. Each enabled instance adds slideOut to the shared
 * trigger, so one Dismiss sends every active FadeIn out; the out tween deactivates the object, and
 * OnDisable then unsubscribes it. An optional scrollView stays hidden during a fly-in and is shown
 * only when it ends.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour {
	private static GenericTrigger trigger;
	
	private UIWidget myWidget;
	private float fadeInTimer;
	private float flyInTimer;
	public float fadeInSpeed;
	public float flyInSpeed;
	public Vector3 flyInOrigin;	
	private bool init = false;
	private Vector3 origPos;
	private Vector3 startPos;
	
	public GameObject scrollView;
	bool scrollViewed = false;
	UIPanel myPanel;
	bool isPanel = false;
	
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
	
	public void resetPos(){
		if(!init)
			initialize();
		
		myWidget.cachedTransform.localPosition = origPos;
	}
	
	/// <summary>
	/// Uses UIPanel only when there is no UIWidget; origPos is captured once, so later moves of the
	/// object are not picked up.
	/// </summary>
	public void initialize(){
		myWidget = GetComponent<UIWidget>();
		if(myWidget == null)
			myPanel = GetComponent<UIPanel>();
		
		isPanel = myPanel != null;
		
		if(isPanel)
			origPos = myPanel.cachedTransform.localPosition;
		else
			origPos = myWidget.cachedTransform.localPosition;
		startPos = origPos + flyInOrigin;
		scrollViewed = scrollView != null;
		init = true;
	}

	IEnumerator tween(bool flyin = true){
		fadeInTimer = flyInTimer = 0;
		
		if (scrollViewed && flyin) 
			scrollView.SetActive (false);
		
		// Runs until both timers pass 1, so the faster of fade and fly holds its end value while
		// the slower one finishes; unscaled time keeps it running when timeScale is zero.
		while(fadeInTimer <= 1 || flyInTimer <= 1){
			fadeInTimer += Time.unscaledDeltaTime * fadeInSpeed;
			flyInTimer += Time.unscaledDeltaTime * flyInSpeed;
			if(isPanel){
				if(flyin){
					myPanel.alpha = Mathf.Lerp(0, 1, fadeInTimer);
					myPanel.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
				}else{
					myPanel.alpha = Mathf.Lerp(1, 0, fadeInTimer);
					myPanel.cachedTransform.localPosition = Vector3.Lerp(origPos, startPos, flyInTimer);
				}
			}else{
				if(flyin){
					myWidget.alpha = Mathf.Lerp(0, 1, fadeInTimer);
					myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);				
				}else{
					myWidget.alpha = Mathf.Lerp(1, 0, fadeInTimer);
					myWidget.cachedTransform.localPosition = Vector3.Lerp(origPos, startPos, flyInTimer);
				}
			}
			yield return null;
		}
		
		if(scrollViewed) scrollView.SetActive(flyin);
		if(!flyin)
			gameObject.SetActive(false);
	}
	
	void slideOut(){
		// Stops a fly-in that is still running so it cannot overwrite the fly-out.
		StopAllCoroutines();
		StartCoroutine(tween(false));
	}
}
