using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Recipe row: shows an item, the player's count of it and of each material, and sends the compose
/// request.
/// </summary>
public class ItemBox : MonoBehaviour {

	public UILabel NameLabel,DescLabel;
	public UIButton ComposeBtn;
	public GameObject IconSlot;
	public GameObject[] MatSlots;

	ItemCrackInfoUI subWnd;

	private ItemData m_Data;

	private int m_ItemID = -1;
	/// <summary>
	/// Whether the player holds every material of the recipe; worked out again each time the row
	/// shows its materials.
	/// </summary>
	private bool m_bEnough = true;

	void Start () {

	}

	void Update () {

	}

	public void SetData(ItemData data,ItemCrackInfoUI _subWnd)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain playerPro = player.m_property.m_mainPro;

		m_Data = data;

		m_ItemID = data.m_itemId;

		// set name
		NameLabel.text = "[ffff00]" + data.m_itemName;

		// set desc
		DescLabel.text = "[00ff00]" + data.m_itemDesc;

		// set icon
		GameObject icon = Globals.Instance.IconManager.GetItemIcon(data.m_ItemIcon);
		
		if(icon)
		{			
			icon.transform.parent = IconSlot.transform;
			icon.transform.localPosition = new Vector3(0,0,-1);

			UISprite sp = icon.GetComponent<UISprite>();
			if(sp != null)
			{
				sp.MakePixelPerfect();
			}
		}

		// set mine num
		int mine = playerPro.GetItemNum(m_ItemID);
		Transform numObj = IconSlot.transform.Find("num");
		if(numObj)
		{
			UILabel numLabel =  numObj.GetComponent<UILabel>();
			if(numLabel)
			{
				numLabel.text = "[fff900]" + mine.ToString();
			}
		}
		
		subWnd = _subWnd;

		ShowMaterial(data);
	}

	private void ShowMaterial(ItemData data)
	{		
		ItemManager im = Globals.Instance.ItemManager;

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain playerPro = player.m_property.m_mainPro;

		m_bEnough = true;
		int n = 0;
		// Materials fill MatSlots in dictionary order; more materials than slots throws
		// IndexOutOfRange.
		foreach(KeyValuePair<int,int> kvp in data.m_needItems)
		{
			ItemData matData = im.GetItemData(kvp.Key);

			if(matData != null)
			{
				// set icon
				GameObject icon = Globals.Instance.IconManager.GetItemIcon(matData.m_ItemIcon);
				
				if(icon)
				{					
					
					icon.transform.parent = MatSlots[n].transform;
					icon.transform.localPosition = new Vector3(0,0,-1);
					
					UISprite sp = icon.GetComponent<UISprite>();
					if(sp != null)
					{
						sp.MakePixelPerfect();
					}
				}
				
			}

			// show player's num
			int num = playerPro.GetItemNum(kvp.Key);
			if(num < kvp.Value)
			{
				m_bEnough = false;
			}

			Transform numObj =  MatSlots[n].transform.Find("num");
			if(numObj)
			{
				UILabel numLabel =  numObj.GetComponent<UILabel>();
				if(numLabel)
				{
					// A short material shows the amount owned in red.
					numLabel.text = (num >= kvp.Value ) 
						                  ? "[ffffff]" + num
						                  :	"[ff0000]" + num;
				}
			}
			
			n++;
		}

		if(ComposeBtn != null)
		{
			ComposeBtn.isEnabled = m_bEnough;
		}
	}

	public void OnComposeBtnClick()
	{
		// Button state alone is not relied on; the click also checks the id and material counts.
		if(m_ItemID == -1 || !m_bEnough)
		{
			return;
		}

		NetSender.Instance.SendItemComposeCmd(m_ItemID);
		
		// Collect data
		string[] param = new string[]{m_ItemID.ToString()};
		Globals.Instance.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.ComposeTreasure,param);
	}

	/// <summary>
	/// slot is the position in m_needItems iteration, matching the slot index used in ShowMaterial.
	/// </summary>
	private void SetCrackData(int slot)
	{
		ItemManager im = Globals.Instance.ItemManager;

		int n = 0;
		foreach(KeyValuePair<int,int> kvp in m_Data.m_needItems)
		{
			if(n == slot)
			{
				ItemData matData = im.GetItemData(kvp.Key);
				
				ItemCrackInfo data = new ItemCrackInfo();
				
				data.m_ItemData = matData;
				
				subWnd.SetData(data);

				break;
			}
			
			n++;
		}
	}

	public void OnSlot0Click()
	{
		// The sub window is shown before its data is set; a slot past the end of m_needItems leaves
		// it showing old data.
		subWnd.gameObject.SetActiveRecursively(true);
		SetCrackData(0);
	}

	public void OnSlot1Click()
	{
		subWnd.gameObject.SetActiveRecursively(true);
		SetCrackData(1);
	}

	public void OnSlot2Click()
	{
		subWnd.gameObject.SetActiveRecursively(true);
		SetCrackData(2);
	}

	public void OnSlot3Click()
	{
		subWnd.gameObject.SetActiveRecursively(true);
		SetCrackData(3);
	}

	public void OnSlot4Click()
	{
		subWnd.gameObject.SetActiveRecursively(true);
		SetCrackData(4);
	}
}
