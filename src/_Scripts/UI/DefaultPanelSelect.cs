/*
 * On enable, unless defaultPanel is already active, deactivates every other direct child and
 * activates defaultPanel.
 */
using UnityEngine;

public class DefaultPanelSelect : MonoBehaviour {
	public Transform defaultPanel;

	protected virtual void OnEnable () {
		if(defaultPanel.gameObject.activeSelf) 
			return;
		
		Transform t = transform;
		for(int i=0; i<t.childCount; i++){
			Transform child = t.GetChild(i);
			if(child!=defaultPanel){
				child.gameObject.SetActive(false);
			}
		}
		defaultPanel.gameObject.SetActive(true);
	}
}
