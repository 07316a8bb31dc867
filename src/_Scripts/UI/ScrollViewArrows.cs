/*
 * Hides each arrow when the horizontal scroll bar is within 0.02 of that end. It checks again when
 * scrolling stops and on each enable.
 */
using UnityEngine;

public class ScrollViewArrows : MonoBehaviour {
	public UIScrollView myScrollView;
	public GameObject leftArrow, rightArrow;

	bool inited;
	
	void OnEnable(){
		// Subscribes only once, so re-enabling does not add duplicate handlers.
		if(!inited){
			inited = true;
			myScrollView.onStoppedMoving += stopped;
		}
		stopped();
	}
	
	private void stopped(){
		if(myScrollView.horizontalScrollBar.value < 0.02f){
			leftArrow.SetActive(false);
		}else{
			leftArrow.SetActive(true);
		}
		
		if(myScrollView.horizontalScrollBar.value > 0.98f){
			rightArrow.SetActive(false);
		}else{
			rightArrow.SetActive(true);
		}
	}
}
