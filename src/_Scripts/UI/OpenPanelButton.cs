/*
 * Opens targetPanel on release. Unless NoClose is set, it first hides the last panel opened this
 * way, tracked in the static activePanel shared by every button and Open. If targetTab is set, it
 * also presses that tab.
 */
using UnityEngine;

public class OpenPanelButton : MBehaviour {
	static GameObject activePanel;
	
	public GameObject targetPanel;
	public ButtonRadioSwitchPanel targetTab;
	public bool NoClose;

	private UISprite mySprite;
	
	bool hasTab;
	
	void Awake(){
		mySprite = GetComponent<UISprite>();
		hasTab = targetTab != null;
	}
	
	void OnPress(bool pressed){
		if(pressed){
			if(mySprite != null)
				mySprite.color = Color.grey;
			return;
		}
		if(mySprite != null)
			mySprite.color = Color.white;
		
		if(!NoClose && activePanel != null){
			activePanel.SetActive(false);
		}
		if(targetPanel!=null){
			if(!NoClose)
				activePanel = targetPanel;
			targetPanel.SetActive(true);

			if (hasTab)
				targetTab.OnPress(true);
		}
		
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
	}
	
	/// <summary>
	/// Passing null only closes the current panel and clears the record.
	/// </summary>
	public static void Open(GameObject target){
		if(activePanel!=null){
			activePanel.SetActive(false);
		}
		
		activePanel = target;
		if(target == null) return;
		
		target.SetActive(true);
	}
}
