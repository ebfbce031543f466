using UnityEngine;

public class ShopUI : CommonUI
{
	public UILabel VipLevelLabel;

	public void Init()
	{
		OnVipShow();
	}

	public void OnVipShow()
	{
		PlayerPropertyMain pm = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro;
		VipLevelLabel.text = pm.m_VipInfo.level.ToString();
	}

	// The server's list of card-draw activities opens the draw screen.
	public void OnDrawCardBtnClick()
	{
		NetSender.Instance.SendCardDrawActivityListCmd();
	}
}
