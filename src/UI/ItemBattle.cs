/*
 * One stage row of the battle list: SetData stores the stage and shows its scene sprite, number
 * and passed flag, and a click opens friend selection for that stage in BattleUI.
 */
using UnityEngine;

public class ItemBattle : MonoBehaviour
{
	public UISprite SceneSprite;
	public UILabel IndexLabel;
	public GameObject PassFlag;

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;

	private int m_StageID = -1;
	private bool m_bBig = false;

	public void SetData(StageData sd, bool bBig, int stageID, bool bPassed)
	{
		m_StageID = stageID;
		m_bBig = bBig;
		SceneSprite.spriteName = sd.sceneID;
		// Stage ids count from 0 and the label from 1, so stage 0 shows as 1.
		IndexLabel.text = (stageID + 1).ToString();
		if(PassFlag != null)
		{
			PassFlag.SetActiveRecursively(bPassed);
		}
	}

	public void OnClick()
	{
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
			return;
		}
		BattleUI battleUI = Globals.Instance.GUIListener.battleUI;
		if(battleUI != null && m_StageID != -1)
		{
			battleUI.OnSelectFriendShow(m_StageID, m_bBig, false);
		}
	}
}
