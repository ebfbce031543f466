/*
 * Shows the old and new level and the energy; the OK button returns to the main page.
 */
using UnityEngine;

public class LevelupUI : CommonUI
{
	public UILabel OldLevelLabel;
	public UILabel LevelLabel;
	public UILabel EnergyLabel;

	public void Init(int curLevel, int level, int energy)
	{
		OldLevelLabel.text = "Lv" + curLevel;
		LevelLabel.text = "Lv" + level;
		EnergyLabel.text = energy.ToString();
	}

	public void OnOkBtnClick()
	{
		Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, false);
	}
}
