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

	// The panel's buttons lock the function buttons before they open a screen; GUIListener releases the lock.
	GUIListener Lock()
	{
		Globals.Instance.GUIListener.BtnFuncLocked = true;
		return Globals.Instance.GUIListener;
	}

	// Back to the main page, with the info bar that PvP hides.
	public void OnMainPageBtnClick()
	{
		Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage);
		Globals.Instance.GUIListener.SetEnableMainInfoUI(true);
	}

	public void OnBattleBtnClick()
	{
		Lock().OnBattleUIShow(true);
	}

	public void OnPvpBtnClick()
	{
		Lock().OnPvpUIShow();
	}

	public void OnSocialBtnClick()
	{
		Lock().OnSocialUIShow();
	}

	public void OnShopBtnClick()
	{
		Lock().OnShopUIShow();
	}

	public void OnHelpBtnClick()
	{
		Lock().OnHelpUIShow();
	}

	public void OnMailBtnClick()
	{
		Lock().OnMailUIShow();
	}

	public void OnItemBtnClick()
	{
		Lock().OnItemUIShow();
	}

	public void OnQuestBtnClick()
	{
		Lock().OnQuestUIShow();
	}

	public void OnSettingsBtnClick()
	{
		Lock().OnSettingsShow();
	}

	public void OnAllCardBtnClick()
	{
		Lock().OnAllCardHeadUIShow();
	}

	public void OnBeachHeadBtnClick()
	{
		Lock().OnBeachHeadMainUIShow();
	}

	// The server's list of activities opens the activity screen.
	public void OnActiveBtnClick()
	{
		Lock();
		NetSender.Instance.SendNormalActivityListCmd();
	}

	public void OnAccumulateLoginBtnClick()
	{
		Globals.Instance.GUIListener.OnAccumulateLoginUIShow();
	}

	public void OnBulletinBtnClick()
	{
		Globals.Instance.GUIListener.OnBulletinUIShow(BulletinUI.BulletinType.Notice);
	}
}
