/*
 * Loads the items table once through GameDataFile, attaches each row's needItems map, and keys the
 * items by id. GetRecipes picks out the items that have materials, and GetItemData returns null
 * for an unknown id.
 */
using System.Collections.Generic;
using LitJson;

public class ItemData
{
	public int m_itemId;
	public string m_itemName = string.Empty;
	public string m_itemDesc = string.Empty;
	public string m_ItemIcon = string.Empty;
	// Materials of the compose recipe: item id -> count.
	public Dictionary<int, int> m_needItems = new Dictionary<int, int>();
}

public class ItemManager
{
	private Dictionary<int, ItemData> m_Items = new Dictionary<int, ItemData>();

	public ItemManager()
	{
		foreach(JsonData row in GameDataFile.Load("items"))
		{
			ItemData item = GameDataFile.Row<ItemData>(row);
			item.m_needItems = GameDataFile.Pairs(row, "needItems");
			// A later row with the same id replaces the earlier one.
			m_Items[item.m_itemId] = item;
		}
	}

	// The items that can be composed, by id.
	public List<ItemData> GetRecipes()
	{
		List<ItemData> list = new List<ItemData>();
		foreach(ItemData item in m_Items.Values)
		{
			// Items without materials are left out.
			if(item.m_needItems.Count > 0)
				list.Add(item);
		}
		// Sorted by id: ids 7 and 3 come back as 3, then 7.
		list.Sort(delegate(ItemData a, ItemData b) { return a.m_itemId.CompareTo(b.m_itemId); });
		return list;
	}

	public ItemData GetItemData(int id)
	{
		ItemData item = null;
		m_Items.TryGetValue(id, out item);
		return item;
	}
}
