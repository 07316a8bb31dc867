/*
 * Runs the guild list, guild panel and guild chat against ServerScene's game server, whose JSON
 * store server.data the tests edit and read back through Player(id). SignIn picks the player, Open
 * builds the guild objects, and Until runs frames until a condition holds. The ids seen here are 1
 * 阿明, 2 小美, 3 大雄 and 6 胖虎. guildRole is 0 for an applicant, 1 member, 2 officer, 5 master and 99
 * none.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// The guild panels as a scene holds them, on the game server stand-in. 阿明 masters 麻將會 with
// 小美 (officer) and 大雄 (member); 阿福 applies; 胖虎 has no guild.
public class GuildTests : ServerScene {
	GuildControl control;
	GuildListPanel list;
	GuildPanel panel;
	GameObject root;

	/// <summary>
	/// Adds a wired row component on a new child of the given content transform, to serve as the
	/// list's or panel's row template.
	/// </summary>
	T Row<T>(Transform parent) where T : Component, new() { return Wire(Obj("row", parent.gameObject).AddComponent<T>()); }

	/// <summary>
	/// Everything, including templates, click delegates and clip regions, is wired while root is
	/// inactive, so activation starts the control fully set up; the wait lets the first request
	/// finish.
	/// </summary>
	void Open(){
		root = Obj("guild", null, false);
		control = Wire(root.AddComponent<GuildControl>());
		list = Wire(control.GuildList.AddComponent<GuildListPanel>());
		list.button = Row<GuildListItem>(list.panelTrans);
		list.button.joinButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(list.button, "ApplytoJoin"));
		list.myPanel.baseClipRegion = new Vector4(0, 0, 0, 180);
		list.search.onChange.Add(new EventDelegate(list, "OnSearchChange"));
		list.createName.onChange.Add(new EventDelegate(list, "OnCreateChange"));
		panel = Wire(control.MyGuild.AddComponent<GuildPanel>());
		panel.button = Row<GuildMemberItem>(panel.panelTrans);
		panel.button2 = Row<GuildMemberItem>(panel.panelTrans2);
		panel.myPanel.baseClipRegion = new Vector4(0, 0, 0, 60);
		root.SetActive(true);
		Until(() => !Loading.isShowing);
	}

	static T[] Items<T>(Transform parent) where T : Component {
		return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).GetComponent<T>()).Where(x => x != null).ToArray();
	}
	string[] Names(){ return Items<GuildListItem>(list.panelTrans).Where(r => r.gameObject.activeSelf).Select(r => r.guildName.text).ToArray(); }
	string[] Members(Transform t){ return Items<GuildMemberItem>(t).Where(r => r.gameObject.activeSelf).Select(r => r.nick.text + ":" + r.role.text).ToArray(); }

	void Confirm(){ ConfirmationWindow.Confirm(true); Until(() => !Loading.isShowing); }

	/// <summary>
	/// Activation decides the view: a player in a guild gets MyGuild with the guild name as
	/// subject, while 阿福, who has only applied, gets the list. Toggling root decides again after a
	/// new SignIn.
	/// </summary>
	[Fact]
	public void ControlOpensMyGuildOrTheList(){
		SignIn("阿明");
		Open();
		Assert.True(control.MyGuild.activeSelf && !control.GuildList.activeSelf);
		Assert.Equal("麻將會", control.subject.text);
		root.SetActive(false);
		SignIn("阿福");
		root.SetActive(true);
		Assert.True(control.GuildList.activeSelf && !control.MyGuild.activeSelf);
	}

	/// <summary>
	/// Six extra guilds with weekly scores 3 to 8 make eight in all. The list sorts them by weekly
	/// score, highest first, and shows four rows.
	/// </summary>
	[Fact]
	public void ListRanksSearchesAndRecyclesRows(){
		for(int i = 3; i <= 8; i++)
			server.data["guilds"].AsArray().Add(new JsonObject{ ["guildID"] = i, ["guildName"] = "會" + i, ["level"] = 1, ["weekly"] = i, ["motto"] = "" });
		SignIn("胖虎");
		Open();
		Assert.Equal(new[]{ "雀神殿", "麻將會", "會8", "會7" }, Names());
		GuildListItem first = Items<GuildListItem>(list.panelTrans)[0];
		Assert.Equal(("1.", "靜香", "9,000", "1/36"), (first.rank.text, first.guildMaster.text, first.score.text, first.memberCount.text));
		Assert.True(list.createButton.activeSelf && first.joinButton.activeSelf);

		list.panelTrans.localPosition = new Vector3(0, 250, 0);
		Host.Frame();
		Assert.Equal(new[]{ "麻將會", "會8", "會7", "會6" }, Names());
		// The frame moved part of the 250 scroll into the clip offset, 160 + 90 = 250, and the
		// names shifted by one row.
		Assert.Equal(160, list.panelTrans.localPosition.y);
		Assert.Equal(90, list.myPanel.clipOffset.y);

		// Items returns the same row objects, so after the scroll first holds 麻將會, and its details
		// describe that guild rather than 雀神殿.
		first.ShowDetails();
		Assert.True(list.detailsPanel.activeSelf);
		Assert.Equal(("麻將會", "阿明", "3/36", "一起胡!"), (list.detailsHeader.text, list.guildMaster.text, list.memberCount.text, list.motto.text));

		// A trailing newline submits the search. Results show no rank, and the clip offset returns
		// to 0.
		list.search.value = "雀\n";
		Until(() => !Loading.isShowing);
		Assert.Equal(new[]{ "雀神殿" }, Names());
		Assert.Equal("", first.rank.text);
		Assert.Equal(0, list.myPanel.clipOffset.y);
	}

	/// <summary>
	/// Applying writes guildID 1 and role 0 for player 6 and swaps create and join for cancel.
	/// CxlJoin resets guildID to 0 and brings join back.
	/// </summary>
	[Fact]
	public void ApplyToJoinAndCancel(){
		SignIn("胖虎");
		Open();
		GuildListItem second = Items<GuildListItem>(list.panelTrans)[1];
		UICamera.Click(second.joinButton);
		Until(() => !Loading.isShowing);
		Assert.Equal((1, 0), ((int)Player(6)["guildID"], (int)Player(6)["guildRole"]));
		Assert.True(list.cxlJoinButton.activeSelf);
		Assert.False(list.createButton.activeSelf || second.joinButton.activeSelf);
		list.CxlJoin();
		Until(() => !Loading.isShowing);
		Assert.Equal(0, (int)Player(6)["guildID"]);
		Assert.False(list.cxlJoinButton.activeSelf);
		Assert.True(second.joinButton.activeSelf);
	}

	[Fact]
	public void CreateNeedsLevelCoinsAndAName(){
		SignIn("胖虎");
		Open();
		list.createName.value = "新會";
		list.OnCreateSubmit();
		Assert.Equal("等級不足", notice.text);
		Assert.False(list.createPanel.activeSelf);
		MjSave.instance.level = 5;
		list.OnCreateSubmit();
		Assert.Equal("金幣不足", notice.text);
		Player(6)["coin"] = 20000;
		Player(6)["level"] = 6;
		SignIn("胖虎");
		list.createPanel.SetActive(true);
		list.createName.value = "";
		list.OnCreateSubmit();
		Assert.True(list.createPanel.activeSelf);
		Assert.False(Loading.isShowing);
		list.createName.value = "新會\n";
		Until(() => control.MyGuild.activeSelf);
		Assert.False(control.GuildList.activeSelf);
		// Creating costs 10000 of the 20000 coins and makes the creator master, role 5.
		Assert.Equal((5, 10000), (GameServer.playerInfo.guildRole, (int)Player(6)["coin"]));
		Assert.Equal("新會", control.subject.text);
	}

	/// <summary>
	/// Players 5 and 6 become applicants to guild 1 alongside 阿福. The master gets the motto,
	/// disband and applicant buttons, but not leave or member, and weekly shows with a thousands
	/// comma.
	/// </summary>
	[Fact]
	public void MasterSeesTheGuildAndHandlesApplicants(){
		Player(6)["guildID"] = 1;
		Player(5)["guildID"] = 1;
		Player(5)["guildRole"] = 0;
		SignIn("阿明");
		Open();
		Assert.Equal(("3", "阿明", "3/36", "5,000", "一起胡!"), (panel.level.text, panel.guildMaster.text, panel.memberCount.text, panel.weekly.text, panel.motto.text));
		Assert.Equal(new[]{ "阿明:會長", "小美:幹部", "大雄:成員" }, Members(panel.panelTrans));
		Assert.Equal("2小時前", Items<GuildMemberItem>(panel.panelTrans)[1].lastSeen.text);
		Assert.Equal(new[]{ "阿福:申請者", "靜香:申請者" }, Members(panel.panelTrans2));
		Assert.True(panel.mottoButton.activeSelf && panel.disbandButton.activeSelf && panel.applicantButton.activeSelf);
		Assert.False(panel.leaveButton.activeSelf || panel.memberButton.activeSelf);
		panel.panelTrans2.localPosition = new Vector3(0, 160, 0);
		Host.Frame();
		Assert.Equal(new[]{ "靜香:申請者", "胖虎:申請者" }, Members(panel.panelTrans2));

		// Rejecting the second applicant row, player 6, sets its guildID back to 0. After that
		// refresh the first row is 阿福, whose acceptance makes the count 4/36, and the member list
		// still shows three rows until it is scrolled.
		Items<GuildMemberItem>(panel.panelTrans2)[1].Reject();
		Until(() => !Loading.isShowing);
		Items<GuildMemberItem>(panel.panelTrans2)[0].Accept();
		Until(() => panel.memberCount.text == "4/36");
		Assert.Equal(new[]{ "阿明:會長", "小美:幹部", "大雄:成員" }, Members(panel.panelTrans));
		Assert.Equal(new[]{ "靜香:申請者" }, Members(panel.panelTrans2));
		Assert.Equal(0, (int)Player(6)["guildID"]);

		panel.panelTrans.localPosition = new Vector3(0, 160, 0);
		Host.Frame();
		Assert.Equal(new[]{ "小美:幹部", "大雄:成員", "阿福:成員" }, Members(panel.panelTrans));

		panel.mottoEdit.value = "新口號";
		panel.UpdateMotto();
		Until(() => !Loading.isShowing);
		Assert.Equal("新口號", panel.motto.text);
		Assert.Equal("新口號", (string)server.data["guilds"][0]["motto"]);
	}

	/// <summary>
	/// Buttons follow both roles. The master on a member gets promote, kick and friend; the master
	/// on an officer gets demote and transfer. Each action waits for a confirmation, then writes
	/// the role: kick gives 99, demote 1, promote 2, and transfer gives 5 to the new master and 2
	/// to the old one.
	/// </summary>
	[Fact]
	public void RolesDecideTheMemberButtons(){
		SignIn("阿明");
		Open();
		GuildMemberItem[] rows = Items<GuildMemberItem>(panel.panelTrans);
		UICamera.Click(rows[2].gameObject);
		Assert.True(rows[2].selected.enabled);
		Assert.True(panel.promoteButton.activeSelf && panel.kickButton.activeSelf && panel.friendButton.activeSelf);
		Assert.False(panel.demoteButton.activeSelf || panel.transferButton.activeSelf);
		panel.AddFriend();
		Confirm();
		Assert.False(panel.friendButton.activeSelf);
		Assert.Contains(GameServer.InviteList, f => f.id == 3);
		panel.Kick();
		Confirm();
		Assert.Equal(99, (int)Player(3)["guildRole"]);
		Assert.False(panel.promoteButton.activeSelf || panel.kickButton.activeSelf);
		UICamera.Click(rows[1].gameObject);
		Assert.True(panel.demoteButton.activeSelf && panel.transferButton.activeSelf);
		panel.Demote();
		Confirm();
		Assert.Equal(1, (int)Player(2)["guildRole"]);
		// Clicking twice leaves the row selected again, so its buttons reflect the changed role.
		UICamera.Click(rows[1].gameObject);
		UICamera.Click(rows[1].gameObject);
		Assert.True(panel.promoteButton.activeSelf);
		panel.Promote();
		Confirm();
		Assert.Equal(2, (int)Player(2)["guildRole"]);
		UICamera.Click(rows[1].gameObject);
		UICamera.Click(rows[1].gameObject);
		Assert.False(rows[2].selected.enabled);
		Assert.True(panel.demoteButton.activeSelf && panel.transferButton.activeSelf);
		Assert.False(panel.friendButton.activeSelf);
		panel.Transfer();
		Confirm();
		Assert.Equal((5, 2), ((int)Player(2)["guildRole"], (int)Player(1)["guildRole"]));

		// After the transfer 阿明 is an officer. A fresh SignIn and re-enabling the panel load that,
		// and his own row then shows only demote.
		SignIn("阿明");
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		Until(() => !Loading.isShowing);
		UICamera.Click(Items<GuildMemberItem>(panel.panelTrans).First(r => r.nick.text == "阿明").gameObject);
		Assert.True(panel.demoteButton.activeSelf);
		Assert.False(panel.transferButton.activeSelf || panel.promoteButton.activeSelf);
	}

	/// <summary>
	/// A member gets only leave and no action on any row. After leaving, with role 99, the list
	/// shows neither create nor join.
	/// </summary>
	[Fact]
	public void MemberSeesNoButtonsAndLeavesForTheList(){
		SignIn("大雄");
		Open();
		Assert.True(panel.leaveButton.activeSelf);
		Assert.False(panel.disbandButton.activeSelf || panel.applicantButton.activeSelf || panel.mottoButton.activeSelf);
		UICamera.Click(Items<GuildMemberItem>(panel.panelTrans)[0].gameObject);
		Assert.False(panel.promoteButton.activeSelf || panel.kickButton.activeSelf || panel.friendButton.activeSelf);
		panel.Leave();
		ConfirmationWindow.Confirm(true);
		Until(() => control.GuildList.activeSelf && !Loading.isShowing);
		Assert.Equal(99, (int)Player(3)["guildRole"]);
		Assert.False(list.createButton.activeSelf || Items<GuildListItem>(list.panelTrans)[0].joinButton.activeSelf);
	}

	/// <summary>
	/// Declining the confirmation changes nothing. Accepting removes 麻將會 and sets officer 小美's role
	/// to 99.
	/// </summary>
	[Fact]
	public void MasterDisbandsAfterTheConfirmation(){
		SignIn("阿明");
		Open();
		panel.Disband();
		ConfirmationWindow.Confirm(false);
		Assert.True(control.MyGuild.activeSelf);
		panel.Disband();
		ConfirmationWindow.Confirm(true);
		Until(() => control.GuildList.activeSelf && !Loading.isShowing);
		Assert.Equal(new[]{ "雀神殿" }, Names());
		Assert.Equal(99, (int)Player(2)["guildRole"]);
	}

	/// <summary>
	/// The input stays disabled until the history loads, shown as a coloured welcome line followed
	/// by nick: msg lines. Others' messages appear only after more than 3 s. Input is cut to 140
	/// characters, and a newline sends and clears it with colour tags stripped; a bare newline
	/// sends nothing.
	/// </summary>
	[Fact]
	public void ChatLoadsRefreshesAndSends(){
		SignIn("阿明");
		GameObject go = Obj("chat", null, false);
		GuildChat chat = Wire(go.AddComponent<GuildChat>());
		chat.textList.textLabel = Obj("label", chat.textList.gameObject).AddComponent<UILabel>();
		chat.myInput.onChange.Add(new EventDelegate(chat, "OnInputChange"));
		go.SetActive(true);
		Assert.False(chat.myInput.collider.enabled);
		Until(() => chat.myInput.collider.enabled);
		Assert.Equal("[FF0000]歡迎來到公會聊天室![-]\n小美: 大家好\n大雄: 今天手氣不錯", chat.textList.textLabel.text);

		server.SendChat(Player(3), "再來一局");
		Host.Run(3f);
		Assert.DoesNotContain("再來一局", chat.textList.textLabel.text);
		Until(() => chat.textList.textLabel.text.EndsWith("大雄: 再來一局"));

		chat.myInput.value = new string('好', 150);
		Assert.Equal(140, chat.myInput.value.Length);
		chat.myInput.value = "[FF0000]你好[-]\n";
		Assert.Equal("", chat.myInput.value);
		Until(() => server.data["chats"].AsArray().Count == 4, 0.001f);
		// 200 frames of 0.001 s with 1 ms sleeps give the send real time to finish while game time
		// moves only 0.2 s. The sender's own line then appears once, not twice.
		for(int i = 0; i < 200; i++){ Host.Frame(0.001f); System.Threading.Thread.Sleep(1); }
		server.SendChat(Player(2), "歡迎");
		Until(() => chat.textList.textLabel.text.EndsWith("小美: 歡迎"));
		Assert.Equal(1, chat.textList.textLabel.text.Split("阿明: 你好").Length - 1);
		Assert.Equal("你好", (string)server.data["chats"][3]["msg"]);
		chat.myInput.value = "\n";
		Assert.Equal("", chat.myInput.value);
		Assert.EndsWith("小美: 歡迎", chat.textList.textLabel.text);

		// Reads Host's private static coroutine list by reflection. Polls runs 100 frames of 0.1 s
		// and returns the most coroutines alive at once: re-enabling must leave one poller, and
		// disabling must leave none.
		System.Collections.IList live = (System.Collections.IList)typeof(Host).GetField("coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		int Polls(){ int most = 0; for(int i = 0; i < 100; i++){ Host.Frame(0.1f); System.Threading.Thread.Sleep(2); most = System.Math.Max(most, live.Count); } return most; }
		go.SetActive(false);
		Host.Run(1f);
		go.SetActive(true);
		Until(() => chat.myInput.collider.enabled);
		Assert.Equal(1, Polls());
		go.SetActive(false);
		Polls();
		Assert.Empty(live);
	}
}
