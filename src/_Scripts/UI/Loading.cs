/*
 * Counted loading indicator: each Show needs a matching Hide, and the label is hidden only when
 * the count falls back to zero.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	private static Loading instance;
	public GameObject loadingLabel;

	void Awake(){
		instance = this;
	}
	
	int showCount = 0;
	public static bool isShowing{
		get{
			return instance.showCount > 0;
		}
	}

	public static void Show(){
		instance.showCount++;
		instance.loadingLabel.SetActive(true);
	}
	
	public static void Hide(){
		instance.showCount--;
		// Extra Hide calls clamp the count at zero.
		if(instance.showCount<0) instance.showCount = 0;
		
		if(instance.showCount==0)
			instance.loadingLabel.SetActive(false);
	}
}
