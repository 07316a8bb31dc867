/*
 * Plays the Click sound through MasterAudio when a press is released.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {
	void OnPress(bool pressed){
		if(pressed) return;
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
	}
}
