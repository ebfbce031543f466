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
			m_Items[item.m_itemId] = item;
		}
	}

	public ItemData GetItemData(int id)
	{
		ItemData item = null;
		m_Items.TryGetValue(id, out item);
		return item;
	}
}
