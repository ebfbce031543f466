/*
 * Init registers this screen with the main player as an observer, so every Refresh rebuilds the
 * rows. OnDestroy unregisters it, so the player keeps no destroyed screen. Each rebuild gives
 * every row the same crack info window.
 */
using UnityEngine;
using System.Collections.Generic;

// The treasure screen: one ItemBox per compose recipe, shown again when the player's items change.
public class ItemUI : CommonUI, IObserver
{
	public GameObject ParentWnd;
	public ItemCrackInfoUI CrackInfoWnd;
	public GameObject ScrollList;
	public GameObject ItemBoxPrefab;

	public void Init()
	{
		// Only the width follows the screen's width scale.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		CrackInfoWnd.gameObject.SetActiveRecursively(false);
		Globals.Instance.PlayerManager.GetMainPlayer().Register(this);
		ShowRecipes();
	}

	private void ShowRecipes()
	{
		// Children go from the last index down and are destroyed at once, so the indices stay
		// valid and the new rows are not counted with the old.
		for(int i = ScrollList.transform.GetChildCount() - 1; i >= 0; i--)
		{
			DestroyImmediate(ScrollList.transform.GetChild(i).gameObject);
		}
		List<ItemData> recipes = Globals.Instance.ItemManager.GetRecipes();
		for(int i = 0; i < recipes.Count; i++)
		{
			GameObject go = Instantiate(ItemBoxPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			go.GetComponent<ItemBox>().SetData(recipes[i], CrackInfoWnd);
		}
	}

	public ObserverType GetType()
	{
		return ObserverType.OT_ItemUI;
	}

	public void Refresh(IObservable obs, int id)
	{
		ShowRecipes();
	}

	void OnDestroy()
	{
		Globals.Instance.PlayerManager.GetMainPlayer().Unregister(this);
	}
}
