/*
 * Every frame, tints sprite with gradient evaluated at the bar's value; Start also applies it
 * right away.
 */
using UnityEngine;

public class ProgressBarColor : MonoBehaviour {

	public UISprite sprite;
	public Gradient gradient;
	private UIProgressBar mBar;
	
	void Start(){
		mBar = GetComponent<UIProgressBar>();
		Update();
	}
	
	void Update(){
		sprite.color = gradient.Evaluate(mBar.value);
	}
}
