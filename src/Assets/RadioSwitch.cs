using UnityEngine;

public interface IRadioSwitch {
	void SetPanel(int idx);
}

//shows the child panel with the given index and hides the others
public class RadioSwitchPanels : MonoBehaviour, IRadioSwitch {
	public void SetPanel(int idx){
		for(int i=0;i<transform.childCount;i++)
			transform.GetChild(i).gameObject.SetActive(i==idx);
	}
}

//a sprite that follows its radio button on and off
public class SubRadioSprite : MonoBehaviour {
	public UISprite mySprite;
	public string onSprite;
	public string offSprite;
	public void switchOn(){
		mySprite.spriteName=onSprite;
	}
	public void switchOff(){
		mySprite.spriteName=offSprite;
	}
}
