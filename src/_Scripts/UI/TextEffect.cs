using UnityEngine;
using System.Collections;

//a line of text shown over the screen for a moment
public class TextEffect : MonoBehaviour {
	private static TextEffect instance;
	public UILabel label;
	public float showTime = 2f;

	void Awake(){
		instance = this;
	}

	public static void Notice(string text){
		instance.label.text = text;
		instance.gameObject.SetActive(true);
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.hide());
	}

	IEnumerator hide(){
		yield return new WaitForSeconds(showTime);
		gameObject.SetActive(false);
	}
}
