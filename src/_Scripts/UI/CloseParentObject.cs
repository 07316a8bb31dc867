/*
 * Greys its sprite while pressed; on release it restores white, plays Click and deactivates the
 * parent GameObject, closing the panel that holds it.
 */
using UnityEngine;

public class CloseParentObject : MonoBehaviour {
	private UISprite mySprite;
	
	void Start(){
		mySprite = GetComponent<UISprite>();	
	}
	
	void OnPress(bool pressed){
		if(pressed){
			mySprite.color = Color.gray;
		} else {
			mySprite.color = Color.white;
			
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			transform.parent.gameObject.SetActive(false);
		}
	}	
}
