using UnityEngine;

public class ItemSocialMessage : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel DescLabel;

	public delegate void OnSocialMessageUpdate(int index);
	public OnSocialMessageUpdate m_SocialMessageUpdate;

	private int m_Index = -1;
	private int m_InstID = -1;

	public void SetData(string name, string desc, int instID, int index)
	{
		NameLabel.text = name;
		DescLabel.text = desc;
		m_Index = index;
		m_InstID = instID;
	}

	/// <summary>
	/// The message is handled: the server drops the note of its player, the list drops it by its index.
	/// </summary>
	public void OnOkBtnClick()
	{
		NetSender.Instance.SendNoteRemoveCmd(m_InstID);
		if(m_SocialMessageUpdate != null)
		{
			m_SocialMessageUpdate(m_Index);
		}
	}
}
