/*
 * One section row: SetData fills the texts, state flags, lock flag and head icon, and a click
 * lists that section's battles in BattleUI unless the row is locked.
 */
using UnityEngine;

public class ItemMu : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel DescLabel;
	public UILabel TipLabel;
	public GameObject IconSlot;
	public GameObject[] StateFlags;
	public GameObject LockFlag;

	public int m_Section = -1;

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;

	private bool m_bLock = false;

	public void SetData(string name, string desc, string icon, string tip, int state, bool bLock)
	{
		NameLabel.text = name;
		DescLabel.text = desc;
		TipLabel.text = tip;
		m_bLock = bLock;
		for(int i = 0; i < StateFlags.Length; i++)
		{
			// Only the flag at index state is shown; a state outside the array hides them all.
			StateFlags[i].SetActiveRecursively(i == state);
		}
		if(LockFlag != null)
		{
			LockFlag.SetActiveRecursively(bLock);
		}
		GameObject go = Globals.Instance.IconManager.GetHeadIcon(icon);
		if(go != null)
		{
			go.transform.parent = IconSlot.transform;
			go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		}
	}

	public void OnClick()
	{
		// A guide callback, when set, takes the click in place of the normal action.
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
			return;
		}
		BattleUI battleUI = Globals.Instance.GUIListener.battleUI;
		if(!m_bLock && battleUI != null && m_Section != -1)
		{
			battleUI.InitBattleList(m_Section, false);
		}
	}
}
