/*
 * On enable, switches on defaultButton if it is set, and otherwise activates sibling directly.
 */
using UnityEngine;

public class OpenSiblingPanel : MonoBehaviour {
	public GameObject sibling;
	public ButtonRadioSwitchPanel defaultButton;

	void OnEnable () {
		if(defaultButton!=null)
			defaultButton.switchOn();
		else
			sibling.SetActive(true);
	}
}
