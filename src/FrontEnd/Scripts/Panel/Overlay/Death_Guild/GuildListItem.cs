/*
 * Fills one reused row of the guild list and sends its join and details clicks to GuildListPanel.
 * The join button hides when the guild has 36 members or the panel says the player can't apply,
 * and rank 0 leaves the rank label blank.
 */
using UnityEngine;
using ZallaDexLogin;

public class GuildListItem : MBehaviour
{
	public UILabel guildName, guildMaster, score, memberCount, rank;
	public GameObject joinButton;
	private Guild guild;
	
	public void Setup(Guild _guild, bool joinable, int _rank = 0)
	{
		guild = _guild;
		guildName.text = guild.guildName;
		guildMaster.text = guild.guildMaster.Split('|')[0];
		score.text = guild.weekly.ToString("N0");
		memberCount.text = guild.memberCount + "/36";
		if (_rank > 0)
			rank.text = _rank + ".";
		else
			rank.text = string.Empty;
		joinButton.SetActive(joinable && guild.memberCount < 36);
		SetActive(true);
	}
	
	public void ApplytoJoin()
	{
		GuildListPanel.Instance.JoinGuild(guild.guildID);
	}
	
	public void ShowDetails()
	{
		GuildListPanel.Instance.ShowGuildDetails(guild);
	}
}
