/*
 * Builds the help screen: Init adds one row per help entry under the scroll list, and a row's
 * click fills the content window's title and text with that entry's data.
 */
using UnityEngine;

public class HelpUI : CommonUI
{
	public GameObject ScrollList;
	public GameObject ItemHelpPrefab;
	public GameObject ContentWnd;
	public UILabel TitleLabel;
	public UILabel ContentLabel;

	/// <summary>
	/// One row per help entry; a row's click shows that entry's text.
	/// </summary>
	public void Init()
	{
		ContentWnd.SetActiveRecursively(false);
		// Ids are read from 0 upward until the manager gives null, so the first missing id ends
		// the list.
		for(int i = 0; ; i++)
		{
			HelpData data = Globals.Instance.HelpManager.GetHelpData(i);
			if(data == null)
			{
				break;
			}
			GameObject go = Instantiate(ItemHelpPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			// Rows stack 135 units apart downward, e.g. row 2 at y -270.
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			ItemHelp item = go.GetComponent<ItemHelp>();
			item.SetData(data);
			item.m_OnItemClick = OnShowContent;
		}
	}

	private void OnShowContent(int id)
	{
		// An unknown id leaves the content window as it is.
		HelpData data = Globals.Instance.HelpManager.GetHelpData(id);
		if(data == null)
		{
			return;
		}
		ContentWnd.SetActiveRecursively(true);
		TitleLabel.text = data.m_title;
		ContentLabel.text = data.m_desc;
	}
}
