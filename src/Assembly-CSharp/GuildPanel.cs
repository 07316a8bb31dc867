/*
 * Drives the guild screen: on enable it requests the member list, then OnMemberLoaded fills the
 * header labels and splits GameServer.GuildDetails.members into a member list and an applicant
 * list, each shown in its own clipped panel. Both lists reuse a small pool of row items, and
 * Update shifts the data window one row at a time as a panel is dragged. It moves the panel
 * transform and the clip offset in opposite directions so the view stays steady. Button visibility
 * follows the player's guildRole and the selected member's role. Server actions show Loading
 * before the request and hide it in the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZallaDexLogin;

public class GuildPanel : MBehaviour {
	/// <summary>
	/// Set to this component in Awake; a later GuildPanel would overwrite it.
	/// </summary>
	public static GuildPanel Instance;

	/// <summary>
	/// Row spacing for the member list, used both to place the pooled rows and as the distance one
	/// flip moves the panel.
	/// </summary>
	public float rowHeight = 60f;

	/// <summary>
	/// Display label for each guild role code; a code outside the five keys has no entry, so a
	/// direct indexer lookup with it throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<int, string> roleString;

	static GuildPanel() {
		Dictionary<int, string> roles = new Dictionary<int, string>() {
			{ 0, "申請者" }, { 1, "成員" }, { 2, "幹部" }, { 5, "會長" }, { 99, "已退出" },
		};
		roleString = roles;
	}

	void Awake() {
		Instance = this;
	}

	public UILabel level;
	public UILabel guildMaster;
	public UILabel memberCount;
	public UILabel weekly;
	public UILabel motto;

	public GuildMemberItem button;
	/// <summary>
	/// Pool size, zero until InitButtons runs; Update checks it before touching the lists.
	/// </summary>
	int buttonCount;
	GuildMemberItem[] buttons;

	bool buttonInited;
	public UIPanel myPanel;
	public Transform panelTrans;
	/// <summary>
	/// Index of the member bound to row 0, which is also the number of flips applied that
	/// ResetPosition undoes.
	/// </summary>
	int start;

	public GuildMemberItem button2;
	int buttonCount2;
	GuildMemberItem[] buttons2;

	public UIPanel myPanel2;
	public Transform panelTrans2;
	int start2;

	public float rowHeight2 = 60f;

	public UIInput mottoEdit;
	public GameObject mottoPanel;

	public GameObject mottoButton;
	public GameObject memberButton;
	public GameObject applicantButton;

	public GameObject leaveButton;
	public GameObject disbandButton;

	public GameObject promoteButton;
	public GameObject demoteButton;
	public GameObject kickButton;
	public GameObject transferButton;

	public GameObject friendButton;

	public GameObject memberTab;
	public GameObject applicantTab;

	/// <summary>
	/// True while the applicant tab is showing; it decides which tab-switch button ReloadButtons
	/// exposes.
	/// </summary>
	bool seeinApplicant;

	void OnEnable() {
		GuildControl.Instance.subject.text = GameServer.playerInfo.guildName;
		Loading.Show();
		// Loading stays up until OnMemberLoaded runs for this request.
		GameServer.guildQuery(GuildAction.memberList, GameServer.playerInfo.guildID, OnMemberLoaded);
		ReloadButtons();
	}

	void ReloadButtons() {
		// Only guildRole 5 may edit the motto or disband, and it is the one role that cannot
		// leave.
		mottoButton.SetActive(GameServer.playerInfo.guildRole == 5);
		leaveButton.SetActive(GameServer.playerInfo.guildRole != 5);
		disbandButton.SetActive(GameServer.playerInfo.guildRole == 5);
		// Roles 5 and 2 see just the button leading to the tab not currently shown; other roles
		// see neither.
		memberButton.SetActive(GameServer.playerInfo.guildRole == 5 || GameServer.playerInfo.guildRole == 2 ? seeinApplicant : false);
		applicantButton.SetActive(GameServer.playerInfo.guildRole == 5 || GameServer.playerInfo.guildRole == 2 ? !seeinApplicant : false);
		// Management buttons start hidden; MemberMgnt reveals them after a row is chosen.
		promoteButton.SetActive(false);
		demoteButton.SetActive(false);
		kickButton.SetActive(false);
		transferButton.SetActive(false);
		friendButton.SetActive(false);
	}

	void InitButtons() {
		// Enough rows to cover the clip height (w) plus two spares, so one row can leave an edge
		// while another enters: a 300-high clip with 60-high rows gives 5 + 2 = 7 rows.
		buttonCount = Mathf.CeilToInt(myPanel.baseClipRegion.w / rowHeight) + 2;
		buttons = new GuildMemberItem[buttonCount];
		// The template itself becomes row 0, and each clone sits one row further down.
		buttons[0] = button;
		for(int i = 1; i < buttons.Length; i++) {
			buttons[i] = GameObject.Instantiate(button) as GuildMemberItem;
			buttons[i].transform.parent = button.transform.parent;
			buttons[i].transform.localScale = button.transform.localScale;
			buttons[i].transform.localPosition = button.transform.localPosition + Vector3.up * rowHeight * -i;
		}
		buttonCount2 = Mathf.CeilToInt(myPanel2.baseClipRegion.w / rowHeight2) + 2;
		buttons2 = new GuildMemberItem[buttonCount2];
		buttons2[0] = button2;
		for(int i = 1; i < buttons2.Length; i++) {
			buttons2[i] = GameObject.Instantiate(button2) as GuildMemberItem;
			buttons2[i].transform.parent = button2.transform.parent;
			buttons2[i].transform.localScale = button2.transform.localScale;
			buttons2[i].transform.localPosition = button2.transform.localPosition + Vector3.up * rowHeight2 * -i;
		}
		buttonInited = true;
	}

	void ResetPosition() {
		// Each flipDown moved the panel down a row and the clip offset up a row; this reverses
		// that start times, returning to the first entry while keeping any drag offset within the
		// current row.
		while(start > 0) {
			start--;
			panelTrans.localPosition += new Vector3(0f, rowHeight, 0f);
			myPanel.clipOffset -= new Vector2(0f, rowHeight);
		}
		while(start2 > 0) {
			start2--;
			panelTrans2.localPosition += new Vector3(0f, rowHeight2, 0f);
			myPanel2.clipOffset -= new Vector2(0f, rowHeight2);
		}
	}

	GuildMember[] members;
	GuildMember[] applicants;
	void OnMemberLoaded(string error, string message) {
		Loading.Hide();
		// Loading is hidden before the error check so a failed request still clears it; on error
		// the lists keep their previous contents.
		if(error != null) return;

		level.text = GameServer.GuildDetails.level.ToString();
		// Only the text before the first '|' is shown as the name.
		guildMaster.text = GameServer.GuildDetails.guildMaster.Split('|')[0];
		memberCount.text = GameServer.GuildDetails.memberCount.ToString() + "/36";
		weekly.text = GameServer.GuildDetails.weekly.ToString("N0");
		motto.text = GameServer.GuildDetails.motto;
		// The editor is filled only for a non-empty motto, so an empty one leaves whatever the
		// input already holds.
		if(GameServer.GuildDetails.motto != null)
			if(GameServer.GuildDetails.motto != string.Empty)
				mottoEdit.value = GameServer.GuildDetails.motto;

		// Role 0 goes to the applicant list and roles 1 to 98 to the member list; role 99 and
		// values below 0 appear in neither.
		members = GameServer.GuildDetails.members.Where(x => x.role > 0 && x.role < 99).ToArray();
		applicants = GameServer.GuildDetails.members.Where(x => x.role == 0).ToArray();
		// The pools are built on the first load; later loads scroll both lists back to the top so
		// row 0 lines up with index 0.
		if(!buttonInited) InitButtons();
		else ResetPosition();
		// Rows past the end of the list are hidden: with 3 members and 7 rows, rows 3 to 6 are
		// switched off.
		for(int i = 0; i < buttons.Length; i++) {
			if(members.Length > i) buttons[i].Setup(members[i]);
			else buttons[i].SetActive(false);
		}
		for(int i = 0; i < buttons2.Length; i++) {
			if(applicants.Length > i) buttons2[i].Setup(applicants[i]);
			else buttons2[i].SetActive(false);
		}
	}

	/// <summary>
	/// Binds every row from offset start; Update only flips down while start + buttonCount &lt;
	/// members.Length, so i + start stays in range.
	/// </summary>
	void Refresh() {
		for(int i = 0; i < buttons.Length; i++)
			buttons[i].Setup(members[i+start]);
	}

	void Refresh2() {
		for(int i = 0; i < buttons2.Length; i++)
			buttons2[i].Setup(applicants[i+start2]);
	}

	/// <summary>
	/// Recycles rows as a list is dragged. With rowHeight 60 it flips down once the panel passes y
	/// 150 and up once it falls under 90. A flip moves y by 60 (say 155 to 95), landing between the
	/// two limits so it does not flip straight back.
	/// </summary>
	void Update() {
		// buttonCount is zero until InitButtons, which also means members has been set.
		if(buttonCount > 0) {
			if(start + buttonCount < members.Length && panelTrans.localPosition.y > rowHeight * 2.5f) {
				flipDown();
			} else if(start > 0 && panelTrans.localPosition.y < rowHeight * 1.5f) {
				flipUp();
			}
		}
		if(buttonCount2 > 0) {
			if(start2 + buttonCount2 < applicants.Length && panelTrans2.localPosition.y > rowHeight2 * 2.5f) {
				flipDown2();
			} else if(start2 > 0 && panelTrans2.localPosition.y < rowHeight2 * 1.5f) {
				flipUp2();
			}
		}
	}

	/// <summary>
	/// Advances the window one entry and rebinds, then moves the panel down a row while the clip
	/// offset moves up a row, so the rows look unchanged on screen.
	/// </summary>
	void flipDown(){
		start++;
		Refresh();
		panelTrans.localPosition -= new Vector3(0f, rowHeight, 0f);
		myPanel.clipOffset += new Vector2(0f, rowHeight);
	}

	void flipUp(){
		start--;
		Refresh();
		panelTrans.localPosition += new Vector3(0f, rowHeight, 0f);
		myPanel.clipOffset -= new Vector2(0f, rowHeight);
	}

	/// <summary>
	/// Applicant-list counterpart of flipDown, using rowHeight2.
	/// </summary>
	void flipDown2() {
		start2++;
		Refresh2();
		panelTrans2.localPosition -= new Vector3(0f, rowHeight2, 0f);
		myPanel2.clipOffset += new Vector2(0f, rowHeight2);
	}

	void flipUp2() {
		start2--;
		Refresh2();
		panelTrans2.localPosition += new Vector3(0f, rowHeight2, 0f);
		myPanel2.clipOffset -= new Vector2(0f, rowHeight2);
	}

	public void UpdateMotto() {
		Loading.Show();
		// The editor text goes to the server; the label changes only once the server answers
		// without error.
		GameServer.guildQuery(GuildAction.motto, GameServer.GuildDetails.guildID, mottoEdit.value, OnMottoUpdated);
	}

	void OnMottoUpdated(string error, string message) {
		Loading.Hide();
		if(error != null) return;
		mottoPanel.SetActive(false);
		motto.text = mottoEdit.value;
	}

	public void AcceptApplicant(int memberID) {
		Loading.Show();
		// Accept and reject share one callback, which reloads the list.
		GameServer.guildQuery(GuildAction.approve, GameServer.GuildDetails.guildID, memberID, OnApplicantProcessed);
	}

	public void RejectApplicant(int memberID) {
		Loading.Show();
		GameServer.guildQuery(GuildAction.reject, GameServer.GuildDetails.guildID, memberID, OnApplicantProcessed);
	}

	void OnApplicantProcessed(string error, string message) {
		// On success Loading stays shown through the follow-up memberList request, and the
		// OnMemberLoaded call inside it hides it.
		if(error != null) { Loading.Hide(); return; }
		GameServer.guildQuery(GuildAction.memberList, GameServer.playerInfo.guildID, delegate(string err, string msg) {
			OnMemberLoaded(err, msg);
			// With no applicants left the view returns to the member tab.
			if(applicants.Length == 0) Switch2Member();
		});
	}

	public void Switch2Applicant() {
		applicantTab.SetActive(true);
		memberTab.SetActive(false);
		seeinApplicant = true;
		// ReloadButtons also hides any management buttons left from the other tab.
		ReloadButtons();
	}

	public void Switch2Member() {
		applicantTab.SetActive(false);
		memberTab.SetActive(true);
		seeinApplicant = false;
		ReloadButtons();
	}

	public void Leave() {
		// On confirmation sends a leave request with no guild id; on success the own-guild view is
		// swapped for the guild list.
		ConfirmationWindow.Create("確定退出公會？(退出後24小時內不能加入公會)", (confirm) => {
			if(confirm) {
				Loading.Show();
				GameServer.guildQuery(GuildAction.leave, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					GuildControl.Instance.MyGuild.SetActive(false);
					GuildControl.Instance.GuildList.SetActive(true);
				});
			}
		});
	}

	public void Disband() {
		ConfirmationWindow.Create("確定解散公會？(退出後24小時內不能加入公會)", (confirm) => {
			if(confirm) {
				Loading.Show();
				// Same flow as Leave, but the request carries the guild id.
				GameServer.guildQuery(GuildAction.disband, GameServer.playerInfo.guildID, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					GuildControl.Instance.MyGuild.SetActive(false);
					GuildControl.Instance.GuildList.SetActive(true);
				});
			}
		});
	}

	GuildMember selectedMember;
	public void MemberMgnt(GuildMember _member) {
		// guildRole 1 gets no management or friend buttons; the early return leaves the current
		// button states untouched.
		if(GameServer.playerInfo.guildRole == 1) return;

		promoteButton.SetActive(false);
		demoteButton.SetActive(false);
		kickButton.SetActive(false);
		transferButton.SetActive(false);
		selectedMember = _member;
		// Selected role 1: guildRole 5 may promote, and any viewer not returned above may kick.
		if(selectedMember.role == 1) {
			if(GameServer.playerInfo.guildRole == 5) promoteButton.SetActive(true);
			kickButton.SetActive(true);
		} else if (selectedMember.role == 2) {
			if(GameServer.playerInfo.guildRole == 5) {
				demoteButton.SetActive(true);
				transferButton.SetActive(true);
			} else if(selectedMember.id == GameServer.playerInfo.id) {
				demoteButton.SetActive(true);
			}
		}
		// The friend button needs someone other than the player who is in neither FriendList nor
		// InviteList.
		friendButton.SetActive(selectedMember.id != GameServer.playerInfo.id && !GameServer.FriendList.Any(x => x.id == selectedMember.id) && !GameServer.InviteList.Any(x => x.id == selectedMember.id));
	}

	public void Promote() {
		// The name in the message is taken now, but the id sent is read from selectedMember when
		// the dialog is confirmed.
		ConfirmationWindow.Create("確定任命" + selectedMember.nick.Split('|')[0] + "為幹部？", delegate(bool confirm) {
			if(confirm) {
				Loading.Show();
				GameServer.guildQuery(GuildAction.promote, GameServer.playerInfo.guildID, selectedMember.id, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					// Re-renders from GameServer.GuildDetails as it stands, without a memberList
					// request, then hides the management buttons; the friend button is left as it
					// was.
					OnMemberLoaded(null, null);
					promoteButton.SetActive(false);
					demoteButton.SetActive(false);
					kickButton.SetActive(false);
					transferButton.SetActive(false);
				});
			}
		});
	}

	public void Demote() {
		ConfirmationWindow.Create("確定解任" + selectedMember.nick.Split('|')[0] + "？", delegate(bool confirm) {
			if(confirm) {
				Loading.Show();
				GameServer.guildQuery(GuildAction.demote, GameServer.playerInfo.guildID, selectedMember.id, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					OnMemberLoaded(null, null);
					promoteButton.SetActive(false);
					demoteButton.SetActive(false);
					kickButton.SetActive(false);
					transferButton.SetActive(false);
				});
			}
		});
	}

	public void Transfer() {
		ConfirmationWindow.Create("確定轉讓" + selectedMember.nick.Split('|')[0] + "為公會會長？", delegate(bool confirm) {
			if(confirm) {
				Loading.Show();
				GameServer.guildQuery(GuildAction.transfer, GameServer.playerInfo.guildID, selectedMember.id, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					OnMemberLoaded(null, null);
					promoteButton.SetActive(false);
					demoteButton.SetActive(false);
					kickButton.SetActive(false);
					transferButton.SetActive(false);
				});
			}
		});
	}

	public void Kick() {
		ConfirmationWindow.Create("確定將" + selectedMember.nick.Split('|')[0] + "從公會除名？", delegate(bool confirm) {
			if(confirm) {
				Loading.Show();
				GameServer.guildQuery(GuildAction.kick, GameServer.playerInfo.guildID, selectedMember.id, delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					OnMemberLoaded(null, null);
					promoteButton.SetActive(false);
					demoteButton.SetActive(false);
					kickButton.SetActive(false);
					transferButton.SetActive(false);
				});
			}
		});
	}

	public void AddFriend(){
		ConfirmationWindow.Create("確定向" + selectedMember.nick.Split('|')[0] + "發出好朋邀請？", delegate(bool confirm) {
			if(confirm) {
				Loading.Show();
				// The member id is sent as a string; on success only the friend button is hidden.
				GameServer.friendQuery(FriendAction.add, selectedMember.id.ToString(), delegate(string err, string message) {
					Loading.Hide();
					if(err != null) return;
					friendButton.SetActive(false);
				});
			}
		});
	}
}
