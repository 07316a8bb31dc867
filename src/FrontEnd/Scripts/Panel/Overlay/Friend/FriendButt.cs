/*
 * Binds one friend entry to its row: name, title, level, last-login text, portrait and the action
 * buttons for the panel type. Button clicks send friend requests through GameServer.friendQuery.
 * When a request returns, m_ManagerPanel gets an OnDataModify message to reload. The stored player
 * ID, fbid and pet fields are what the click handlers and the pet tooltip read later.
 */
using UnityEngine;
using ZallaDexLogin;

public class FriendButt : MonoBehaviour {

	public UILabel 		m_nickName;
	public UILabel 		m_level;
	public UILabel 		m_cooldown;
	
	public UITexture 	m_playerPic;
	public UI2DSprite 	m_petIcon;
	
	public UISprite		titleBack;
	public UISprite		titleSprite;

	public GameObject   m_deleteButton;
	public GameObject   m_inviteButton;
	public GameObject	m_acceptButton;
	public GameObject	m_refuseButton;
	public GameObject	m_cancelButton;
	
	public GameObject	m_ManagerPanel;
	
	private int		m_playerID;
	private string  m_FbID;
	private int 	m_friendship;
	private string 	m_HeroType;
	private string 	m_PetType;
	private int 	m_PetLevel;

	public void Setup(Friend iData, FriendPanelType iType){
		if(!gameObject.activeSelf){
			gameObject.SetActive(true);
		}

		//notice important number
		m_playerID 	= iData.id;
		m_FbID		= iData.fbid;
		m_friendship = iData.friendship;
		m_HeroType	= iData.hero.type;
		m_PetType	= iData.pet.type;
		m_PetLevel	= iData.pet.level;

		//processing name && title	info
		string[] nickArray	= iData.nick.Split('|');
		m_nickName.text = nickArray[0];
		m_level.text 	= iData.level.ToString();

		// The nick holds the name before '|' and an optional title key after it. Without one, this
		// default key is used for both the title sprite and its backing.
		string titleType = "TLE00000";
		if(nickArray.Length > 1){
			titleType = nickArray[1];
		}
		titleBack.spriteName = MjConfig.Instance.titleBack[titleType];
		titleSprite.spriteName = titleType;

		//processing login state
		if(GameServer.ServerTime > iData.lastSeen){
			System.TimeSpan DiffTime = GameServer.ServerTime - iData.lastSeen;
			// Shows whole days once over a day, else hours once over an hour. Convert.ToInt32
			// rounds, so 2.6 days shows 3 and 1.4 hours shows 1.
			if(DiffTime.TotalDays > 1){
				int day = System.Convert.ToInt32(DiffTime.TotalDays);
				m_cooldown.text = TextLocalization.Language.text("lastLogin") + day.ToString() + TextLocalization.Language.text("daysAgo");
			}
			else if(DiffTime.TotalHours > 1){
				int hours = System.Convert.ToInt32(DiffTime.TotalHours);
				m_cooldown.text = TextLocalization.Language.text("lastLogin") + hours.ToString() + TextLocalization.Language.text("hoursAgo");
			}
			else if(DiffTime.Minutes > 1){
				int mins = System.Convert.ToInt32(DiffTime.Minutes);
				m_cooldown.text = TextLocalization.Language.text("lastLogin") + mins.ToString() + TextLocalization.Language.text("minutesAgo");
			}
			else{
				m_cooldown.text = TextLocalization.Language.text("lastLogin") + TextLocalization.Language.text("lessMinutes");
			}
		}
		else{
			m_cooldown.text = TextLocalization.Language.text("lastLogin") + TextLocalization.Language.text("lessMinutes");
		}

		// Setting the default first keeps a reused row from showing the previous friend's picture
		// while loading.
		m_playerPic.mainTexture = MjFriend.DefaultPortrait;
		if(!string.IsNullOrEmpty(iData.fbid)){
			string fbid = iData.fbid;
			// The captured fbid is compared with m_FbID when the load returns, so a picture
			// arriving after the row was rebound to another friend is dropped.
			GameServer.LoadFbProfilePic(fbid, (error, pic) => { if(fbid == m_FbID) OnLoadFbPicture(error, pic); });
		}
		
		//processing button set
		if(iType == FriendPanelType.MyList){
			// friendship 0 shows accept and refuse, 1 shows the invite button wired to accept, and
			// 2 shows delete. Any other value leaves the buttons as they were.
			if(iData.friendship == 0){
				m_deleteButton.SetActive(false);
				m_inviteButton.SetActive(false);
				m_acceptButton.SetActive(true);
				m_refuseButton.SetActive(true);
				m_cancelButton.SetActive(false);
			}
			else if(iData.friendship == 1){
				m_deleteButton.SetActive(false);
				m_inviteButton.SetActive(true);
				m_acceptButton.SetActive(false);
				m_refuseButton.SetActive(false);
				m_cancelButton.SetActive(false);
				// The invite button's first onClick target is set here and in the Search branch,
				// because a reused row must not keep the other handler.
				m_inviteButton.GetComponent<UIButton>().onClick[0].methodName = "OnAcceptButtonClick";
			}
			else if(iData.friendship == 2){
				m_deleteButton.SetActive(true);
				m_inviteButton.SetActive(false);
				m_acceptButton.SetActive(false);
				m_refuseButton.SetActive(false);
				m_cancelButton.SetActive(false);
			}
		}
		else if(iType == FriendPanelType.Search){
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(true);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(false);
			m_inviteButton.GetComponent<UIButton>().onClick[0].methodName = "OnInviteButtonClick";
		}
		else if(iType == FriendPanelType.Invite){
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(false);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(true);
		}
		else if(iType == FriendPanelType.Battle){
			m_deleteButton.SetActive(false);
			m_inviteButton.SetActive(false);
			m_acceptButton.SetActive(false);
			m_refuseButton.SetActive(false);
			m_cancelButton.SetActive(false);
		}
	}

	public void disable(){
		gameObject.SetActive(false);
	}

	public void OnMailButtonClick(){
		SendMail.sendID = m_playerID;
		OpenPanelButton.Open(ExistFriendPanel.SendMail);
	}

	public void OnDelButtonClick(){
		ConfirmationWindow.Create(TextLocalization.Language.text("askDeleteFriend"), OnDeleteCheck);
	}
	
	public void OnDeleteCheck(bool confirm){
		if(confirm){
			Loading.Show();
			GameServer.friendQuery(FriendAction.delete, m_playerID.ToString(), OnModifyFinish);
		}
	}

	public void OnInviteButtonClick(){
		Loading.Show();
		GameServer.friendQuery(FriendAction.add, m_playerID.ToString(), OnModifyFinish);
	}

	public void OnAcceptButtonClick(){
		Loading.Show();
		GameServer.friendQuery(FriendAction.confirm, m_playerID.ToString(), OnModifyFinish);
	}

	public void OnRefuseButtonClick(){
		// Refusing asks the same confirmation and sends the same delete request as removing a
		// friend.
		ConfirmationWindow.Create(TextLocalization.Language.text("askDeleteFriend"), OnDeleteCheck);
	}

	public void OnCancelButtonClick(){
		Loading.Show();
		GameServer.friendQuery(FriendAction.cxlAdd, m_playerID.ToString(), OnModifyFinish);
	}
	
	public void OnPetIconClick(){
		string tipText = string.Empty;
		// The pet type is the localization key for the name, and the type plus "des" is the key
		// for the description.
		tipText = TextLocalization.Language.text(m_PetType) + " (Lv" + m_PetLevel.ToString() + ")\n" + TextLocalization.Language.text(m_PetType + "des");
		UITooltip.Show(tipText);
	}	

	//Callback function
	private void OnModifyFinish(string error, string message){
		Loading.Hide();
		// Runs whether or not the request failed, so the manager panel reloads either way.
		m_ManagerPanel.SendMessage("OnDataModify");
	}
	
	private void OnLoadFbPicture(string error, Texture2D pic){
		if(error == null){
			m_playerPic.mainTexture = pic;
		}
		else{
			m_playerPic.mainTexture = MjFriend.DefaultPortrait;
		}
	}
}
