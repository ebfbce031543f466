/*
 * OnShow copies the main player's level, experience, energy, gold and silver into the labels as
 * they are at that call, so later changes show only after another call.
 */
using UnityEngine;

public class UIMainInfo : MonoBehaviour
{
	public UILabel LevelLabel;
	public UILabel ExpLabel;
	public UILabel EnergyLabel;
	public UILabel GoldLabel;
	public UILabel SilverLabel;

	public void OnShow()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		LevelLabel.text = pm.m_level.ToString();
		ExpLabel.text = pm.m_exp.ToString();
		EnergyLabel.text = pm.m_energy.ToString();
		GoldLabel.text = pm.m_gold.ToString();
		SilverLabel.text = pm.m_silver.ToString();
	}
}
