/*
 * Places a tile sprite under a new parent at a local position and invokes action on a tap that was
 * not a drag.
 */
using UnityEngine;

public class SpriteSet : MBehaviour {
	public UnityEngine.SpriteRenderer[] sprite = new UnityEngine.SpriteRenderer[2];
	public GenericTrigger action;
	bool isDragged = false;
	public SpriteSet SetFace(Sprite face, Transform parent, Vector3 _localposition, GenericTrigger _action){
		Vector3 origSize = transform.localScale;
		sprite[0].sprite = face;
		transform.parent = parent;
		transform.localPosition = _localposition;
		action = _action;
		gameObject.SetActive(true);
		// The scale is saved before reparenting and written back afterwards, so the local scale
		// stays as it was.
		transform.localScale = origSize;
		return this;
	}
	public void SetAction(GenericTrigger _action){
		action = _action;
	}
	public SpriteSet SetFace(Sprite face, Transform parent, Vector3 _localposition){
		Vector3 origSize = transform.localScale;
		sprite[0].sprite = face;
		transform.parent = parent;
		transform.localPosition = _localposition;
		gameObject.SetActive(true);
		transform.localScale = origSize;
		return this;
	}

	public void SetActive(bool active){
		gameObject.SetActive(active);
	}
	/// <summary>
	/// Any drag during the press cancels the tap until the next press resets the flag.
	/// </summary>
	private void OnDrag(Vector2 delta){
		isDragged = true;
	}
	public void OnPress(bool pressed){
		if(pressed){
			isDragged = false;
		}
		else{
			if(!isDragged)action.Invoke();
		}
	}
}
