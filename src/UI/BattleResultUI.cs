using UnityEngine;

public class BattleResultUI : MonoBehaviour
{
	public GameObject WinWnd;
	public GameObject LoseWnd;
	public GameObject ReviveWnd;
	public UILabel CostLabel;
	public UILabel SilverLabel;
	public UILabel ExpLabel;

	public delegate void OnBattleResultShow(bool bShow);
	public OnBattleResultShow m_BattleResultShow;

	private bool m_bPvp = false;

	private void ShowResult(bool bWin)
	{
		WinWnd.SetActiveRecursively(bWin);
		LoseWnd.SetActiveRecursively(!bWin);
	}

	/// <summary>
	/// Result of a stage battle; a lost battle offers revival at this gold cost.
	/// </summary>
	public void OnShow(bool bWin, int cost)
	{
		m_bPvp = false;
		ShowResult(bWin);
		ReviveWnd.SetActiveRecursively(!bWin && cost > 0);
		CostLabel.text = cost.ToString();
		SilverLabel.gameObject.active = false;
		ExpLabel.gameObject.active = false;
	}

	/// <summary>
	/// Result of a PvP battle with its silver and rank experience.
	/// </summary>
	public void OnShow(bool bWin, int silver, int exp)
	{
		m_bPvp = true;
		ShowResult(bWin);
		ReviveWnd.SetActiveRecursively(false);
		SilverLabel.text = silver.ToString();
		ExpLabel.text = exp.ToString();
	}

	public void OnBeachHeadLayout()
	{
		ReviveWnd.SetActiveRecursively(false);
		SilverLabel.gameObject.active = false;
		ExpLabel.gameObject.active = false;
	}

	public void OnReviveBtnClick()
	{
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		if(battleSceneUI != null)
		{
			battleSceneUI.StageRevive();
		}
	}

	public void OnOkBtnClick()
	{
		if(m_BattleResultShow != null)
		{
			m_BattleResultShow(false);
			return;
		}
		// Nothing waits for this result: the battle is left for the PvP screen or the stage list.
		GUIListener gl = Globals.Instance.GUIListener;
		gl.EnterMainUI();
		if(m_bPvp)
		{
			gl.OnPvpUIShow(true);
		}
		else
		{
			gl.OnBattleUIShow(true);
		}
	}
}
