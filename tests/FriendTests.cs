using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// The friend rows and panels on the game server stand-in. 阿明 is friends with 小美, 靜香 asked
// 阿明, and 阿明 asked 胖虎.
public class FriendTests : ServerScene {
	/// <summary>
	/// Each row gets a UIButton with an empty-method delegate on its invite button, so the test can
	/// read back which handler Setup put there.
	/// </summary>
	FriendButt Row(GameObject manager){
		FriendButt b = Obj("friend", manager, false).AddComponent<FriendButt>();
		b.m_ManagerPanel = manager;
		Wire(b).m_inviteButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(b, ""));
		return b;
	}

	/// <summary>
	/// Six rows, set through the panel's "buttons" field.
	/// </summary>
	T Panel<T>() where T : MonoBehaviour, new() {
		GameObject go = Obj(typeof(T).Name, null, false);
		T panel = Wire(go.AddComponent<T>());
		FriendButt[] rows = Enumerable.Range(0, 6).Select(i => Row(go)).ToArray();
		typeof(T).GetField("buttons").SetValue(panel, rows);
		return panel;
	}

	static string[] Shown(Component panel){
		return ((FriendButt[])panel.GetType().GetField("buttons").GetValue(panel)).Where(b => b.gameObject.activeSelf).Select(b => b.m_nickName.text).ToArray();
	}

	/// <summary>
	/// The order is delete, invite, accept, refuse, cancel.
	/// </summary>
	static bool[] Buttons(FriendButt b){
		return new[]{ b.m_deleteButton, b.m_inviteButton, b.m_acceptButton, b.m_refuseButton, b.m_cancelButton }.Select(x => x.activeSelf).ToArray();
	}

	[Fact]
	public void RowShowsButtonsLoginTitleAndPicture(){
		SignIn("阿明");
		FriendButt b = Row(Obj("manager"));
		b.Setup(GameServer.FriendList[0], FriendPanelType.MyList);
		// FriendList[0] is the accepted friend 小美.
		Assert.Equal(("小美", "8", "TLE00002", "TitleBack_Bronze"), (b.m_nickName.text, b.m_level.text, b.titleSprite.spriteName, b.titleBack.spriteName));
		Assert.Equal("上次登入: 2小時前", b.m_cooldown.text);
		Assert.Equal(new[]{ true, false, false, false, false }, Buttons(b));
		b.OnPetIconClick();
		Assert.Equal("招財貓 (Lv3)\n每局多得金幣", UITooltip.shown);
		b.Setup(GameServer.FriendList[1], FriendPanelType.MyList);
		Assert.Equal("上次登入: 2天前", b.m_cooldown.text);
		Assert.Equal("TitleBack_None", b.titleBack.spriteName);
		// FriendList[1] is 靜香's pending request, so only accept and refuse show.
		Assert.Equal(new[]{ false, false, true, true, false }, Buttons(b));
		Friend other = new Friend{ nick = "路人", friendship = 1, fbid = "fb1", lastSeen = GameServer.ServerTime.AddMinutes(-10) };
		b.Setup(other, FriendPanelType.MyList);
		Assert.Equal("上次登入: 10分鐘前", b.m_cooldown.text);
		// friendship 1 (not friends) shows only the invite button, which in MyList is wired to the
		// accept handler.
		Assert.Equal(new[]{ false, true, false, false, false }, Buttons(b));
		Assert.Equal("OnAcceptButtonClick", b.m_inviteButton.GetComponent<UIButton>().onClick[0].methodName);
		Assert.Same(MjFriend.DefaultPortrait, b.m_playerPic.mainTexture);
		// The default portrait shows until the picture request returns. The known fbid gets the
		// 1x1 PNG.
		Until(() => b.m_playerPic.mainTexture != MjFriend.DefaultPortrait);
		Assert.Equal(1, ((Texture2D)b.m_playerPic.mainTexture).width);
		other.fbid = "nobody";
		// A lastSeen 30 seconds ahead of server time still reads as just now.
		other.lastSeen = GameServer.ServerTime.AddSeconds(30);
		b.Setup(other, FriendPanelType.Search);
		Assert.Equal("上次登入: 剛剛", b.m_cooldown.text);
		Assert.Equal("OnInviteButtonClick", b.m_inviteButton.GetComponent<UIButton>().onClick[0].methodName);
		// An fbid no player has gets a 404, so the default portrait stays.
		Host.Run(0.5f);
		Assert.Same(MjFriend.DefaultPortrait, b.m_playerPic.mainTexture);
		b.Setup(other, FriendPanelType.Invite);
		Assert.Equal(new[]{ false, false, false, false, true }, Buttons(b));
		b.Setup(other, FriendPanelType.Battle);
		Assert.DoesNotContain(true, Buttons(b));
		b.OnPetIconClick();
		Assert.Equal(" (Lv0)\ndes", UITooltip.shown);
	}

	[Fact]
	public void MyListAcceptsDeletesMailsAndPages(){
		// Players 7 to 12 become accepted friends of player 1 (阿明). That makes eight rows, more
		// than the six shown.
		for(int i = 7; i <= 12; i++){
			server.data["players"].AsArray().Add(new JsonObject{ ["id"] = i, ["nick"] = "友" + i, ["level"] = 1, ["coin"] = 0, ["gem"] = 0, ["credit"] = 0, ["fbid"] = "",
				["lastSeen"] = "2026-12-11T00:00:00", ["guildID"] = 0, ["guildRole"] = 0, ["guildTime"] = "2026-01-01T00:00:00", ["score"] = 0, ["hero"] = "h", ["items"] = new JsonObject(), ["trophies"] = new JsonArray() });
			server.data["friendships"].AsArray().Add(new JsonObject{ ["from"] = 1, ["to"] = i, ["accepted"] = true });
		}
		SignIn("阿明");
		ExistFriendPanel panel = Panel<ExistFriendPanel>();
		panel.gameObject.SetActive(true);
		Assert.Equal(new[]{ "小美", "靜香", "友7", "友8", "友9", "友10" }, Shown(panel));
		// Scrolling to y 200 moves the list down one row, and the position is expected to be reset
		// to 110.
		panel.panelTrans.localPosition = new Vector3(0, 200, 0);
		Host.Frame();
		Assert.Equal(new[]{ "靜香", "友7", "友8", "友9", "友10", "友11" }, Shown(panel));
		Assert.Equal(110, panel.panelTrans.localPosition.y);

		// After the scroll, buttons[0] is 靜香. Accepting refreshes the list and scrolls back to 0,
		// so her row is buttons[1] with only delete.
		panel.buttons[0].OnAcceptButtonClick();
		Until(() => !Loading.isShowing);
		Assert.Equal(new[]{ true, false, false, false, false }, Buttons(panel.buttons[1]));
		Assert.Equal(0, panel.panelTrans.localPosition.y);

		// buttons[0] is 小美 again, whose id is 2.
		panel.buttons[0].OnMailButtonClick();
		Assert.Equal(2, SendMail.sendID);
		Assert.True(panel.sendMailPanel.activeSelf);

		panel.buttons[0].OnDelButtonClick();
		ConfirmationWindow.Confirm(true);
		Until(() => !Loading.isShowing);
		// Once 小美 is deleted, 靜香 moves to the top.
		Assert.Equal("靜香", panel.buttons[0].m_nickName.text);
		Assert.DoesNotContain(GameServer.FriendList, f => f.id == 2);
	}

	[Fact]
	public void SearchInvitesAndInviteListCancels(){
		SignIn("阿明");
		SearchFriendPanel search = Panel<SearchFriendPanel>();
		search.gameObject.SetActive(true);
		search.m_SearchInput.value = "沒有人";
		search.OnSearchButtonClick();
		Until(() => !Loading.isShowing);
		Assert.True(search.m_emptyDataMessage.activeSelf);
		search.m_SearchInput.value = "大";
		search.OnSearchButtonClick();
		Until(() => !Loading.isShowing);
		// The search matches part of the name, and only 大雄 contains "大".
		Assert.Equal(new[]{ "大雄" }, Shown(search));
		UICamera.Click(search.buttons[0].m_inviteButton);
		Until(() => !Loading.isShowing);
		Assert.False(search.m_DataScrollView.activeSelf);
		// The new invite is listed after the existing one to 胖虎 (id 6).
		Assert.Equal(new[]{ 6, 3 }, GameServer.InviteList.Select(f => f.id));

		InviteFriendPanel invites = Panel<InviteFriendPanel>();
		invites.gameObject.SetActive(true);
		Assert.Equal(new[]{ "胖虎", "大雄" }, Shown(invites));
		invites.buttons[0].OnCancelButtonClick();
		Until(() => !Loading.isShowing);
		Assert.Equal(new[]{ "大雄" }, Shown(invites));
		invites.buttons[0].OnCancelButtonClick();
		Until(() => !Loading.isShowing);
		Assert.True(invites.m_emptyDataMessage.activeSelf);
		// With both invites cancelled, player 1 has no pending request left in the server data.
		Assert.DoesNotContain(server.data["friendships"].AsArray(), x => (int)x["from"] == 1 && !(bool)x["accepted"]);
	}
}
