/*
 * Shows GameServer.InviteList in six recycled FriendButt rows, or an empty-list message when the
 * list has no entries. OpenScrollView resets the window to the first entry and the panel to its
 * origin. Update then flips the window one entry at a time as the panel is dragged past fixed
 * limits, shifting the panel 90 units and the clip offset the opposite way.
 */
using DarkTonic.MasterAudio;
using TextLocalization;
using UnityEngine;
using ZallaDexLogin;

public class InviteFriendPanel : MonoBehaviour
{
	public static InviteFriendPanel instance;

	public UIPanel myPanel;
	public Transform panelTrans;
	int start;

	public GameObject m_DataScrollView;
	public GameObject m_emptyDataMessage;
	bool m_IsHaveData = false;

	public FriendButt[] buttons = new FriendButt[6];

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		OpenScrollView(GameServer.InviteList.Length > 0);
	}

	void Update()
	{
		// Without data the scroll view is hidden and no flipping happens.
		if (!m_IsHaveData) return;

		// A flip moves y by 90, e.g. 175 to 85, which lands between the 50 and 170 limits so the
		// next frame does not flip back.
		if (panelTrans.localPosition.y > 170f)
		{
			flipDown();
		}
		else if (panelTrans.localPosition.y < 50f)
		{
			if (start > 0)
			{
				flipUp();
			}
		}
	}

	void flipDown()
	{
		// Stops once the last six entries are showing: with 8 invites start tops out at 2.
		if (start + 6 >= GameServer.InviteList.Length) return;

		start++;
		SetDataToButton();
		panelTrans.localPosition -= new Vector3(0f, 90f, 0f);
		myPanel.clipOffset += new Vector2(0f, 90f);
	}

	void flipUp()
	{
		start--;
		SetDataToButton();
		panelTrans.localPosition += new Vector3(0f, 90f, 0f);
		myPanel.clipOffset -= new Vector2(0f, 90f);
	}

	void SetDataToButton()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Rows beyond the list are disabled, so a list shorter than six leaves trailing rows
			// blank.
			if(start + i <  GameServer.InviteList.Length)
			{
				Friend _friendData = GameServer.InviteList[start + i];
				buttons[i].Setup(_friendData,FriendPanelType.Invite);
			}
			else
				buttons[i].disable();
		}
	}

	/// <summary>
	/// Called after the invite list changes; it scrolls back to the top whenever entries remain.
	/// </summary>
	public void OnDataModify()
	{
		OpenScrollView(GameServer.InviteList.Length > 0);
	}

	void OpenScrollView(bool iOpen)
	{
		if (iOpen)
		{
			m_IsHaveData = true;
			m_DataScrollView.SetActive(true);
			m_emptyDataMessage.SetActive(false);
			start = 0;
			SetDataToButton();
			panelTrans.localPosition = new Vector3(0f, 0f, 0f);
			myPanel.clipOffset = new Vector2(0f, 0f);
		}
		else
		{
			m_IsHaveData = false;
			m_DataScrollView.SetActive(false);
			m_emptyDataMessage.SetActive(true);
		}
	}
}
