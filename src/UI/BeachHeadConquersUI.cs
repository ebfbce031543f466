/*
 * Opens the list of beach-head targets: Init asks the server for them, and ShowTargets adds one
 * row per target.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeachHeadConquersUI : CommonUI
{
	public GameObject ParentWnd;
	public GameObject ScrollList;
	public GameObject ItemConquerPrefab;

	/// <summary>
	/// The targets come from the server, which answers through ShowTargets.
	/// </summary>
	public void Init()
	{
		// Only the width is scaled.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		NetSender.Instance.SendBeachHeadTargetsCmd();
	}

	public void ShowTargets(List<BeachHeadTargetInfo> targets)
	{
		for(int i = 0; i < targets.Count; i++)
		{
			GameObject go = Instantiate(ItemConquerPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// Rows stack 135 units apart, and each is given its index and its target.
			go.GetComponent<ItemConquer>().SetData(i, targets[i]);
		}
	}
}
