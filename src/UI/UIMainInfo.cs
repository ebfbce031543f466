using UnityEngine;

public class UIMainInfo : MonoBehaviour
{
	public UILabel LevelLabel;
	public UILabel ExpLabel;
	public UILabel EnergyLabel;

	public void OnShow()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		LevelLabel.text = pm.m_level.ToString();
		ExpLabel.text = pm.m_exp.ToString();
		EnergyLabel.text = pm.m_energy.ToString();
	}
}
