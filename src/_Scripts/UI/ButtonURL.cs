/*
 * Greys its sprite while pressed; on release it restores white, plays Click and opens URL with
 * Application.OpenURL.
 */
using UnityEngine;

public class ButtonURL : MonoBehaviour {
	public string URL;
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
			Application.OpenURL(URL);
		}
	}
}
