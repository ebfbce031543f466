using UnityEngine;
using myth;

// A list row with a title and a flag: a mail, an activity, an activity's battle or a player.
public class ItemActive : MonoBehaviour
{
	public UILabel TitleLabel;
	public GameObject ReadFlag;

	public delegate void OnItemMailClick(long mailID);
	public OnItemMailClick m_OnItemMailClick;

	private long m_ID = 0;

	public void SetMailData(MailProto mail)
	{
		SetData(mail.mailId, mail.content != null ? mail.content.title : string.Empty, mail.status == 2);
	}

	public void SetData(long id, string title, bool bFlag)
	{
		m_ID = id;
		TitleLabel.text = title;
		ReadFlag.SetActiveRecursively(bFlag);
	}

	public void OnClick()
	{
		if(m_OnItemMailClick != null)
		{
			m_OnItemMailClick(m_ID);
		}
	}
}
