using UnityEngine;

public class BeachHeadBuildUI : CommonUI
{
	public enum BuildType
	{
		BT_Politics,
		BT_Ordnance,
		BT_Council,
		BT_Training,
		BT_Mine,
	}

	// one window per BuildType
	public GameObject[] BuildWnds;

	private BuildType m_Type;

	public void InitData(BuildType type)
	{
		m_Type = type;
		for(int i = 0; i < BuildWnds.Length; i++)
		{
			BuildWnds[i].SetActiveRecursively(i == (int)type);
		}
	}

	public void OnSelectCardBtnClick()
	{
		Globals.Instance.GUIListener.OnBeachHeadSelectCardUIShow(m_Type);
	}
}
