/*
 * Blends a widget between hidden (alpha 0 at origPos + flyInOrigin) and shown (alpha 1 at origPos)
 * in Update, moving both timers toward the toShow side. Toggle, Show and Hide set the target and
 * re-enable the component, and Update disables it again once both timers reach that end.
 */
using UnityEngine;
using System.Collections;

public class FadeInOut : MonoBehaviour {
	private UIWidget myWidget;
	private float fadeInTimer;
	private float flyInTimer;
	public float fadeInSpeed;
	public float flyInSpeed;
	public Vector3 flyInOrigin;	
	Vector3 origPos;
	Vector3 startPos;
	
	public bool toShow;
	
	public void Toggle(){
		enabled = true;
		toShow = !toShow;
	}
	
	public void Show(){
		enabled = true;
		toShow = true;
	}
	public void Hide(){
		enabled = true;
		toShow = false;
	}
	void Start(){
		myWidget = GetComponent<UIWidget>();
		origPos = myWidget.cachedTransform.localPosition;
		startPos = origPos + flyInOrigin;
	}
	IEnumerator tween(){
		fadeInTimer = flyInTimer = 0;
		while(fadeInTimer <= 1 || flyInTimer <= 1){
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			flyInTimer += Time.deltaTime * flyInSpeed;			
			myWidget.alpha = Mathf.Lerp(0, 1, fadeInTimer);
			myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
			yield return null;
		}		
	}	
	/// <summary>
	/// Timers move from their current values, so reversing midway turns around without a jump; e.g.
	/// with fadeInSpeed 2, fading from full to hidden takes 0.5 seconds.
	/// </summary>
	void Update(){
		if(toShow){
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			flyInTimer += Time.deltaTime * flyInSpeed;
		}else{
			fadeInTimer -= Time.deltaTime * fadeInSpeed;
			flyInTimer -= Time.deltaTime * flyInSpeed;
		}
		fadeInTimer = Mathf.Clamp(fadeInTimer, 0, 1);
		flyInTimer = Mathf.Clamp(flyInTimer, 0, 1);
		myWidget.alpha = Mathf.Lerp(0, 1, fadeInTimer);
		myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
		
		if(toShow){
			// Exact equality is reachable because the Clamp above pins the timers to 0 and 1.
			if(fadeInTimer == 1 && flyInTimer == 1){
				enabled = false;
			}
		}else{
			if(fadeInTimer == 0 && flyInTimer == 0){
				enabled = false;
			}
		}
	}
}
