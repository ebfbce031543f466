/*
 * Shows one beach-head building at a time, with the cards stationed in it and the total bonus they
 * give. ShowCards builds the card list and sums the bonuses, and BeachHeadMineUI shares it.
 * InitData picks the window and formats the total, and the select button opens the card picker for
 * the building last shown.
 */
using UnityEngine;
using myth;

public class BeachHeadBuildUI : CommonUI
{
	public enum BuildType
	{
		BT_Politics,
		BT_Ordnance,
		BT_Council,
		BT_Training,
		BT_Mine,
	}

	// one window per BuildType
	public GameObject[] BuildWnds;
	public GameObject ScrollList;
	public UILabel UpLabel;
	public GameObject ItemSelectCardPrefab;

	private BuildType m_Type;

	/// <summary>
	/// Shows the building of this type with its stationed cards; politics and ordnance add a percentage.
	/// </summary>
	public void InitData(BuildType type)
	{
		m_Type = type;
		for(int i = 0; i < BuildWnds.Length; i++)
		{
			// A window is shown by matching its array index to the enum value, so the array must
			// follow BuildType's order.
			BuildWnds[i].SetActiveRecursively(i == (int)type);
		}
		float upVal = ShowCards(ScrollList, ItemSelectCardPrefab, type);
		if(type == BuildType.BT_Politics || type == BuildType.BT_Ordnance)
		{
			// Politics and ordnance show two decimals: 3.456 gives +3.46%. The other types round
			// up: 2.1 gives +3.
			UpLabel.text = "+" + string.Format("{0:F2}", upVal) + "%";
		}
		else
		{
			UpLabel.text = "+" + Mathf.CeilToInt(upVal);
		}
	}

	/// <summary>
	/// Lists the cards stationed in the building of this type with the bonus each gives there; returns the bonuses summed.
	/// </summary>
	public static float ShowCards(GameObject scrollList, GameObject prefab, BuildType type)
	{
		for(int i = scrollList.transform.GetChildCount() - 1; i >= 0; i--)
		{
			Transform old = scrollList.transform.GetChild(i);
			// Each row is detached before Destroy, which only takes effect later in the frame, so
			// the old rows leave the list at once.
			old.parent = null;
			Destroy(old.gameObject);
		}
		PlayerProperty pp = Globals.Instance.PlayerManager.GetMainPlayer().m_property;
		float upVal = 0.0f;
		int j = 0;
		foreach(BeachHeadBuildCardProto card in pp.m_BeachHeadPro.GetBuildCards(type))
		{
			CardInfo info = pp.m_CardPro.GetCard(card.instId);
			CardData cd = info == null ? null : Globals.Instance.CardManager.GetCardData(info.id);
			if(cd == null)
			{
				// Cards no longer owned, or without card data, are skipped without advancing j.
				// Rows therefore stay evenly spaced, and the skipped card's bonus is not counted.
				continue;
			}
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = scrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -j * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			j++;
			go.GetComponent<ItemBeachHeadSelectCard>().SetData(info.instId, info.level, cd, -1, type);
			upVal += card.upVal;
		}
		return upVal;
	}

	public void OnSelectCardBtnClick()
	{
		Globals.Instance.GUIListener.OnBeachHeadSelectCardUIShow(m_Type);
	}

	public void OnPoliticsBtnClick()
	{
		InitData(BuildType.BT_Politics);
	}

	public void OnOrdnanceBtnClick()
	{
		InitData(BuildType.BT_Ordnance);
	}

	public void OnCouncilBtnClick()
	{
		InitData(BuildType.BT_Council);
	}

	public void OnTrainingBtnClick()
	{
		InitData(BuildType.BT_Training);
	}
}
