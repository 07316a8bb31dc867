/*
 * Drives a UILabel as a whole-second counter on unscaled time, so it keeps ticking when the time
 * scale changes. Each enable restarts it: it counts up forever when up is set, or otherwise counts
 * down from seconds and invokes the stored callback once at zero.
 */
using UnityEngine;
using System.Collections;

public class CountDownLabel : MBehaviour {
	UILabel label;
	public int seconds = 60;
	int timer;
	public bool up = false;
	GenericTrigger callback;

	public void Setup(int sec, GenericTrigger cb){
		seconds = sec;
		callback = cb;
		SetActive(true);
	}

	public void Shutdown(){
		if(!enabled)
			return;
		
		SetActive(false);
		callback = null;
	}

	public void Execute(){
		if(!enabled)
			return;

		SetActive(false);
		if( callback != null){
			callback.Invoke();
			callback = null;
		}
	}

	void Awake(){
		label = GetComponent<UILabel>();
	}

	void OnEnable(){
		if(up){
			timer = 0;
			label.text = "0";
			StartCoroutine( countup() );
		}
		else{
			timer = seconds;
			label.text = seconds.ToString();
			StartCoroutine( countdown() );
		}
	}

	IEnumerator countup(){
		for(;;){
			float t = 0;
			while(t<1){
				yield return null;
				t+=Time.unscaledDeltaTime;
			}
			timer+=1;
			label.text = timer.ToString();
		}
	}

	IEnumerator countdown(){
		float t;
		while(timer>0){
			t = 0;
			while(t<1){
				yield return null;
				t+=Time.unscaledDeltaTime;
			}
			timer-=1;
			label.text = timer.ToString();
		}
		// The callback is cleared after firing so it runs at most once.
		if( callback != null ){
			callback.Invoke();
			callback = null;
		}

		// A short 0.2 s pause keeps the zero visible before the object deactivates itself.
		t = 0;
		while(t<0.2f){
			yield return null;
			t+=Time.unscaledDeltaTime;
		}
		gameObject.SetActive(false);
	}
}
