/*
 * Each time the overlay is enabled, shows either MyGuild or GuildList, and enlarges and raises
 * myButton while open, undoing both on disable. Membership needs a guild ID and a role from 1 to
 * 98, so role 0 or 99 shows the list.
 */
using UnityEngine;
using ZallaDexLogin;

public class GuildControl : MonoBehaviour {
	public static GuildControl Instance;

	public GameObject MyGuild;
	public GameObject GuildList;
	
	public UILabel subject;
	public UIWidget myButton;
	
	void OnDisable()
	{
		NguiUtil.TweenSize(myButton, 1f, 8f);
		myButton.depth--;
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnEnable()
	{
		NguiUtil.TweenSize(myButton, 1.25f, 8f);
		myButton.depth++;
		if (GameServer.playerInfo.guildID > 0 && GameServer.playerInfo.guildRole > 0 && GameServer.playerInfo.guildRole < 99)
		{
			MyGuild.SetActive(true);
			GuildList.SetActive(false);
		}
		else
		{
			MyGuild.SetActive(false);
			GuildList.SetActive(true);
		}
	}
}
