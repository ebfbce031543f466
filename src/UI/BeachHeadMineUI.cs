/*
 * Shows the mine building through BeachHeadBuildUI.ShowCards and opens the card picker for the
 * mine.
 */
using UnityEngine;

public class BeachHeadMineUI : CommonUI
{
	public GameObject ParentWnd;
	public GameObject ScrollList;
	public UILabel UpLabel;
	public GameObject ItemSelectCardPrefab;

	/// <summary>
	/// Lists the mine's cards; its output is their bonuses summed.
	/// </summary>
	public void Init()
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		float upVal = BeachHeadBuildUI.ShowCards(ScrollList, ItemSelectCardPrefab, BeachHeadBuildUI.BuildType.BT_Mine);
		// The total is cut to an integer, not rounded: 7.9 shows as 7.
		UpLabel.text = Globals.Instance.LangManager.GetString(114) + (int)upVal;
	}

	public void OnSelectCardBtnClick()
	{
		Globals.Instance.GUIListener.OnBeachHeadSelectCardUIShow(BeachHeadBuildUI.BuildType.BT_Mine);
	}
}
