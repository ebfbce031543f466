/*
 * Shows one card as a selectable row for a beach-head building and reports its toggles to a
 * listener. SetData fills the labels, works out the card's bonus for the building type into upVal,
 * turns the row on or off from the given state, and attaches the card's head icon. OnClick then
 * flips the row between unchecked (0) and checked (1) and passes the instance ID, the new state
 * and the stored upVal to m_OnSlotClick, so SetData must run first.
 */
using UnityEngine;

public class ItemBeachHeadSelectCard: MonoBehaviour {

	public UILabel 	NameLabel,LevelLabel,DescLabel,TipsLabel;
	public GameObject IconSlot,TransformSlot;
	public UIImageButton Background;
	
	/// <summary>
	/// 是否选中
	/// -1:non 
	/// 0:not checked
	/// 1:checked
	/// 2:checked by ohter
	/// 3:no soldier
	/// 
	/// </summary>
	public int m_ItemState = -1;
	public UICheckbox checkBox;
	public int m_CardInstID;

	private BeachHeadBuildUI.BuildType m_BuildType;

	private bool m_IsEnable = true;

	/// <summary>
	/// Bonus worked out by SetData for the current building type and sent with every toggle from
	/// OnClick; a type that matches no branch leaves it as it was.
	/// </summary>
	private float upVal;

	void Start () {
	
	}

	void Update () {
	
	}

	public void SetData(int instID, int level, CardData cd, int state,BeachHeadBuildUI.BuildType type)
	{
		LangManager lang = Globals.Instance.LangManager;
		
		NameLabel.text = cd.m_CardName;
		LevelLabel.text = level.ToString();

		string upStr = string.Empty;
		if(type == BeachHeadBuildUI.BuildType.BT_Politics)
		{
			upStr = lang.GetString(83);
			// Percentage bonus: level 10, m_Ti 80, leadership 50 gives 10*80*50*0.00001*100 = 40,
			// shown as "+40.00%".
			upVal = level * cd.m_Ti * cd.m_LeaderShip * 0.00001f * 100f;
			upStr += cd.m_Ti + " +" + string.Format("{0:F2}",upVal) + "%";
		}
		else if(type == BeachHeadBuildUI.BuildType.BT_Ordnance)
		{
			upStr = lang.GetString(82);
			upVal = level * cd.m_Wu * cd.m_LeaderShip * 0.00001f * 100f;
			upStr += cd.m_Wu + " +" + string.Format("{0:F2}",upVal) + "%";
		}
		else if(type == BeachHeadBuildUI.BuildType.BT_Council)
		{
			upStr = lang.GetString(84);
			// Flat bonus rounded up: level 3, m_Int 7, leadership 5 gives 105*0.003 = 0.315, which
			// becomes 1.
			upVal = Mathf.Ceil(level * cd.m_Int * cd.m_LeaderShip * 0.003f);
			upStr += cd.m_Int + " +" + Mathf.CeilToInt(upVal);
		}
		else if(type == BeachHeadBuildUI.BuildType.BT_Training)
		{
			upStr = lang.GetString(83);
			upVal = Mathf.Ceil(level * cd.m_Ti * cd.m_LeaderShip * 0.003f);
			upStr += cd.m_Ti + " +" + Mathf.CeilToInt(upVal);
		}
		else if(type == BeachHeadBuildUI.BuildType.BT_Mine)
		{
			upStr = lang.GetString(114);
			// Level times leadership, shown with any fraction cut off by the int cast.
			upVal = level * cd.m_LeaderShip;
			upStr += (int)upVal;
		}
		DescLabel.text = upStr;

		// States -1, 2 and 3 grey the row out and hide the checkbox, and 2 and 3 also show a tip.
		// Any other state turns the row on, but only 0 and 1 set the checkbox.
		if(state == -1)
		{
			EnableBackground(false);
			TipsLabel.text = string.Empty;
		}
		else if(state == 2)
		{
			TipsLabel.text = lang.GetString(85);
			EnableBackground(false);
		}
		else if(state == 3)
		{
			TipsLabel.text = lang.GetString(86);
			EnableBackground(false);
		}
		else
		{
			EnableBackground(true);
			TipsLabel.text = string.Empty;
			if(state == 0)
			{
				checkBox.isChecked = false;
			}
			else if(state == 1)
			{
				checkBox.isChecked = true;
			}
		}
		
		// Each call adds a new icon under IconSlot, with a collider, drag support and a
		// CardHeadInfo holding the card ID and level.
		GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
		if(icon !=null)
		{
			icon.transform.parent = IconSlot.transform;
			icon.transform.localPosition = new Vector3(0,0,0);

			BoxCollider box = icon.AddComponent<BoxCollider>();
			if(box)
			{
				box.size = new Vector3(1,1,1);
			}

			icon.AddComponent<UIDragPanelContents>();
			
			CardHeadInfo chi = icon.AddComponent<CardHeadInfo>();

			if(chi != null)
			{
				chi.m_HeadIcon = string.Empty;
				chi.m_CardID = cd.m_CardID;
				chi.m_Level = level;
			}
			
		}
		
		// State is stored last, after EnableBackground has already set m_IsEnable from it.
		m_ItemState = state;

		m_CardInstID = instID;
	}

	/// <summary>
	/// Sets m_IsEnable, which OnClick checks. It also switches the background's collider, colours
	/// its "Background" sprite white or half grey, and shows or hides the checkbox.
	/// </summary>
	public void EnableBackground(bool isEnable)
	{
		m_IsEnable = isEnable;
		if(isEnable)
		{
			BoxCollider box = Background.GetComponent<BoxCollider>();
			
			if(box)
			{
				box.enabled = true;
			}
			
			Transform bg = Background.transform.Find("Background");
			if(bg)
			{
				UISprite bgSp = bg.GetComponent<UISprite>();
				bgSp.color = new Color(1,1,1,1);
			}

			checkBox.gameObject.SetActiveRecursively(true);
		}
		else
		{
			BoxCollider box = Background.GetComponent<BoxCollider>();
			
			if(box)
			{
				box.enabled = false;
			}
			
			Transform bg = Background.transform.Find("Background");
			if(bg)
			{
				UISprite bgSp = bg.GetComponent<UISprite>();
				bgSp.color = new Color(0.5f,0.5f,0.5f,1.0f);
			}

			checkBox.gameObject.SetActiveRecursively(false);
		}
	}

	public void OnClick()
	{
		if(!m_IsEnable)
		{
			return;
		}

		if(m_ItemState == -1)
		{
			return;
		}

		if(m_ItemState == 0
			|| m_ItemState == 1)
		{
			// The new state follows what the checkbox currently shows, not the old m_ItemState.
			if(checkBox.isChecked)
			{
				checkBox.isChecked = false;
				m_ItemState = 0;
			}
			else
			{
				checkBox.isChecked = true;
				m_ItemState = 1;
			}
			
			if(m_OnSlotClick != null)
			{
				m_OnSlotClick(m_CardInstID,m_ItemState,upVal);
			}
		}
	}

	public delegate void OnSlotClick(int instID,int state,float upVal);
	public OnSlotClick m_OnSlotClick;
}
