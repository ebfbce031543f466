/*
 * One quest row showing name, reward text, count and head icon; its click only forwards to a guide
 * callback.
 */
using UnityEngine;

public class ItemQuestInfo : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel RewardLabel;
	public UILabel NumLabel;
	public GameObject IconSlot;
	public GameObject FinishFlag;

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;


	public void SetData(int questID, string name, string reward, bool bFinish, string icon, int num, int status)
	{
		NameLabel.text = name;
		RewardLabel.text = reward;
		NumLabel.text = "X" + num;
		// The finished mark shows only for a finished quest whose status is 0.
		FinishFlag.SetActiveRecursively(bFinish && status == 0);
		GameObject go = Globals.Instance.IconManager.GetHeadIcon(icon);
		if(go != null)
		{
			go.transform.parent = IconSlot.transform;
			go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		}
	}

	public void OnClick()
	{
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
		}
	}
}
