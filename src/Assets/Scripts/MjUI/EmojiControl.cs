/*
 * Shows chat for four player seats. Codes starting with T map to a text line and codes starting
 * with E map to an emoji sprite name; a coroutine shows each one and then fades it out. Per-seat
 * counters let a newer message cancel an older coroutine's fade. SendMsg forwards the chosen code
 * to the multiplayer server only outside Single mode, and it closes the picker in every case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class EmojiControl : MBehaviour {
	public static EmojiControl Instance;
	public ButtonSwitchPanel closeButton;
	public UILabel[] chatText = new UILabel[4];
	public UISprite[] chatEmo = new UISprite[4];
	public AnimationCurve emoScale;
	/// <summary>
	/// Each new message increments the seat's counter, and a coroutine holding a stale value stops
	/// touching that seat.
	/// </summary>
	int[] txtID = new int[4];		//the newest message of each player
	int[] emoID = new int[4];
	static Dictionary<string, string> txtDict = new Dictionary<string, string>(){
		{"T01", "請多多指教!"},
		{"T02", "摸不到好牌…"},
		{"T03", "準備聽牌!"},
		{"T04", "感謝各位!"},
		{"T05", "快放槍給我"},
		{"T06", "風水輪流轉!"},
		{"T07", "牌都在我手上"},
	};
	static Dictionary<string, string> emoDict = new Dictionary<string, string>(){
		{"E01", "Alto_Express_1"},
		{"E02", "Alto_Express_2"},
		{"E03", "Alto_Express_3"},
		{"E04", "Alto_Express_4"},
		{"E05", "Alto_Express_5"},
		{"E06", "Alto_Express_6"},
		{"E07", "Alto_Express_7"},
		{"E08", "Alto_Express_8"},
		{"E09", "Alto_Express_9"},
		{"E10", "Alto_Express_10"},
		{"E11", "Alto_Express_11"},
		{"E12", "Alto_Express_12"},
		{"E13", "Alto_Express_13"},
		{"E14", "Alto_Express_14"},
		{"E15", "Alto_Express_15"},
		{"E16", "Alto_Express_16"},
		{"E17", "Alto_Express_17"},
		{"E18", "Alto_Express_18"},
		{"E19", "Alto_Express_19"},
		{"E20", "Alto_Express_20"},
		{"E21", "Alto_Express_21"},
		{"E22", "Alto_Express_22"},
		{"E23", "Alto_Express_23"},
		{"E24", "Alto_Express_24"},
		{"E25", "Alto_Express_25"},
		{"E26", "Alto_Express_26"},
		{"E27", "Alto_Express_27"},
		{"E28", "Alto_Express_28"},
		{"E29", "Alto_Express_29"},
		{"E30", "Alto_Express_30"},
	};

	void Awake(){Instance = this;}
	public void ShowMsg(int player, string msg){
		// Only the first character picks the path, so other prefixes are ignored and an empty
		// string throws.
		if(msg[0] == 'T'){
			StartCoroutine(showTxt(player, msg));
		}
		else if(msg[0] == 'E'){
			StartCoroutine(showEmo(player, msg));
		}
	}

	IEnumerator showTxt(int player, string msg){
		int id = ++txtID[player];
		// An unknown code throws KeyNotFoundException here.
		chatText[player].text = txtDict[msg];
		chatText[player].alpha = 1f;
		chatText[player].SetActive(true);
		float timer = 0;
		// The hold phase has no id check, so a newer message cancels this one only once its fade
		// begins.
		while(timer < 0.8f)
		{
			yield return null;
			timer += Time.unscaledDeltaTime;
		}
		timer = 0;
		while(timer<1f)
		{
			yield return null;
			if(id != txtID[player]) yield break;
			// Scaling by 3.3 makes the fade last about 0.3 s, and Lerp clamps a timer past 1 to
			// alpha 0.
			timer += Time.unscaledDeltaTime*3.3f;
			chatText[player].alpha = Mathf.Lerp(1, 0, timer);
		}
		chatText[player].SetActive(false);
		yield break;

	}

	IEnumerator showEmo(int player, string msg){
		int id = ++emoID[player];
		chatEmo[player].spriteName = emoDict[msg];
		chatEmo[player].alpha = 1;
		chatEmo[player].SetActive(true);

		float timer = 0;
		while(timer<1)
		{
			timer += Time.unscaledDeltaTime;
			// The curve is sampled over the first second of unscaled time to animate the pop-in
			// scale.
			chatEmo[player].transform.localScale = emoScale.Evaluate(timer)*Vector3.one;
			yield return null;
			if(id != emoID[player]) yield break;
		}

		timer = 0;
		while(timer<1f)
		{
			yield return null;
			if(id != emoID[player]) yield break;
			timer += Time.unscaledDeltaTime*3.3f;
			chatEmo[player].alpha = Mathf.Lerp(1, 0, timer);
		}
		chatEmo[player].SetActive(false);
		yield break;
	}

	public void SendMsg(string msg){
		// Nothing is sent when the game controller is disabled or in Single mode.
		if(MjGameControl.instance.enabled && MjGameControl.GameMode != MjGameControl.UserMode.Single){
			ZalladexConnection.TcpFormPlain form = new ZalladexConnection.TcpFormPlain();
			form.AddField("evnt", "chat");
			form.AddField("msg", msg);
			ZalladexConnection.MultiplayerNetwork.instance.Query(form);
		}
		// The close button's release is simulated whether or not a message was sent.
		closeButton.OnPress(false);
	}

	public void Toggle(bool active){
		closeButton.targetPanel.SetActive(active);
		closeButton.SetActive(false);
	}
}
