/*
 * One helper row for a battle: SetData stores the player, index, stage and guide flag and fills
 * the labels, friend mark and leader icon, and a click in the friend selection stage confirms the
 * battle with this helper.
 */
using UnityEngine;
using myth;

public class ItemSelectFriend : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel DescLabel;
	public UILabel BtnLabel;
	public GameObject IconSlot;
	public GameObject FriendFlag;

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;

	private BriefPlayersInfo m_Info;
	private int m_Index = -1;
	private BattleUI.BattleStage m_Stage;
	private bool m_bNewGuide = false;

	public void SetData(BriefPlayersInfo info, CardData cd, string desc, int index, string btnText, int cardLevel, BattleUI.BattleStage stage, bool bNewGuide)
	{
		m_Info = info;
		m_Index = index;
		m_Stage = stage;
		m_bNewGuide = bNewGuide;

		NameLabel.text = info.name;
		LevelLabel.text = "Lv" + cardLevel;
		DescLabel.text = desc;
		BtnLabel.text = btnText;
		if(FriendFlag != null)
		{
			FriendFlag.SetActiveRecursively(info.isFriend);
		}
		// A null card leaves the icon slot empty.
		if(cd != null)
		{
			GameObject go = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(go != null)
			{
				go.transform.parent = IconSlot.transform;
				go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
	}

	public void OnClick()
	{
		// Unlike the other rows, the guide callback does not end the click; only the guide flag
		// from SetData stops the confirm.
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
		}
		if(m_bNewGuide)
		{
			return;
		}
		BattleUI battleUI = Globals.Instance.GUIListener.battleUI;
		if(battleUI != null && m_Stage == BattleUI.BattleStage.BS_SelectFriend)
		{
			battleUI.OnBattleConfirm(m_Index, m_Info);
		}
	}
}
