/*
 * Shows the player's beach-head occupation in two windows and lets the player fight back against
 * an occupier.
 */
using UnityEngine;
using myth;

public class BeachHeadOccupyUI : CommonUI
{
	// MyOccupyWnd lists the players this one occupies, OtherOccupyWnd the one occupying it.
	public GameObject MyOccupyWnd;
	public GameObject OtherOccupyWnd;
	public UILabel OccupyLabel;
	public UILabel OccupierLabel;
	public GameObject ResistBtn;

	private int m_OccupierID = 0;

	/// <summary>
	/// The lists come from the server, which answers through ShowOccupy.
	/// </summary>
	public void Init(bool bOccupyOthers)
	{
		// The window is shown before the answer arrives, using the occupier id from the last
		// ShowOccupy, or 0 before any.
		ShowWnd(bOccupyOthers);
		NetSender.Instance.SendBeachHeadOccupyCmd();
	}

	void ShowWnd(bool bOccupyOthers)
	{
		MyOccupyWnd.SetActiveRecursively(!bOccupyOthers);
		OtherOccupyWnd.SetActiveRecursively(bOccupyOthers);
		// The resist button appears only on OtherOccupyWnd, and only when an occupier is known.
		ResistBtn.SetActiveRecursively(bOccupyOthers && m_OccupierID != 0);
	}

	public void ShowOccupy(BeachHeadOccupyProto info)
	{
		OccupyLabel.text = string.Empty;
		foreach(BeachHeadTargetInfo target in info.occupies)
		{
			// Writes one line per occupied player, such as "name Lv3", separated by newlines.
			OccupyLabel.text += (OccupyLabel.text.Length > 0 ? "\n" : string.Empty) + target.name + " Lv" + target.level;
		}
		OccupierLabel.text = info.occupier == null ? string.Empty : info.occupier.name + " Lv" + info.occupier.level;
		m_OccupierID = info.occupier == null ? 0 : info.occupier.id;
		// Re-shows whichever window is open, so the resist button reflects the new occupier.
		ShowWnd(OtherOccupyWnd.active);
	}

	public void OnMyOccupyBtnClick()
	{
		ShowWnd(false);
	}

	public void OnOtherOccupyBtnClick()
	{
		ShowWnd(true);
	}

	public void OnResistBtnClick()
	{
		Globals.Instance.DataAnalysisManager.CollectFreedomBattleBoss(m_OccupierID);
		// The request carries no target; m_OccupierID only goes to the analysis record.
		NetSender.Instance.SendBaseResistanceCmd();
	}
}
