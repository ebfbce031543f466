/*
 * Shows the end-of-battle summary: the win or lose window, the player's level, experience and
 * energy, and the gold, silver and experience rewarded.
 */
using UnityEngine;
using myth;

public class BattleBalanceUI : MonoBehaviour
{
	public UILabel LevelLabel;
	public UILabel ExpLabel;
	public UILabel EnergyLabel;
	public UILabel GoldLabel;
	public UILabel SilverLabel;
	public UILabel RewardExpLabel;
	public GameObject WinWnd;
	public GameObject LoseWnd;

	public delegate void OnBattleBalanceShow(bool bShow);
	public OnBattleBalanceShow m_BattleBalanceShow;

	public void InitData(RewardProto info, int level, int exp, int energy, bool bWin)
	{
		WinWnd.SetActiveRecursively(bWin);
		LoseWnd.SetActiveRecursively(!bWin);
		LevelLabel.text = level.ToString();
		ExpLabel.text = exp.ToString();
		EnergyLabel.text = energy.ToString();
		// A null reward shows 0 in all three reward labels.
		GoldLabel.text = info != null ? info.gold.ToString() : "0";
		SilverLabel.text = info != null ? info.silver.ToString() : "0";
		RewardExpLabel.text = info != null ? info.experience.ToString() : "0";
	}

	public void OnOkBtnClick()
	{
		// With no subscriber the button does nothing; subscribers receive false.
		if(m_BattleBalanceShow != null)
		{
			m_BattleBalanceShow(false);
		}
	}
}
