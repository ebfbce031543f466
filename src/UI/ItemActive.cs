using UnityEngine;
using myth;

public class ItemActive : MonoBehaviour
{
	public UILabel TitleLabel;
	public GameObject ReadFlag;

	public delegate void OnItemMailClick(long mailID);
	public OnItemMailClick m_OnItemMailClick;

	private long m_MailID = 0;

	public void SetMailData(MailProto mail)
	{
		m_MailID = mail.mailId;
		TitleLabel.text = mail.content != null ? mail.content.title : string.Empty;
		ReadFlag.SetActiveRecursively(mail.status == 2);
	}

	public void OnClick()
	{
		if(m_OnItemMailClick != null)
		{
			m_OnItemMailClick(m_MailID);
		}
	}
}
