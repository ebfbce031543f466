/*
 * Shows one conquest target as a row, with the name, leader level, rank title, a tip when the
 * target has a king, and the leader's head icon. A click opens the PVP window for that target with
 * the stored slot and the conquer tag, then logs the target ID. Before SetData, a click does
 * nothing.
 */
using UnityEngine;

public class ItemConquer: MonoBehaviour {

	public UILabel NameLabel,LevelLabel,DescLabel,TipLabel;
	public GameObject IconSlot;
	private int m_Slot = -1;
	private BeachHeadTargetInfo m_TargetInfo;

	void Start () {

	}

	void Update () {
		
	}

	public void SetData(int slot,BeachHeadTargetInfo target)
	{
		m_Slot = slot;
		m_TargetInfo = target;

		NameLabel.text = target.name;
		LevelLabel.text = target.leaderCardLevel.ToString();

		// The PVP table is indexed from zero, so rank 1 reads entry 0; if no entry is found, the
		// description label keeps its old text.
		PVPData pd = Globals.Instance.PVPManager.GetPvpData(target.rank - 1);

		if(pd != null)
		{
			DescLabel.text = pd.m_title + " Lv" + target.level;
		}

		if(target.hasKing)
		{
			TipLabel.text = Globals.Instance.LangManager.GetString(109);
		}
		else
		{
			TipLabel.text = string.Empty;
		}

		CardData cd = Globals.Instance.CardManager.GetCardData(target.leaderCardID);

		if(cd != null)
		{
			GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			
			if(icon !=null)
			{				
				icon.transform.parent = IconSlot.transform;
				icon.transform.localPosition = new Vector3(0,0,-1);			
			}
		}
	}

	public void OnClick()
	{
		if(m_TargetInfo != null)
		{
			Globals.Instance.GUIListener.OnPvpUIShow(m_TargetInfo.leaderCardID,
			                                         m_TargetInfo.leaderCardLevel,
			                                         m_TargetInfo.name,
			                                         m_TargetInfo.rank,
			                                         m_Slot,
			                                         m_TargetInfo.id,
			                                         PVPResult.ResultTag.Conquer);

			Globals.Instance.DataAnalysisManager.CollectConquerTarget(m_TargetInfo.id);
		}
	}
}
