/*
 * Shows one member or applicant row and handles tap selection. The selected ID and highlighted row
 * are static, so all rows share one selection. Setup re-highlights whichever reused row is bound
 * to that ID, and a release after a drag is ignored so scrolling doesn't select.
 */
using UnityEngine;
using ZallaDexLogin;

public class GuildMemberItem : MBehaviour
{
	private static int SelectedMember;
	private static GuildMemberItem HighlightedItem;
	
	public UILabel nick;
	public UILabel role, level, score, lastSeen;
	public UISprite selected;
	private GuildMember member;
	private bool isDragged;
	private bool unselectable;
	
	void Awake()
	{
		// Rows whose selection sprite starts inactive never react to presses.
		unselectable = !selected.gameObject.activeSelf;
	}
	
	public void Setup(GuildMember _member)
	{
		member = _member;
		nick.text = member.nick.Split('|')[0];
		role.text = GuildPanel.roleString[member.role];
		level.text = member.level.ToString();
		score.text = member.score.ToString("N0");
		lastSeen.text = TextLocalization.Language.timeSince(member.loginTime);
		if (member.id == SelectedMember)
		{
			HighlightedItem = this;
			selected.enabled = true;
		}
		else
		{
			selected.enabled = false;
		}
		SetActive(true);
	}
	
	private void OnDrag(Vector2 delta)
	{
		isDragged = true;
	}
	
	public void OnPress(bool pressed)
	{
		if (unselectable) return;
		if (pressed)
		{
			isDragged = false;
			return;
		}
			
		if (isDragged) return;
		if (SelectedMember > 0 && HighlightedItem != null) HighlightedItem.selected.enabled = false;
		// Tapping the selected member again clears the selection. Any other member is highlighted
		// and passed to MemberMgnt.
		if (SelectedMember == member.id)
			SelectedMember = 0;
		else {
			SelectedMember = member.id;
			HighlightedItem = this;
			selected.enabled = true;
			GuildPanel.Instance.MemberMgnt(member);
		}
	}
	
	public void Accept()
	{
		GuildPanel.Instance.AcceptApplicant(member.id);
	}
	
	public void Reject()
	{
		GuildPanel.Instance.RejectApplicant(member.id);
	}
}
