using UnityEngine;

public class SelectRoleUI : MonoBehaviour
{
	public enum UIType
	{
		SelectCard,
	}

	public GameObject SelectCardWnd;
	// one button per leader party of the tutorial battles, in the order of their data
	public GameObject[] RoleBtn;

	public void Init(UIType type)
	{
		SelectCardWnd.SetActiveRecursively(type == UIType.SelectCard);
	}

	/// <summary>
	/// The picked party leads the tutorial battles; the choice closes and the guide starts at the player's step.
	/// </summary>
	void OnRoleBtnClick(GameObject btn)
	{
		Globals.Instance.BattleManager.SetTutorialBattleResult(System.Array.IndexOf(RoleBtn, btn));
		GUIListener gl = Globals.Instance.GUIListener;
		gl.OnSelectRoleUIShow(false);
		gl.OnNewGuideUIShow(true);
		gl.newGuideUI.StepChange(Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_NewGuideStep);
	}
}
