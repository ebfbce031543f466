/*
 * Builds each icon as a new GameObject named after its sprite, carrying one UISprite. The atlas
 * comes from the matching group: the first atlas in the group that holds the sprite.
 */
using UnityEngine;

// Makes icon objects (a UISprite named after its sprite) for card heads, items, card bags and the
// battle digits, from the atlases set on the IconManager prefab.
public class IconManager : MonoBehaviour
{
	public UIAtlas[] HeadAtlases;
	public UIAtlas[] ItemAtlases;
	public UIAtlas[] CardBagAtlases;
	public UIAtlas NumberAtlas;
	public string[] NumberSprites;

	public GameObject GetHeadIcon(string spriteName)
	{
		return MakeIcon(FindAtlas(HeadAtlases, spriteName), spriteName);
	}

	public GameObject GetItemIcon(string spriteName)
	{
		return MakeIcon(FindAtlas(ItemAtlases, spriteName), spriteName);
	}

	public GameObject GetCardBagIcon(string spriteName)
	{
		return MakeIcon(FindAtlas(CardBagAtlases, spriteName), spriteName);
	}

	public GameObject GetBattleNumberIcon(int num)
	{
		// The digit is the index into NumberSprites, so 7 uses NumberSprites[7]; a missing table
		// or an out-of-range number gives null.
		if (NumberSprites == null || num < 0 || num >= NumberSprites.Length)
		{
			return null;
		}
		return MakeIcon(NumberAtlas, NumberSprites[num]);
	}

	UIAtlas FindAtlas(UIAtlas[] atlases, string spriteName)
	{
		if (atlases == null || atlases.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < atlases.Length; i++)
		{
			if (atlases[i] != null && atlases[i].GetSprite(spriteName) != null)
			{
				return atlases[i];
			}
		}
		// No atlas holds the sprite, so the first atlas is used anyway (even if it is null), and
		// an object is still made.
		return atlases[0];
	}

	GameObject MakeIcon(UIAtlas atlas, string spriteName)
	{
		GameObject go = new GameObject(spriteName);
		UISprite sp = go.AddComponent<UISprite>();
		sp.atlas = atlas;
		sp.spriteName = spriteName;
		// Runs after both atlas and sprite name are set, because the size is taken from that
		// sprite.
		sp.MakePixelPerfect();
		return go;
	}
}
