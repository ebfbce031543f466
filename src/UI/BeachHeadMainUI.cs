using UnityEngine;

public class BeachHeadMainUI : CommonUI
{
	public GameObject ParentWnd;

	public void Init()
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
	}

	// The main screen's buttons lock the function buttons before they open a screen, as the panel's do.
	GUIListener Lock()
	{
		Globals.Instance.GUIListener.BtnFuncLocked = true;
		return Globals.Instance.GUIListener;
	}

	public void OnBuildBtnClick()
	{
		Lock().OnBeachHeadBuildUIShow(BeachHeadBuildUI.BuildType.BT_Politics);
	}

	public void OnMineBtnClick()
	{
		Lock().OnBeachHeadMineUIShow();
	}

	public void OnOccupyBtnClick()
	{
		Lock().OnBeachHeadOccupyUIShow(false);
	}

	public void OnConquerBtnClick()
	{
		Lock().OnBeachHeadConquerShow();
	}
}
