/*
 * Lists the results of a friend search in six recycled FriendButt rows. OnSearchButtonClick sends
 * the input text, and OnSearchFinish shows the rows when GameServer.FriendSearched has entries, or
 * the empty message on error or no results. Scrolling flips the window by one entry when the panel
 * is dragged past y 170 or under 50, moving the panel 90 units back.
 */
using DarkTonic.MasterAudio;
using TextLocalization;
using UnityEngine;
using ZallaDexLogin;

public class SearchFriendPanel : MonoBehaviour
{
	public UIPanel myPanel;
	public Transform panelTrans;
	int start;

	public UIInput m_SearchInput;
	public GameObject m_DataScrollView;
	public GameObject m_emptyDataMessage;

	public FriendButt[] buttons = new FriendButt[6];

	void OnEnable()
	{
		// Each opening starts on the empty message, hiding earlier results.
		OpenScrollView(false);
	}

	void Update()
	{
		// This runs even while the results view is hidden; flipDown's bound keeps the window
		// within the last six results.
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
		// With 10 results start can reach 4, showing entries 4 to 9.
		if (start + 6 >= GameServer.FriendSearched.Length) return;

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

	public void OnSearchButtonClick()
	{
		string _searchText = m_SearchInput.value;
		Loading.Show();
		GameServer.friendQuery(FriendAction.search, _searchText, OnSearchFinish);
	}

	void OnSearchFinish(string error, string message)
	{
		Loading.Hide();

		if (error == null)
			OpenScrollView(GameServer.FriendSearched.Length > 0);
		else
			OpenScrollView(false);
	}

	void SetDataToButton()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if(start + i <  GameServer.FriendSearched.Length)
			{
				Friend _friendData = GameServer.FriendSearched[start + i];
				buttons[i].Setup(_friendData,FriendPanelType.Search);
			}
			else
				buttons[i].disable();
		}
	}

	public void OnDataModify()
	{
		// A data change hides the results rather than rebuilding them.
		OpenScrollView(false);
	}

	void OpenScrollView(bool iOpen)
	{
		if (iOpen)
		{
			m_DataScrollView.SetActive(true);
			m_emptyDataMessage.SetActive(false);
			start = 0;
			SetDataToButton();
			panelTrans.localPosition = new Vector3(0f, 0f, 0f);
			myPanel.clipOffset = new Vector2(0f, 0f);
		}
		else
		{
			m_DataScrollView.SetActive(false);
			m_emptyDataMessage.SetActive(true);
		}
	}

}
