/*
 * Greys its sprite while pressed; on release it restores white, plays Click and toggles the linked
 * FadeInOut between shown and hidden.
 */
using UnityEngine;

public class FadeButton : MonoBehaviour {
	public FadeInOut fadeBar;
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
			fadeBar.Toggle();
		}
	}	
}
