/*
 * Shows GameServer.FriendList through six reused FriendButt rows, where start is the index of the
 * friend in the first row. On enable, and whenever OnDataModify is called, OpenScrollView shows
 * either the empty message or the list from its top. Update then shifts the window by one friend
 * when the dragged panel passes 170 or drops below 50. Each shift moves the panel and its clip
 * offset one 90-unit row the other way.
 */
using UnityEngine;
using ZallaDexLogin;

public enum FriendPanelType { MyList, Search, Invite, Battle }

public class MjFriend {
	public static Texture2D DefaultPortrait = new Texture2D(1, 1);	//blank placeholder
}

//the mail panel, to the friend with sendID
public class SendMail : MonoBehaviour {
	public static int sendID;
}

//the player's friends, paged
public class ExistFriendPanel : MonoBehaviour
{
	public static GameObject SendMail;
	public GameObject sendMailPanel;

	public UIPanel myPanel;
	public Transform panelTrans;
	int start;

	public GameObject m_DataScrollView;
	public GameObject m_emptyDataMessage;
	bool m_IsHaveData = false;

	public FriendButt[] buttons = new FriendButt[6];

	void Awake()
	{
		SendMail = sendMailPanel;
	}

	void OnEnable()
	{
		OpenScrollView(GameServer.FriendList.Length > 0);
	}

	void Update()
	{
		if (!m_IsHaveData) return;

		if (panelTrans.localPosition.y > 170f)
			flipDown();
		else if (panelTrans.localPosition.y < 50f && start > 0)
			flipUp();
	}

	void flipDown()
	{
		// This stops once the last friend fills the sixth row, so with 10 friends start goes no
		// higher than 4.
		if (start + 6 >= GameServer.FriendList.Length) return;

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
			if (start + i < GameServer.FriendList.Length)
				buttons[i].Setup(GameServer.FriendList[start + i], FriendPanelType.MyList);
			else
				buttons[i].disable();
		}
	}

	public void OnDataModify()
	{
		OpenScrollView(GameServer.FriendList.Length > 0);
	}

	void OpenScrollView(bool iOpen)
	{
		m_IsHaveData = iOpen;
		m_DataScrollView.SetActive(iOpen);
		m_emptyDataMessage.SetActive(!iOpen);
		if (!iOpen) return;
		start = 0;
		SetDataToButton();
		panelTrans.localPosition = Vector3.zero;
		myPanel.clipOffset = Vector2.zero;
	}
}
