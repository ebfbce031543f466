/*
 * Shows the player's cards in a paged, scrolling list for four modes: picking the main card,
 * picking team members, a Jiangxin list and selling cards. Init shows the mode's window through
 * LayoutShow, then OnSellCardListShow or the DoInit coroutine destroys the old rows, sorts the
 * cards into SortCardList and builds up to 20 rows for the page, with ShowPage setting the labels
 * and arrows. Selection state is shared in selectCardNum, curLeadship and tempCardList: sell rows
 * change it through OnCardSelect, member changes go through RefreshInfo, and OnOkBtnClick turns it
 * into a sell command or a new slot layout. The component registers as an observer of the main
 * player in Start and unregisters in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardBagUI : CommonUI, IObserver
{
	/// <summary>
	/// Picks the window LayoutShow shows and the row prefab: Jiangxin uses ItemJiangxinPerfab,
	/// SellCard uses ItemSellCardPrefab, the two select modes use ItemSelectCardPrefab.
	/// </summary>
	public enum BagType
	{
		BT_SelectMainCard,
		BT_SelectMember,
		BT_Jiangxin,
		BT_SellCard,
	}

	public GameObject CardScrollList;
	public GameObject DragPanel;
	public GameObject ParentWnd;
	public UIScrollBar m_ScrollBar;
	public GameObject ItemSelectCardPrefab;
	public GameObject ItemJiangxinPerfab;
	public GameObject ItemSellCardPrefab;

	public BagType m_CardBagType;

	/// <summary>
	/// Set only by ShowPage when the list is not empty, so an empty list keeps the earlier total.
	/// </summary>
	private int m_TotalPage = 1;
	/// <summary>
	/// While true, member mode seeds the selection from the cards already on the team; the arrow
	/// buttons set it false, after which a row is checked only if tempCardList holds its instance
	/// ID.
	/// </summary>
	private bool bFirst = true;

	public GameObject SelectMainCardWnd;
	public GameObject SelectSubCardWnd;
	public GameObject JiangxinWnd;
	public GameObject SellCardWnd;

	public UIButton LeftArrow;
	public UIButton RightArrow;
	public UILabel SelectCardNumLabel;
	public UILabel TotalLeadershipLabel;
	public UILabel SelectSellCardNumLabel;
	public UILabel TotalSellPriceLabel;
	public UILabel TotalCardNumLabel;
	public UILabel PageLabel;
	public UILabel m_SellCardTotalLabel;
	public UILabel m_SellCardSelectedLabel;
	public UILabel m_SubTotalLabel;
	public UILabel m_SubSelectedLabel;

	/// <summary>
	/// Summed leadership of the selected members in member mode, but the summed sell price in sell
	/// mode, since OnCardSelect adds the price here.
	/// </summary>
	private int curLeadship;
	/// <summary>
	/// The level's leadership limit, cached by FillContent and RefreshInfo for NotifySelect to
	/// compare against.
	/// </summary>
	private int totalLeaderShip;
	private int selectCardNum;
	private int totalSellPrice;
	private List<CardInfo> SortCardList = new List<CardInfo>();
	/// <summary>
	/// Instance IDs currently selected, team members or cards to sell; it outlives page changes, so
	/// checks are restored when a page is rebuilt.
	/// </summary>
	private List<int> tempCardList = new List<int>();
	/// <summary>
	/// Zero-based page shown, written only by ShowPage.
	/// </summary>
	private int m_Page;
	private UIPanel m_Panel;
	private UIDraggablePanel m_DragPanel;

	void Start()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		player.Register(this);

		// Only x is stretched by WidthScale, and the clip width (clipRange.z) gets the same factor
		// so the visible area matches the stretched list.
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
		CardScrollList.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);

		m_Panel = DragPanel.GetComponent<UIPanel>();
		Vector4 clipRange = m_Panel.clipRange;
		clipRange.z *= Globals.Instance.WidthScale;
		m_Panel.clipRange = clipRange;

		m_DragPanel = DragPanel.GetComponent<UIDraggablePanel>();
	}

	void Update()
	{

	}

	public void OnRightArrowBtnClick()
	{
		// Paging sets bFirst false so the rebuilt rows take their checked state from tempCardList
		// rather than from the team.
		if(m_Page+1 < m_TotalPage)
		{
			ClearPanelScrollList();
			bFirst = false;
			Init(m_CardBagType, m_Page+1, false);
		}
	}

	public void OnLeftArrowBtnClick()
	{
		if(m_Page > 0)
		{
			ClearPanelScrollList();
			bFirst = false;
			Init(m_CardBagType, m_Page-1, false);
		}
	}

	public ObserverType GetType()
	{
		return ObserverType.OT_CardBagUI;
	}

	/// <summary>
	/// Observer callback from the main player: in sell mode the current page is rebuilt with the
	/// sale selection cleared; in every other mode the view goes back to the main page, in guide
	/// mode when m_NewGuideStep is nonzero.
	/// </summary>
	public void Refresh(IObservable obs, int id)
	{
		if(m_CardBagType == BagType.BT_SellCard)
		{
			OnSellCardListShow(m_Page, true);
		}
		else
		{
			Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
			bool bNewGuide = false;
			if(player.m_property.m_mainPro.m_NewGuideStep != 0)
			{
				bNewGuide = true;
			}
			Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, bNewGuide);
		}
	}

	public void Init(BagType type, int page, bool bNewGuide)
	{
		if(type == BagType.BT_SelectMainCard)
		{
			LayoutShow(true, false, false, false);
		}
		else if(type == BagType.BT_SelectMember)
		{
			LayoutShow(false, true, false, false);
		}
		else if(type == BagType.BT_Jiangxin)
		{
			LayoutShow(false, false, true, false);
		}
		else if(type == BagType.BT_SellCard)
		{
			LayoutShow(false, false, false, true);
			// The selection and the collected sale data only clear when OnSellCardListShow is
			// called with bClear set.
		}

		// Both arrows stay hidden until ShowPage works out which ones the page needs.
		LeftArrow.active = false;
		RightArrow.active = false;
		m_CardBagType = type;

		// Sell mode is rebuilt without clearing, so a sale selection survives moving between
		// pages.
		if(type == BagType.BT_SellCard)
		{
			OnSellCardListShow(page, false);
			return;
		}

		StartCoroutine(DoInit(type, page, bNewGuide));
	}

	/// <summary>
	/// Callers pass exactly one true flag; each window is switched both on its own object and
	/// recursively on its children.
	/// </summary>
	private void LayoutShow(bool selMainCard, bool selSubCard, bool bJiangxin, bool bSellCard)
	{
		SelectMainCardWnd.gameObject.active = selMainCard;
		SelectMainCardWnd.SetActiveRecursively(selMainCard);

		SelectSubCardWnd.gameObject.active = selSubCard;
		SelectSubCardWnd.SetActiveRecursively(selSubCard);
		if(selSubCard)
		{
			m_SubTotalLabel.text = Globals.Instance.LangManager.GetString(158);
			m_SubSelectedLabel.text = Globals.Instance.LangManager.GetString(159);

			// The member window also gets a fixed scale on its Frame1 sprite and a BoxCollider on
			// Frame1.
			Transform t = SelectSubCardWnd.transform.FindChild("Frame1");
			if(t)
			{
				if(t.GetComponent<UISprite>())
				{
					t.GetComponent<UISprite>().transform.localScale = new Vector3(640.0f, 90.0f, 1.0f);
				}
				t.gameObject.AddComponent<BoxCollider>();
			}
		}

		JiangxinWnd.gameObject.active = bJiangxin;
		JiangxinWnd.SetActiveRecursively(bJiangxin);

		SellCardWnd.gameObject.active = bSellCard;
		SellCardWnd.SetActiveRecursively(bSellCard);
		if(bSellCard)
		{
			m_SellCardTotalLabel.text = Globals.Instance.LangManager.GetString(154);
			m_SellCardSelectedLabel.text = Globals.Instance.LangManager.GetString(157);
		}
	}

	/// <summary>
	/// Returns the scroll view to its top: the clip offset is zeroed while its size is kept, the
	/// panel goes to y -80, drag momentum stops and the scrollbar goes to 0.
	/// </summary>
	private void ResetPanel()
	{
		UIPanel panel = DragPanel.GetComponent<UIPanel>();

		if(panel != null)
		{
			panel.clipRange = new Vector4(0.0f, 0.0f, panel.clipRange.z, panel.clipRange.w);
		}

		DragPanel.transform.localPosition = new Vector3(0, -80, 0);
		if (m_DragPanel != null)
		{
			m_DragPanel.Momentum = Vector3.zero;
		}

		m_ScrollBar.scrollValue = 0.0f;
	}

	private void ClearPanelScrollList()
	{
		StartCoroutine(DoClearPanelScrollList());
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the child count and indices stay valid
	/// during the loop; the final yield lets a caller that waits on this coroutine resume after the
	/// rows are gone.
	/// </summary>
	private IEnumerator DoClearPanelScrollList()
	{
		int count = CardScrollList.transform.GetChildCount();
		for(int i = 0; i < count; ++i)
		{
			Transform t = CardScrollList.transform.GetChild(i);
			if(t)
			{
				Destroy(t.gameObject);
			}
		}

		ResetPanel();

		yield return 0;
	}

	/// <summary>
	/// Forces sell mode whatever state it is called from; with bClear the count, total price,
	/// labels, tempCardList and the collected analysis data are reset.
	/// </summary>
	private void OnSellCardListShow(int page, bool bClear)
	{
		LayoutShow(false, false, false, true);
		m_CardBagType = BagType.BT_SellCard;

		if(bClear)
		{
			selectCardNum = 0;
			curLeadship = 0;
			SelectSellCardNumLabel.text = "0";
			TotalSellPriceLabel.text = "0";
			tempCardList.Clear();
			Globals.Instance.DataAnalysisManager.ClearSellCardList();
		}

		SortCardList.Clear();
		StartCoroutine(DoSellCardListShow(page));
	}

	/// <summary>
	/// Waits for the old rows to be destroyed and a further 0.3 s before building, then orders the
	/// cards as free cards sorted by CompareCardByScariface, then cards in a build, then team
	/// cards.
	/// </summary>
	private IEnumerator DoSellCardListShow(int page)
	{
		yield return StartCoroutine(DoClearPanelScrollList());
		yield return new WaitForSeconds(0.3f);
		ResetPanel();

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyCard pc = player.m_property.m_CardPro;
		PlayerPropertyBeachHead pbh = player.m_property.m_BeachHeadPro;
		PlayerPropertyMain pm = player.m_property.m_mainPro;

		List<CardInfo> freeCards = new List<CardInfo>();
		List<CardInfo> buildCards = new List<CardInfo>();
		List<CardInfo> teamCards = new List<CardInfo>();
		foreach(var card in pc.m_CardList)
		{
			// Team membership is checked first, so a card that is both on the team and in a build
			// is listed with the team cards.
			if(pm.HasCard(card.Value.instId))
			{
				teamCards.Add(card.Value);
			}
			else if(pbh.HasCardInBuild(card.Key))
			{
				buildCards.Add(card.Value);
			}
			else
			{
				freeCards.Add(card.Value);
			}
		}

		if(freeCards.Count > 0)
		{
			freeCards.Sort(new CompareCardByScariface());
			SortCardList.AddRange(freeCards);
		}
		if(buildCards.Count > 0)
		{
			SortCardList.AddRange(buildCards);
		}
		if(teamCards.Count > 0)
		{
			SortCardList.AddRange(teamCards);
		}

		// Restriction within the panel is off while rows are added and turned back on once the
		// page is built.
		UIDraggablePanel dpanel = DragPanel.GetComponent<UIDraggablePanel>();
		if(dpanel != null)
		{
			dpanel.restrictWithinPanel = false;
		}

		int count = SortCardList.Count;
		// Ceiling division for the page count, e.g. 41 cards gives 3 pages and 40 gives 2. When
		// there are no cards, pageCount is 0 and page becomes -1, so the loop below starts at -20 and
		// stops at once because count is 0.
		int pageCount = count%20 == 0 ? count/20 : count/20 + 1;
		// Clamps a page past the end to the last page, e.g. a request for page 5 with 41 cards (3
		// pages) shows page 2.
		if(pageCount - 1 < page)
		{
			page = pageCount - 1;
		}

		ShowPage(page, count);

		int beginIndex = 0;
		// i indexes SortCardList from the page's first card and j is the row on the page, so at
		// most 20 rows are built, each 135 units below the one before.
		for(int i = page*20, j = 0; i < count && j < 20; ++i, ++j)
		{
			GameObject go = Instantiate(ItemSellCardPrefab) as GameObject;
			go.transform.parent = CardScrollList.transform;
			go.transform.localPosition = new Vector3(0, -j * 135, 0);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			// The first six rows slide in from x 600 over 0.1 s, 0.03 s apart; every row also
			// waits 0.03 s before the next is built.
			if(j >= beginIndex && j < beginIndex + 6)
			{
				iTween.MoveFrom(go, iTween.Hash("x", 600, "time", 0.1f, "islocal", true));
				yield return new WaitForSeconds(0.03f);
			}

			CardData cd = Globals.Instance.CardManager.GetCardData(SortCardList[i].id);
			if(cd != null)
			{
				ItemSellCardInfo info = go.GetComponent<ItemSellCardInfo>();
				int cardInstID = SortCardList[i].instId;
				// State passed to the row: 0 for a team card, 1 for a card in a build, -1
				// otherwise; the last argument re-checks a card already in tempCardList.
				int state = -1;
				if(pm.HasCard(cardInstID))
				{
					state = 0;
				}
				else if(pbh.HasCardInBuild(cardInstID))
				{
					state = 1;
				}
				info.SetData(cd, SortCardList[i].level, cardInstID, state, tempCardList.Contains(cardInstID));
				// Each row's callback updates the totals and records this card's ID for analysis,
				// using the cd captured for that row.
				info.m_OnCardSelect = (instID, bAdd, price) =>
				{
					OnCardSelect(instID, bAdd, price);
					Globals.Instance.DataAnalysisManager.CollectSellCardID(cd.m_CardID, bAdd);
				};
			}

			yield return new WaitForSeconds(0.03f);
		}

		if(dpanel != null)
		{
			dpanel.restrictWithinPanel = true;
		}

		yield return new WaitForSeconds(0.1f);
		ResetPanel();

		yield return 0;
	}

	/// <summary>
	/// Keeps the sell totals in step with the rows, e.g. selecting cards priced 100 and 50 gives 2
	/// and 150, and then deselecting the 50 gives 1 and 100.
	/// </summary>
	private void OnCardSelect(int instID, bool bAdd, int price)
	{
		if(bAdd)
		{
			selectCardNum++;
			curLeadship += price;
			tempCardList.Add(instID);
		}
		else
		{
			selectCardNum--;
			curLeadship -= price;
			tempCardList.Remove(instID);
		}
		SelectSellCardNumLabel.text = selectCardNum.ToString();
		TotalSellPriceLabel.text = curLeadship.ToString();
	}

	/// <summary>
	/// Sets the page label, the card count label and the arrows for a list of count cards.
	/// </summary>
	private void ShowPage(int page, int count)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		//	设置当前卡牌数量
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		string cardNumText = count.ToString();
		// The capacity shown after the slash is the VIP level's m_MaxSlot plus the level's
		// baseSlots, and it is added only when VIP data is found.
		LevelData ld = Globals.Instance.LevelManager.GetLevelData(pm.m_level - 1);
		VipData vipData = Globals.Instance.OtherDataManager.GetVipData(pm.m_VipInfo.level);
		if(vipData != null)
		{
			cardNumText += "/" + (vipData.m_MaxSlot+ld.baseSlots);
		}

		m_Page = page;
		// For example, 45 cards on page 2 give m_TotalPage 3 and the label "3/3", so only the left
		// arrow shows.
		if(count > 0)
		{
			m_TotalPage = count%20 == 0 ? count/20 : count/20 + 1;
		}
		PageLabel.text = (m_Page+1) + "/" + m_TotalPage;

		TotalCardNumLabel.text = cardNumText;

		//	左右箭头
		if(m_Page+1 < m_TotalPage)
		{
			RightArrow.gameObject.SetActiveRecursively(true);
		}
		else
		{
			RightArrow.gameObject.SetActiveRecursively(false);
		}

		if(m_Page > 0)
		{
			LeftArrow.gameObject.SetActiveRecursively(true);
		}
		else
		{
			LeftArrow.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Orders the cards as team cards first, then the rest sorted by CompareCardByJiangxin and
	/// reversed, and in the two select modes the cards in a build last; in Jiangxin mode cards in a
	/// build are sorted with the rest.
	/// </summary>
	private IEnumerator DoInit(BagType type, int page, bool bNewGuide)
	{
		yield return StartCoroutine(DoClearPanelScrollList());

		yield return new WaitForSeconds(0.1f);
		
		DragPanel.transform.localPosition = new Vector3(0, 22, 0);
		//调整滚动条位置
		m_Panel.clipRange = new Vector4(0.0f, -104, m_Panel.clipRange.z, m_Panel.clipRange.w);
		
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyCard pc = player.m_property.m_CardPro;
		PlayerPropertyBeachHead pbh = player.m_property.m_BeachHeadPro;
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		int leader = pm.m_SandboxInfo.leader;
		int mainInstID = (int)pm.m_SandboxInfo.slots[leader];
		SortCardList.Clear();
		List<CardInfo> otherCards = new List<CardInfo>();
		List<CardInfo> buildCards = null;
		if(type == BagType.BT_SelectMainCard || type == BagType.BT_SelectMember)
		{
			buildCards = new List<CardInfo>();
		}
		foreach(var card in pc.m_CardList)
		{
			if(pm.HasCard(card.Value.instId))
			{
				SortCardList.Add(card.Value);
				continue;
			}

			if(type == BagType.BT_SelectMainCard || type == BagType.BT_SelectMember)
			{
				if(pbh.HasCardInBuild(card.Key))
				{
					buildCards.Add(card.Value);
					continue;
				}
			}

			otherCards.Add(card.Value);
		}
		
		if(otherCards.Count > 0)
		{
			otherCards.Sort(new CompareCardByJiangxin());
			otherCards.Reverse();
			SortCardList.AddRange(otherCards);
		}
		if(type == BagType.BT_SelectMainCard || type == BagType.BT_SelectMember)
		{
			if(buildCards.Count > 0)
			{
				SortCardList.AddRange(buildCards);
			}
		}

		ShowPage(page, SortCardList.Count);
		StartCoroutine(FillContent(SortCardList, page, type, bNewGuide));

		yield return 0;
	}

	/// <summary>
	/// Builds the rows for one page of cards; in select-main mode only the current leader's row is
	/// marked and has its background off, and the others are left enabled.
	/// </summary>
	private IEnumerator FillContent(List<CardInfo> cards, int page, BagType type, bool bNewGuide)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyCard pc = player.m_property.m_CardPro;
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		ResetPanel();
		int leader = pm.m_SandboxInfo.leader;
		int mainInstID = (int)pm.m_SandboxInfo.slots[leader];

		GameObject rowPrefab = null;
		if(type == BagType.BT_Jiangxin)
		{
			rowPrefab = ItemJiangxinPerfab;
		}
		else
		{
			rowPrefab = ItemSelectCardPrefab;
		}
		
		int count = cards.Count;
		int beginIndex = 0;
		for(int i = page*20, j = 0; i < count && j < 20; ++i, ++j)
		{
			GameObject go = Instantiate(rowPrefab) as GameObject;
			go.transform.parent = CardScrollList.transform;
			go.transform.localPosition = new Vector3(0, -j * 135, 0);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			CardData cd = Globals.Instance.CardManager.GetCardData(cards[i].id);
			if(type == BagType.BT_Jiangxin)
			{
				ItemJiangxinCard slot = go.GetComponent<ItemJiangxinCard>();
				slot.InitData(cd, cards[i].level);
			}
			else
			{
				ItemSelectCard slot = go.GetComponent<ItemSelectCard>();
                bool bHas = pm.HasCard(cards[i].instId);

				slot.m_InstID = cards[i].instId;
                slot.type = m_CardBagType;
				
				if(type == BagType.BT_SelectMainCard)
				{
					if(cards[i].instId == mainInstID)
					{
						slot.EnableBackground(false);
						slot.SetData(cards[i].instId, cards[i].level, cd, true, true, false);
					}
					else
					{
						slot.EnableBackground(true);
						slot.SetData(cards[i].instId, cards[i].level, cd, false, false, false);
					}
				}
				else if(type == BagType.BT_SelectMember)
				{
					bool bLeader = false;
					if(cards[i].instId == mainInstID)
					{
						slot.EnableBackground(false);
						slot.isLeader = true;
						bLeader = true;
					}
					else
					{
						slot.EnableBackground(true);
					}

                    // The new guide checks every row; once paging has happened the checked state
                    // comes from tempCardList, and on the first load it comes from team
                    // membership.
                    if (bNewGuide)
                    {
                        bHas = true;
                    }
                    else if (!bFirst)
					{
						if(tempCardList.Contains(cards[i].instId))
						{
							bHas = true;
						}
						else
						{
							bHas = false;
						}
					}
					
					slot.SetData(cards[i].instId, cards[i].level, cd, bHas, bLeader, false);

					// Only on the first load are checked cards added to the selection, and the
					// Contains check keeps a card already recorded from adding its leadership to
					// curLeadship again.
					if(bHas && bFirst && !tempCardList.Contains(cards[i].instId))
					{
						curLeadship += cd.m_LeaderShip;
						tempCardList.Add(cards[i].instId);
					}
				}
			}
			
			if(j >= beginIndex && j < beginIndex + 6 && !bNewGuide)
			{
				iTween.MoveFrom(go, iTween.Hash("x", 600, "time", 0.1f, "islocal", true));
				yield return new WaitForSeconds(0.03f);
			}
        }
		
		LevelData ld = Globals.Instance.LevelManager.GetLevelData(pm.m_level - 1);
		if(type == BagType.BT_SelectMember)
		{
			// The count shown is one fewer than the recorded IDs, e.g. 4 IDs in tempCardList show
			// 3.
			selectCardNum = tempCardList.Count - 1;
			SelectCardNumLabel.text = selectCardNum.ToString();
			// The label reads current over limit, with a colour tag put in front of the current
			// value when it is over the limit.
			TotalLeadershipLabel.text = (curLeadship > ld.leaderShip ? "[ff0000]" : "") + curLeadship + "[ffffff]/" + ld.leaderShip;
			totalLeaderShip = ld.leaderShip;
		}
		
		if(type == BagType.BT_SelectMember)
		{
			// When 4 are selected or leadership has reached the limit, the unselected rows are
			// disabled.
			if(selectCardNum >= 4 || curLeadship >= ld.leaderShip)
			{
				NotifySelect(false);
			}
			else
			{
				NotifySelect(true);
			}
		}
		
		yield return new WaitForSeconds(0.1f);
		ResetPanel();
	}

	public void RefreshScrollList()
	{
		// Asks the grid to lay out its rows again on its next update; nothing happens when
		// CardScrollList has no UIGrid.
		UIGrid grid = CardScrollList.GetComponent<UIGrid>();
		if(grid != null)
		{
			grid.repositionNow = true;
		}
	}

	/// <summary>
	/// Applies a member change of num cards and leadership points; if the result would exceed 4
	/// cards or the level limit it returns false and changes nothing, e.g. with 3 cards at 80 of
	/// 100, a card of 25 is refused while a card of 20 gives 4 at 100 and disables the remaining
	/// rows.
	/// </summary>
	public bool RefreshInfo(int num, int leadership, int instID)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		LevelData ld = Globals.Instance.LevelManager.GetLevelData(pm.m_level - 1);
		totalLeaderShip = ld.leaderShip;
		if (selectCardNum + num > 4 || curLeadship + leadership > ld.leaderShip)
		{
			return false;
		}

		selectCardNum += num;
		curLeadship += leadership;
		SelectCardNumLabel.text = selectCardNum.ToString();
		TotalLeadershipLabel.text = (curLeadship > ld.leaderShip ? "[ff0000]" : "") + curLeadship + "[ffffff]/" + ld.leaderShip;
		if(num < 0)
		{
			tempCardList.Remove(instID);
		}
		else if(num > 0 && !tempCardList.Contains(instID))
		{
			tempCardList.Add(instID);
		}

		if(m_CardBagType == BagType.BT_SelectMember)
		{
			if(selectCardNum >= 4 || curLeadship >= ld.leaderShip)
			{
				NotifySelect(false);
			}
			else
			{
				NotifySelect(true);
			}
		}

		return true;
	}

	/// <summary>
	/// Only unselected rows are touched that are not in a beach head and have m_CardID below
	/// 100000; a row whose leadership would take the total over the limit is disabled whatever
	/// bEnable says.
	/// </summary>
	private void NotifySelect(bool bEnable)
	{
		int count = CardScrollList.transform.GetChildCount();
		for(int i = 0; i < count; ++i)
		{
			Transform t = CardScrollList.transform.GetChild(i);
			if(t)
			{
				ItemSelectCard slot = t.GetComponent<ItemSelectCard>();
				if(slot && slot.m_CardID < 100000 && !slot.isInBeachHead && !tempCardList.Contains(slot.m_InstID))
				{
					if(slot.m_LeaderShip + curLeadship > totalLeaderShip)
					{
						slot.EnableBackground(false);
					}
					else
					{
						slot.EnableBackground(bEnable);
					}
				}
			}
		}
	}

	public void OnOkBtnClick()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		
		//	出售卡牌
		if(m_CardBagType == BagType.BT_SellCard)
		{
			// In sell mode curLeadship holds the total price, so the tip gets the card count and
			// that price.
			string[] para = {selectCardNum.ToString(), curLeadship.ToString()};
			if(tempCardList.Count > 0)
			{
				Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.SellCards, para);
				NetSender.Instance.SendSellCardCmd(tempCardList);
				Globals.Instance.DataAnalysisManager.CollectData(DataAnalysisManager.DataAnalysisType.SellCard, null);
			}
			else
			{
				Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.WarningSelectSellCards, null);
			}
			return;
		}
		
		//	修改配置
		bool send = false;
		// A different number of selected cards than slots alone means the layout changed.
		if(pm.m_SandboxInfo.slots.Count != tempCardList.Count)
		{
			send = true;
		}

		Dictionary<int, long> slots = new Dictionary<int, long>();

		// Kept cards stay in their current slot and are taken out of tempCardList, which is
		// consumed here, so only newly picked cards remain.
		foreach(var slot in pm.m_SandboxInfo.slots)
		{
			if(tempCardList.Contains((int)slot.Value))
			{
				slots.Add(slot.Key, slot.Value);
				tempCardList.Remove((int)slot.Value);
			}
		}

		// New cards fill free slot indices in order and skip the friend slot, e.g. slots {0:A,
		// 1:B, 2:C} with A, C and D selected keep 0 and 2 and put D in 1.
		if(tempCardList.Count > 0)
		{
			int index = 0;
			for(int i = 0; i < UIMainPage.SLOT_NUM; ++i)
			{
				if(i == pm.m_SandboxInfo.friend)
					continue;

				if(!slots.ContainsKey(i) && tempCardList.Count > index)
				{
					send = true;
					slots.Add(i, tempCardList[index++]);
				}
			}
		}

		// With no change nothing is sent and the view goes straight back to the main page.
		if(send)
		{
			NetSender.Instance.SendSandboxChangeCmd(slots, pm.m_SandboxInfo.leader, pm.m_SandboxInfo.friend, false);
		}
		else
		{
			Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, false);
		}

        if (m_CardBagType == BagType.BT_SelectMember)
        {
            Globals.Instance.GUIListener.SetEnableFuncBtnUI(true);
        }
	}

	/// <summary>
	/// Returning from the sell list goes back to the Jiangxin list at the same page rather than
	/// closing.
	/// </summary>
	public void OnReturnBtnClick()
	{
        if (m_CardBagType == BagType.BT_SelectMainCard || m_CardBagType == BagType.BT_Jiangxin || m_CardBagType == BagType.BT_SelectMember)
        {
            StartCoroutine(DoClose());
        }
        else if (m_CardBagType == BagType.BT_SellCard)
        {
            Init(BagType.BT_Jiangxin, m_Page, false);
        }
    }

    public void OnSubReturnBtnClick()
    {
        if (m_CardBagType == BagType.BT_SelectMember)
        {
            Globals.Instance.GUIListener.SetEnableFuncBtnUI(true);
        }

        StartCoroutine(DoClose());
    }

	public void OnJiangxinReturnBtnClick()
	{
		StartCoroutine(DoClose());
	}

	/// <summary>
	/// Switches to selling from the first page with a cleared selection, and does nothing when
	/// already selling.
	/// </summary>
	public void OnJiangxinSellBtnClick()
	{
		if(m_CardBagType != BagType.BT_SellCard)
		{
			OnSellCardListShow(0, true);
		}
	}

	/// <summary>
	/// Waits for the rows to be destroyed before showing the main page.
	/// </summary>
	private IEnumerator DoClose()
	{
		yield return StartCoroutine(DoClearPanelScrollList());

		Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, false);
	}

	public override void OnClose()
	{
		// Reports the close to the listener with true when one is set.
		if(m_OnCommonUIClose != null)
		{
			m_OnCommonUIClose(true);
		}
	}

	public void OnDestroy()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		player.Unregister(this);
	}

	public void OnAddSlotBtnClick()
	{
		Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.AddCardSlots, null);
		// The confirm callback is set after the tip is shown; confirming clears the rows and then
		// opens the shop.
		Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = () =>
		{
			StartCoroutine(DoClose2Shop());
		};
	}

	private IEnumerator DoClose2Shop()
	{
		yield return StartCoroutine(DoClearPanelScrollList());

		Globals.Instance.GUIListener.OnShopUIShow();
	}
}
