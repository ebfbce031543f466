using UnityEngine;

public class FuncBtn : MonoBehaviour
{
	public UILabel MailNumLabel;

	public void Init()
	{
		transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		int count = player.m_property.m_MailPro.m_MailList.Count;
		if(MailNumLabel != null)
		{
			MailNumLabel.text = count.ToString();
			MailNumLabel.gameObject.active = count > 0;
		}
	}
}
