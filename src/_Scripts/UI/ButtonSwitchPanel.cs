/*
 * Button that greys its widget while held and, on a release with no drag in between, hides its
 * parent (or itself), shows targetPanel and plays Click.
 */
using UnityEngine;

public class ButtonSwitchPanel : MBehaviour {
	private UIWidget _mySprite;
	/// <summary>
	/// Fetches the UIWidget on first use, so OnPress and OnDrag still work if they arrive before
	/// Awake.
	/// </summary>
	private UIWidget mySprite{
		get{
			if(toGetSprite) GetSprite();
			return _mySprite;
		}
	}
	private bool toGetSprite = true;

	private bool isDragged;

	public GameObject targetPanel;

	public bool closeParent = true;

	void Awake(){
		if(toGetSprite) GetSprite();
	}

	void GetSprite(){
		toGetSprite = false;
		_mySprite = GetComponent<UIWidget>();
	}

	void OnDrag(Vector2 delta){
		if(!isDragged){
			mySprite.color = Color.white;
			isDragged = true;
		}
	}
	public void OnPress(bool pressed){
		if(pressed){
			mySprite.color = Color.grey;
			isDragged = false;
		}else{
			// A drag since the press cancels the click: the release only clears the flag and
			// leaves all panels as they were.
			if(isDragged){
				isDragged = false;
				return;
			}
			mySprite.color = Color.white;
			if(closeParent){
				transform.parent.gameObject.SetActive(false);
			} else {
				SetActive(false);
			}
			targetPanel.SetActive(true);
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
		}
	}
}
