/*
 * Shows an item's name, description and icon in a popup. Pressing return destroys the icon and
 * deactivates the popup 0.1 seconds later.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plain data holder. ItemCrackInfoUI.SetData reads only m_ItemData and takes the text from the
/// item itself.
/// </summary>
public class ItemCrackInfo
{
    public ItemData m_ItemData;
    public string   m_CrackName;
    public string   m_CrackDesc;
}

public class ItemCrackInfoUI : MonoBehaviour
{
    public Transform m_CrackIconTrans;
    public UILabel   m_CrackName;
    public UILabel   m_CrackDesc;
   
    public void SetData(ItemCrackInfo data)
    {
        m_CrackName.text = data.m_ItemData.m_itemName;
        m_CrackDesc.text = data.m_ItemData.m_itemDesc;
        spawnCrackIcon(data.m_ItemData);
    }

    /// <summary>
    /// The icon is named "item" so that OnReturnBtnClick can find it again. MakePixelPerfect sizes
    /// the sprite to its atlas image.
    /// </summary>
    void spawnCrackIcon(ItemData data)
    {
        GameObject go = Globals.Instance.IconManager.GetItemIcon(data.m_ItemIcon);
        if (go)
        {
            go.name = "item";
            go.transform.parent = m_CrackIconTrans;
            go.transform.localPosition = Vector3.zero;
            UISprite sp = go.GetComponent<UISprite>();
            if (sp != null)
            {
                sp.MakePixelPerfect();
            }
        }
    }

    public void OnReturnBtnClick()
    {
        // The icon is destroyed before closing so the next SetData does not add a second icon
        // beside the old one.
        Transform child = m_CrackIconTrans.FindChild("item");
        Destroy(child.gameObject);

        StartCoroutine(CloseWnd());
    }

    IEnumerator CloseWnd()
    {
        yield return new WaitForSeconds(0.1f);
		gameObject.SetActiveRecursively(false);
    }
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
