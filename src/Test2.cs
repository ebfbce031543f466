using UnityEngine;
using System.Collections.Generic;

public class Test2 : MonoBehaviour
{
	// goods id registered at iPay -> the game's goods id
	public Dictionary<string, string> GoodsSheet = new Dictionary<string, string>();

	public string GetGoodsId(string goodsRegisterId)
	{
		string goodsId;
		if (GoodsSheet.TryGetValue(goodsRegisterId, out goodsId))
		{
			return goodsId;
		}
		return string.Empty;
	}
}
