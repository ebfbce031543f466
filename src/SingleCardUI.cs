/*
 * Shows a card's full details in one of two layouts: a paged view of the cards from a draw result,
 * or a single-card view chosen by card ID or icon name. Each page change goes through
 * OnDrawCardShow into FillData. FillData clears the previous icon and transform sprites, looks up
 * the card data, fills the labels, rebuilds the star row and group flag, and restarts the
 * transform-level blink when the card has one. Paging comes from the draggable panel: a drag that
 * ends far enough left or right turns the page, wrapping around the draw result's card list. The
 * button handlers check the main player's currency before asking the server for another draw,
 * close or tear down the window, or open the get-card tip, and m_ShowCardType decides what closing
 * does next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using myth;

public class SingleCardUI : MonoBehaviour {
	
	/// <summary>
	/// Must carry both a UIPanel and a UIDraggablePanel. Awake, Start and Init look them up on this
	/// object, and Start uses both without a null check.
	/// </summary>
	public GameObject DraggablePanel = null;
	public GameObject ParentWnd = null;
	public GameObject ScrollListWnd = null;
	
	public UILabel m_NameVal = null;
	public UILabel m_MaxLevel = null;
	public UILabel m_MaxZhuan = null;
	public UILabel m_Wu = null;
	public UILabel m_Int = null;
	public UILabel m_Ti = null;
	public UILabel m_AttackFactor = null;
	public UILabel m_LifeFactor = null;
	public UILabel m_LeaderShip = null;

	public UILabel m_Title1;
	public UILabel m_Desc1;
	public UILabel m_Title2;
	public UILabel m_Desc2;
	public UILabel m_Title3;
	public UILabel m_Desc3;
	public UILabel m_Title4;
	public UILabel m_Desc4;
	/// <summary>
	/// OnShow shows or hides element 3 together with the main skill text, so the array needs at
	/// least four entries.
	/// </summary>
	public UISprite[] m_point = null;
	public UIButton GetCardBtn = null;
	public UIButton m_GachaAgainBtn = null;

	public UILabel m_StrAttack = null;
	public UILabel m_StrGradup = null;
	public UILabel m_StrInteligence = null;
	public UILabel m_StrLeaderShip = null;
	public UILabel m_StrLevel = null;
	public UILabel m_StrLife = null;
	public UILabel m_StrStrength = null;
	public UILabel m_StrTili = null;

	public GameObject m_Icon = null;
	/// <summary>
	/// ClearStarIcon walks the first seven slots and OnStarLevelShow walks the first maxLvl slots,
	/// so the array needs at least as many entries as the larger of the two.
	/// </summary>
	public GameObject[] StarSlots = null;
	public GameObject FlagSlot = null;
	public GameObject TransformSlot = null;
	
	public GameObject DrawCardWnd = null;
	public GameObject SingleCardWnd = null;
	
	public GameObject ArrowWnd = null;
	public GameObject LeftArrow = null;
	public GameObject RightArrow = null;
	
	private UIPanel m_Panel = null;
	
	public UIAtlas m_Atlas = null;		// 上面有灰色背景的卡片图
	public UIAtlas AllCardAtlas = null;	// 首页卡片资源的中文名和卡片类型
	public UIAtlas m_MainPageAtlas = null;		// 转数图片原子
	
	/// <summary>
	/// Draw result being paged through. It stays null in the single-card layouts, which makes
	/// OnDrawCardShow do nothing there.
	/// </summary>
	private CardDrawedProto m_CardDrawInfo = null;
	/// <summary>
	/// Card count of m_CardDrawInfo; OnDragFinish wraps m_Page modulo this value.
	/// </summary>
	private int m_TotalPage = 1;
	private int m_Page = 0;
	
	/// <summary>
	/// Loop conditions for the two arrow blink coroutines, which keep blinking while these stay
	/// true.
	/// </summary>
	private bool m_bLeftArrowTwinkle = false;
	private bool m_bRightArrowTwinkle = false;
	
	/// <summary>
	/// Card last filled in by FillData or Init(string); OnGetCardBtnClick reads it to fill the tip.
	/// </summary>
	private CardData m_CardData = null;
	
	/// <summary>
	/// Decides what OnCloseClick does after hiding this window. Init sets it to SCT_NewGuide for
	/// the guided draw; otherwise it keeps whatever value it was given.
	/// </summary>
	public ShowCardType m_ShowCardType = ShowCardType.SCT_None;
	public enum ShowCardType
	{
		SCT_PvP			= 0,		// 征服里面的摸卡
		SCT_NewGuide,				// 新手引导的结束摸卡
		SCT_None,					// 其他，主要是显示卡片大图信息
	}
	
	/// <summary>
	/// Starts with dragging disabled and the arrows hidden. Init turns both on only when a draw
	/// result has more than one card.
	/// </summary>
	void Awake()
	{
		UIDraggablePanel dragPanel = DraggablePanel.GetComponent<UIDraggablePanel>();
		if(dragPanel != null)
		{
			dragPanel.enabled = false;
		}

		ArrowWnd.SetActiveRecursively(false);
	}

	// Use this for initialization
	void Start () 
	{
		// Stretches both windows horizontally by Globals.Instance.WidthScale. It widens the clip
		// rectangle's width (its z component) by the same factor, so the visible area matches the
		// stretched content.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);	
		ScrollListWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);	
		
		m_Panel = DraggablePanel.GetComponent<UIPanel>();
		Vector4 cRange = m_Panel.clipRange;
		cRange.z *= Globals.Instance.WidthScale;
		m_Panel.clipRange = cRange;
		
		// Each completed drag goes to OnDragFinish, which decides from the clip offset whether to
		// turn the page.
		UIDraggablePanel uidPanel = DraggablePanel.GetComponent<UIDraggablePanel>();
		uidPanel.onDragFinished = 
			() => {
						OnDragFinish();
						return;
				  };
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	/// <summary>
	/// The panel's clip x offset shows how far the content was dragged. Past 150 units either way
	/// the page turns, and both the panel position and the clip offset snap back to zero so the new
	/// page starts centred. Shorter drags change nothing.
	/// </summary>
	void OnDragFinish()
	{
		if(m_Panel.clipRange.x > 150.0f)
		{
			// Wraps forward: with three cards on page 2, (2 + 1) % 3 shows page 0.
			OnDrawCardShow((m_Page + 1) % m_TotalPage);
			DraggablePanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_Panel.clipRange = new Vector4(0.0f, 0.0f, m_Panel.clipRange.z, m_Panel.clipRange.w);
		}
		else if(m_Panel.clipRange.x < -150.0f)
		{
			// Wraps backward: on page 0 with three cards, m_Page becomes 3 and page 2 is shown.
			// The check below only fails when there are no cards at all.
			if(m_Page <= 0)
			{ 
				m_Page = m_TotalPage;
			}
			
			if(m_Page > 0)
			{
				OnDrawCardShow(m_Page - 1);
				DraggablePanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				m_Panel.clipRange = new Vector4(0.0f, 0.0f, m_Panel.clipRange.z, m_Panel.clipRange.w);
			}
		}
	}
	
	/// <summary>
	/// Switches between the draw-result layout and the single-card layout. Only the draw layout
	/// runs the currency check for m_GachaAgainBtn.
	/// </summary>
	private void UpdateLayout(bool bDrawShow, bool bSingleShow)
	{
		DrawCardWnd.SetActiveRecursively(bDrawShow);
		SingleCardWnd.SetActiveRecursively(bSingleShow);
		
		if(bDrawShow)
		{
			GachaAgainBtnMoneyCheck();
		}
	}
	
	/// <summary>
	/// Greys out m_GachaAgainBtn when the main player cannot afford another draw of the stored bag
	/// and card type. Types 0 and 2 are checked against silver, and types 1 and 3 against gold. For
	/// the gold types, bag IDs 1 to 4 need the higher amount: type 3 with bag 2 needs 1488, while
	/// with bag 7 it needs 1288. Nothing is checked when either stored value is -1, and this method
	/// only ever disables the button.
	/// </summary>
	private void GachaAgainBtnMoneyCheck()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain propMain = player.m_property.m_mainPro;
		PlayerPropertyCard propCard = player.m_property.m_CardPro;
		if(propCard.m_CardBagID != -1 && propCard.m_CardType != -1)
		{
			bool bEnough = true;
			if(propCard.m_CardType == 0)
			{
				if(propMain.CheckSilver(20000, false) == false)
				{
					bEnough = false;
				}
			}
			
			if(propCard.m_CardType == 2)
			{
				if(propMain.CheckSilver(100000, false) == false)
				{
					bEnough = false;
				}
			}
			
			if(propCard.m_CardType == 1)
			{
				if(propCard.m_CardBagID >= 1 && propCard.m_CardBagID <= 4)
				{
					if(propMain.CheckGold(298, false) == false)
					{
						bEnough = false;
					}
				}
				else
				{
					if(propMain.CheckGold(248, false) == false)
					{
						bEnough = false;
					}
				}
			}

			if(propCard.m_CardType == 3)
			{
				if(propCard.m_CardBagID >= 1 && propCard.m_CardBagID <= 4)
				{
					if(propMain.CheckGold(1488, false) == false)
					{
						bEnough = false;
					}
				}
				else
				{
					if(propMain.CheckGold(1288, false) == false)
					{
						bEnough = false;
					}
				}
			}

			if(bEnough == false)
			{
				SetBtnEnable(m_GachaAgainBtn, false);
			}
		}		
	}
	
	/// <summary>
	/// Sets the button's enabled state and recolours every child sprite with the button's default
	/// or disabled colour.
	/// </summary>
	private void SetBtnEnable(UIButton btn, bool bEnable)
	{
		Color defaultColor = btn.defaultColor;
		Color disableColor = btn.disabledColor;
		UISprite[] sprite = btn.GetComponentsInChildren<UISprite>();
		
		btn.isEnabled = bEnable;
		foreach(UISprite n in sprite)
		{
			// The sprite named Background keeps its own colour; only the other sprites are tinted.
			if(n.name != "Background")
			{
				if(bEnable)
				{
					n.color = defaultColor;
				}
				else
				{
					n.color = disableColor;				
				}
			}			
		}
	}
	
	/// <summary>
	/// Opens the draw-result layout and shows the card at index, which must lie within info.cards.
	/// A null result leaves the window unchanged. Arrows and dragging are enabled only for more
	/// than one card, and each such call starts a new pair of arrow blink coroutines.
	/// </summary>
	public void Init(CardDrawedProto info, bool bNewGuide, int index = 0)
	{
		if(info == null)
		{
			return;
		}
		
		UpdateLayout(true, false);
		m_CardDrawInfo = info;
		// One page per drawn card.
		m_TotalPage = info.cards.Count;
		
		if(m_TotalPage == 1)
		{
			// 关箭头
			UIDraggablePanel dragPanel = DraggablePanel.GetComponent<UIDraggablePanel>();
			if(dragPanel != null)
			{
				dragPanel.enabled = false;
			}
		}
		else
		{ 
			// 开箭头
			UIDraggablePanel dragPanel = DraggablePanel.GetComponent<UIDraggablePanel>();
			if(dragPanel != null)
			{
				dragPanel.enabled = true;
			}
			
			// 开箭头
			ArrowWnd.SetActiveRecursively(true);
			
			// 设定左右箭头闪烁
			m_bLeftArrowTwinkle = true;
			m_bRightArrowTwinkle = true;
			StartCoroutine(DoLeftArrowTwinkle());
			StartCoroutine(DoRightArrowTwinkle());
		}
		
		OnDrawCardShow(index);
		// For the guided draw, the draw-again button is hidden and the return button's message is
		// pointed at OnCloseClick. Returning then runs the SCT_NewGuide branch there instead of
		// the handler the button was set up with.
		if(bNewGuide)
		{
			m_ShowCardType = ShowCardType.SCT_NewGuide;
			
			Transform tf = DrawCardWnd.transform.Find("DrawCardAgainBtn");
			if(tf)
			{
				tf.gameObject.SetActiveRecursively(false);
			}
			
			tf = DrawCardWnd.transform.Find("ReturnBtn");
			if(tf)
			{
				UIButtonMessage btnMessage = tf.GetComponent<UIButtonMessage>();
				if(btnMessage != null)
				{
					btnMessage.functionName = "OnCloseClick";
				}
			}
		}
	}
	
	/// <summary>
	/// Shows one page of the draw result and records it as the current page. It does nothing until
	/// Init has stored a draw result.
	/// </summary>
	private void OnDrawCardShow(int page)
	{
		if(m_CardDrawInfo != null)
		{
			FillData(m_CardDrawInfo.cards[page].id, (int)m_CardDrawInfo.cards[page].value);
			m_Page = page;
		}
	}

	/// <summary>
	/// Shared path for both ID-based layouts. The old transform sprites and card icon are cleared
	/// first, so each call replaces them instead of stacking new ones. An unknown card ID leaves
	/// the icon area empty while the labels still show the previous card.
	/// </summary>
	private void FillData(int cardID, int level)
	{
		ClearTransformSlot();
		CardManager cManager = Globals.Instance.CardManager;
		CardData cData = cManager.GetCardData(cardID);

		if(cData != null)
		{
			m_CardData = cData;
			OnShow(cData, level);
			
			// The role card is created under m_Icon, whose previous children ClearTransformSlot
			// has just destroyed.
			Globals.Instance.GUIListener.InstantiateRoleCard(cData.m_CardIcon, cData.m_CardIcon, m_Icon.transform, new Vector3(0.0f, 0.0f, 0.0f), Vector3.one, true);
			
			ShowTransformLevel(cData.m_ZhuanVal);
			if(cData.m_ZhuanVal > 0)
			{
				// Started by name so that ClearTransformSlot can stop it by the same name, because
				// Unity's string form of StopCoroutine only stops coroutines that were started by
				// string.
				StartCoroutine("DoTransformLevelTwinkle");
			}
		}
	}
	
	// 左箭头闪动
	IEnumerator DoLeftArrowTwinkle()
	{
		// After a short pause, the arrow's alpha falls by the frame time until it reaches zero,
		// then rises until it reaches one, so a full blink takes about two seconds. At 60 frames
		// per second each step is about 0.017, and alpha can overshoot past 0 or 1 by one step
		// before the direction flips.
		yield return new WaitForSeconds(0.3f);
		
		float alpha = 1.0f;
		bool bFadeOut = true;
		UISprite sp = LeftArrow.GetComponent<UISprite>();
		
		while(m_bLeftArrowTwinkle)
		{
			if(bFadeOut)
			{
				alpha -= Time.deltaTime;
			}
			else
			{
				alpha += Time.deltaTime;
			}
			
			if(sp)
			{
				sp.alpha = alpha;
			}
			
			if(bFadeOut == false)
			{
				if(alpha >= 1.0f)
				{
					bFadeOut = true;
				}
			}
			else
			{
				if(alpha <= 0.0f)
				{
					bFadeOut = false;
				}
			}
			
			// Yields one frame, so the alpha changes once per rendered frame while the flag stays
			// true.
			yield return 0;
		}
		
		yield return 0;
	}
	
	// 右箭头闪动
	IEnumerator DoRightArrowTwinkle()
	{
		// Same blink as the left arrow, driven by m_bRightArrowTwinkle.
		yield return new WaitForSeconds(0.3f);
		
		float alpha = 1.0f;
		bool bFadeOut = true;
		UISprite sp = RightArrow.GetComponent<UISprite>();
		
		while(m_bRightArrowTwinkle)
		{
			if(bFadeOut)
			{
				alpha -= Time.deltaTime;
			}
			else
			{
				alpha += Time.deltaTime;
			}
			
			if(sp)
			{
				sp.alpha = alpha;
			}
			
			if(bFadeOut == false)
			{
				if(alpha >= 1.0f)
				{
					bFadeOut = true;
				}
			}
			else
			{
				if(alpha <= 0.0f)
				{
					bFadeOut = false;
				}
			}
			
			yield return 0;
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// Single-card layout for a known card ID and level. It goes through FillData, so the
	/// transform-level sprites appear just as in the draw layout.
	/// </summary>
	public void Init(int cardID, int level)
	{
		UpdateLayout(false, true);
		FillData(cardID, level);
	}
	
	/// <summary>
	/// Single-card layout looked up by icon name, with the level fixed at 1. It fills the labels
	/// and the icon only, without the transform-level sprites.
	/// </summary>
	public void Init(string icon)
	{
		UpdateLayout(false, true);
		
		CardManager cManager = Globals.Instance.CardManager;
		CardData cData = cManager.GetCardData(icon);
		if(cData != null)
		{
			m_CardData = cData;
			OnShow(cData, 1);
			
			Globals.Instance.GUIListener.InstantiateRoleCard(icon, icon, m_Icon.transform, new Vector3(0.0f, 0.0f, 0.0f), Vector3.one, true);
		}
	}
	
	/// <summary>
	/// Fills every text label plus the star and flag rows from the card data; a null card does
	/// nothing.
	/// </summary>
	private void OnShow(CardData cd, int level)
	{
		LangManager lMgr = Globals.Instance.LangManager;
		if(cd != null)
		{
			m_NameVal.text = cd.m_CardName;
			m_MaxLevel.text = level + "/" + cd.m_MaxLevel;
			// The transform maximum is the maximum star level minus two: a card with 7 maximum
			// stars at transform 3 shows 3/5.
			m_MaxZhuan.text = cd.m_ZhuanVal + "/" + (cd.m_MaxStarLevel - 2);
			m_Wu.text = cd.m_Wu.ToString();
			m_Int.text = cd.m_Int.ToString();
			m_Ti.text = cd.m_Ti.ToString();
			// Attack and life grow linearly with level: a base attack of 100 with a factor of 5 at
			// level 10 shows 150.
			m_AttackFactor.text = (cd.m_BaseAttack + level * cd.m_AttackFactor).ToString() ;
			m_LifeFactor.text = (cd.m_BaseLife + level * cd.m_LifeFactor).ToString();
			m_LeaderShip.text = cd.m_LeaderShip.ToString();
			
			m_Title1.text = lMgr.GetString(0) + " " + cd.m_CardTypeName;
			m_Desc1.text = cd.m_CardTypeDesc;
			m_Title2.text = lMgr.GetString(1) + " " + cd.m_ZhanName;
			m_Desc2.text = cd.m_ZhanDesc;
			m_Title3.text = cd.m_Title;
			m_Desc3.text = cd.m_PersonSkillDesc;
			m_Title4.text = lMgr.GetString(2) + " " + cd.m_MainSkillName;
			m_Desc4.text = cd.m_MainSkillDesc;
			
			// Without main skill text, the fourth title is blanked and element 3 of m_point is
			// hidden. It is shown again for cards that have the text, since the same window is
			// reused between cards.
			if(cd.m_MainSkillDesc == string.Empty)
			{
				m_Title4.text = string.Empty;
				m_point[3].gameObject.SetActiveRecursively(false);
			}
			else
			{
				m_point[3].gameObject.SetActiveRecursively(true);
			}
			
			// These captions come from fixed language-table entries and are rewritten on every
			// call.
			m_StrAttack.text = lMgr.GetString(146);
			m_StrGradup.text = lMgr.GetString(142);
			m_StrInteligence.text = lMgr.GetString(144);
			m_StrLeaderShip.text = lMgr.GetString(148);
			m_StrLevel.text = lMgr.GetString(141);
			m_StrLife.text = lMgr.GetString(147);
			m_StrStrength.text = lMgr.GetString(143);
			m_StrTili.text = lMgr.GetString(145);
			
			OnStarLevelShow(cd.m_StarLevel, cd.m_MaxStarLevel);
			OnFlagIconShow(cd.m_GroupID);
		}
	}
	
	/// <summary>
	/// Removes the sprites named frame and star from each of the first seven slots.
	/// </summary>
	private void ClearStarIcon()
	{
		for(int i = 0; i < 7; i++)
		{
			Transform tf = StarSlots[i].transform.Find("frame");
			if(tf)
			{
				Destroy(tf.gameObject);
			}
			
			tf = StarSlots[i].transform.Find("star");
			if(tf)
			{
				Destroy(tf.gameObject);			
			}
		}
	}
	
	/// <summary>
	/// Draws maxLvl frames, fills the first level of them with stars, and spaces the slots 52 units
	/// apart. Example: maxLvl 5 gives startX 30 - 2 * 52 = -74, placing slots at -74, -22, 30, 82
	/// and 134; maxLvl 6 gives 20 - 2 * 52 = -84.
	/// </summary>
	private void OnStarLevelShow(int level, int maxLvl)
	{
		ClearStarIcon();
		
		int startX = 30;
		if((maxLvl % 2) == 0)
		{
			startX = 20;
		}
		startX -= (((maxLvl - 1) / 2) * 52);
		
		for(int i = 0; i < maxLvl; i++)
		{
			UISprite sp = null;
			
			// 画框
			sp = NGUITools.AddSprite(StarSlots[i], AllCardAtlas, AllCardAtlas.spriteList[8].name);
			if(sp)
			{
				sp.name = "frame";
				sp.MakePixelPerfect();
			}
			
			// 画星星
			if(i < level)
			{
				// The star is offset 2 units down and 1 unit on z from the frame in the same slot.
				sp = NGUITools.AddSprite(StarSlots[i], m_Atlas, m_Atlas.spriteList[ConstValue.StarFlag].name);
				if(sp)
				{
					sp.name = "star";
					sp.MakePixelPerfect();
					sp.transform.localPosition = new Vector3(0, -2, -1);					
				}
			}

			// Only the slots that are drawn are moved, all to y 300; slots beyond maxLvl keep
			// their old positions.
			StarSlots[i].transform.localPosition = new Vector3(startX, 300, -1);
			startX += 52;
		}
	}
	
	/// <summary>
	/// Maps group IDs 0 to 3 to a flag sprite index. Any other ID keeps -1, which leaves the slot
	/// empty after clearing.
	/// </summary>
	private void OnFlagIconShow(int id)
	{
		int spriteID = -1;
		if(id == 0)
		{
			spriteID = ConstValue.SHUFLAG_ATLAS_INDEX;	// 黑
		}
		else if(id == 1)
		{
			spriteID = ConstValue.WUFLAG_ATLAS_INDEX;	// 银
		}
		else if(id == 2)
		{
			spriteID = ConstValue.WEIFLAG_ATLAS_INDEX;	// 金
		}
		else if(id == 3)
		{
			spriteID = ConstValue.QUNFLAG_ATLAS_INDEX;	// 紫
		}
		
		// The last card's flag goes first, so an unknown group ID shows none.
		for(int i = 0; i < FlagSlot.transform.GetChildCount(); i++)
		{
			Destroy(FlagSlot.transform.GetChild(i).gameObject);
		}
		
		if(spriteID != -1)
		{
			UISprite sp = NGUITools.AddSprite(FlagSlot, AllCardAtlas, AllCardAtlas.spriteList[spriteID].name);
			sp.MakePixelPerfect();
			// Depth 3 sets the flag's draw order among the other sprites.
			sp.depth = 3;
		}
	}

	/// <summary>
	/// Stops the transform blink before destroying the sprites it animates. It also empties m_Icon
	/// so that FillData can place a new role card there.
	/// </summary>
	private void ClearTransformSlot()
	{
		// Stopping by name matches the string-based StartCoroutine call in FillData.
		StopCoroutine("DoTransformLevelTwinkle");
		
		int count = TransformSlot.transform.GetChildCount();
		for(int i = 0; i < count; i++)
		{
			Transform tf = TransformSlot.transform.GetChild(i);
			if(tf)
			{
				Destroy(tf.gameObject);
			}
		}
		
		count = m_Icon.transform.GetChildCount();
		for(int i = 0; i < count; i++)
		{
			Transform tf = m_Icon.transform.GetChild(i);
			if(tf)
			{
				Destroy(tf.gameObject);
			}
		}
	}
	
	/// <summary>
	/// 显示转数星座
	/// </summary>
	/// <param name='zhuanVal'>
	/// Zhua lev.
	/// </param>
	private void ShowTransformLevel(int zhuanVal)
	{
		// Transform level 0 shows nothing at all.
		if(zhuanVal == 0)
		{
			return;
		}

		// 转数星座的名字
		int index = 0;
		// Values 1 to 5 select their own sprite index; any other value leaves index at 0.
		switch(zhuanVal)
		{
		case 1:
			index = ConstValue.MAINPAGETRANSFORM_ONE; 	// 射手
			break;
			
		case 2:
			index = ConstValue.MAINPAGETRANSFORM_TWO; // 水瓶
			break;
		
		case 3:
			index = ConstValue.MAINPAGETRANSFORM_THREE; // 天蝎
			break;
	
		case 4:
			index = ConstValue.MAINPAGETRANSFORM_FOUR; // 双子
			break;
		
		case 5:
			index = ConstValue.MAINPAGETRANSFORM_MAX; 	// 狮子
			break;
		}
		
		// Level 5 adds only its own sprite at the origin. The other levels add a shared marker
		// sprite at the origin and their own sprite 20 units to its right.
		if(zhuanVal == 5)
		{
			// 添加一个转数数字图片
			UISprite sp = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[index].name);
			if(sp)
			{
				sp.MakePixelPerfect();
				sp.transform.localPosition = new Vector3(0, 0, 0);;			
			}
		}
		else
		{
			// 添加一个转数字母
			UISprite sp = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[ConstValue.MAINPAGETRANSFORM_ADD].name);
			if(sp)
			{
				sp.MakePixelPerfect();
				sp.transform.localPosition = new Vector3(0, 0, 0);;			
			}
			
			// 添加一个转数数字图片
			sp = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[index].name);
			if(sp)
			{
				sp.MakePixelPerfect();
				sp.transform.localPosition = new Vector3(20, 0, 0);;			
			}
		}
	}
	
	// 转星座图片闪动
	IEnumerator DoTransformLevelTwinkle()
	{
		// Waits two seconds, then fades every sprite in TransformSlot together between full and
		// zero alpha at one unit per second, holding for half a second each time alpha is back at
		// full. The loop never ends on its own; ClearTransformSlot stops it.
		yield return new WaitForSeconds(2.0f);
		
		float alpha = 1.0f;
		bool bFadeOut = true;
		while(true)
		{
			if(bFadeOut)
			{
				alpha -= Time.deltaTime;
			}
			else
			{
				alpha += Time.deltaTime;
			}
			
			// Children are re-read every frame, so the fade also covers sprites added after the
			// coroutine started.
			int count = TransformSlot.transform.GetChildCount();
			for(int i = 0; i < count; i++)
			{
				UISprite sp = TransformSlot.transform.GetChild(i).GetComponent<UISprite>();
				if(sp)
				{
					sp.alpha = alpha;					
				}
			}
			
			if(bFadeOut == false)
			{
				if(alpha >= 1.0f)
				{
					bFadeOut = true;
					yield return new WaitForSeconds(0.5f);					
				}
			}
			else
			{
				if(alpha <= 0.0f)
				{
					bFadeOut = false;
				}
			}
			
			yield return 0;			
		}
	}
	
	/// <summary>
	/// Hides the get-card button inside the single-card layout.
	/// </summary>
	public void HideGetCardBtn()
	{
		Transform tf = SingleCardWnd.transform.Find("GetCardBtn");
		if(tf)
		{
			tf.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Hides this window, then continues according to m_ShowCardType. For SCT_PvP it hides the pay
	/// window in the PvP UI. For SCT_NewGuide it reopens the new-guide UI and calls its Init with
	/// 65. SCT_None does nothing more.
	/// </summary>
	public void OnCloseClick()
	{
		Globals.Instance.GUIListener.OnSingleCardUIShow(false);
		
		if(m_ShowCardType == ShowCardType.SCT_PvP)
		{
			Globals.Instance.GUIListener.pvpUI.HideGetPayWnd();
		}
		else if(m_ShowCardType == ShowCardType.SCT_NewGuide)
		{
			Globals.Instance.GUIListener.OnNewGuideUIShow(true);
			Globals.Instance.GUIListener.newGuideUI.Init(65);
		}
	}
	
	/// <summary>
	/// Opens the get-card tip first and then gives it the shown card's ID and star levels. If no
	/// card has been shown, the tip opens without that data.
	/// </summary>
	public void OnGetCardBtnClick()
	{
		Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.GetCard, null);

		if(m_CardData != null)
		{
			Globals.Instance.GUIListener.tipsUI.SetGetCardData(m_CardData.m_CardID, m_CardData.m_StarLevel, m_CardData.m_MaxStarLevel);
		}
	}
	
	/// <summary>
	/// Asks the server for another draw of the stored bag and card type after checking the main
	/// player's currency, passing true to each check. Any failed check returns without sending, and
	/// nothing happens when either stored value is -1.
	/// </summary>
	public void OnAgainBtnClick()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain propMain = player.m_property.m_mainPro;
		PlayerPropertyCard propCard = player.m_property.m_CardPro;
		if(propCard.m_CardBagID != -1 && propCard.m_CardType != -1)
		{
			if(propCard.m_CardType == 0)
			{
				if(propMain.CheckSilver(20000, true) == false)
				{
					return;
				}
			}

			if(propCard.m_CardType == 1)
			{
				if(propMain.CheckGold(248, true) == false)
				{
					return;
				}
			}
			
			if(propCard.m_CardType == 2)
			{
				if(propMain.CheckSilver(100000, true) == false)
				{
					return;
				}
			}
			
			if(propCard.m_CardType == 3)
			{
				if(propMain.CheckGold(1288, true) == false)
				{
					return;
				}
			}

			// Only sends the request; nothing here handles the result.
			NetSender.Instance.SendDrawCardCmd(propCard.m_CardBagID, propCard.m_CardType);
		}
	}
	
	/// <summary>
	/// Destroys this window and the draw scene, then requests the draw activity list from the
	/// server.
	/// </summary>
	public void OnReturnBtnClick()
	{
		Destroy(this.gameObject);
		
		DrawCardScene drawScene = Globals.Instance.GUIListener.drawCardScene;
		if(drawScene != null)
		{
			Destroy(drawScene.gameObject);
		}
		
		NetSender.Instance.SendCardDrawActivityListCmd();
	}
	
	public void OnDestroy()
	{
	}
}
