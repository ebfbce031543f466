/*
 * Runs a step-by-step tutorial overlay. For each step it opens the real screen through the GUI
 * listener and lays copies of the target controls, list items or card slots on top of it. An
 * animated arrow and a speech frame point at the target. Init or StepChange start the DoInit
 * coroutine, which pauses the overlay briefly, clears the last step's portrait and text, and
 * switches on the zero-based step in m_Id. Fake controls report clicks through UIButtonMessage or
 * per-item callbacks; the handler destroys its own child object and calls OnStep, which reports to
 * the server through NetSender. OnStep does not build the next step, so StepChange or Init has to
 * be called again for that. Battle steps build a scripted stage from BattleManager's stored
 * results and wait for the battle scene's callback before the overlay comes back.
 */
using UnityEngine;
using System.Collections;
using myth;

public class NewGuideUI : MonoBehaviour
{
    /// <summary>
    /// Zero-based number of the step on screen. DoInit sets it to one less than the number passed
    /// to Init. Click handlers branch on it, and OnStep reports m_Id + 1.
    /// </summary>
    private int m_Id = -1;
    /// <summary>
    /// Card instance id taken from the main player's sandbox leader slot. Steps 58, 59 and 60 set
    /// it before opening the card level-up screen for that card.
    /// </summary>
    private int m_InstID = -1;
    /// <summary>
    /// Sub-step state for the draw-card step: -1 idle, 1 after step 61 is built, 2 after its draw
    /// button is clicked, 3 while the tab coroutine runs. The tab click sets it back to -1.
    /// </summary>
    private int subStep = -1;

    /// <summary>
    /// Prefabs copied as the fake target controls of particular steps. Each copy is parented to
    /// this overlay and given a fixed name, so the step's guard and the click handler can find it
    /// with transform.Find.
    /// </summary>
    public GameObject BattleButtonPrefab;
    public GameObject ItemMuPrefab;
    public GameObject ItemBattlePrefab;
    public GameObject ItemSelectFriendPrefab;
    public GameObject StartBattleBtnPrefab;
    public GameObject StartBattleBtn1Prefab;
    public GameObject MainPageBtn;
    public GameObject QuestBtn;
    public GameObject SpeedupBtn;
	public GameObject BattleSandboxFramePrefab;

    /// <summary>
    /// Shared parts reused by every step: the portrait slot, the click-here marker with its arrow,
    /// the speech frame with its label, and a backdrop. ClearIconSlot, ShowTalk, ShowClickHere and
    /// SetGuideVisible move and toggle them.
    /// </summary>
    public GameObject IconSlot;
    public GameObject ClickHereWnd;
    public UILabel DescLabel;
    public GameObject DescFrame;
    public GameObject Arrow;
    public GameObject Background;

    /// <summary>
    /// Record which parts SetGuideVisible(false) switched off, so the matching true call turns back
    /// on only those and leaves parts that were already hidden alone.
    /// </summary>
    bool isShowIconSlot = false;
    bool isShowClickHereWnd = false;
    bool isShowDescFrame = false;
    bool isShowBackGround = false;

	/// <summary>
	/// Keeps every DoFrameTwinkle loop alive. Step 48 sets it before starting its two loops, and a
	/// tap in OnClick during step 48 clears it.
	/// </summary>
	bool bSandboxFrameTwinkle = false;
	
	public UIAtlas TipAtlas;
    /// <summary>
    /// Atlas for the sprites that steps 12 and 45 add through NGUITools.AddSprite.
    /// </summary>
    public UIAtlas BattleAtlas;

	/// <summary>
	/// Font for the "X1" label that step 12 creates.
	/// </summary>
	public UIFont m_Font;

    void Start ()
    {
        // Stretches only x by the global width scale, so the fixed local coordinates used by every
        // step line up across screen widths. y and z stay at 1.
        transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
    }

    void Update()
    {
        // Polled every frame only so the draw-card sub step can start once subStep reaches 2.
        OnSubStep();
    }

    /// <summary>
    /// Removes what the previous step left in the shared parts: the portrait children "icon" and
    /// "cardfresh", the speech text, and the "text" child of the marker. It then hides the speech
    /// frame and the marker. DestroyImmediate matters here because DoInit creates a new "icon"
    /// child in the same frame, and a deferred Destroy would leave the old one findable under that
    /// name until the frame ends.
    /// </summary>
    private void ClearIconSlot()
    {
        Transform trans = IconSlot.transform.Find("icon");
        if (trans)
        {
            DestroyImmediate(trans.gameObject);
        }
        trans = IconSlot.transform.Find("cardfresh");
        if (trans)
        {
            DestroyImmediate(trans.gameObject);
        }
        DescLabel.text = string.Empty;
        DescFrame.SetActiveRecursively(false);

        trans = ClickHereWnd.transform.Find("text");
        if (trans)
        {
            DestroyImmediate(trans.gameObject);
        }
        ClickHereWnd.SetActiveRecursively(false);
    }

    /// <summary>
    /// Moves the speech frame and the portrait as a pair. true puts the frame at y 345 with the
    /// portrait to its left at x -225. false puts the frame at y -360 with the portrait to its
    /// right at x 215. Steps choose the side away from the control they highlight.
    /// </summary>
    private void ShowTalk(bool bTop)
    {
        if (bTop)
        {
            DescFrame.transform.localPosition = new Vector3(90, 345, -1);
            IconSlot.transform.localPosition = new Vector3(-225, 350, -1);
        }
        else
        {
            DescFrame.transform.localPosition = new Vector3(-90, -360, -1);
            IconSlot.transform.localPosition = new Vector3(215, -350, -1);
        }
    }
    /// <summary>
    /// Places the marker at pos in overlay-local units and then sets up the arrow inside it. With
    /// toTop the arrow is turned 180 degrees and rests at y -30, and iTween loops it from y -50
    /// back to -30 every 0.8 s. Otherwise it is upright at y -10 and loops from y 10 back to -10.
    /// The marker is switched on only after the arrow is placed.
    /// </summary>
    private void ShowClickHere(bool toTop, int index, Vector3 pos)
    {
        ClickHereWnd.transform.localPosition = pos;

        if (toTop)
        {
            Arrow.transform.localPosition = new Vector3(0, -30, 0);
            Arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            iTween.MoveFrom(Arrow, iTween.Hash("y", -50, "time", 0.8f, "looptype", iTween.LoopType.loop, "islocal", true, "easetype", iTween.EaseType.linear));
        }
        else
        {
            Arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            Arrow.transform.localPosition = new Vector3(0, -10, 0);
            iTween.MoveFrom(Arrow, iTween.Hash("y", 10, "time", 0.8f, "looptype", iTween.LoopType.loop, "islocal", true, "easetype", iTween.EaseType.linear));
        }
        ClickHereWnd.SetActiveRecursively(true);
    }

    /// <summary>
    /// Takes a one-based step number. Init(5) runs DoInit(4), so m_Id becomes 4 and OnStep later
    /// reports 4 + 1 = 5. It is a coroutine because every step first pauses for half a second and
    /// several steps wait for screens to appear.
    /// </summary>
    public void Init(int id)
    {
        StartCoroutine(DoInit(id - 1));
    }

    /// <summary>
    /// false hides the portrait slot, marker and speech frame if they are active and records each
    /// one it hid. true turns back on only the recorded ones and clears their flags. The backdrop
    /// is handled only for steps 15, 30, 31, 47, 48 and 63; for every other id it stays as it is in
    /// both directions. Example: if only the marker was active, false hides it and sets
    /// isShowClickHereWnd, and true shows it again while the slot and frame stay off.
    /// </summary>
    void SetGuideVisible(bool flag, int id)
    {
        if (flag == false)
        {
            if (IconSlot.active == true)
            {
                isShowIconSlot = true;
                IconSlot.SetActiveRecursively(false);
            }
            if (ClickHereWnd.active == true)
            {
                isShowClickHereWnd = true;
                ClickHereWnd.active = false;
            }
            if (DescFrame.active == true)
            {
                isShowDescFrame = true;
                DescFrame.active = false;
            }
            if (id == 15 || id == 30 || id == 31 || id == 47 || id == 48 || id == 63)
            {
                if (Background.active == true)
                {
                    isShowBackGround = true;
                    Background.active = false;
                }
            }
        }
        else
        {
            if (isShowIconSlot == true)
            {
                isShowIconSlot = false;
                IconSlot.SetActiveRecursively(true);
            }
            if (isShowClickHereWnd == true)
            {
                isShowClickHereWnd = false;
                ClickHereWnd.active = true;
            }
            if (isShowDescFrame == true)
            {
                isShowDescFrame = false;
                DescFrame.active = true;
            }
            if (id == 15 || id == 30 || id == 31 || id == 47 || id == 48 || id == 63)
            {
                if (isShowBackGround == true)
                {
                    isShowBackGround = false;
                    Background.active = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds one tutorial step in this order: pause hidden for 0.5 s, restore, record the step,
    /// clear the last portrait and speech, fill the speech from guide language data when there is
    /// any, enable the overlay's collider, then run the case for the step. A step without guide
    /// data gets no speech frame. An id with no case, such as 63, shows only its speech. Most cases
    /// first look for the child they create and stop if it already exists, so running the same step
    /// twice does not duplicate controls.
    /// </summary>
    IEnumerator DoInit(int id)
    {
Utility.DebugLogWarning(">>>>> DoInit : " + id);
        SetGuideVisible(false, id);
        yield return new WaitForSeconds(0.5f);
        SetGuideVisible(true, id);

		LangManager lMgr = Globals.Instance.LangManager;
        // Set only after the pause. When entered through Init rather than StepChange, click
        // handlers running during those 0.5 s still see the previous step's number.
        m_Id = id;

        ClearIconSlot();

        LangData ld = lMgr.GetGuideData(id);
		GameObject go = null;
        if (ld != null)
        {
			DescFrame.SetActiveRecursively(true);
            DescLabel.text = lMgr.GetGuideString(id);
			// The portrait card is built only when the guide entry's icon string has characters.
			// Otherwise the slot stays empty after ClearIconSlot.
			if (ld.icon.Length > 0)
			{
				Globals.Instance.GUIListener.InstantiateRoleCard(ld.icon, "icon", IconSlot.transform, new Vector3(0, 0, -1), new Vector3(0.8f, 0.8f, 1), true);
			}
        }

        // The collider on the overlay itself catches taps anywhere on it. NGUI then sends OnClick
        // to this object, and OnClick advances only the speech-only steps it lists.
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        bc.enabled = true;

		switch (id)
		{
			// Steps 0 to 3 are speech over the main page, advanced by tapping the overlay. They
			// differ only in whether the speech sits at the top or the bottom.
			case 0:
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				ShowTalk(true);
				break;

			case 1:
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
                ShowTalk(false);
				break;

			case 2:
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				ShowTalk(true);
				break;

			case 3:
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				ShowTalk(false);
				break;

			// Steps 4, 23 and 39 share one layout: a fake battle button at the bottom left whose
			// UIButtonMessage now targets this overlay. It keeps the function name set in the
			// prefab. Unity's SendMessage can reach private methods, which is how handlers such as
			// OnBattleBtnClick get called with no caller in this class.
			case 4:
			case 23:
			case 39:
			{
				Transform trans = transform.Find("BattleButton");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
                Globals.Instance.GUIListener.OnFuncBtnUIShow();
				GameObject btn = (GameObject)Instantiate(BattleButtonPrefab);
                btn.name = "BattleButton";
				btn.transform.parent = transform;
				btn.transform.localPosition = new Vector3(- 176, -456, 0);
				btn.transform.localScale = new Vector3(1, 1, 1);
				UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(-155, -320, 0));
				ShowTalk(true);
				break;
			}

			// Steps 5, 24 and 40 open the battle UI if needed and add a fake section item filled
			// with section 0's name and icon plus language string 5. The item's own callback, not
			// a button message, calls OnItemMuClick. The guard is inverted compared with the other
			// cases: it builds only when the item is missing, and the marker is shown only then.
			case 5:
			case 24:
			case 40:
			{
				if (Globals.Instance.GUIListener.battleUI == null)
				{
					Globals.Instance.GUIListener.OnBattleUIShow(true, true, 0);
				}
				Transform trans = transform.Find("ItemMu");
				if (trans == null)
				{
					GameObject itemMu = (GameObject)Instantiate(ItemMuPrefab);
					itemMu.transform.parent = transform;
					itemMu.name = "ItemMu";
					itemMu.transform.localPosition = new Vector3(0, 134, 0);
					itemMu.transform.localScale = new Vector3(1, 1, 1);
					ItemMu itemMuInfo = itemMu.GetComponent<ItemMu>();
					SectionData sda = Globals.Instance.StageManager.GetSectionData(0);
					itemMuInfo.SetData(sda.SectionName, string.Empty, sda.SectionIcon, Globals.Instance.LangManager.GetString(5), 2, false);
					itemMuInfo.m_OnNewGuideClick = delegate()
					{
						OnItemMuClick();
					};
                    ShowClickHere(true, 10, new Vector3(0, 50, 0));
				}
				break;
			}

			// Steps 6, 25 and 41 show a fake stage item. The loop waits one frame at a time until
			// battleUI exists, because InitBattleList is called on it right after asking for it to
			// open.
			case 6:
			case 25:
			case 41:
			{
				Transform trans = transform.Find("ItemBattle");
				if (trans != null)
				{
					break;
				}
				if (Globals.Instance.GUIListener.battleUI == null)
				{
					Globals.Instance.GUIListener.OnBattleUIShow(false, true, 0);
				}
				while (Globals.Instance.GUIListener.battleUI == null)
				{
					yield return 0;
				}
				Globals.Instance.GUIListener.battleUI.InitBattleList(0, true);

				GameObject itemBtn = (GameObject)Instantiate(ItemBattlePrefab);
				itemBtn.transform.parent = transform;
				itemBtn.name = "ItemBattle";
				itemBtn.transform.localPosition = new Vector3(0, 134, 0);
				itemBtn.transform.localScale = new Vector3(1, 1, 1);
				ItemBattle itemBtnInfo = itemBtn.GetComponent<ItemBattle>();
				bool bEnd = false;
				StageData sd = null;
				// Stage index by step: 6 uses 0, 25 uses 1, 41 uses 2. Any other id reaching here
				// would pass a null StageData to SetData.
				if (id == 6)
				{
					sd = Globals.Instance.StageManager.GetStageData(0, out bEnd);
				}
				else if (id == 25)
				{
					sd = Globals.Instance.StageManager.GetStageData(1, out bEnd);
				}
				else if (id == 41)
				{
					sd = Globals.Instance.StageManager.GetStageData(2, out bEnd);
				}
				itemBtnInfo.SetData(sd, false, -1, false);
				itemBtnInfo.m_OnNewGuideClick = delegate()
				{
					OnItemBattleClick();
				};
                ShowClickHere(true, 10, new Vector3(0, 50, 0));
				break;
			}

			// Steps 7, 26 and 42 show a fake friend to pick. The helper comes from a fixed card
			// per step: 7 uses 22110, 26 uses 21109, and 42 uses 40220 with leader level 10. The
			// same pairs of step and card return in steps 8/28/44, 27/43 and DoEnterBattleScene,
			// so the scripted helper stays the same card through each stretch of the tutorial.
			case 7:
			case 26:
			case 42:
			{
				Transform trans = transform.Find("ItemFriend");
				if (trans != null)
				{
					break;
				}
				if (Globals.Instance.GUIListener.battleUI == null)
				{
					Globals.Instance.GUIListener.OnBattleUIShow(false, true, 0);
				}
				while (Globals.Instance.GUIListener.battleUI == null)
				{
					yield return 0;
				}
				Globals.Instance.GUIListener.battleUI.OnSelectFriendShow(0, false, true);
                Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
                PlayerPropertyFriend friend = mainPlayer.m_property.m_FriendPro;

				GameObject itemBtn = (GameObject)Instantiate(ItemSelectFriendPrefab);
				itemBtn.transform.parent = transform;
				itemBtn.name = "ItemFriend";
				itemBtn.transform.localPosition = new Vector3(0, 134, 0);
				itemBtn.transform.localScale = new Vector3(1, 1, 1);
				ItemSelectFriend itemBtnInfo = itemBtn.GetComponent<ItemSelectFriend>();
				{
					BriefPlayersInfo playinfo = new BriefPlayersInfo();
                    CardData cd = null;
					if (id == 7)
					{
						cd = Globals.Instance.CardManager.GetCardData(22110);
						playinfo.name = cd.m_CardName;
						playinfo.isFriend = false;
						playinfo.leaderCardID = 22110;
						playinfo.leaderCardLevel = 1;
						playinfo.level = 1;
					}
					else if (id == 26)
					{
						cd = Globals.Instance.CardManager.GetCardData(21109);
                        playinfo.name = cd.m_CardName;
						playinfo.isFriend = false;
						playinfo.leaderCardID = 21109;
						playinfo.leaderCardLevel = 1;
						playinfo.level = 1;
					}
					else if (id == 42)
					{
						cd = Globals.Instance.CardManager.GetCardData(40220);
                        playinfo.name = cd.m_CardName;
						playinfo.isFriend = false;
						playinfo.leaderCardID = 40220;
						playinfo.leaderCardLevel = 10;
						playinfo.level = 1;
					}
					// Builds a two-line NGUI colour-tagged text: "[fff9b3]" + language string 2 +
					// ": " + skill name + "  \n", then "[ffffff]" + skill description. The label
					// line gets one colour and the description is white.
					string desc = "[fff9b3]" + lMgr.GetString(2);
					desc += ": ";
					desc += cd.m_MainSkillName;
					desc += "  \n";
					desc += "[ffffff]" + cd.m_MainSkillDesc;
					itemBtnInfo.SetData(playinfo, cd, desc, 0, lMgr.GetString(40), playinfo.leaderCardLevel, BattleUI.BattleStage.BS_SelectFriend, true);
				}
				itemBtnInfo.m_OnNewGuideClick = delegate()
				{
					OnItemSelectFriendClick();
				};
                ShowClickHere(true, 10, new Vector3(0, 50, 0));
				ShowTalk(false);
				break;
			}

			// Steps 8, 28 and 44 rebuild the same helper as the friend step and call
			// OnBattleConfirm with 1, then add a fake start button at the bottom right. The
			// sandbox steps 27 and 43 call OnBattleConfirm with 0 instead.
			case 8:
			case 28:
			case 44:
			{
				Transform trans = transform.Find("StartBattle");
				if (trans != null)
				{
					break;
				}
				if (Globals.Instance.GUIListener.battleUI == null)
				{
					Globals.Instance.GUIListener.OnBattleUIShow(false, true, 0);
				}
				while (Globals.Instance.GUIListener.battleUI == null)
				{
					yield return 0;
				}
                BriefPlayersInfo playinfo = new BriefPlayersInfo();
                CardData cd = null;
                if (id == 8)
				{
					cd = Globals.Instance.CardManager.GetCardData(22110);
					playinfo.name = cd.m_CardName;
					playinfo.isFriend = false;
					playinfo.leaderCardID = 22110;
					playinfo.leaderCardLevel = 1;
					playinfo.level = 1;
				}
				else if (id == 28)
				{
					cd = Globals.Instance.CardManager.GetCardData(21109);
					playinfo.name = cd.m_CardName;
					playinfo.isFriend = false;
					playinfo.leaderCardID = 21109;
					playinfo.leaderCardLevel = 1;
					playinfo.level = 1;
				}
				else if (id == 44)
				{
					cd = Globals.Instance.CardManager.GetCardData(40220);
					playinfo.name = cd.m_CardName;
					playinfo.isFriend = false;
					playinfo.leaderCardID = 40220;
					playinfo.leaderCardLevel = 10;
					playinfo.level = 1;
				}
                Globals.Instance.GUIListener.battleUI.OnBattleConfirm(1, playinfo);

				GameObject battleBtn = (GameObject)Instantiate(StartBattleBtnPrefab);
				battleBtn.transform.parent = transform;
				battleBtn.name = "StartBattle";
				battleBtn.transform.localPosition = new Vector3(140, -308, -5);
				battleBtn.transform.localScale = new Vector3(1, 1, 1);
				UIButtonMessage msg = battleBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;

                ShowClickHere(false, 10, new Vector3(160, -170, 0));
                ShowTalk(true);
				break;
			}

			// Step 9 enters the scripted battle scene and shows two cards: the player's sandbox
			// leader in "slot0" and fixed card 22110 in "slot1". A tap on the overlay advances,
			// and OnClick removes both slots. If the leader card is not found, no slots are made
			// at all.
			case 9:
			{
				Transform trans = transform.Find("slot0");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				EnterBattleScene(id);
				Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
				PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
                PlayerPropertyCard card = mainPlayer.m_property.m_CardPro;
                // The sandbox's leader field is a slot position. slots[leader] holds the card
                // instance id that GetCard resolves into a CardInfo.
                int slotPos = main.m_SandboxInfo.leader;
                CardInfo cardInfo = card.GetCard((int)main.m_SandboxInfo.slots[slotPos]);
				if (cardInfo != null)
				{
					GameObject slot0 = new GameObject("slot0");
					slot0.transform.parent = transform;
					slot0.transform.localPosition = new Vector3(-190, -164, 0);
					slot0.transform.localScale = new Vector3(1, 1, 1);
					CardData cd = Globals.Instance.CardManager.GetCardData(cardInfo.id);
					if (cd != null)
                    {
                        Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, cd.m_CardIcon, slot0.transform, Vector3.zero, new Vector3(0.7f, 0.7f, 1), false);
                    }

					GameObject slot1 = new GameObject("slot1");
					slot1.transform.parent = transform;
					slot1.transform.localPosition = new Vector3(-5, -160, 0);
					slot1.transform.localScale = new Vector3(1, 1, 1);
					cd = Globals.Instance.CardManager.GetCardData(22110);
					if (cd != null)
                    {
                        Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, cd.m_CardIcon, slot1.transform, Vector3.zero, new Vector3(0.7f, 0.7f, 1), false);
					}
				}
                ShowClickHere(false, id, new Vector3(0, 0, 0));
				ShowTalk(true);
				break;
			}

			// Step 10 makes a slot for each fighter in stored battle result 0 whose id is above 5,
			// the same filter DoEnterBattleScene uses for enemies. Each slot is named by id - 6:
			// fighter 6 becomes "slot0" and fighter 7 becomes "slot1". Only index 1 gets an
			// explicit position. OnClick later removes "slot0" to "slot5", which covers fighter
			// ids 6 to 11.
			case 10:
			{
				Transform trans = transform.Find("slot1");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				myth.BattleResultProto proto = Globals.Instance.BattleManager.m_BattleResult[0];
				System.Collections.Generic.List<myth.FighterProto> fights = proto.fighters;
				for (int i = 0; i < fights.Count; i++)
				{
					if (fights[i].id > 5)
					{
						GameObject slot = new GameObject();
						slot.name = "slot" + (fights[i].id - 6);
						slot.transform.parent = transform;
						int slotIndex = fights[i].id - 6;
						switch (slotIndex)
						{
							case 0:
							{
								break;
							}
							case 1:
							{
								slot.transform.localPosition = new Vector3(-5, 162, 0);
								break;
							}
						}
						CardData cd = Globals.Instance.CardManager.GetCardData(fights[i].cardId);
						if (cd != null)
                        {
                            Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, cd.m_CardIcon, slot.transform, Vector3.zero, new Vector3(0.7f, 0.7f, 1), true);
                        }
					}
				}
                ShowClickHere(true, 11, new Vector3(0, 0, 0));
				ShowTalk(false);
				break;
			}

			// Step 11's start button has its function name set to OnStartBattle11Click, replacing
			// whatever the prefab named.
			case 11:
			{
				Transform trans = transform.Find("StartBattle");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				GameObject battleBtn = (GameObject)Instantiate(StartBattleBtn1Prefab);
				battleBtn.transform.parent = transform;
				battleBtn.name = "StartBattle";
				battleBtn.transform.localPosition = new Vector3(0, 90, -5);
				battleBtn.transform.localScale = new Vector3(1, 1, 1);
				UIButtonMessage msg = battleBtn.GetComponent<UIButtonMessage>();
				if (msg)
				{
					msg.target = gameObject;
					msg.functionName = "OnStartBattle11Click";
				}
                
                ShowClickHere(true, 10, new Vector3(0, 0, 0));
                ShowTalk(false);
				break;
			}

			// Step 12 adds an "X1" label and a box sprite at the top left, points the marker at
			// them, and switches the battle scene's speed button back on after
			// OnStartBattle11Click hid it. OnClick removes "num" and "box" when tapped.
			case 12:
			{
				Transform trans = transform.Find("num");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				
				UILabel label = NGUITools.AddWidget<UILabel>(gameObject);
				if (label != null)
				{
					label.name = "num";
					label.font = m_Font;
					label.effectStyle = UILabel.Effect.Outline;
					label.text = "X1";
					label.MakePixelPerfect();
					label.transform.parent = transform;
					label.transform.localPosition = new Vector3(-220, 444, -1);
				}

				// The sprite name is read from the atlas list at the index
				// ConstValue.BattleAtlas_Box, so changing the atlas order changes which sprite
				// appears.
				UISprite sp = NGUITools.AddSprite(gameObject, BattleAtlas, BattleAtlas.spriteList[ConstValue.BattleAtlas_Box].name);
				if (sp)
				{
					sp.name = "box";
					sp.MakePixelPerfect();
					sp.transform.localPosition = new Vector3(-280, 444, -1);
				}
				ShowClickHere(true, 14, new Vector3(-215, 400, 0));
				ShowTalk(false);
				Globals.Instance.GUIListener.battleSceneUI.SpeedBtn.gameObject.SetActiveRecursively(true);
				break;
			}

			// Step 13 waits for the battle scene UI reference before adding the fake speed-up
			// button at the top right. Its click runs the coroutine that replays the next stored
			// battle.
			case 13:
			{
				Transform trans = transform.Find("Speedup");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				while (Globals.Instance.GUIListener.battleSceneUI == null)
				{
					yield return 0;
				}
				GameObject speedupBtn = (GameObject)Instantiate(SpeedupBtn);
				speedupBtn.transform.parent = transform;
				speedupBtn.name = "Speedup";
				speedupBtn.transform.localPosition = new Vector3(221, 447, 0);
				speedupBtn.transform.localScale = new Vector3(1, 1, 1);
				UIButtonMessage msg = speedupBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(true, 10, new Vector3(220, 390, 0));
				ShowTalk(false);
				break;
			}

			// Shared start-battle layout for the scripted fights. The handler is picked from m_Id,
			// which DoInit has just set equal to id. Each button therefore replays its own stored
			// result: 14 calls OnStartBattle14Click for result 1, and so on up to 50 calling
			// OnStartBattle50Click for result 8. Step 15's scene entry waits for the battle
			// scene's callback, so the button appears while the overlay is pushed back.
			case 14:
            case 15:
            case 29:
            case 30:
            case 31:
            case 46:
            case 47:
            case 50:
			{
				Transform trans = transform.Find("StartBattle");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				GameObject battleBtn = (GameObject)Instantiate(StartBattleBtn1Prefab);
				battleBtn.transform.parent = transform;
				battleBtn.name = "StartBattle";
				battleBtn.transform.localPosition = new Vector3(0, 90, -5);
				battleBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = battleBtn.GetComponent<UIButtonMessage>();
				if (msg)
				{
					msg.target = gameObject;
					if (m_Id == 14)
					{
						msg.functionName = "OnStartBattle14Click";
					}
					else if (m_Id == 15)
					{
						msg.functionName = "OnStartBattle15Click";
					}
                    else if (m_Id == 29)
                    {
                        msg.functionName = "OnStartBattle29Click";
                    }
                    else if (m_Id == 30)
                    {
                        msg.functionName = "OnStartBattle30Click";
                    }
                    else if (m_Id == 31)
                    {
                        msg.functionName = "OnStartBattle31Click";
                    }
                    else if (m_Id == 46)
                    {
                        msg.functionName = "OnStartBattle46Click";
                    }
                    else if (m_Id == 47)
                    {
                        msg.functionName = "OnStartBattle47Click";
                    }
                    else if (m_Id == 50)
                    {
                        msg.functionName = "OnStartBattle50Click";
                    }
				}
                ShowClickHere(true, 10, new Vector3(0, 0, 0));
				ShowTalk(false);
				break;
			}

			// Steps 16, 32 and 51 leave for the main UI, open the battle UI again, and add a fake
			// main-page button at the bottom left. The sound switches back to the main-page track.
			case 16:
            case 32:
            case 51:
			{
				Transform trans = transform.Find("MainPage");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.EnterMainUI(false);
				Globals.Instance.GUIListener.OnBattleUIShow(true, true, 0);
				GameObject mainpageBtn = (GameObject)Instantiate(MainPageBtn);
				mainpageBtn.transform.parent = transform;
				mainpageBtn.name = "MainPage";
				mainpageBtn.transform.localPosition = new Vector3(-260, -430, 0);
				mainpageBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = mainpageBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(-250, -310, 0));
				ShowTalk(true);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);
				break;
			}

            // Steps 17, 33 and 52 show the main page with a fake quest button. Its click opens the
            // quest UI and waits for it before reporting.
            case 17:
            case 33:
            case 52:
			{
				Transform trans = transform.Find("QuestBtn");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				GameObject questBtn = (GameObject)Instantiate(QuestBtn);
				questBtn.transform.parent = transform;
				questBtn.name = "QuestBtn";
				questBtn.transform.localPosition = new Vector3(123, -246, 0);
				questBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = questBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(140, -85, 0));
				ShowTalk(true);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);
				break;
			}
            
            // Steps 18, 34 and 53 open the quest UI and lay a fake quest item over it. The quest
            // follows the step: 18 uses quest 0, 34 uses 1, 53 uses 2. The reward line comes from
            // QuestRewardStr for the same quest id. Tapping the item calls OnItemQuestClick
            // through its callback.
            case 18:
            case 34:
            case 53:
			{
				Transform trans = transform.Find("ItemQuest");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnQuestUIShow(true);
				GameObject itemBtn = (GameObject)Instantiate(Resources.Load("GUI/Quest/ItemQuestPrefab"));
				itemBtn.transform.parent = transform;
				itemBtn.name = "ItemQuest";
				itemBtn.transform.localPosition = new Vector3(0, 135, 0);
				itemBtn.transform.localScale = new Vector3(1, 1, 1);

				ItemQuestInfo questInfo = itemBtn.GetComponent<ItemQuestInfo>();
				if (questInfo)
				{
                    CardData cd = null;
					QuestData qd = null;
                    string reward = string.Empty;
					if (id == 18)
					{
                        cd = Globals.Instance.CardManager.GetCardData(10301);
						qd = Globals.Instance.QuestManager.GetQuestData(0);
                        reward = QuestRewardStr(0);
					}
					else if (id == 34)
					{
                        cd = Globals.Instance.CardManager.GetCardData(11401);
						qd = Globals.Instance.QuestManager.GetQuestData(1);
                        reward = QuestRewardStr(1);
					}
                    else if (id == 53)
                    {
                        cd = Globals.Instance.CardManager.GetCardData(100003);
                        qd = Globals.Instance.QuestManager.GetQuestData(2);
                        reward = QuestRewardStr(2);
                    }
                    questInfo.SetData(0, qd.m_QuestName, reward, true, qd.m_RewardIcon, 1, 0);
					questInfo.m_OnNewGuideClick = delegate()
					{
						OnItemQuestClick();
					};
				}
                ShowClickHere(true, 10, new Vector3(0, 20, 0));
				ShowTalk(false);
				break;
			}

            // Steps 19 and 35 add a fake return button at the top left over the quest UI. Step 60
            // reuses the same prefab and name over the card level-up screen.
            case 19:
            case 35:
			{
				Transform trans = transform.Find("Return");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnQuestUIShow(true);
				GameObject returnBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/ReturnBtn"));
				returnBtn.transform.parent = transform;
				returnBtn.name = "Return";
				returnBtn.transform.localPosition = new Vector3(-251, 251, 0);
				returnBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = returnBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(true, 10, new Vector3(-250, 200, 0));
				ShowTalk(false);
				break;
			}

            // Steps 20, 36 and 64 enable the function-button and main-info bars, show the main
            // page, and overlay a separate copy of the main page prefab filled through
            // FillData(true). Only that copy's "slot1" gets the guide callback, so only a tap
            // there advances. Step 64 ends the tutorial from OnMainPageSlotClick.
            case 20:
            case 36:
            case 64:
			{
				Transform trans = transform.Find("UIMainPage");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.SetEnableFuncBtnUI(true);
				Globals.Instance.GUIListener.SetEnableMainInfoUI(true);
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				GameObject mainPage = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/UI-MainPage"));
				mainPage.transform.parent = transform;
				mainPage.name = "UIMainPage";
				mainPage.transform.localPosition = new Vector3(0, 0, 0);
				mainPage.transform.localScale = new Vector3(1, 1, 1);

				UIMainPage mainPageInfo = mainPage.GetComponent<UIMainPage>();
				if (mainPageInfo != null)
				{
					mainPageInfo.FillData(true);
					Transform slot = mainPage.transform.Find("slot1");
					if (slot)
					{
						MainPageSlot slotInfo = slot.GetComponent<MainPageSlot>();
						if (slotInfo != null)
						{
							slotInfo.m_OnNewGuideClick = delegate()
							{
								OnMainPageSlotClick();
							};
						}
					}
				}
                ShowClickHere(true, 10, new Vector3(-90, 8, 0));
                ShowTalk(false);
				break;
			}

            // Steps 21 and 37 open the card bag in member-selection mode and place one fake card
            // item. It sits at y 10 for step 21 and at y -125 for step 37. The item gets its own
            // UIPanel so its NGUI widgets are drawn under a panel of its own while it sits on the
            // overlay.
            case 21:
            case 37:
			{
				Transform trans = transform.Find("ItemSelectCard");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnCardBagUIShow(CardBagUI.BagType.BT_SelectMember, true);
				GameObject itemBtn = (GameObject)Instantiate(Resources.Load("GUI/Battle/ItemSelectCardPrefab"));
				itemBtn.transform.parent = transform;
				itemBtn.name = "ItemSelectCard";
                if (id == 21)
                {
                    itemBtn.transform.localPosition = new Vector3(4, 10, 0);
                }
                else if (id == 37)
                {
                    itemBtn.transform.localPosition = new Vector3(4, -125, 0);
                }
				itemBtn.transform.localScale = new Vector3(1, 1, 1);
				itemBtn.AddComponent<UIPanel>();
				ItemSelectCard slotInfo = itemBtn.GetComponent<ItemSelectCard>();
				if (slotInfo)
				{
                    CardData cd = null;
                    if (id == 21)
                    {
                        cd = Globals.Instance.CardManager.GetCardData(10301);
                    }
                    else if (id == 37)
                    {
                        cd = Globals.Instance.CardManager.GetCardData(11401);
                    }
					slotInfo.SetData(0, 15, cd, false, false, true);
					slotInfo.type = CardBagUI.BagType.BT_SelectMember;
					slotInfo.m_OnNewGuideClick = delegate()
					{
						OnSelectSubCard();
					};
				}
                if (id == 21)
                {
                    ShowClickHere(true, 10, new Vector3(218, -80, 0));
                    ShowTalk(false);
                }
                else if (id == 37)
                {
                    ShowClickHere(true, 10, new Vector3(218, -212, 0));
                    ShowTalk(true);
                }
				break;
			}

			// Steps 22 and 38 show a member-selection summary with fixed texts "1" and "13/30".
			// Its OK button's message targets this overlay and reaches OnOkBtnClick.
			case 22:
            case 38:
			{
				Transform trans = transform.Find("SelectSubCard");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnCardBagUIShow(CardBagUI.BagType.BT_SelectMember, true);
				GameObject itemBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/SelectSubCard"));
				itemBtn.transform.parent = transform;
				itemBtn.name = "SelectSubCard";
                itemBtn.transform.localPosition = new Vector3(-56, -78, 0);
				itemBtn.transform.localScale = new Vector3(1, 1, 1);
				itemBtn.AddComponent<UIPanel>();

				Transform t = itemBtn.transform.Find("SubCardNum");
				if (t)
				{
					UILabel num = t.GetComponent<UILabel>();
					num.text = "1";
				}
				t = itemBtn.transform.Find("TotalLeadship");
				if (t)
				{
					UILabel leadership = t.GetComponent<UILabel>();
					leadership.text = "13/30";
				}
				t = itemBtn.transform.Find("OkBtn");
				if (t)
				{
					UIButton btn = t.GetComponent<UIButton>();
					if (btn)
					{
						UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
						if (msg)
						{
							msg.target = gameObject;
						}
					}
				}
                ShowClickHere(false, 10, new Vector3(218, -315, 0));
                ShowTalk(true);
				break;
			}

            // Steps 27 and 43 ask the battle UI to open, wait for it, and confirm with the step's
            // helper and mode 0. They then build two drag slots from one loaded actor prototype,
            // and only the first slot gets a card. Slot positions for step 27 are (5, 80) and (5,
            // -100) from 80 - i * 180. For step 43 they are (-160, 82) and (-160, -103) from 82 -
            // i * 185.
            case 27:
            case 43:
			{
				Transform trans = transform.Find("slot0");
				if (trans != null)
				{
					break;
				}
                Globals.Instance.GUIListener.OnBattleUIShow(false, true, 0);
                while (Globals.Instance.GUIListener.battleUI == null)
                {
                    yield return 0;
                }
                BriefPlayersInfo playinfo = new BriefPlayersInfo();
                CardData cd = null;
                if (id == 27)
                {
                    cd = Globals.Instance.CardManager.GetCardData(21109);
                    playinfo.name = cd.m_CardName;
                    playinfo.isFriend = false;
                    playinfo.leaderCardID = 21109;
                    playinfo.leaderCardLevel = 1;
                    playinfo.level = 1;
                }
                else if (id == 43)
                {
                    cd = Globals.Instance.CardManager.GetCardData(40220);
                    playinfo.name = cd.m_CardName;
                    playinfo.isFriend = false;
                    playinfo.leaderCardID = 40220;
                    playinfo.leaderCardLevel = 10;
                    playinfo.level = 1;
                }
                Globals.Instance.GUIListener.battleUI.OnBattleConfirm(0, playinfo);

				Object obj = Globals.Instance.BundleManager.LoadActorProto();
				for (int i = 0; i < 2; i++)
				{
					GameObject slot = new GameObject();
					slot.name = "slot" + i;
					slot.transform.parent = transform;
                    if (id == 27)
                    {
                        slot.transform.localPosition = new Vector3(5, 80 - (i * 180), 0);
                    }
                    else if (id == 43)
                    {
                        slot.transform.localPosition = new Vector3(-160, 82 - (i * 185), 0);
                    }

					GameObject obj1 = (GameObject)Instantiate(obj);
					if (obj1)
					{
						obj1.name = "ActorProto";
						obj1.transform.parent = slot.transform;
						obj1.transform.localPosition = new Vector3(0, 18, -1);
						BattleSandboxSlotInfo slotInfo = obj1.AddComponent<BattleSandboxSlotInfo>();

						GameObject sandboxFrame = (GameObject)Instantiate(BattleSandboxFramePrefab);
						sandboxFrame.transform.parent = slot.transform;
						sandboxFrame.transform.localPosition = new Vector3(0, 0, 0);

						DragAndDrop dragdrop = obj1.AddComponent<DragAndDrop>();
						if (dragdrop != null)
						{
							// Both copies get slot value 1. Any completed drop calls
							// OnDragAndDrop, which applies the step's sandbox change and advances,
							// whatever slot numbers are passed.
							dragdrop.m_Slot = 1;
							dragdrop.m_OnDragDrop = delegate(int lslot, int rslot)
							{
								OnDragAndDrop(lslot, rslot);
							};
						}
						// The card is lifted 18 units by its local position. The collider centre
						// of -18 cancels that, so the 157 by 184 hit box stays centred on the slot
						// origin.
						BoxCollider bc0 = obj1.AddComponent<BoxCollider>();
						bc0.size = new Vector3(157, 184, 2);
						bc0.center = new Vector3(0, -18, 0);
                        // Card for the first slot: step 27 uses fixed card 10301, and step 43 uses
                        // the player's sandbox leader. If the leader lookup fails, cardID stays 0
                        // and the slot shows a card only if GetCardData(0) returns data.
                        if (i == 0)
                        {
                            int cardID = 0;
                            if (id == 27)
                            {
                                cardID = 10301;
                            }
                            else if (id == 43)
                            {
                                Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
                                PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
                                PlayerPropertyCard card = mainPlayer.m_property.m_CardPro;
                                int slotPos = main.m_SandboxInfo.leader;
                                CardInfo cardInfo = card.GetCard((int)main.m_SandboxInfo.slots[slotPos]);
                                if (cardInfo != null)
                                {
                                    cardID = cardInfo.id;
                                }
                            }
                            CardData cd1 = Globals.Instance.CardManager.GetCardData(cardID);
                            if (cd1 != null)
                            {
                                slotInfo.m_armID = cd1.m_CardTypeID;
                                Globals.Instance.GUIListener.InstantiateRoleCard(cd1.m_CardIcon, cd1.m_CardIcon, obj1.transform, new Vector3(0, 0, -1), new Vector3(0.58f, 0.58f, 1), true);
                            }
                        }
					}
				}
                if (id == 27)
                {
                    ShowClickHere(false, 10, new Vector3(8, -13, -2));
                }
                else if (id == 43)
                {
                    ShowClickHere(false, 10, new Vector3(-170, -13, -2));
                }
                ShowTalk(false);
				break;
			}

            // Step 45 shows two fixed cards with sandbox frames, 60106 at y 160 and 11401 at y
            // -160, plus a sprite named by BattleAtlas list entry 40 between them at the centre. A
            // tap advances, and OnClick removes "constraint", "slot0" and "slot1".
            case 45:
            {
                Transform trans = transform.Find("slot0");
                if (trans != null)
                {
                    break;
                }
                EnterBattleScene(id);
                Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
                for (int i = 0; i < 2; i++)
                {
                    GameObject slot = new GameObject();
                    slot.transform.parent = transform;
                    slot.name = "slot" + i;
                    CardData cd = null;
                    if (i == 0)
                    {
                        slot.transform.localPosition = new Vector3(0, 160, 0);
                        cd = Globals.Instance.CardManager.GetCardData(60106);
                    }
                    else if (i == 1)
                    {
                        slot.transform.localPosition = new Vector3(0, -160, 0);
                        cd = Globals.Instance.CardManager.GetCardData(11401);
                    }

                    GameObject sandboxFrame = (GameObject)Instantiate(BattleSandboxFramePrefab);
                    sandboxFrame.transform.parent = slot.transform;
                    sandboxFrame.transform.localPosition = new Vector3(0, 0, 0);

                    Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, cd.m_CardIcon, slot.transform, Vector3.zero, new Vector3(0.7f, 0.7f, 1), false);
                }
                UISprite sp = NGUITools.AddSprite(gameObject, BattleAtlas, BattleAtlas.spriteList[40].name);
                if (sp)
                {
                    sp.name = "constraint";
                    sp.transform.localPosition = new Vector3(0, 0, 0);
                    sp.MakePixelPerfect();
                }
                break;
            }

            // Step 48 shows cards 11401 at y -160 and 10301 at y -360, each with a frame. Each
            // frame gets its own DoFrameTwinkle coroutine, and both stop together when OnClick
            // clears the shared flag.
            case 48:
			{
				Transform trans = transform.Find("slot0");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
				for (int i = 0; i < 2; i++)
				{
					GameObject slot = new GameObject();
					slot.transform.parent = transform;
					slot.name = "slot" + i;
					CardData cd = null;
					if (i == 0)
					{
						slot.transform.localPosition = new Vector3(0, -160, 0);
						cd = Globals.Instance.CardManager.GetCardData(11401);
					}
					else if (i == 1)
					{
						slot.transform.localPosition = new Vector3(0, -360, 0);
						cd = Globals.Instance.CardManager.GetCardData(10301);
					}
					
					GameObject sandboxFrame = (GameObject)Instantiate(BattleSandboxFramePrefab);
					sandboxFrame.transform.parent = slot.transform;
					sandboxFrame.transform.localPosition = new Vector3(0, 0, 0);
					
					Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, cd.m_CardIcon, slot.transform, Vector3.zero, new Vector3(0.7f, 0.7f, 1), true);

					bSandboxFrameTwinkle = true;
					StartCoroutine(DoFrameTwinkle(sandboxFrame.transform));
				}
				ShowTalk(true);
				break;
			}

            // Step 49 builds two drag slots side by side at y -348, with card 10301 in the left
            // one only. The arrow is placed by hand instead of through ShowClickHere: turned 90
            // degrees at x -115 and looping from x -85. Dropping calls OnDragAndDrop1, which
            // updates the battle scene rather than the battle UI. The prototype sits at y 0, so
            // the collider needs no centre offset here.
            case 49:
			{
				Transform trans = transform.Find("slot0");
				if (trans != null)
				{
					break;
				}
				EnterBattleScene(id);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);

				Object obj = Globals.Instance.BundleManager.LoadActorProto();
				for (int i = 0; i < 2; i++)
				{
					GameObject slot = new GameObject();
					slot.name = "slot" + i;
					slot.transform.parent = transform;
                    if (i == 0)
                    {
                        slot.transform.localPosition = new Vector3(-4, -348, 0);
                    }
                    else if (i == 1)
                    {
                        slot.transform.localPosition = new Vector3(178, -348, 0);
                    }

					GameObject obj1 = (GameObject)Instantiate(obj);
					if (obj1)
					{
						obj1.name = "ActorProto";
						obj1.transform.parent = slot.transform;
						obj1.transform.localPosition = new Vector3(0, 0, -1);
						BattleSandboxSlotInfo slotInfo = obj1.AddComponent<BattleSandboxSlotInfo>();

						GameObject sandboxFrame = (GameObject)Instantiate(BattleSandboxFramePrefab);
						sandboxFrame.transform.parent = slot.transform;
						sandboxFrame.transform.localPosition = new Vector3(0, 0, 0);

						DragAndDrop dragdrop = obj1.AddComponent<DragAndDrop>();
						if (dragdrop != null)
						{
							dragdrop.m_Slot = 1;
							dragdrop.m_OnDragDrop = delegate(int lslot, int rslot)
							{
								OnDragAndDrop1(lslot, rslot);
							};
						}
						BoxCollider bc0 = obj1.AddComponent<BoxCollider>();
						bc0.size = new Vector3(157, 184, 2);

                        if (i == 0)
                        {
                            CardData cd = Globals.Instance.CardManager.GetCardData(10301);
                            if (cd != null)
                            {
                                slotInfo.m_armID = cd.m_CardTypeID;
                                Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, "CardIcon", obj1.transform, new Vector3(0, 0, -1), new Vector3(0.7f, 0.7f, 1), true);
                            }
                        }
					}
				}

				ClickHereWnd.SetActiveRecursively(true);
				ClickHereWnd.transform.localPosition = new Vector3(200, 0, -3);
				Arrow.transform.localPosition = new Vector3(-115, -350, -0.1f);
				Arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
				iTween.MoveFrom(Arrow, iTween.Hash("x", -85, "time", 0.8f, "looptype", iTween.LoopType.loop, "islocal", true, "easetype", iTween.EaseType.linear));
				ShowTalk(true);
				break;
			}

			// Step 54 opens the quest UI, switches to the main-page sound, and adds a prefab
			// button named "MainPage". DoOnJianglinBtnClick looks that name up when the button is
			// clicked.
			case 54:
			{
				Transform trans = transform.Find("MainPage");
				if (trans != null)
				{
					break;
				}
                Globals.Instance.GUIListener.OnQuestUIShow(true);
				Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);
				
				GameObject mainpageBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/JiangLinButton"));
				mainpageBtn.transform.parent = transform;
				mainpageBtn.name = "MainPage";
				mainpageBtn.transform.localPosition = new Vector3(-260, -434, 0);
				mainpageBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = mainpageBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(-248, -310, 0));
				ShowTalk(true);
				break;
			}

			// Step 55 shows the main page with a fake level-up button named "Levelup" for
			// OnLevelupBtnClick.
			case 55:
			{
				Transform trans = transform.Find("Levelup");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
				
				GameObject levelupBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/LevelupButton"));
				levelupBtn.transform.parent = transform;
				levelupBtn.name = "Levelup";
				levelupBtn.transform.localPosition = new Vector3(125, -105, 0);
				levelupBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = levelupBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(140, 50, 0));
				ShowTalk(false);
				break;
			}

			// Step 56 opens the card level-up screen with card 0 and no extra data, and adds the
			// fake button that OnSelectMainCardBtnClick removes.
			case 56:
			{
				Transform trans = transform.Find("SelectLevelupCard");
				if (trans != null)
				{
					break;
				}
                if (id == 56)
                {
                    Globals.Instance.GUIListener.OnCardLevelupUIShow(0, null);
                }

				GameObject btn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/SelectLevelupCardBtn"));
				btn.transform.parent = transform;
				btn.name = "SelectLevelupCard";
                if (id == 56)
                {
                    btn.transform.localPosition = new Vector3(-157, 80, 0);
                }
				btn.transform.localScale = new Vector3(1, 1, 1);
                
				UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(true, 10, new Vector3(-160, -70, 0));
				ShowTalk(false);
				break;
			}

			// Step 57 opens the card selection list for level-up and shows one fake item for the
			// sandbox leader card. The click delegate captures that CardInfo and passes its
			// instance id to OnSelectCardLevelup. The item is named only when id is 57, and the
			// guard looks for that name.
			case 57:
			{
                if (id == 57)
                {
                    Transform trans = transform.Find("ItemCardLevelup");
                    if (trans != null)
                    {
                        break;
                    }
                    Globals.Instance.GUIListener.OnSelectCardLevelupUIShow(-1, 0, SelectCardLevelupUI.SelectCardFromType.CardLevelup, true);
                }
				Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
				PlayerPropertyCard card = mainPlayer.m_property.m_CardPro;
				PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
				int slotPos = main.m_SandboxInfo.leader;
				GameObject slotitem = (GameObject)Instantiate(Resources.Load("GUI/CardLevelup/ItemCardLevelupPrefab"));
				if (slotitem)
				{
					if (id == 57)
					{
						slotitem.name = "ItemCardLevelup";
					}
					slotitem.transform.parent = transform;
					slotitem.transform.localPosition = new Vector3(0, 18, 0);
					slotitem.transform.localScale = new Vector3(1, 1, 1);
					CardInfo cardInfo = card.GetCard((int)main.m_SandboxInfo.slots[slotPos]);
					if (cardInfo != null)
					{
						CardData cd = Globals.Instance.CardManager.GetCardData(cardInfo.id);
						ItemCardLevelup comp = slotitem.GetComponent<ItemCardLevelup>();
						if (comp != null)
						{
							if (m_Id == 57)
							{
								comp.SetData(cardInfo.level, cd, cardInfo.instId, SelectCardLevelupUI.SelectCardFromType.CardLevelup, true);
							}
							comp.m_OnNewGuideClick = delegate()
							{
								OnSelectCardLevelup(cardInfo.instId);
							};
						}
					}
				}
                ShowClickHere(true, 10, new Vector3(0, -75, 0));
				ShowTalk(false);
				break;
			}

			// Step 58 stores the leader's instance id and opens the level-up screen for it, then
			// adds an auto-select button at the bottom left.
			case 58:
			{
				Transform trans = transform.Find("AutoSelectCard");
				if (trans != null)
				{
					break;
				}
                Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
				PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
				int slotPos = main.m_SandboxInfo.leader;
				m_InstID = (int)main.m_SandboxInfo.slots[slotPos];
				Globals.Instance.GUIListener.OnCardLevelupUIShow(m_InstID, null);

				GameObject btn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/AutoSelectCardBtn"));
				btn.transform.parent = transform;
				btn.name = "AutoSelectCard";
				btn.transform.localPosition = new Vector3(-130, -325, 0);
				btn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(-130, -200, 0));
				ShowTalk(true);
				break;
			}

			// Step 59 opens the leader's level-up screen, waits for the cardLvlup reference, and
			// fills it with material card 100003, the same card OnAutoSelectCardClick uses. It
			// then adds the fake start button.
			case 59:
			{
				Transform trans = transform.Find("StartLevelup");
				if (trans != null)
				{
					break;
				}
                Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
				PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
				int slotPos = main.m_SandboxInfo.leader;
				m_InstID = (int)main.m_SandboxInfo.slots[slotPos];
                Globals.Instance.GUIListener.OnCardLevelupUIShow(m_InstID, null);
                while (Globals.Instance.GUIListener.cardLvlup == null)
                {
                    yield return 0;
                }
                Globals.Instance.GUIListener.cardLvlup.ShowMaterialByNewGuide(100003);

				GameObject box = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/StartLevelupBtn"));
				box.transform.parent = transform;
				box.name = "StartLevelup";
				box.transform.localPosition = new Vector3(134, -325, 0);
				box.transform.localScale = new Vector3(1, 1, 1);
				
				UIButtonMessage msg = box.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(130, -160, 0));
				ShowTalk(true);
				break;
			}

			// Step 60 reopens the leader's level-up screen and adds the return button.
			// DoOnReturnBtnClick shows the main page for this step.
			case 60:
			{
				Transform trans = transform.Find("Return");
				if (trans != null)
				{
					break;
				}
                Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
				PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
				int slotPos = main.m_SandboxInfo.leader;
				m_InstID = (int)main.m_SandboxInfo.slots[slotPos];
				Globals.Instance.GUIListener.OnCardLevelupUIShow(m_InstID, null);

				GameObject returnBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/ReturnBtn"));
				returnBtn.transform.parent = transform;
				returnBtn.name = "Return";
				returnBtn.transform.localPosition = new Vector3(-251, 251, 0);
				returnBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = returnBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(true, 10, new Vector3(-250, 200, 0));
				ShowTalk(false);
				break;
			}

			// Step 61 shows the main page with a fake draw-card button and sets subStep to 1. The
			// click moves it to 2, which starts the tab sub step from Update.
			case 61:
			{
				Transform trans = transform.Find("DrawCardBtn");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);

				GameObject drawCardBtn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/DrawCardBtn"));
				drawCardBtn.transform.parent = transform;
				drawCardBtn.name = "DrawCardBtn";
				drawCardBtn.transform.localPosition = new Vector3(46, -433, 0);
				drawCardBtn.transform.localScale = new Vector3(1, 1, 1);

				UIButtonMessage msg = drawCardBtn.GetComponent<UIButtonMessage>();
				if (msg)
					msg.target = gameObject;
                ShowClickHere(false, 10, new Vector3(48, -310, 0));
				ShowTalk(true);
				subStep = 1;
				break;
			}

			// Step 62 opens the draw-card UI and overlays an item built from card bag data 6. Only
			// its "DrawCardBtn" message is pointed at this overlay. The continuous-draw button's
			// collider is disabled so taps cannot reach it. OnDrawCardBtnClick then reports the
			// step and destroys the overlay.
			case 62:
			{
				Transform trans = transform.Find("ItemDrawCard");
				if (trans != null)
				{
					break;
				}
				Globals.Instance.GUIListener.OnDrawCardUIShow(null, true);
				GameObject itemDrawCard = (GameObject)Instantiate(Resources.Load("GUI/Shop/ItemDrawCardPrefab"));
				itemDrawCard.transform.parent = transform;
				itemDrawCard.name = "ItemDrawCard";
				itemDrawCard.transform.localPosition = new Vector3(0, 100, 0);
				itemDrawCard.transform.localScale = new Vector3(1, 1, 1);

				ItemDrawCard info = itemDrawCard.GetComponent<ItemDrawCard>();
				CardBagData cbd = Globals.Instance.CardManager.GetCardBagData(6);
				info.SetData(cbd, null);
				trans = itemDrawCard.transform.Find("DrawCardBtn");
				{
					UIButton btn = trans.GetComponent<UIButton>();
					if (btn)
					{
						UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
						if (msg)
						{
							msg.target = gameObject;
						}
					}
				}
				trans = itemDrawCard.transform.Find("DrawCardContinusBtn");
				if (trans)
				{
					BoxCollider btn = trans.GetComponent<BoxCollider>();
					if (btn)
					{
						btn.enabled = false;
					}
				}
                ShowClickHere(true, 10, new Vector3(0, -15, 0));
                ShowTalk(true);
				break;
			}
		}
    }

	/// <summary>
	/// Pulses a frame sprite's alpha in a triangle wave at one alpha unit per second. Starting at
	/// 1, the first frame pushes it past 1 and turns it downward; it falls to 0 or below in about a
	/// second and then rises again, so a full cycle takes about 2 s. The loop only ends when
	/// bSandboxFrameTwinkle is cleared.
	/// </summary>
	private IEnumerator DoFrameTwinkle(Transform t)
	{
		UISprite sp = t.GetComponent<UISprite>();
		sp.alpha = 1;
		float alpha = 1.0f;
		bool bFlag = true;
		// The loop runs while the flag is set; step 48's click clears it as it removes the slots.
		while (bSandboxFrameTwinkle == true)
		{
			if (bFlag)
			{
				alpha += Time.deltaTime;
			}
			else
			{
				alpha -= Time.deltaTime;
			}
			if (alpha > 1)
			{
				bFlag = false;
			}
			else if (alpha <= 0)
			{
				bFlag = true;
			}
			sp.alpha = alpha;
			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Reached by SendMessage from the fake battle button. It opens the battle UI, removes the
	/// button and reports the step.
	/// </summary>
	private void OnBattleBtnClick()
	{
		Globals.Instance.GUIListener.OnBattleUIShow(true, true, 0);
		Transform trans = transform.Find("BattleButton");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		OnStep();
	}
	
	/// <summary>
	/// Delegate target of the fake section item. It removes the item and reports the step.
	/// </summary>
	private void OnItemMuClick()
	{
		Transform trans = transform.Find("ItemMu");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		OnStep();
	}

    /// <summary>
    /// Delegate target of the fake stage item. It removes the item and reports the step.
    /// </summary>
    private void OnItemBattleClick()
    {
        Transform trans = transform.Find("ItemBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    /// <summary>
    /// Delegate target of the fake friend item. It removes the item and reports the step.
    /// </summary>
    private void OnItemSelectFriendClick()
    {
        Transform trans = transform.Find("ItemFriend");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    /// <summary>
    /// Starts the scene entry as its own coroutine so DoInit continues at once, while the entry may
    /// keep waiting for the battle scene's guide callback.
    /// </summary>
    private void EnterBattleScene(int id)
    {
        StartCoroutine(DoEnterBattleScene(id));
    }

    /// <summary>
    /// Builds a scripted stage state from the step id, shows the battle scene with it, and returns
    /// the overlay to view when done. For steps 15, 30, 47, 31 and 48, the overlay is pushed back
    /// first and comes forward only after the battle scene calls m_OnNewGuideStep.
    /// </summary>
    private IEnumerator DoEnterBattleScene(int id)
    {
        Globals.Instance.GUIListener.EnterBattleScene();
        myth.StageStateProto stageProto = new myth.StageStateProto();
        stageProto.stageId = 0;
        stageProto.stageType = 0;
        stageProto.currentBattleId = 0;

        // Battle number within the stage: 1 for steps 15, 30 and 47, 2 for steps 31 and 48, and 0
        // for every other step.
        if (id == 15 || id == 30 || id == 47)
        {
            ShowNewGuide(false);
            stageProto.currentBattleId = 1;
        } 
        else if (id == 31 || id == 48) 
        {
            ShowNewGuide(false);
            stageProto.currentBattleId = 2;
        }

        stageProto.needRevive = false;

        // Every scripted stage carries the same box reward: one entry of type 1 with count 1.
        myth.RewardItemProto rewardItem = new myth.RewardItemProto();
        rewardItem.type = 1;
        rewardItem.num = 1;
        myth.RewardProto reward = new myth.RewardProto();
        reward.items.Add(rewardItem);
        stageProto.box = reward;
        myth.BriefPlayerProto helper = new myth.BriefPlayerProto();
		// Helper by step group: 9 to 15 use card 22110, 29 to 31 use 21109, and 45 to 50 use 40220
		// at leader level 10. Steps outside these groups keep a helper with default fields.
		CardData cd = null;
        if (id == 9 || id == 10 || id == 11 || id == 12 || id == 13 || id == 14 || id == 15)
        {
			cd = Globals.Instance.CardManager.GetCardData(22110);
			helper.name = cd.m_CardName;
			helper.isFriend = false;
			helper.leaderCardId = 22110;
			helper.leaderCardLevel = 1;
			helper.level = 1;
        }
        else if (id == 29 || id == 30 || id == 31)
        {
			cd = Globals.Instance.CardManager.GetCardData(21109);
			helper.name = cd.m_CardName;
			helper.isFriend = false;
			helper.leaderCardId = 21109;
			helper.leaderCardLevel = 1;
			helper.level = 1;
        }
        else if (id == 45 || id == 46 || id == 47 || id == 48 || id == 49 || id == 50)
        {
			cd = Globals.Instance.CardManager.GetCardData(40220);
			helper.name = cd.m_CardName;
			helper.isFriend = false;
			helper.leaderCardId = 40220;
			helper.leaderCardLevel = 10;
			helper.level = 1;
        }
        stageProto.helper = helper;
        // Stored result by step: 14 uses 1, 15 uses 2, 29 uses 3, 30 uses 4, 31 uses 5, 45 and 46
        // use 6, 47 uses 7, 48 to 50 use 8. Anything else, such as steps 9 to 13, uses result 0.
        myth.BattleResultProto proto = Globals.Instance.BattleManager.m_BattleResult[0];
        if (id == 14)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[1];
        }
        else if (id == 15)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[2];
        }
        else if (id == 29)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[3];
        }
        else if (id == 30)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[4];
        }
        else if (id == 31)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[5];
        }
        else if (id == 45 || id == 46)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[6];
        }
        else if (id == 47)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[7];
        }
        else if (id == 48 || id == 49 || id == 50)
        {
            proto = Globals.Instance.BattleManager.m_BattleResult[8];
        }

        // Fighters with ids above 5 become the stage's enemies, keeping their slot id, card and
        // boss flag. Every enemy is given level 2.
        System.Collections.Generic.List<myth.FighterProto> fights = proto.fighters;
        for (int i = 0; i < fights.Count; i++)
        {
            if (fights[i].id > 5)
            {
                myth.StageBattleEnemyProto enemy = new myth.StageBattleEnemyProto();
                enemy.slotId = fights[i].id;
                enemy.cardId = fights[i].cardId;
                enemy.level = 2;
                enemy.isBoss = fights[i].isBoss;
                stageProto.currentBattleEnemies.Add(enemy);
            }
        }
        Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
        BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
        battleSceneUI.OnShow(stageProto, true);
        // The wait polls a local flag that the battle scene's guide callback sets, checking once
        // per frame.
        if (id == 15 || id == 30 || id == 47 || id == 31 || id == 48)
        {
            bool bEnd = false;
            battleSceneUI.m_OnNewGuideStep = delegate()
            {
                bEnd = true;
            };
            while (bEnd == false)
            {
                yield return 0;
            }
        }
        ShowNewGuide(true);
        // Steps 49 and 50 shift the battle background texture by 0.46 vertically. This runs after
        // the overlay is shown again.
        if (id == 49 || id == 50)
        {
            battleSceneUI.background.material.mainTextureOffset = new Vector2(0, 0.46f);
        }
    }

    /// <summary>
    /// Enters the scripted battle for the current step, removes "StartBattle", and reports the
    /// step.
    /// </summary>
    private void OnStartBattleClick()
    {
        EnterBattleScene(m_Id);
		Transform trans = transform.Find("StartBattle");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		OnStep();
    }

    /// <summary>
    /// Builds a stage with six identical enemies, card 15101 at level 2 in slots 6 to 11, matching
    /// the above-5 enemy slot range. It shows the scene with false as the second argument, where
    /// the other paths pass true, then removes the start button and reports.
    /// </summary>
    private void OnStartBattle2Click()
    {
        myth.StageStateProto stageProto = new myth.StageStateProto();
        stageProto.stageId = 0;
        stageProto.stageType = 0;
        stageProto.currentBattleId = 0;
        stageProto.needRevive = false;
        for (int i = 0; i < 6; i++)
        {
            myth.StageBattleEnemyProto enemy = new myth.StageBattleEnemyProto();
            enemy.slotId = i + 6;
            enemy.cardId = 15101;
            enemy.level = 2;
            enemy.isBoss = false;
            stageProto.currentBattleEnemies.Add(enemy);
        }
        Globals.Instance.GUIListener.EnterBattleScene();
        Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
        Globals.Instance.GUIListener.battleSceneUI.OnShow(stageProto, false);

        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    private void OnSpeedupBtnClick()
    {
        StartCoroutine(DoOnSpeedupBtnClick());
    }

    /// <summary>
    /// Triggers the battle scene's own speed-up, removes the fake button, then shows the scene
    /// again with stored result 1 as battle 1 and helper card 22110. The overlay is pushed back
    /// until the scene's guide callback fires, and only then is the step reported.
    /// </summary>
    private IEnumerator DoOnSpeedupBtnClick()
    {
        Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain main = mainPlayer.m_property.m_mainPro;
        Globals.Instance.GUIListener.battleSceneUI.OnSpeedupBtnClick();
        Transform trans = transform.Find("Speedup");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        myth.StageStateProto stageProto = new myth.StageStateProto();
        stageProto.stageId = 0;
        stageProto.stageType = 0;
        stageProto.currentBattleId = 1;
        stageProto.needRevive = false;
        myth.BriefPlayerProto helper = new myth.BriefPlayerProto();
        CardData cd = Globals.Instance.CardManager.GetCardData(22110);
        helper.name = cd.m_CardName;
        helper.isFriend = false;
        helper.leaderCardId = 22110;
        helper.leaderCardLevel = 1;
        helper.level = 1;
        stageProto.helper = helper;
        myth.BattleResultProto proto = Globals.Instance.BattleManager.m_BattleResult[1];
        System.Collections.Generic.List<myth.FighterProto> fights = proto.fighters;
        for (int i = 0; i < fights.Count; i++)
        {
            if (fights[i].id > 5)
            {
                myth.StageBattleEnemyProto enemy = new myth.StageBattleEnemyProto();
                enemy.slotId = fights[i].id;
                enemy.cardId = fights[i].cardId;
                enemy.level = 2;
                enemy.isBoss = fights[i].isBoss;
                stageProto.currentBattleEnemies.Add(enemy);
            }
        }
        Globals.Instance.GUIListener.EnterBattleScene();
        Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
        Globals.Instance.GUIListener.battleSceneUI.OnShow(stageProto, true);
        ShowNewGuide(false);
        bool bEnd = false;
        Globals.Instance.GUIListener.battleSceneUI.m_OnNewGuideStep = delegate()
        {
            bEnd = true;
        };
        while (bEnd == false)
        {
            yield return 0;
        }
        OnStep();
    }

    /// <summary>
    /// Starts stored battle 0 with the third argument 1, pushes the overlay back, and hides the
    /// speed button that step 12 shows again. It does not call OnStep.
    /// </summary>
    private void OnStartBattle11Click()
    {
		Transform trans = transform.Find("StartBattle");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[0], true, 1);
        ShowNewGuide(false);
        Globals.Instance.GUIListener.battleSceneUI.SpeedBtn.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Each of these start handlers removes the button, starts one stored battle and pushes the
    /// overlay back, without reporting. Result and last argument: 14 uses (1, 2), 15 uses (2, 3),
    /// 29 uses (3, 1), 30 uses (4, 2), 31 uses (5, 3), 46 uses (6, 1), 47 uses (7, 2), 50 uses (8,
    /// 3).
    /// </summary>
    private void OnStartBattle14Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[1], true, 2);
        ShowNewGuide(false);
    }

    private void OnStartBattle15Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[2], true, 3);
        ShowNewGuide(false);
    }

    private void OnStartBattle29Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[3], true, 1);
        ShowNewGuide(false);
    }

    private void OnStartBattle30Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[4], true, 2);
        ShowNewGuide(false);
    }

    private void OnStartBattle31Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[5], true, 3);
        ShowNewGuide(false);
    }

    private void OnStartBattle46Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[6], true,1);
        ShowNewGuide(false);
    }

    private void OnStartBattle47Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[7], true, 2);
        ShowNewGuide(false);
    }

    private void OnStartBattle50Click()
    {
        Transform trans = transform.Find("StartBattle");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        Globals.Instance.BattleManager.StartBattle(Globals.Instance.BattleManager.m_BattleResult[8], true, 3);
        ShowNewGuide(false);
    }

	/// <summary>
	/// Reached from the fake main-page button of steps 16, 32 and 51. It shows the main page,
	/// removes the button and reports.
	/// </summary>
	private void OnMainPageClick()
	{
        Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
        Transform trans = transform.Find("MainPage");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

    private void OnQuestBtnClick()
    {
        StartCoroutine(DoOnQuestBtnClick());
    }

    /// <summary>
    /// Opens the quest UI and removes the fake button. OnStep is sent only once questUI is
    /// non-null, so the report follows the quest screen's creation.
    /// </summary>
    private IEnumerator DoOnQuestBtnClick()
    {
        Globals.Instance.GUIListener.OnQuestUIShow(true);
        Transform trans = transform.Find("QuestBtn");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        while (Globals.Instance.GUIListener.questUI == null)
        {
            yield return 0;
        }
        OnStep();
    }

    private void OnItemQuestClick()
    {
        Transform trans = transform.Find("ItemQuest");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    private void OnReturnBtnClick()
    {
        StartCoroutine(DoOnReturnBtnClick());
    }

    /// <summary>
    /// Steps 60, 35 and 19 all show the main page. Any other step opens nothing here but still
    /// waits for mainPageUI before reporting.
    /// </summary>
    private IEnumerator DoOnReturnBtnClick()
    {
        if (m_Id == 60)
        {
            Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
        }
        else if (m_Id == 35)
        {
            Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
        }
        else if (m_Id == 19)
        {
            Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
        }
        Transform trans = transform.Find("Return");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        while (Globals.Instance.GUIListener.mainPageUI == null)
        {
            yield return 0;
        }
        OnStep();
    }

    /// <summary>
    /// Delegate target of the overlaid main-page slot. For step 64 it opens the accumulated-login
    /// UI, sends m_Id itself rather than m_Id + 1, and destroys the whole overlay. Other steps
    /// report normally.
    /// </summary>
    private void OnMainPageSlotClick()
    {
        Transform trans = transform.Find("UIMainPage");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        if (m_Id == 64)
        {
            Globals.Instance.GUIListener.OnAccumulateLoginUIShow();
            NetSender.Instance.SendGuideNext(m_Id);
            Destroy(gameObject);
        }
        else
        {
            OnStep();
        }
    }

    /// <summary>
    /// Delegate target of the fake card-bag item. It removes the item and reports the step.
    /// </summary>
    private void OnSelectSubCard()
    {
        Transform trans = transform.Find("ItemSelectCard");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    /// <summary>
    /// Reached from the OK button inside the member-selection summary. It removes the summary and
    /// reports the step.
    /// </summary>
    private void OnOkBtnClick()
    {
        Transform trans = transform.Find("SelectSubCard");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
    }

    /// <summary>
    /// Drop handler for steps 27 and 43. Each step applies its own sandbox change on the battle UI;
    /// then both slots and any "arrow" child are removed before reporting.
    /// </summary>
    private void OnDragAndDrop(int slot1, int slot2)
    {
        if (m_Id == 27)
        {
            Globals.Instance.GUIListener.battleUI.NewGuideSandboxChange();
        }
        else if (m_Id == 43)
        {
            Globals.Instance.GUIListener.battleUI.NewGuideSandboxChange2();
        }

		Transform trans = transform.Find("slot0");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		trans = transform.Find("slot1");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
        trans = transform.Find("arrow");
        if (trans)
        {
            Destroy(trans.gameObject);
        }

        OnStep(); 
    }

    /// <summary>
    /// Drop handler for step 49. It removes the slots, tells the battle scene rather than the
    /// battle UI about the sandbox change, and reports.
    /// </summary>
    private void OnDragAndDrop1(int slot1, int slot2)
    {
		Transform trans = transform.Find("slot0");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		trans = transform.Find("slot1");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
		trans = transform.Find("arrow");
		if (trans)
		{
			Destroy(trans.gameObject);
		}
        Globals.Instance.GUIListener.battleSceneUI.NewGuideSandboxChange();
        OnStep(); 
    }

	private void OnJianglinBtnClick()
	{
        StartCoroutine(DoOnJianglinBtnClick());
	}

    /// <summary>
    /// Shows the main page, removes the "MainPage" button that step 54 made, and waits for
    /// mainPageUI before reporting.
    /// </summary>
    private IEnumerator DoOnJianglinBtnClick()
    {
        Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, true);
        Transform trans = transform.Find("MainPage");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        while (Globals.Instance.GUIListener.mainPageUI == null)
        {
            yield return 0;
        }
        OnStep();
    }

	/// <summary>
	/// Opens the card level-up screen with card 0, removes the fake button and reports.
	/// </summary>
	private void OnLevelupBtnClick()
	{
        Globals.Instance.GUIListener.OnCardLevelupUIShow(0, null);
        Transform trans = transform.Find("Levelup");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

	private void OnSelectMainCardBtnClick()
	{
        Transform trans = transform.Find("SelectLevelupCard");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

	/// <summary>
	/// Removes the fake item only during step 57; the report is sent in every case.
	/// </summary>
	private void OnSelectCardLevelup(int instID)
	{
        if (m_Id == 57)
        {
            Transform trans = transform.Find("ItemCardLevelup");
            if (trans)
            {
                Destroy(trans.gameObject);
            }
        }
        OnStep();
	}

	/// <summary>
	/// Fills the level-up screen with material card 100003. This needs cardLvlup to exist already,
	/// which step 58 asked for when it opened the screen.
	/// </summary>
	private void OnAutoSelectCardClick()
	{
        Globals.Instance.GUIListener.cardLvlup.ShowMaterialByNewGuide(100003);
        Transform trans = transform.Find("AutoSelectCard");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

	private void OnStartLevelupClick()
	{
        Transform trans = transform.Find("StartLevelup");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

	/// <summary>
	/// Opens the card screen through OnCardZhuanUIShow(0), removes a child named "Transform" if one
	/// exists, and reports.
	/// </summary>
	private void OnZhuanBtnClick()
	{
        Globals.Instance.GUIListener.OnCardZhuanUIShow(0);
        Transform trans = transform.Find("Transform");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

	/// <summary>
	/// Removes a child named "BeginTransform" if one exists and reports.
	/// </summary>
	private void OnStartZhuanBtnClick()
	{
        Transform trans = transform.Find("BeginTransform");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
	}

    /// <summary>
    /// One handler serves both draw buttons and branches on m_Id. In step 61 it opens the shop and
    /// sets subStep to 2 without reporting; Update then starts the tab sub step. In step 62 it
    /// reports and then destroys the overlay, which ends all of its coroutines.
    /// </summary>
    private void OnDrawCardBtnClick()
    {
        if (m_Id == 61)
        {
            Globals.Instance.GUIListener.OnShopUIShow();
            Transform trans = transform.Find("DrawCardBtn");
            if (trans)
            {
                Destroy(trans.gameObject);
            }
            subStep = 2;
        }
		else if (m_Id == 62)
		{
            Transform trans = transform.Find("ItemDrawCard");
            if (trans)
            {
                Destroy(trans.gameObject);
            }
			OnStep();
			Destroy(gameObject);
		}
    }

    /// <summary>
    /// Moves 2 to 3 before starting the coroutine, so the next frame's Update does not start a
    /// second copy.
    /// </summary>
    private void OnSubStep()
    {
        if (subStep == 2)
        {
            subStep = 3;
            StartCoroutine(AsynOnSubStep());
        }
    }

    /// <summary>
    /// Runs a second screen within step 61. It uses the same half-second hidden pause as DoInit; 61
    /// is not in the backdrop list, so the backdrop is left alone. It then clears the speech and
    /// adds a fake tab button.
    /// </summary>
    private IEnumerator AsynOnSubStep()
    {
        SetGuideVisible(false, 61);
        yield return new WaitForSeconds(0.5f);
        SetGuideVisible(true, 61);
        ClearIconSlot();

        GameObject btn = (GameObject)Instantiate(Resources.Load("GUI/NewGuide/DrawCardTabBtn"));
        btn.transform.parent = transform;
        btn.name = "DrawCardTabBtn";
        btn.transform.localPosition = new Vector3(-130, 270, 0);
        btn.transform.localScale = new Vector3(1, 1, 1);

        UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
        if (msg)
            msg.target = gameObject;
        ShowClickHere(true, 10, new Vector3(-130, 190, 0));
    }

    /// <summary>
    /// Opens the draw-card UI, removes the tab button, reports m_Id + 1, and returns subStep to
    /// idle.
    /// </summary>
    public void OnDrawCardTabBtnClick()
    {
        Globals.Instance.GUIListener.OnDrawCardUIShow(null, true);
        Transform trans = transform.Find("DrawCardTabBtn");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
        OnStep();
        subStep = -1;
    }

	/// <summary>
	/// NGUI click on the overlay's own collider. Only speech-or-display steps 0 to 3, 9, 10, 12, 45
	/// and 48 react. Each removes the children its step made before reporting; step 48 also stops
	/// the frame pulses. On other steps a tap does nothing, so only the fake control advances them.
	/// </summary>
	public void OnClick()
	{
        if (m_Id == 0 || m_Id == 1 || m_Id == 2 || m_Id == 3 || m_Id == 9 || m_Id == 10 || m_Id == 12 || m_Id == 45 || m_Id == 48)
        {
            if (m_Id == 9)
            {
                Transform trans = transform.Find("slot0");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
                trans = transform.Find("slot1");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
            }
            else if (m_Id == 10)
            {
                for (int i = 0; i < 6; i++)
                {
                    Transform trans = transform.Find("slot" + i);
                    if (trans)
                    {
                        Destroy(trans.gameObject);
                    }
                }
            }
            else if (m_Id == 12)
            {
                Transform trans = transform.Find("num");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
                trans = transform.Find("box");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
            }
            else if (m_Id == 45)
            {
                Transform trans = transform.Find("constraint");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
                trans = transform.Find("slot0");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
                trans = transform.Find("slot1");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
            }
            else if (m_Id == 48)
            {
                bSandboxFrameTwinkle = false;
                Transform trans = transform.Find("slot0");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
                trans = transform.Find("slot1");
                if (trans)
                {
                    Destroy(trans.gameObject);
                }
            }
            OnStep();
        }
	}

    /// <summary>
    /// Moves the overlay between z 8 and z 100 instead of deactivating it. Unity stops an object's
    /// coroutines on deactivation, so moving it keeps waits such as DoEnterBattleScene's alive.
    /// </summary>
    private void ShowNewGuide(bool bShow)
    {
        if (bShow)
        {
            transform.localPosition = new Vector3(0, 0, 8);
        }
        else
        {
            transform.localPosition = new Vector3(0, 0, 100);
        }
    }

	/// <summary>
	/// Hides the marker, then reports m_Id + 1. For a step started with Init(5), that sends 5.
	/// </summary>
	public void OnStep()
	{
        if (ClickHereWnd)
        {
            ClickHereWnd.SetActiveRecursively(false);
        }
		NetSender.Instance.SendGuideNext(m_Id + 1);
	}

    /// <summary>
    /// Brings the overlay forward and sets m_Id at once, so handlers during DoInit's pause already
    /// see the new step. It then builds the step through Init with the same one-based number.
    /// </summary>
    public void StepChange(int id)
    {
        ShowNewGuide(true);
        m_Id = id - 1;
        Init(id);
    }

    /// <summary>
    /// Builds one reward line: language string 27, then a label and amount for each non-zero
    /// silver, gold, energy and experience reward, then a label and "name X count" for each card or
    /// item reward. Example: silver 100 and experience 50 give S27 + S23 + "100" + S26 + "50". An
    /// unknown quest id returns an empty string.
    /// </summary>
    private string QuestRewardStr(int questID)
    {
        QuestManager qMgr = Globals.Instance.QuestManager;
        LangManager lMgr = Globals.Instance.LangManager;
        QuestData qd = qMgr.GetQuestData(questID);
        if (qd == null)
        {
            return string.Empty;
        }
        string str = lMgr.GetString(27);
        if (qd.m_RewardSilver != 0)
		{
			str += lMgr.GetString(23) + qd.m_RewardSilver.ToString();
		}
		if (qd.m_RewardGold != 0)
		{
			str += lMgr.GetString(24) + qd.m_RewardGold.ToString();
		}
        if (qd.m_RewardEnergy != 0)
        {
            str += lMgr.GetString(25) + qd.m_RewardEnergy.ToString();
        }
        if (qd.m_RewardExp != 0)
        {
            str += lMgr.GetString(26) + qd.m_RewardExp.ToString();
        }
		int cardID = -1;
		int itemID = -1;
		if (qd.m_RewardItems.Length > 0)
		{
			// Reward type 0 is looked up as a card and type 1 as an item. Other types, or ids with
			// no data, add nothing to the line.
			for (int i = 0; i < qd.m_RewardItems.Length; i++)
			{
				if (qd.m_RewardItems[i].rewardType == 0)
				{
					CardData card = Globals.Instance.CardManager.GetCardData(qd.m_RewardItems[i].id);
					if (card != null)
					{
                        str += lMgr.GetString(51) + card.m_CardName + "X" + qd.m_RewardItems[i].num;
						cardID = 0;
						itemID = qd.m_RewardItems[i].id;
					}
				}
				else if (qd.m_RewardItems[i].rewardType == 1)
				{
					ItemData itemData = Globals.Instance.ItemManager.GetItemData(qd.m_RewardItems[i].id);
					if (itemData != null)
					{
                        str += lMgr.GetString(51) + itemData.m_itemName + "X" + qd.m_RewardItems[i].num;
					}
				}
			}
		}
        return str;
    }
    
    void OnDestroy()
    {
	}
}
