/*
 * Lists guilds from GameServer.GuildSearched in a scroll view that reuses a fixed pool of rows.
 * Update shifts the pool one row at a time as the panel scrolls, and Refresh rebinds rows starting
 * at the start offset. A full list loads on enable and a search list on submit, and both reset
 * scrolling to the top. Create, join and cancel-join requests update canApply and the visible
 * buttons when they return.
 */
using UnityEngine;
using System.Linq;
using ZallaDexLogin;

public class GuildListPanel : MBehaviour
{
	public static GuildListPanel Instance;
	public GuildListItem button;
	private int buttonCount;
	private GuildListItem[] buttons;
	public UIPanel myPanel;
	public Transform panelTrans;
	public float rowHeight = 90f;
	/// <summary>
	/// Index in GuildSearched shown by the first row; each step equals one row of scroll offset.
	/// </summary>
	private int start;
	private bool buttonInited;
	private bool canApply = true;
	private bool showRank = true;
	
	public UIInput search;
	public UIInput createName;
	public GameObject createPanel;
	public GameObject createButton;
	public GameObject backButton;
	public GameObject cxlJoinButton;
	
	public GameObject detailsPanel;
	public UILabel detailsHeader, level, guildMaster, memberCount, weekly, motto;
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnEnable()
	{
		ReloadButtons();
		Loading.Show();
		GameServer.guildQuery(GuildAction.list,OnListReceived);
	}
	
	private void ReloadButtons()
	{
		bool inGuild = GameServer.playerInfo.guildID > 0 && GameServer.playerInfo.guildRole > 0 && GameServer.playerInfo.guildRole < 99;
		bool pending = GameServer.playerInfo.guildID > 0 && GameServer.playerInfo.guildRole == 0;
		createButton.SetActive(!inGuild && !pending && (GameServer.ServerTime - GameServer.playerInfo.guildTime).TotalHours > 24);
		backButton.SetActive(inGuild);
		cxlJoinButton.SetActive(pending);
		GuildControl.Instance.subject.text = "公會";
	}
	
	void OnListReceived(string error, string message)
	{
		Loading.Hide();
		if (error != null) return;
		// && binds tighter than ||, so applying is allowed with no guild at all, or with role 99
		// once more than 24 hours have passed since guildTime.
		canApply = GameServer.playerInfo.guildID == 0 || GameServer.playerInfo.guildRole == 99 && (GameServer.ServerTime - GameServer.playerInfo.guildTime).TotalHours > 24;
		if (!buttonInited)
			InitButtons();
		else
			ResetPosition();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (GameServer.GuildSearched.Length > i)
				buttons[i].Setup(GameServer.GuildSearched[i], canApply, showRank? 1 + i: 0);
			else
				buttons[i].SetActive(false);
		}
	}

	private void InitButtons()
	{
		// Enough rows to cover the clip height plus two spares, e.g. a 600-unit clip with
		// rowHeight 90 gives ceil(6.67) + 2 = 9 rows.
		buttonCount = Mathf.CeilToInt(myPanel.baseClipRegion.w / rowHeight) + 2;
		buttons = new GuildListItem[buttonCount];
		// The scene's template row becomes row 0, and each clone sits one rowHeight lower than the
		// last.
		buttons[0] = button;
		for(int i = 1; i < buttons.Length; i++)
		{
			buttons[i] = Instantiate(button) as GuildListItem;
			buttons[i].transform.parent = button.transform.parent;
			buttons[i].transform.localScale = button.transform.localScale;
			buttons[i].transform.localPosition = button.transform.localPosition + Vector3.up * rowHeight * -i;
		}
		buttonInited = true;
	}
	
	private void ResetPosition()
	{
		// Undoes every flip at once, so row 0 shows GuildSearched[0] again.
		while(start > 0)
		{
			start--;
			panelTrans.localPosition += new Vector3(0f, rowHeight, 0f);
			myPanel.clipOffset -= new Vector2(0f, rowHeight);
		}
	}
	
	private void Refresh()
	{
		for(int i = 0; i < buttons.Length; i++)
		{
			if (i + start < GameServer.GuildSearched.Length)
				buttons[i].Setup(GameServer.GuildSearched[i+start], canApply, showRank? 1 + i + start: 0);
			else
				buttons[i].SetActive(false);
		}
	}
	
	void Update()
	{
		// buttonCount stays 0 until the first list has arrived and the rows exist.
		if (buttonCount == 0) return;
		if(start + buttonCount < GameServer.GuildSearched.Length)
		{
			// With rowHeight 90, passing y 225 flips down and moves y back by 90, e.g. 226 to 136.
			// That stays above the 135 flip-up line, so rows don't bounce back and forth. Only one
			// flip happens per frame.
			if(panelTrans.localPosition.y > rowHeight * 2.5f){
				flipDown();
				return;
			}
		}
		if(start > 0)
		{
			if(panelTrans.localPosition.y < rowHeight * 1.5f){
				flipUp();
				return;
			}
		}
	}
	
	void flipDown()
	{
		start++;
		Refresh();
		// Moving the panel back one row while the clip offset moves forward keeps the content in
		// place after rows are rebound one item later.
		panelTrans.localPosition -= new Vector3(0f, rowHeight, 0f);
		myPanel.clipOffset += new Vector2(0f, rowHeight);
	}
	
	void flipUp()
	{
		start--;
		Refresh();
		panelTrans.localPosition += new Vector3(0f, rowHeight, 0f);
		myPanel.clipOffset -= new Vector2(0f, rowHeight);
	}
	
	public void OnSearchChange()
	{
		if(search.value.Contains('\n'))
			OnSearchSubmit();
	}
	
	public void OnSearchSubmit()
	{
		search.value = search.value.Replace("\n", string.Empty);
		Loading.Show();
		GameServer.guildQuery(GuildAction.search, search.value, OnGuildSearched);
	}
	
	void OnGuildSearched(string error, string message)
	{
		Loading.Hide();
		// Same reset as ResetPosition, so search results start at the top.
		while(start > 0)
		{
			start--;
			panelTrans.localPosition += new Vector3(0f, rowHeight, 0f);
			myPanel.clipOffset -= new Vector2(0f, rowHeight);
		}
		if (error != null)
		{
			for (int i = 0; i < buttons.Length; i++)
				buttons[i].SetActive(false);
			return;
		}
		for (int i = 0; i < buttons.Length; i++)
		{
			// Search results pass rank 0, so no rank numbers show.
			if (GameServer.GuildSearched.Length > i)
				buttons[i].Setup(GameServer.GuildSearched[i], canApply, 0);
			else
				buttons[i].SetActive(false);
		}
	}
	
	public void OnCreateChange()
	{
		if(createName.value.Length > 20) createName.value = createName.value.Substring(0, 20);
		if(createName.value.Contains('\n'))
			OnCreateSubmit();
	}
	
	public void OnCreateSubmit()
	{
		createName.value = createName.value.Replace("\n", string.Empty);
		// Creating needs level 5 and 10000 coins; each shortfall shows a notice and closes
		// createPanel.
		if(MjSave.instance.level < 5)
			TextEffect.Notice("等級不足");
		else if(MjSave.instance.coin < 10000)
			TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
		else
		{
			// An empty name returns before createPanel closes, leaving it open.
			if(createName.value == string.Empty) return;
			Loading.Show();
			GameServer.guildQuery(GuildAction.create,createName.value,OnGuildCreated);
		}
		createPanel.SetActive(false);
	}
	
	void OnGuildCreated(string error, string message)
	{
		Loading.Hide();
		if (error != null) return;
		// The player now owns a guild, so the overlay switches straight to MyGuild.
		canApply = false;
		GuildControl.Instance.GuildList.SetActive(false);
		GuildControl.Instance.MyGuild.SetActive(true);
	}
	
	public void JoinGuild(int guildID)
	{
		Loading.Show();
		GameServer.guildQuery(GuildAction.join,guildID,OnGuildApplied);
	}
	
	void OnGuildApplied(string error, string message)
	{
		Loading.Hide();
		if (error != null) return;
		canApply = false;
		ReloadButtons();
		// Rebinding the current rows with canApply false hides every join button.
		Refresh();
	}
	
	public void CxlJoin()
	{
		Loading.Show();
		GameServer.guildQuery(GuildAction.cxlJoin, OnCxlJoin);
	}
	
	void OnCxlJoin(string error, string message)
	{
		Loading.Hide();
		if (error != null) return;
		canApply = true;
		ReloadButtons();
		// With canApply restored, rows for guilds under 36 members show join again.
		Refresh();
	}
	
	public void ShowGuildDetails(Guild guild)
	{
		level.text = guild.level.ToString();
		guildMaster.text = guild.guildMaster.Split('|')[0];
		memberCount.text = guild.memberCount + "/36";
		weekly.text = guild.weekly.ToString("N0");
		motto.text = guild.motto;
		detailsHeader.text = guild.guildName;
		detailsPanel.SetActive(true);
	}
}
