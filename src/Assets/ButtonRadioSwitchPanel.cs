/*
 * Radio-style tab button. Pressing it switches off every sibling, switches on its sub-sprites and
 * shows its active look. It then either activates myTab or asks the IRadioSwitch on myTab to show
 * panel ctrlrIdx. switchOn selects without the visual change. switchOff restores the inactive
 * sprite or grey overlay, deactivates a SetActive tab and applies the toggle, notshow and chagePix
 * states.
 */
using UnityEngine;

public class ButtonRadioSwitchPanel :MBehaviour {
	public enum RadioSwitchType{
		SetActive,
		Controller
	}
	public RadioSwitchType type;
	public ButtonRadioSwitchPanel[] siblings=new ButtonRadioSwitchPanel[1];
	public string activeSprite;
	public string inactiveSprite;
	public UIWidget grey;
	public UISprite mySprite;
	BoxCollider col;
	public GameObject myTab;
	IRadioSwitch myController;
	public int ctrlrIdx;
	public SubRadioSprite[] m_SubList;
	public bool toggle;
	public bool chagePix;
	public Vector2 onPix;
	public Vector2 offPix;
	public bool notshow;
	void Start(){
		if(type==RadioSwitchType.Controller){
			// The controller is fetched only here, so OnPress and switchOn with type Controller
			// rely on Start having run.
			myController=(IRadioSwitch)myTab.GetComponent(typeof(IRadioSwitch));
		}
		if(toggle||notshow){
			col=GetComponent<BoxCollider>();
		}
	}
	
	public void OnPress(bool pressed){
		if(pressed){
			for(int i=0;i<siblings.Length;i++){
				siblings[i].switchOff();
			}
			for(int i=0;i<m_SubList.Length;i++){
				m_SubList[i].switchOn();
			}
			// When no active sprite name is set, hiding the grey overlay marks the selected state
			// instead.
			if(activeSprite!=string.Empty){
				mySprite.spriteName=activeSprite;
			}else if(grey!=null){
				grey.enabled=false;
			}
			
			if(type==RadioSwitchType.SetActive)
				myTab.SetActive(true);
			else if(type==RadioSwitchType.Controller)
				myController.SetPanel(ctrlrIdx);
			// Toggle and notshow buttons hide themselves and disable the collider once selected.
			// switchOff shows toggle buttons again but keeps notshow ones hidden.
			if(toggle||notshow){
				mySprite.enabled=false;
				collider.enabled=false;
			}
			if(chagePix){
				mySprite.height=(int)onPix.y;
				mySprite.width=(int)onPix.x;
			}
		}
	}
	
	public void switchOn(){
		for(int i=0;i<siblings.Length;i++){
			siblings[i].switchOff();
		}
		for(int i=0;i<m_SubList.Length;i++){
			m_SubList[i].switchOn();
		}
		switch (type){
		case RadioSwitchType.SetActive:
			myTab.SetActive(true);break;
		case RadioSwitchType.Controller:
			myController.SetPanel(ctrlrIdx);
			break;
		}
	}
	public void switchOff(){
		for(int i=0;i<m_SubList.Length;i++){
			m_SubList[i].switchOff();
		}
		if(inactiveSprite!=string.Empty){
			mySprite.spriteName=inactiveSprite;
		}else if(grey!=null){
			grey.enabled=true;
		}
		if(type==RadioSwitchType.SetActive)
			myTab.SetActive(false);
		if(toggle){
			mySprite.enabled=true;
			collider.enabled=true;
		}
		if(notshow){
			mySprite.enabled=false;
			collider.enabled=false;
		}
		if(chagePix){
			mySprite.height=(int)offPix.y;
			mySprite.width=(int)offPix.x;
		}
	}
}
