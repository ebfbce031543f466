/*
 * Shows one card as a row in a list for picking a card to level up or to transform. SetData fills
 * the life and attack labels, picks a coloured tip and the m_bMaxLevel / m_bMaxTransform flags
 * from the list type, the card's level and its materials. It also attaches the head icon, draws
 * the transform-level badge and starts the badge's blinking coroutine. SetData records the time of
 * the call. OnClick uses that time, the flags and the list type to open the level-up or transform
 * window, or to show a tip. A set m_OnNewGuideClick takes over the click entirely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemCardLevelup : MonoBehaviour {

	public UILabel LevelLabel,NameLabel,LifeLabel,AttackLabel,TipLabel;
	public GameObject IconSlot,TransformSlot;
	public UIImageButton Background;
	
	public UIAtlas m_MainPageAtlas;

	private SelectCardLevelupUI.SelectCardFromType m_type;
	/// <summary>
	/// 是否激活该控件
	/// </summary>
	private bool m_IsEnable;

	/// <summary>
	/// Set when the card is at max level and can still transform; in level-up mode a click then
	/// offers to move to the transform window.
	/// </summary>
	private bool m_bMaxLevel;
	/// <summary>
	/// Set when the card has no transform target; a click in either mode then only shows the
	/// max-transform tip.
	/// </summary>
	private bool m_bMaxTransform;

	private int m_InstID = -1;

	void Start () {
	}

	void Update () {

	}

	/// <summary>
	/// Life and attack grow linearly with level: base life 100, factor 5 at level 10 gives 150.
	/// Card IDs above 100000 are greyed out in both modes.
	/// </summary>
	public void SetData(int level,CardData cd,int instID,SelectCardLevelupUI.SelectCardFromType type,bool bNewGuide = false)
	{
		m_type = type;
		m_InstID = instID; // for card level up

		LangManager lang = Globals.Instance.LangManager;

		LevelLabel.text = level.ToString();
		NameLabel.text = cd.m_CardName;
		LifeLabel.text = (cd.m_BaseLife + level * cd.m_LifeFactor).ToString();
		AttackLabel.text = (cd.m_BaseAttack + level * cd.m_AttackFactor).ToString();

		if(type == SelectCardLevelupUI.SelectCardFromType.CardLevelUp)
		{
			if(cd.m_CardID > 100000)
			{
				EnableBackground(false);
				TipLabel.text = "[ff0000]" + lang.GetString(61);
			}
			else
			{
				EnableBackground(true);
				if(level < cd.m_MaxLevel)
				{
					TipLabel.text = "[00ff00]" + lang.GetString(64);
				}
				else // transform
				{
					if(cd.m_ZhuanTargetID == -1)	// can not transform
					{
						TipLabel.text = "[fff900]" + lang.GetString(56);
						m_bMaxTransform = true;
					}
					else							// can transform
					{
						m_bMaxLevel = true;
						TipLabel.text = "[ff0000]" + lang.GetString(55);
					}
				}
			}
		}
		else if(type == SelectCardLevelupUI.SelectCardFromType.CardZhuan)
		{
			if(cd.m_CardID > 100000)
			{
				EnableBackground(false);
				TipLabel.text = "[ff0000]" + lang.GetString(62);
			}
			else
			{
				EnableBackground(true);
				if(cd.m_ZhuanTargetID == -1)			// can not transform
				{
					TipLabel.text = "[fff900]" + lang.GetString(56);
					m_bMaxTransform = true;
				}
				else									// can transform
				{	
					if(level < cd.m_MaxLevel)			// level not enough
					{
						// Shows the current level in red over the max level in white, for example
						// "10/30".
						TipLabel.text = "[ff0000]" + lang.GetString(63) + "\n" +
							level + "[-]/[ffffff]" + cd.m_MaxLevel;
					}
					else if(IsMatEnough(cd))			// need card enough
					{
						TipLabel.text = "[00ff00]" + lang.GetString(14);
					}
					else								// need card not enough
					{
						TipLabel.text = "[ff0000]" + lang.GetString(15);
					}
				}
			}
		}

		GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
		
		if(icon)
		{			
			icon.transform.parent = IconSlot.transform;
			icon.transform.localPosition = new Vector3(0,0,0);
			
			UISprite sp = icon.GetComponent<UISprite>();
			if(sp != null)
			{
				sp.MakePixelPerfect();
			}
			
			// In guided mode, the icon gets no collider or CardHeadInfo.
			if(!bNewGuide)
			{
				BoxCollider box = icon.AddComponent<BoxCollider>();
				if(box)
				{
					box.size = new Vector3(1,1,1);
				}

				CardHeadInfo ci = icon.GetComponent<CardHeadInfo>();
				if(ci == null)
				{
					ci = icon.AddComponent<CardHeadInfo>();
				}
				
				ci.m_CardID = cd.m_CardID;
				ci.m_Level = level;
			}
		}

		// transform level
		ShowTransformLevel(cd.m_ZhuanVal);
		StartCoroutine(DoTransformLevelTwinkle());

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain playerPro = player.m_property.m_mainPro;
		// Start time for the one-second click guard in OnClick.
		initTime = playerPro.CurTimeMillisecond;
	}

	double initTime;

	/// <summary>
	/// 激活或不激活背景
	/// </summary>
	/// <param name="bEnable">If set to <c>true</c> b enable.</param>
	public void EnableBackground(bool bEnable)
	{
		m_IsEnable = bEnable;
		if(bEnable)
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
		}
	}

	/// <summary>
	/// Checks the needed cards when the card has any. It checks the needed items only when the card
	/// list is empty. If neither list has entries, the result is true. The first shortfall stops
	/// the loop.
	/// </summary>
	private bool IsMatEnough(CardData cd)
	{
		bool bEnough = true;

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyCard cardPro = player.m_property.m_CardPro;
		PlayerPropertyMain mainPro = player.m_property.m_mainPro;

		if(cd.m_NeedCards.Count > 0)
		{
			int slotNum = 0;
			foreach(KeyValuePair<int,int> kvp in cd.m_NeedCards)
			{
				int hasNum = cardPro.GetCardNum(kvp.Key,m_InstID,out slotNum);

				// A needed card with the same ID as this card must be held in greater numbers than
				// the requirement. With 2 needed, holding 2 fails and holding 3 passes. Other
				// cards only need to reach the count.
				if(kvp.Key == cd.m_CardID)
				{
					if(hasNum <= kvp.Value)
					{
						bEnough = false;
						break;
					}
				}
				else
				{
					if(hasNum < kvp.Value)
					{
						bEnough = false;
						break;
					}
				}
			}
		}
		else if(cd.m_NeedItems.Count > 0)
		{
			foreach(KeyValuePair<int,int> kvp in cd.m_NeedItems)
			{
				int hasNum = mainPro.GetItemNum(kvp.Key);
				
				if(hasNum < kvp.Value)
				{
					bEnough = false;
					break;
				}
			}
		}

		return bEnough;
	}

	public void OnClick()
	{
		if(!m_IsEnable)
		{
			return;
		}
		
		// A guided-mode callback handles the click instead of every normal path below.
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
			return;
		}
		
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain mainPro = player.m_property.m_mainPro;
		// Clicks within 1000 ms of SetData are ignored.
		if(mainPro.CurTimeMillisecond - initTime < 1000)
		{
			return;
		}
		
		if(m_type == SelectCardLevelupUI.SelectCardFromType.CardLevelUp)
		{
			if(m_bMaxTransform)
			{
				Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardMaxTransform,null);
			}
			else if(m_bMaxLevel)
			{
				Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardMaxLevelToTransform,null);			
				
				// The tips window's confirm button opens the transform window for this card and
				// sets the listener's flag for coming from level-up.
				TipsUI.OnConfirmClick confirmClick = new TipsUI.OnConfirmClick(() => 
		    	{
					Globals.Instance.GUIListener.OnCardZhuanUIShow(m_InstID);
					Globals.Instance.GUIListener.isFromLevelup2Transfrom = true;
		    	});
				
				Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = confirmClick;
			}
			else 
			{
				Globals.Instance.GUIListener.OnCardLevelupUIShow(m_InstID,null);
			}
		}
		else if(m_type == SelectCardLevelupUI.SelectCardFromType.CardZhuan)
		{
			if(m_bMaxTransform)
			{
				Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardMaxTransform,null);
			}
			else
			{
				Globals.Instance.GUIListener.OnCardZhuanUIShow(m_InstID);
			}
		}
	}

	/// <summary>
	/// A value of 0 adds nothing. A value of 5 adds one sprite named "max". Values 1 to 4 add an
	/// "add" sprite at x 0 and a "number" sprite at x 20. Any other value keeps spriteID 0, so the
	/// number sprite is the atlas's first sprite.
	/// </summary>
	void ShowTransformLevel(int zhuanVal)
	{
		if(zhuanVal == 0)
			return;
		
		int spriteID = 0;
		switch(zhuanVal)
		{
		case 1: // SR
			spriteID = ConstValue.MAINPAGETRANSFORM_ONE;
			break;
		case 2: // SSR
			spriteID = ConstValue.MAINPAGETRANSFORM_TWO;
			break;
		case 3: // UR red
			spriteID = ConstValue.MAINPAGETRANSFORM_THREE;
			break;
		case 4: // UR yellow
			spriteID = ConstValue.MAINPAGETRANSFORM_FOUR;
			break;
		case 5: // UR yellow max
			spriteID = ConstValue.MAINPAGETRANSFORM_MAX;
			break;
		default:
			break;
		}
		
		if(zhuanVal == 5)
		{
			UISprite sp = NGUITools.AddSprite(TransformSlot,m_MainPageAtlas,m_MainPageAtlas.spriteList[spriteID].name);
			
			if(sp)
			{
				sp.name = "max";
				sp.MakePixelPerfect();
				sp.transform.localPosition = new Vector3(0,0,0);
			}

		}
		else
		{
			UISprite sp_add = NGUITools.AddSprite(TransformSlot,m_MainPageAtlas,m_MainPageAtlas.spriteList[ConstValue.MAINPAGETRANSFORM_ADD].name);
			if(sp_add)
			{
				sp_add.name = "add";
				sp_add.MakePixelPerfect();
				sp_add.transform.localPosition = new Vector3(0,0,0);
			}

			UISprite sp_num = NGUITools.AddSprite(TransformSlot,m_MainPageAtlas,m_MainPageAtlas.spriteList[spriteID].name);
			if(sp_num)
			{
				sp_num.name = "number";
				sp_num.MakePixelPerfect();
				sp_num.transform.localPosition = new Vector3(20,0,0);
			}			
		}
	}
	
	/// <summary>
	/// After a 2-second wait, fades every sprite under TransformSlot from alpha 1 down to 0 and
	/// back, about a second each way at deltaTime per frame, then pauses 0.5 s at full alpha. The
	/// alpha can overshoot slightly past 0 or 1 before it turns. The loop never ends on its own.
	/// </summary>
	IEnumerator DoTransformLevelTwinkle()
	{
		yield return new WaitForSeconds(2);
		
		float alpha = 1;
		bool bFadeOut = true;
		while(true)
		{
			if(bFadeOut)
				alpha -= Time.deltaTime;
			else
				alpha += Time.deltaTime;
			
			int count = TransformSlot.transform.GetChildCount();
			for(int i=0;i<count;i++)
			{
				UISprite sp = TransformSlot.transform.GetChild(i).GetComponent<UISprite>();
				if(sp)
					sp.alpha = alpha;
			}
			
			if(bFadeOut)
			{
				if(alpha <= 0)
				{
					bFadeOut = false;
				}
			}
			else
			{
				if(alpha >= 1)
				{
					bFadeOut = true;
					yield return new WaitForSeconds(0.5f);
				}
			}
			
			yield return 0;
		}
	}

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;
}
