/*
 * Yes or no button for the confirmation dialog: on release it plays Click and passes its confirm
 * flag to ConfirmationWindow.Confirm.
 */
using UnityEngine;

public class ConfirmationButton : MonoBehaviour {
	public bool confirm;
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
			ConfirmationWindow.Confirm(confirm);
		}
	}
}
