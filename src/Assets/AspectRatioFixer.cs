/*
 * Adjusts a UI element once, in Start, when the screen is wider than expected. The screen's
 * width-to-height ratio, inverted for horizontal orientation, is compared with 0.563. When it is
 * larger, the chosen fixerType stretches one axis by fixRate: the widget's size, the transform's
 * scale or the children's local positions. initialize computes needFix and fixRate a single time.
 */
using UnityEngine;

public class AspectRatioFixer : MonoBehaviour {
	public enum orientationType{
		vertical,
		horizontal
	}
	
	public enum fixerType{
		scaleThis,
		scaleThisAndChildren,
		repositionChildren,
		scaleThisAndRepositionChildren
	}
	public fixerType type;
	public orientationType orientation;
	
	bool init=false;
	bool needFix=false;
	float fixRate=1.0f;
	void initialize(orientationType orient){
		float ratio=(float)Screen.width/Screen.height;
		if(orient==orientationType.horizontal)ratio=1f/ratio;
		// Example: a 1080x1620 vertical screen gives ratio 0.667, above 0.563, so fixRate is
		// 0.667/0.5625 ≈ 1.185. A ratio of 0.5625 or less leaves everything unchanged.
		if(ratio>0.563f){
			needFix=true;
			fixRate=ratio/0.5625f;
		}
		init=true;
	}
	
	void Start () {
		if (init==false)
			initialize(orientation);
		if(needFix){
			switch(type){
			case fixerType.scaleThis:
				ScaleThis();
				break;
			case fixerType.scaleThisAndChildren:
				ScaleThisAndChildren();
				break;
			case fixerType.repositionChildren:
				RepositionChildren();
				break;
			case fixerType.scaleThisAndRepositionChildren:
				ScaleThis();
				RepositionChildren();
				break;
			}
		}
	}
	
	void ScaleThis(){
		UIWidget myWidget = GetComponent<UIWidget>();
		if(myWidget != null){
			// Vertical stretches only the width and horizontal only the height; both results are
			// truncated to int.
			if(orientation==orientationType.vertical){
				myWidget.SetDimensions(	(int)(myWidget.localSize.x*fixRate), (int) myWidget.localSize.y);
			}else
				myWidget.SetDimensions(	(int)myWidget.localSize.x, (int)(myWidget.localSize.y*fixRate));
		}
	}
	
	void ScaleThisAndChildren(){
		transform.localScale = (orientation==orientationType.horizontal) ? new Vector3(1, fixRate, 1) : new Vector3(fixRate, 1, 1);
	}
	
	void RepositionChildren(){
		Transform mytrans = transform;
		for (int i=0; i< mytrans.childCount;i++){
			Transform child = mytrans.GetChild(i);
			child.localPosition=(orientation==orientationType.horizontal) ? 
				new Vector3(child.localPosition.x, fixRate*child.localPosition.y, child.localPosition.z) : 
				new Vector3(fixRate*child.localPosition.x, child.localPosition.y, child.localPosition.z);
		}
	}
}
