/*
 * Claim button showing three tile faces: pressing darkens it, and releasing without a drag
 * restores the colour and invokes action. SetupPong repeats one face on every slot, while
 * SetupChow takes one face per slot.
 */
using UnityEngine;
public class MeldButton : MBehaviour {
	UISprite mySprite;
	bool isDragged = false;
	float origSize;
	Color origColor;
	Color greyColor;
	public UI2DSprite[] faces = new UI2DSprite[3];
	public GenericTrigger action;
	// Use this for initialization
	void Start () {
		mySprite = GetComponent<UISprite>();
		origSize = transform.localScale.x;
		origColor = mySprite.color;
		// Halves RGB, so (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3), and forces alpha to 1.
		greyColor = new Color(origColor.r *0.5f, origColor.g *0.5f, origColor.b *0.5f, 1f);
	}

	private void OnDrag(Vector2 delta){
		if(!isDragged)mySprite.color = origColor;
		isDragged = true;
	}
	public void OnPress(bool pressed){
		if(pressed){
			mySprite.color = greyColor;
			isDragged = false;
		}
		else{
			if(!isDragged){
				mySprite.color = origColor;
				action.Invoke();
			}
		}
	}

	public void SetupPong(Vector3 position, Sprite _face){
		transform.localPosition = position;
		for(int i=0; i<faces.Length; i++){
			faces[i].sprite2D = _face;
		}
		gameObject.SetActive(true);

	}
	public void SetupChow(Vector3 position, Sprite[] _face){
		transform.localPosition = position;
		for(int i=0; i<faces.Length; i++){
			faces[i].sprite2D = _face[i];
		}
		gameObject.SetActive(true);
	}
}
