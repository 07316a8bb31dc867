/*
 * Greys its UIWidget while pressed. On a release with no drag in between, it restores the colour,
 * plays the sound, runs the onClick delegates and invokes any trigger. The original colour and
 * scale are cached lazily, in Awake or on first access to mySprite.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
public class ButtonGeneric : MBehaviour {
	public string sound;
	public int arg;
	bool toGetSprite=true;
	UIWidget _mySprite;
	UIWidget mySprite{get{
			if(toGetSprite)GetSprite();
			return _mySprite;
		}}
	
	public List<EventDelegate> onClick=new List<EventDelegate>();
	
	bool isDragged;
	float origSize;
	Color origColor;
	Color greyColor;
	bool hasSound;
	bool hasTrigger;
	GenericTrigger trigger;
	void Awake(){
		if(toGetSprite)GetSprite();
	}
	void GetSprite(){
		toGetSprite=false;
		_mySprite=GetComponent<UIWidget>();
		origSize=transform.localScale.x;
		origColor=mySprite.color;
		// Each RGB channel is halved and alpha is forced to 1; for example (1, 0.8, 0.4) becomes
		// (0.5, 0.4, 0.2).
		greyColor=new Color(origColor.r*0.5f,origColor.g*0.5f,origColor.b*0.5f,1f);
		hasSound=sound.Length>0;
	}

	void OnDrag(Vector2 delta){
		if(!isDragged){
			mySprite.color=origColor;
			isDragged=true;
		}
	}
	
	public void OnPress(bool pressed){
		if(pressed){
			mySprite.color=greyColor;
			isDragged=false;
		}else{
			// Once a drag has started, OnDrag has already restored the colour, so a release does
			// nothing.
			if(isDragged)return;
			mySprite.color=origColor;
			if(hasSound){
				MasterAudio.PlaySoundAndForget(sound);
			}
			if(onClick.Count>0){
				EventDelegate.Execute(onClick);
			}
			if(hasTrigger){
				trigger.Invoke();
			}
		}
	}
	public void Setup(EventDelegate _delegate,string _sound="Click",int _arg=0){
		onClick.Add(_delegate);
		sound=_sound;
		hasSound=sound.Length>0;
		arg=_arg;
	}
	public void SetTrigger(GenericTrigger _trigger){
		hasTrigger=_trigger!=null;
		trigger=_trigger;
	}
	public void SetSprite(string spriteName){
		UISprite sprite= mySprite as UISprite;
		if(sprite!=null){
			sprite.spriteName=spriteName;
		}
	}
}
