/*
 * Sends the button's msg code through EmojiControl on release, unless the press became a drag.
 */
using UnityEngine;
public class EmojiButton : MBehaviour {
	public UISprite mySprite;
	public string msg;
	bool isDragged = false;
	private void OnDrag(Vector2 delta){
		if(!isDragged)isDragged = true;
	}
	public void OnPress(bool pressed){
		if(pressed){
			isDragged = false;
		}
		else{
			if(isDragged)return;
			EmojiControl.Instance.SendMsg(msg);
		}
	}

}
