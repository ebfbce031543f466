/*
 * A tip dialog: Init picks the text for its type and fills in the arguments, and SetGetCardData
 * adds a card's icon and star count. Both buttons close it; confirm first runs the caller's
 * callback.
 */
using UnityEngine;

public class TipsUI : MonoBehaviour
{
	public enum TipType
	{
		QuitGame,
		GetCard,
		MailRemove,
		SellCards,
		WarningSelectSellCards,
		AddCardSlots,
		WarningSelectTransCard,
		CardNotToMaxLevel,
		CardInBeachHead,
		CardInSandbox,
		MaxLeaderShip,
		CardTransformMaterialNotEnough,
		CardMaxTransform,
		CardMaxLevelToTransform,
		DrawCard,
		InputNameUnLegal,
	}

	public delegate void OnConfirmClick();
	public OnConfirmClick m_OnConfirmClick;

	public UILabel DescLabel;
	public UILabel StarLabel;
	public GameObject CardSlot;
	// one text per TipType, in the enum's order; {0}.. take the arguments
	public string[] TipTexts;

	public void Init(TipType type, string[] strArgs)
	{
		// A type past the end of the array gets an empty text.
		string text = (int)type < TipTexts.Length ? TipTexts[(int)type] : string.Empty;
		if(strArgs != null)
		{
			// The string array goes to Format as its argument list, so strArgs[0] fills {0}; with
			// null the text stays unformatted.
			text = string.Format(text, strArgs);
		}
		DescLabel.text = text;
		// The card slot shows only for the get card tip.
		CardSlot.SetActiveRecursively(type == TipType.GetCard);
	}

	public void SetGetCardData(int cardID, int starLevel, int maxStarLevel)
	{
		CardData cd = Globals.Instance.CardManager.GetCardData(cardID);
		if(cd != null)
		{
			GameObject go = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(go != null)
			{
				go.transform.parent = CardSlot.transform;
				go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
		StarLabel.text = starLevel + "/" + maxStarLevel;
	}

	public void OnConfirmBtnClick()
	{
		if(m_OnConfirmClick != null)
		{
			m_OnConfirmClick();
		}
		Destroy(gameObject);
	}

	public void OnCancelBtnClick()
	{
		Destroy(gameObject);
	}
}
