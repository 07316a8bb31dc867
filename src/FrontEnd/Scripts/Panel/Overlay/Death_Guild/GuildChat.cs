/*
 * Shows the guild chat channel. On enable it clears the list, loads recent messages, then polls
 * for newer ones every 3.6 seconds while the component stays enabled and active. chatIDList holds
 * every message ID already shown, so a polled message is never added twice. IDs the server returns
 * for the player's own sends are stored there too, since those lines are already written locally.
 * Input stays blocked until the first load succeeds.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using ZallaDexLogin;

public class GuildChat : MonoBehaviour 
{
	public UITextList textList;
	public UIInput myInput;
	bool activated;
	bool polling;
	int lastID;
	List<int> chatIDList;

	
	void OnEnable(){
		InputSetActive(false);
		textList.Clear();
		lastID = 0;
		chatIDList = new List<int>();
		GameServer.readChat(OnChatLoaded,ChatChannel.Guild);
	}
	
	void OnChatLoaded(string error, SimpleJSON.JSONClass json)
	{
		if (error == null) {
			textList.Add("[FF0000]" + TextLocalization.Language.text("guildChatGreet") + "[-]");
			// Element 0 becomes lastID for the next poll. The loop appends from the last element
			// back to element 0, so element 0 is written last.
			if (json["array"].Count > 0) lastID = json["array"][0]["chatID"].AsInt;
			for (int i = json["array"].Count-1; i >= 0; i--) {
				chatIDList.Add(json["array"][i]["chatID"].AsInt);
				textList.Add(((string)json["array"][i]["nick"]).Split('|')[0] + ": " + ((string)json["array"][i]["msg"]));
			}
			InputSetActive(true);
			// A poll chain still running from an earlier enable is reused instead of starting a
			// second one.
			if(!polling) GoUtil.Delay(RefreshChat, 3.6f, true);
			polling = true;
		}
	}
	
	void RefreshChat()
	{
		GameServer.readChat(OnChatUpdate,ChatChannel.Guild,lastID);
	}
	
	void OnChatUpdate(string error, SimpleJSON.JSONClass json)
	{
		if (error == null) {
			if (json["array"].Count > 0) {
				lastID = json["array"][0]["chatID"].AsInt;
				for (int i = json["array"].Count-1; i >= 0; i--) {
					if (!chatIDList.Contains(json["array"][i]["chatID"].AsInt)) {
						chatIDList.Add(json["array"][i]["chatID"].AsInt);
						textList.Add(((string)json["array"][i]["nick"]).Split('|')[0] + ": " + ((string)json["array"][i]["msg"]));
					}
				}
			}
		}
		// The chain reschedules itself only while enabled and active in the hierarchy, even after
		// an error; otherwise it ends here and polling goes false.
		polling = enabled && gameObject.activeInHierarchy;
		if(polling) GoUtil.Delay(RefreshChat, 3.6f, true);
	}

	void InputSetActive(bool On)
	{
		activated = On;
		myInput.collider.enabled = On;
	}
	
	public void sendChat(string msg)
	{
		GameServer.sendChat(msg, ChatChannel.Guild, OnChatSent);
	}

	void OnChatSent(string error, string message)
	{
		// Recording the sent message's ID makes the next poll skip it, since OnInputSubmit already
		// added that line locally.
		if (error == null) chatIDList.Add(int.Parse(message));
	}
	
	public void OnInputChange()
	{
		if(myInput.value.Length > 140) myInput.value = myInput.value.Substring(0, 140);
		if(myInput.value.Contains('\n'))
			OnInputSubmit();
	}
	
	public void OnInputSubmit()
	{
		if (!activated) return;
		
		if(textList != null)
		{
			myInput.value = myInput.value.Replace("\n", string.Empty);
			string text = NGUIText.StripSymbols(myInput.value);
			
			if(!string.IsNullOrEmpty(text))
			{
				sendChat(text);
				textList.Add(MjSave.instance.playerName + ": " + text);
				myInput.value = string.Empty;
				myInput.isSelected = false;
			}
		}
	}
}
