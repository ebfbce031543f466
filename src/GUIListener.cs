/*
 * Manages the game's screen panels from one MonoBehaviour. Each panel is loaded as a prefab from
 * Resources, parented under the scene object named Anchor at a fixed z offset, and kept in a field
 * that reads as null again once Unity has destroyed it. Most full-screen panels open through a
 * coroutine that first asks the panel in GlobalObj to close, waits for its close callback and
 * schedules its destruction, then builds, initialises and registers the new panel as GlobalObj.
 * The function-button bar, the main-info bar and the background stay alive beside these panels and
 * are only shown or hidden, while overlays such as tips, reconnect, new-guide and bulletin panels
 * are created without touching GlobalObj. After a battle, DoBattleBalance chains the result,
 * balance, add-concern and level-up screens by waiting on the callback each panel fires when it is
 * done, then returns to the stage list or sends an activity request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MyCommon;
using myth;
using NetMessage;
using UnitNet;
using Newbie;
using Bundles;

public class GUIListener : MonoBehaviour
{
    /// <summary>
    /// The panel that currently fills the main screen. Show coroutines close it through
    /// GlobalObjClose before building their own panel, then store that panel here.
    /// EnterBattleScene, CloseMainInfoUI and OnSelectRoleUIShow destroy it outright instead,
    /// without waiting for the close handshake.
    /// </summary>
    public CommonUI GlobalObj;
    public LoginUI loginUI;
    /// <summary>
    /// Each panel field below is set when its show method instantiates the prefab. It reads as null
    /// again once Unity has destroyed that GameObject, and the show methods test exactly that to
    /// decide whether to build a fresh panel or treat the request as a repeat.
    /// </summary>
    [HideInInspector]
    public FuncBtn funcBtnUI;
    public GameObject MainBackground;
    [HideInInspector]
    public UIMainInfo mainInfoUI;
    [HideInInspector]
    public UIMainPage mainPageUI;
    [HideInInspector]
    public BattleUI battleUI;
    [HideInInspector]
    public AllCardHeadUI allCardHeadUI; // 伙伴
    [HideInInspector]
    public BattleSceneUI battleSceneUI;
    [HideInInspector]
    public CardBagUI cardBagUI;
    [HideInInspector]
    public SingleCardUI singleCardUI;
    [HideInInspector]
    public BattleResultUI battleResultUI;
    [HideInInspector]
    public BattleBalanceUI battleBalanceUI;
    [HideInInspector]
    public SocialUI friendUI; // 好友
    [HideInInspector]
    public SocialMessageUI socialMsgUI; // 太极馆
    [HideInInspector]
    public CardLevelupUI cardLvlup; // 卡牌升级
    [HideInInspector]
    public SelectCardLevelupUI selectCardLvlup;
    [HideInInspector]
    public SelectSacrificeUI selectSacrificeUI;
    [HideInInspector]
    public CardZhuanUI cardZhuanUI;
    [HideInInspector]
    public ActiveUI activeUI;
    [HideInInspector]
    public QuestUI questUI;
    [HideInInspector]
    public ItemUI itemUI;
    [HideInInspector]
    public ShopUI shopUI; // 商店UI
    [HideInInspector]
    public DrawCardUI drawCardUI;
    [HideInInspector]
    public AddConcernUI addConcernUI;
    [HideInInspector]
    public DrawCardScene drawCardScene;
    [HideInInspector]
    public SelectRoleUI selectRoleUI;
    [HideInInspector]
    public LevelupUI levelupUI;
    [HideInInspector]
    public TipsUI tipsUI;
    [HideInInspector]
    public ReconnectUI reconnectUI;
    [HideInInspector]
    public MailUI mailUI;
    [HideInInspector]
    public HelpUI helpUI;
    [HideInInspector]
    public PVPUI pvpUI;
    [HideInInspector]
    public NewGuideUI newGuideUI;
    [HideInInspector]
    public BeachHeadMainUI beachHeadMainUI;
    [HideInInspector]
    public BeachHeadBuildUI beachHeadBuildUI;
    [HideInInspector]
    public BeachHeadSelectCard beachHeadSelectCard;
    [HideInInspector]
    public BeachHeadMineUI beachHeadMineUI;
    [HideInInspector]
    public BeachHeadOccupyUI beachHeadOccupyUI;
    [HideInInspector]
    public BeachHeadConquersUI beachHeadConquersUI;
    [HideInInspector]
    public AccumulateLoginUI accumulateLoginUI;
    [HideInInspector]
    public BulletinUI bulletinUI;
    [HideInInspector]
    public FriendDetailUI friendDetailUI;
    [HideInInspector]
    public SettingsUI settingsUI;

    [HideInInspector]
    public bool inNewGuide = false;
    /// <summary>
    /// Cleared here after a 0.5 s delay when a show request finds its panel already open (battle,
    /// social, shop, help and the plain PVP screen). Nothing in this class sets it to true.
    /// </summary>
    public bool BtnFuncLocked = false;
    public bool isFromLevelup2Transfrom = false;

    /// <summary>
    /// Win flag of the last result panel. It is recorded only when OnBattleResultUIShow actually
    /// creates that panel, and DoBattleBalance hands it to the balance panel.
    /// </summary>
    bool isBattleWin;


    /// <summary>
    /// Activity item data stored by SaveTempNormalActivityItemsProto.
    /// DoOnCallNormalActivityItemListInside applies it to the activity panel once that panel
    /// exists.
    /// </summary>
    private NormalActivityItemsProto TempNormalActivityItemsProto;


	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}


    /// <summary>
    /// Runs the whole post-battle sequence as a coroutine so each screen can wait for the player.
    /// The arguments pass unchanged to DoBattleBalance.
    /// </summary>
    public void EnterBattleBalance(
        RewardProto info, 
        BriefPlayersInfo helper,
        int level,
        int exp,
        int energy,
        int reviveCost
        )
    {
        StartCoroutine(DoBattleBalance(info, helper, level, exp, energy, reviveCost));
    }
    
    /// <summary>
    /// level, exp and energy are the values the balance panel shows. Afterwards level is also
    /// compared with the player's current level to decide whether the level-up screen replaces the
    /// return to the stage list. reviveCost goes only to the result panel.
    /// </summary>
    IEnumerator DoBattleBalance(
        RewardProto info,
        BriefPlayersInfo helper,
        int level, 
        int exp,
        int energy,
        int reviveCost
        )
    {
        yield return new WaitForSeconds(0.2f);

        // The result panel is opened as a win here, which stores true in isBattleWin if the panel
        // is newly created. If a result panel already exists, it is left as it is and isBattleWin
        // keeps its old value.
        OnBattleResultUIShow(true, reviveCost);

        // Each callback below captures bShow, and the flag is reused for every waiting step. A
        // panel reports false through its callback, the matching loop ends, and the flag is set
        // back to true before the next panel opens.
        bool bShow = true;
        battleResultUI.m_BattleResultShow =
            delegate(bool show)
            {
                bShow = show;
            };

        // Polls once per frame. If the result panel never calls m_BattleResultShow with false, the
        // sequence stays here.
        while (bShow)
        {
            yield return 0;
        }

        // Unity removes the result panel at the end of this frame, after which battleResultUI
        // reads as null.
        Destroy(battleResultUI.gameObject);

        bShow = true;
        // Creates the balance panel only if none exists. InitData then fills it with the reward
        // proto, the values passed in and the win flag stored when the result panel opened.
        OnBattleBalanceUIShow();
        if(battleBalanceUI != null)
        {
            battleBalanceUI.InitData(info,
                                    level, exp, energy,
                                    isBattleWin);
        }

        // The callback is attached after InitData, and the balance panel ends its screen by
        // calling it with false.
        battleBalanceUI.m_BattleBalanceShow =
            delegate(bool show)
            {
                bShow = show;
            };

        while (bShow)
        {
            yield return 0;
        }

        // The balance panel goes after 0.01 s. EnterMainUI then brings back the bars and
        // background and schedules the battle-scene panel for removal 0.05 s later.
        Destroy(battleBalanceUI.gameObject, 0.01f);

        EnterMainUI();
        Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);

        // When a helper was passed and its id is not among the main player's friends, the
        // add-concern panel is shown. The sequence waits for that panel to report false before it
        // continues.
        if (helper != null)
        {
            Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
            PlayerPropertyFriend pf = mainPlayer.m_property.m_FriendPro;
            if (!pf.IsFriend(helper.id))
            {
                bShow = true;
                // OnAddConcernUIShow starts its own coroutine, which may first wait for GlobalObj
                // to close; the callback is assigned once the panel exists.
                OnAddConcernUIShow(helper);
                while (addConcernUI == null)
                {
                    yield return 0;
                }
                addConcernUI.m_OnAddConcernUIShow =
                    delegate(bool show)
                    {
                        bShow = show;
                    };
                while (bShow)
                {
                    yield return 0;
                }
                // The add-concern panel is destroyed directly here. DoOnAddConcernUIShow also made
                // it GlobalObj, so later show requests see GlobalObj as null and skip the close
                // step.
                Destroy(addConcernUI.gameObject);
            }
        }

        // A level reached in the stage: the level-up screen, from the level the balance showed, in
        // place of the way back; its OkBtn leads to the main page.
        PlayerPropertyMain mainPro = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro;
        // Example: the balance showed level 12 and the player is now at 13. The level-up panel
        // opens with 12, 13 and the current energy, and the sequence ends without returning to a
        // stage list. With equal levels the code falls through to the stage handling.
        if (mainPro.m_level > level)
        {
            OnLevelupUIShow(level, mainPro.m_level, mainPro.m_energy);
            yield break;
        }

        // m_iLeaveStageType decides where the player goes next. 0 and 1 reopen the battle panel at
        // the stage that was left, 2 sends SendNormalActGetItemCmd for that stage, and any other
        // value leaves the player on the main screen.
        int stageType = battleSceneUI.m_iLeaveStageType;
        int stageID = battleSceneUI.m_StageID;
        // 退出战斗场景
        if (stageType == 0 || stageType ==1)
        {
            // bInit is false, so DoOnBattleUIShow neither builds the dungeon list nor triggers the
            // boss button, and BackToBattleUIFromStage sets the panel up instead. The loop waits
            // because a new battle panel is created only after the current GlobalObj has finished
            // closing.
            OnBattleUIShow(false);
            while (battleUI == null)
            {
                yield return 0;
            }
            battleUI.BackToBattleUIFromStage(stageID, stageType);
        }
        else if (stageType == 2)
        {
            NetSender.Instance.SendNormalActGetItemCmd(stageID, false);
        }
    }

    /// <summary>
    /// Restores the main screen. It shows and rescales the background, brings back or creates the
    /// function-button and main-info bars, and removes the result panel. With bLogin true the
    /// battle-scene panel is left in place.
    /// </summary>
    public void EnterMainUI(bool bLogin = false)
    {
        MainBackground.gameObject.active = true;
        UISprite bgSprite = MainBackground.GetComponent<UISprite>();
        if (bgSprite != null)
        {
            bgSprite.MakePixelPerfect();
            // This scaling by the global width factor happens only when the background carries a
            // UISprite, and it is applied right after MakePixelPerfect.
            MainBackground.transform.localScale *= Globals.Instance.WidthScale;
        }

        // Creating the bar also runs its Init. Reactivating an existing bar here does not call
        // Init again.
        if (funcBtnUI == null)
        {
            OnFuncBtnUIShow();
        }
        else
        {
            funcBtnUI.gameObject.active = true;
            funcBtnUI.gameObject.SetActiveRecursively(true);
        }

        // Either branch ends with mainInfoUI.OnShow being called.
        if (mainInfoUI == null)
        {
            OnMainInfoUIShow();
        }
        else
        {
            SetEnableMainInfoUI(true);
        }

        // Outside the login path, the battle-scene panel is removed 0.05 s later.
        if(!bLogin)
        {
        if (battleSceneUI != null)
        {
            Destroy(battleSceneUI.gameObject, 0.05f);
        }
        }

        // The result panel is removed in both cases.
        if (battleResultUI != null)
        {
            Destroy(battleResultUI.gameObject, 0.05f);
        }

        Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);
    }

    /// <summary>
    /// Clears the main screen for a battle. The current panel is destroyed at once without its
    /// close handshake, both bars are hidden, and the background is looked up by name and
    /// deactivated.
    /// </summary>
    public void EnterBattleScene()
    {
        if (GlobalObj != null)
        {
            Destroy(GlobalObj.gameObject);
        }

        SetEnableFuncBtnUI(false);
        SetEnableMainInfoUI(false);

        // GameObject.Find returns only active objects, so this step does nothing when the
        // background is already hidden.
        GameObject go = GameObject.Find("MainBackground");
        if (go)
        {
            go.active = false;
        }
    }

    /// <summary>
    /// Works like EnterBattleScene, except that the function-button bar stays visible.
    /// </summary>
    public void CloseMainInfoUI()
    {
        if (GlobalObj != null)
        {
            Destroy(GlobalObj.gameObject);
        }

        SetEnableMainInfoUI(false);

        GameObject go = GameObject.Find("MainBackground");
        if (go)
        {
            go.active = false;
        }

    }

    /// <summary>
    /// Destroys the battle-scene panel if one exists, without the 0.05 s delay that
    /// OnBattleSceneUIShow(false) uses.
    /// </summary>
    public void LeaveBattleScene()
    {
        if (battleSceneUI != null)
        {
            Destroy(battleSceneUI.gameObject);
        }
    }
    
    /// <summary>
    /// Creates the function-button bar on the first call and shows it. Init runs both inside
    /// SetEnableFuncBtnUI and on the last line, whether or not the bar is new.
    /// </summary>
    public void OnFuncBtnUIShow()
    {
        if (funcBtnUI == null)
        {

            GameObject go = Instantiate(Resources.Load("GUI/Panel-FuncBtn")) as GameObject;
            go.name = "Panel-FuncBtn";
            // Panels are parented under the object named Anchor, looked up by name on each call.
            // If no active Anchor exists, Find returns null and reading its transform throws.
            go.transform.parent = GameObject.Find("Anchor").transform;
            // Local z differs by panel. The bars sit at 35 and 30, most full-screen panels at 20,
            // the result and balance panels at 15, and the tips and reconnect overlays at 5 or
            // less.
            go.transform.localPosition = new Vector3(0, 0, 35);
            funcBtnUI = go.GetComponent<FuncBtn>();
        }

        if (funcBtnUI != null)
        {
            SetEnableFuncBtnUI(true);
        }
        funcBtnUI.Init();
    }

    /// <summary>
    /// Shows or hides the bar together with all its children, and runs Init again only when
    /// showing. It does nothing before the bar has been created.
    /// </summary>
    public void SetEnableFuncBtnUI(bool bEnable)
    {
        if (funcBtnUI != null)
        {
            funcBtnUI.gameObject.SetActiveRecursively(bEnable);
            if (bEnable)
            {
                funcBtnUI.Init();
            }
        }
    }

    /// <summary>
    /// Creates the main-info bar once. OnShow runs on every call, whether the bar is new or already
    /// existed.
    /// </summary>
    public void OnMainInfoUIShow()
    {
        if (mainInfoUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/Panel-Maininfo")) as GameObject;
            go.name = "Panel-Maininfo";
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 30);
            mainInfoUI = go.GetComponent<UIMainInfo>();
        }

        mainInfoUI.OnShow();
    }

    /// <summary>
    /// Does nothing until OnMainInfoUIShow has created the bar. Enabling also refreshes it through
    /// OnShow.
    /// </summary>
    public void SetEnableMainInfoUI(bool bEnable)
    {
        if (mainInfoUI != null)
        {
            mainInfoUI.gameObject.SetActiveRecursively(bEnable);
            if (bEnable)
            {
                mainInfoUI.OnShow();
            }
        }
    }

    /// <summary>
    /// When showing and no battle-scene panel exists, effect sounds are cleared and the panel is
    /// built. Hiding schedules its destruction 0.05 s later. Neither path touches GlobalObj.
    /// </summary>
    public void OnBattleSceneUIShow(bool bShow= true)
    {
        if (bShow)
        {
            if (battleSceneUI == null)
            {
                Globals.Instance.SoundManager.ClearEffectAudio();
                GameObject go = Instantiate(Resources.Load("GUI/BattleSceneUI")) as GameObject;
                go.transform.parent = GameObject.Find("Anchor").transform;
                go.transform.localPosition = new Vector3(0, 0, 20);
                battleSceneUI = go.GetComponent<BattleSceneUI>();
            }
        }
        else
        {
            if (battleSceneUI != null)
            {
                Destroy(battleSceneUI.gameObject, 0.05f);
            }
        }
    }

    /// <summary>
    /// Both entry points share DoOnMainPageShow. They differ only in the first-time flag passed on
    /// to UIMainPage.OnShow.
    /// </summary>
    public void OnFirstMainPageShow(UIMainPage.MainPageType type, bool bNewGuide)
    {
        StartCoroutine(DoOnMainPageShow(type, true, bNewGuide));
    }

    public void OnMainPageShow(UIMainPage.MainPageType type, bool bNewGuide=false)
    {
        StartCoroutine(DoOnMainPageShow(type, false, bNewGuide));
    }

    /// <summary>
    /// Unlike the other show coroutines, this one instantiates the main page before closing the
    /// previous panel, so both exist while the old one runs its close handshake. OnShow runs on
    /// every call, so an already open main page is simply refreshed with the new type.
    /// </summary>
    IEnumerator DoOnMainPageShow(UIMainPage.MainPageType type, bool bFirst, bool bNewGuide)
    {
        if (mainPageUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/UI-MainPage")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 30);
            mainPageUI = go.GetComponent<UIMainPage>();

            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GlobalObj = mainPageUI;
            
        }

        mainPageUI.OnShow(type, bFirst, bNewGuide);
    }

    /// <summary>
    /// Type 0 opens the dungeon list and type 1 triggers the boss button, both only when bInit is
    /// true and the panel is new. Any other type, or bInit false, leaves the new panel
    /// uninitialised for the caller to set up.
    /// </summary>
    public void OnBattleUIShow(bool bInit, bool bNewGuide=false, int type=0)
    {
        StartCoroutine(DoOnBattleUIShow(bInit, bNewGuide, type));
    }

    IEnumerator DoOnBattleUIShow(bool bInit, bool bNewGuide, int type)
    {
        if (battleUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Panel-Battle")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            battleUI = go.GetComponent<BattleUI>();

            if (bInit)
            {
                if (type == 0)
                {
                    battleUI.InitFubenList(bNewGuide);
                }
                else if (type == 1)
                {
                    battleUI.OnBossBtnClick();
                }
            }
            

            GlobalObj = battleUI;
        }
        else
        {
            // A repeat request for the open battle panel only releases BtnFuncLocked after 0.5 s.
            yield return new WaitForSeconds(0.5f);
            BtnFuncLocked = false;
        }
    }

    public void OnBattleUIShowFromActive(int act, int index)
    {
        StartCoroutine(DoOnBattleUIShowFromActive(act, index));
    }

    /// <summary>
    /// Opens the battle panel directly in friend selection for the given activity and index. When
    /// the battle panel is already open, the call does nothing.
    /// </summary>
    IEnumerator DoOnBattleUIShowFromActive(int act, int index)
    {
        if (battleUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Panel-Battle")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            battleUI = go.GetComponent<BattleUI>();

            battleUI.OnSelectFriendShowFromActive(act, index);
            GlobalObj = battleUI;
        }
    }

    /// <summary>
    /// Follows the usual close, create, initialise and register sequence. A request while the card
    /// list panel is open is ignored.
    /// </summary>
    public void OnAllCardHeadUIShow()
    {
        StartCoroutine(DoOnAllCardHeadUIShow());
    }

    IEnumerator DoOnAllCardHeadUIShow()
    {
        if (allCardHeadUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }


            GameObject go = Instantiate(Resources.Load("GUI/AllCardHeadUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            allCardHeadUI = go.GetComponent<AllCardHeadUI>();
            allCardHeadUI.Init();

            GlobalObj = allCardHeadUI;
        }
    }

    public void OnCardBagUIShow(CardBagUI.BagType type, bool bNewGuide = false)
    {
        StartCoroutine(DoOnCardBagUIShow(type, bNewGuide));
    }

    IEnumerator DoOnCardBagUIShow(CardBagUI.BagType type, bool bNewGuide)
    {
        if (cardBagUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }


            GameObject go = Instantiate(Resources.Load("GUI/CardBagUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            cardBagUI = go.GetComponent<CardBagUI>();
            // Opens the bag of the given type. The second Init argument is fixed at 0 here.
            cardBagUI.Init(type, 0, bNewGuide);

            GlobalObj = cardBagUI;
        }
    }

    /// <summary>
    /// The single-card panel is an overlay at z 7 and never becomes GlobalObj. Hiding removes it at
    /// the end of the frame.
    /// </summary>
    public void OnSingleCardUIShow(bool bShow)
    {
        if (bShow)
        {
            if (singleCardUI == null)
            {
                GameObject go = Instantiate(Resources.Load("GUI/SingleCardUI")) as GameObject;
                go.transform.parent = GameObject.Find("Anchor").transform;
                go.transform.localPosition = new Vector3(0, 0, 7);
                singleCardUI = go.GetComponent<SingleCardUI>();
            }
        }
        else
        {
            if (singleCardUI != null)
            {
                Destroy(singleCardUI.gameObject);
            }
        }
    }

    /// <summary>
    /// Both overloads create the result panel only when none exists, and only then record the win
    /// flag. This one passes a revive cost, and the other passes silver and experience.
    /// </summary>
    public void OnBattleResultUIShow(bool bWin, int cost)
    {
        if (battleResultUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/BattleResultUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 15);
            battleResultUI = go.GetComponent<BattleResultUI>();
            battleResultUI.OnShow(bWin, cost);
            isBattleWin = bWin;
        }
    }

    public void OnBattleResultUIShow(bool bWin, int silver , int exp)
    {
        if (battleResultUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/BattleResultUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 15);
            battleResultUI = go.GetComponent<BattleResultUI>();
            battleResultUI.OnShow(bWin, silver , exp);
            isBattleWin = bWin;
        }
    }

    /// <summary>
    /// Creates the balance panel without initialising it. DoBattleBalance calls InitData on it
    /// afterwards.
    /// </summary>
    public void OnBattleBalanceUIShow()
    {
        if (battleBalanceUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/BattleBalanceUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 15);
            battleBalanceUI = go.GetComponent<BattleBalanceUI>();
        }
    }

    /// <summary>
    /// isMyConcern true opens the social panel on the concern list, and false opens it on the
    /// add-concern page. A repeat request while it is open only releases BtnFuncLocked after 0.5 s.
    /// </summary>
    public void OnSocialUIShow(bool isMyConcern=true)
    {
        StartCoroutine(DoOnSocialUIShow( isMyConcern));
    }

    IEnumerator DoOnSocialUIShow(bool isMyConcern)
    {
        if (friendUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Friend/SocialUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            friendUI = go.GetComponent<SocialUI>();
            if (isMyConcern)
            {
                friendUI.Init(SocialUI.UIType.MyConcern);
            }
            else
            {
                friendUI.Init(SocialUI.UIType.AddConcern);
            }

            GlobalObj = friendUI;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            BtnFuncLocked = false;
        }
    }

    /// <summary>
    /// Opens the social message panel through the usual close and create steps, and ignores the
    /// request while it is already open.
    /// </summary>
    public void OnSoicalMsgUIShow()
    {
        StartCoroutine(DoOnSoicalMsgUIShow( ));
    }

    IEnumerator DoOnSoicalMsgUIShow()
    {
        if (socialMsgUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Friend/SocialMessageUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            socialMsgUI = go.GetComponent<SocialMessageUI>();
            socialMsgUI.Init();

            GlobalObj = socialMsgUI;
        }
    }

    /// <summary>
    /// instID and cardList reach the card level-up panel only when it is newly built. An open panel
    /// keeps its earlier data.
    /// </summary>
    public void OnCardLevelupUIShow(int instID, List<int> cardList)
    {
        StartCoroutine(DoOnCardLevelupUIShow(instID, cardList));
    }

    IEnumerator DoOnCardLevelupUIShow(int instID, List<int> cardList)
    {
        if (cardLvlup == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/CardLevelup/CardLevelupUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            cardLvlup = go.GetComponent<CardLevelupUI>();
            cardLvlup.Init(instID, cardList);

            GlobalObj = cardLvlup;
        }
    }

    /// <summary>
    /// The fourth Init argument is fixed at 0. quality, instID, the source type and the new-guide
    /// flag come from the caller.
    /// </summary>
    public void OnSelectCardLevelupUIShow(int quality, int instID, SelectCardLevelupUI.SelectCardFromType type, bool bNewGuide=false)
    {
        StartCoroutine(DoOnSelectCardLevelupUIShow(quality, instID, type, bNewGuide));
    }

    IEnumerator DoOnSelectCardLevelupUIShow(int quality, int instID, SelectCardLevelupUI.SelectCardFromType type,bool bNewGuide)
    {
        if (selectCardLvlup == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/CardLevelup/SelectCardLevelupUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            selectCardLvlup = go.GetComponent<SelectCardLevelupUI>();

            selectCardLvlup.Init(quality, instID, type,0, bNewGuide);

            GlobalObj = selectCardLvlup;
        }
    }

    /// <summary>
    /// The sacrifice selection panel receives the card instance and list only on creation.
    /// </summary>
    public void OnSelectSacrificeUIShow(int instID, List<int> cardlist)
    {
        StartCoroutine(DoOnSelectSacrificeUIShow(instID, cardlist));
    }

    IEnumerator DoOnSelectSacrificeUIShow(int instID, List<int> cardlist)
    {
        if (selectSacrificeUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/CardLevelup/SelectSacrificeUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            selectSacrificeUI = go.GetComponent<SelectSacrificeUI>();
            selectSacrificeUI.Init(instID, cardlist);

            GlobalObj = selectSacrificeUI;
        }
    }

    /// <summary>
    /// The CardZhuanUI panel is built for the given card instance only when none is open.
    /// </summary>
    public void OnCardZhuanUIShow(int instID)
    {
        StartCoroutine(DoOnCardZhuanUIShow(instID));
    }

    IEnumerator DoOnCardZhuanUIShow(int instID)
    {
        if (cardZhuanUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/CardLevelup/CardZhuanUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            cardZhuanUI = go.GetComponent<CardZhuanUI>();
            cardZhuanUI.Init(instID);

            GlobalObj = cardZhuanUI;
        }
    }

    /// <summary>
    /// Unlike most panels, Init runs whenever bInit is true, even on an activity panel that was
    /// already open. This lets the same panel be refilled with new activity data.
    /// </summary>
    public void OnActiveUIShow(NormalActivitiesProto info, bool bInit)
    {
        StartCoroutine(DoOnActiveUIShow(info, bInit));
    }

    IEnumerator DoOnActiveUIShow(NormalActivitiesProto info, bool bInit)
    {
        if (activeUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Active/ActiveUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            activeUI = go.GetComponent<ActiveUI>();

            GlobalObj = activeUI;
        }

        if (bInit)
        {
            activeUI.Init(info);
        }


       
    }

    /// <summary>
    /// Opens the activity panel if needed and then switches it to the VIP gift view, whether or not
    /// the panel was new.
    /// </summary>
    public void OnActiveUIVipRewardShow()
    {
        StartCoroutine(DoOnActiveUIVipRewardShow());
    }

    IEnumerator DoOnActiveUIVipRewardShow()
    {
        if (activeUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Active/ActiveUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            activeUI = go.GetComponent<ActiveUI>();

            GlobalObj = activeUI;
        }

        if (activeUI != null)
        {
            activeUI.InitVipGift();
        }
    }

    /// <summary>
    /// The quest panel gets the new-guide flag only when it is created.
    /// </summary>
    public void OnQuestUIShow(bool bNewGuide=false)
    {
        StartCoroutine(DoOnQuestUIShow(bNewGuide));
    }

    IEnumerator DoOnQuestUIShow(bool bNewGuide)
    {
        if (questUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Quest/QuestUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            questUI = go.GetComponent<QuestUI>();
            questUI.Init(bNewGuide);

            GlobalObj = questUI;
        }
    }

    public void OnItemUIShow()
    {
        StartCoroutine(DoOnItemUIShow());
    }

    /// <summary>
    /// The final one-frame wait runs in both branches, and nothing follows it.
    /// </summary>
    IEnumerator DoOnItemUIShow()
    {
        if (itemUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Item/ItemUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            itemUI = go.GetComponent<ItemUI>();
            itemUI.Init();

            GlobalObj = itemUI;
        }
        yield return 0;
    }

    /// <summary>
    /// Closes the current panel and waits until it is done. GlobalObj must be non-null on entry,
    /// and every caller checks this first. Until the panel's OnClose leads to m_OnCommonUIClose
    /// being invoked, this coroutine and the show coroutine waiting on it stay suspended.
    /// </summary>
    IEnumerator GlobalObjClose()
    {
        bool bEnd = false;
        // The callback is attached before OnClose is called, so a panel that reports completion
        // immediately is not missed. Its argument is ignored.
        GlobalObj.m_OnCommonUIClose = delegate(bool bFinish)
        {
            bEnd = true;
        };
        GlobalObj.OnClose();
        while (!bEnd)
        {
            yield return 0;
        }

        // Destruction is delayed by 0.05 s. GlobalObj is not cleared here, because each caller
        // overwrites it with its new panel.
        UnityEngine.Object.DestroyObject(GlobalObj.gameObject, 0.05f);
    }

    /// <summary>
    /// A new shop panel also re-enables the main-info bar. A repeat request only releases
    /// BtnFuncLocked after 0.5 s.
    /// </summary>
    public void OnShopUIShow()
    {
        StartCoroutine(DoOnShopUIShow());
    }

    IEnumerator DoOnShopUIShow()
    {
        if (shopUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Shop/ShopUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            shopUI = go.GetComponent<ShopUI>();
            shopUI.Init();

            GlobalObj = shopUI;
            SetEnableMainInfoUI(true);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            BtnFuncLocked = false;
        }
    }

    /// <summary>
    /// Refreshes the shop's VIP view only while a shop panel is open, and otherwise does nothing.
    /// </summary>
    public void OnUpdateVipData()
    {
        if (shopUI != null)
        {
            shopUI.OnVipShow();
        }
    }

    /// <summary>
    /// The draw-card panel receives the draw activity info and the new-guide flag only on creation.
    /// </summary>
    public void OnDrawCardUIShow(CardDrawActivitiesProto info, bool bNewGuide)
    {
        StartCoroutine(DoOnDrawCardUIShow(info, bNewGuide));
    }

    IEnumerator DoOnDrawCardUIShow(CardDrawActivitiesProto info, bool bNewGuide)
    {
        if (drawCardUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Shop/DrawCardUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            drawCardUI = go.GetComponent<DrawCardUI>();
            drawCardUI.Init(info, bNewGuide);

            GlobalObj = drawCardUI;
        }
    }

    /// <summary>
    /// DoBattleBalance also uses this: it waits for addConcernUI to be set and then hooks the
    /// panel's callback.
    /// </summary>
    public void OnAddConcernUIShow(BriefPlayersInfo info)
    {
        StartCoroutine(DoOnAddConcernUIShow(info));
    }

    IEnumerator DoOnAddConcernUIShow(BriefPlayersInfo info)
    {
        if (addConcernUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Friend/AddConcernUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            addConcernUI = go.GetComponent<AddConcernUI>();
            addConcernUI.Init(info);

            GlobalObj = addConcernUI;
        }
    }

    /// <summary>
    /// Replaces any existing draw-card scene instead of ignoring the request, so each draw result
    /// gets a freshly built scene.
    /// </summary>
    public void OnDrawCardScene(CardDrawedProto info, bool bNewGuide)
    {
        StartCoroutine(DoOnDrawCardScene(info, bNewGuide));
    }

    IEnumerator DoOnDrawCardScene(CardDrawedProto info, bool bNewGuide)
    {
        // The single-card overlay is removed first, at the end of the frame.
        if (singleCardUI != null)
        {
            Destroy(singleCardUI.gameObject);
        }

        if (drawCardScene != null)
        {
            // DestroyImmediate makes drawCardScene read as null right away. With Destroy, the
            // check below would still see the old object in this frame and skip building the new
            // scene.
            DestroyImmediate(drawCardScene.gameObject);
        }

        if (drawCardScene == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Shop/DrawCardScene")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            drawCardScene = go.GetComponent<DrawCardScene>();
            drawCardScene.OnShow(info, bNewGuide);

            GlobalObj = drawCardScene;
        }
    }

    /// <summary>
    /// Opening role selection destroys the current panel at once without waiting for it to close,
    /// and selectRoleUI does not become the new GlobalObj. The panel always starts in its
    /// SelectCard mode.
    /// </summary>
    public void OnSelectRoleUIShow(bool show)
    {
        if (show)
        {
            if (selectRoleUI == null)
            {
                if (GlobalObj != null)
                {
                    Destroy(GlobalObj.gameObject);
                }

                GameObject go = Instantiate(Resources.Load("GUI/Login/SelectRoleUI")) as GameObject;
                go.transform.parent = GameObject.Find("Anchor").transform;
                go.transform.localPosition = new Vector3(0, 0, 25);
                selectRoleUI = go.GetComponent<SelectRoleUI>();
                selectRoleUI.Init(SelectRoleUI.UIType.SelectCard);
            }
        }
        else
        {
            if (selectRoleUI != null)
            {
                Destroy(selectRoleUI.gameObject);
            }
        }
    }

    /// <summary>
    /// curLevel is the level before the gain and level the new one, in the order DoBattleBalance
    /// passes them.
    /// </summary>
    public void OnLevelupUIShow(int curLevel, int level, int energy)
    {
        StartCoroutine(DoOnLevelupUIShow(curLevel, level, energy));
    }

    IEnumerator DoOnLevelupUIShow(int curLevel, int level, int energy)
    {
        if (levelupUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/LevelupUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 10);
            levelupUI = go.GetComponent<LevelupUI>();
            levelupUI.Init(curLevel, level, energy);

            GlobalObj = levelupUI;
        }
    }

    /// <summary>
    /// Returns the new tips object, or null when a tips panel is already open, in which case the
    /// request is dropped. The z position depends on the type: 0 for QuitGame, 2 for GetCard and 5
    /// otherwise.
    /// </summary>
    public GameObject OnTipsUIShow(TipsUI.TipType type, string[] strArgs=null)
    {
        GameObject tipsObject = null;
        if (tipsUI == null)
        {
            tipsObject = Instantiate(Resources.Load("GUI/TipsUI")) as GameObject;
            tipsObject.transform.parent = GameObject.Find("Anchor").transform;
            if (type == TipsUI.TipType.QuitGame)
            {
                tipsObject.transform.localPosition = Vector3.zero;
            }
            else if (type == TipsUI.TipType.GetCard)
            {
                tipsObject.transform.localPosition = new Vector3(0, 0, 2);
            }
            else
            {
                tipsObject.transform.localPosition = new Vector3(0, 0, 5);
            }
            tipsUI = tipsObject.GetComponent<TipsUI>();
            tipsUI.Init(type, strArgs);
        }
        return tipsObject;
    }

    /// <summary>
    /// Showing creates the reconnect overlay once. Each show also switches to battle music while a
    /// battle-scene panel exists, and removes any open tips panel after 0.1 s. Hiding removes the
    /// overlay after 0.1 s.
    /// </summary>
    public void OnReconnectUIShow(bool show)
    {
        if (show)
        {
            if (reconnectUI == null)
            {
                GameObject go = Instantiate(Resources.Load("GUI/ReconnectUI")) as GameObject;
                go.transform.parent = GameObject.Find("Anchor").transform;
                go.transform.localPosition = new Vector3(0, 0, 5);
                reconnectUI = go.GetComponent<ReconnectUI>();
            }
            if (battleSceneUI != null)
            {
                Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
            }
            if (tipsUI != null)
            {
                Destroy(tipsUI.gameObject, 0.1f);
            }
        }
        else
        {
            if (reconnectUI != null)
            {
                Destroy(reconnectUI.gameObject, 0.1f);
            }
        }
    }


    /// <summary>
    /// Init(0) runs on every call, so an open mail panel is re-initialised instead of the request
    /// being ignored.
    /// </summary>
    public void OnMailUIShow()
    {

        StartCoroutine(DoOnMailUIShow());

    }

    IEnumerator DoOnMailUIShow()
    {
        if (mailUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Mail/MailUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 10);
            mailUI = go.GetComponent<MailUI>();

            GlobalObj = mailUI;
        }

        mailUI.Init(0);
    }

    /// <summary>
    /// A repeat request while help is open only releases BtnFuncLocked after 0.5 s.
    /// </summary>
    public void OnHelpUIShow()
    {
        StartCoroutine(DoOnHelpUIShow());
    }

    IEnumerator DoOnHelpUIShow()
    {
        if (helpUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Help/HelpUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 10);
            helpUI = go.GetComponent<HelpUI>();
            helpUI.Init();

            GlobalObj = helpUI;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            BtnFuncLocked = false;
        }
    }

    /// <summary>
    /// Opening the normal PVP screen hides the main-info bar but keeps the function buttons. Repeat
    /// requests only release BtnFuncLocked after 0.5 s.
    /// </summary>
    public void OnPvpUIShow(bool isFromPVPBattle=false)
    {
        StartCoroutine(DoOnPvpUIShow(isFromPVPBattle));
    }

    IEnumerator DoOnPvpUIShow(bool isFromPVPBattle)
    {
        if (pvpUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/PVP/PVPUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            pvpUI = go.GetComponent<PVPUI>();
            pvpUI.Init(isFromPVPBattle);

            GlobalObj = pvpUI;
            SetEnableMainInfoUI(false);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            BtnFuncLocked = false;
        }
    }

    /// <summary>
    /// This overload opens PVP through InitPvpSandbox with the card, level, name, rank, slot,
    /// instance and origin values, and hides both bars. A repeat request while PVP is open does
    /// nothing, with no lock release.
    /// </summary>
    public void OnPvpUIShow(int cardID, int cardLvl, string name, int rank, int slot, int instID, int origin)
    {
        StartCoroutine(DoOnPvpUIShow(cardID, cardLvl, name, rank, slot, instID, origin));
    }

    IEnumerator DoOnPvpUIShow(int cardID, int cardLvl, string name, int rank, int slot, int instID, int origin)
    {
        if (pvpUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/PVP/PVPUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            pvpUI = go.GetComponent<PVPUI>();
            pvpUI.InitPvpSandbox(cardID, cardLvl, name, rank, slot, instID, origin);

            GlobalObj = pvpUI;
            SetEnableFuncBtnUI(false);
            SetEnableMainInfoUI(false);
        }
    }

    /// <summary>
    /// The new-guide overlay is created or destroyed directly and never becomes GlobalObj.
    /// </summary>
    public void OnNewGuideUIShow(bool bShow)
    {
        if (bShow)
        {
            if (newGuideUI == null)
            {
                GameObject go = Instantiate(Resources.Load("GUI/NewGuideUI")) as GameObject;
                go.transform.parent = GameObject.Find("Anchor").transform;
                go.transform.localPosition = new Vector3(0, 0, 8);
                newGuideUI = go.GetComponent<NewGuideUI>();
            }
        }
        else
        {
            if (newGuideUI != null)
            {
                Destroy(newGuideUI.gameObject);
            }
        }
    }

    /// <summary>
    /// The beachhead main panel sits at z 40, the furthest of all panels here, and re-enables the
    /// main-info bar when created.
    /// </summary>
    public void OnBeachHeadMainUIShow()
    {
        StartCoroutine(DoOnBeachHeadMainUIShow());
    }

    IEnumerator DoOnBeachHeadMainUIShow()
    {
        if (beachHeadMainUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadMainUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 40);
            beachHeadMainUI = go.GetComponent<BeachHeadMainUI>();
            beachHeadMainUI.Init();

            GlobalObj = beachHeadMainUI;
            SetEnableMainInfoUI(true);
        }
    }

    /// <summary>
    /// The build panel receives the build type only when it is newly created.
    /// </summary>
    public void OnBeachHeadBuildUIShow(BeachHeadBuildUI.BuildType type)
    {
        StartCoroutine(DoOnBeachHeadBuildUIShow(type));
    }

    IEnumerator DoOnBeachHeadBuildUIShow(BeachHeadBuildUI.BuildType type)
    {
        if (beachHeadBuildUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadBuildUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            beachHeadBuildUI = go.GetComponent<BeachHeadBuildUI>();
            beachHeadBuildUI.InitData(type);

            GlobalObj = beachHeadBuildUI;
        }
    }

    /// <summary>
    /// The select-card panel gets the build type and a fixed 0 as its second Init argument.
    /// </summary>
    public void OnBeachHeadSelectCardUIShow(BeachHeadBuildUI.BuildType type)
    {
        StartCoroutine(DoOnBeachHeadSelectCardUIShow(type));
    }

    IEnumerator DoOnBeachHeadSelectCardUIShow(BeachHeadBuildUI.BuildType type)
    {
        if (beachHeadSelectCard == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadSelectCard")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            beachHeadSelectCard = go.GetComponent<BeachHeadSelectCard>();
            beachHeadSelectCard.Init(type, 0);

            GlobalObj = beachHeadSelectCard;
        }
    }

    public void OnBeachHeadMineUIShow()
    {
        StartCoroutine(DoOnBeachHeadMineUIShow());
    }

    IEnumerator DoOnBeachHeadMineUIShow()
    {
        if (beachHeadMineUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadMineUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            beachHeadMineUI = go.GetComponent<BeachHeadMineUI>();
            beachHeadMineUI.Init();

            GlobalObj = beachHeadMineUI;
        }
    }

    /// <summary>
    /// OccupyOthers is passed straight to the occupy panel's Init.
    /// </summary>
    public void OnBeachHeadOccupyUIShow(bool OccupyOthers=false)
    {
        StartCoroutine(DoOnBeachHeadOccupyUIShow(OccupyOthers));
    }

    IEnumerator DoOnBeachHeadOccupyUIShow(bool OccupyOthers)
    {
        if (beachHeadOccupyUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadOccupyUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            beachHeadOccupyUI = go.GetComponent<BeachHeadOccupyUI>();
            beachHeadOccupyUI.Init(OccupyOthers);

            GlobalObj = beachHeadOccupyUI;
        }
    }

    public void OnBeachHeadConquerShow()
    {
        StartCoroutine(DoOnBeachHeadConquerShow());
    }

    IEnumerator DoOnBeachHeadConquerShow()
    {
        if (beachHeadConquersUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/BeachHead/BeachHeadConquersUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            beachHeadConquersUI = go.GetComponent<BeachHeadConquersUI>();
            beachHeadConquersUI.Init();

            GlobalObj = beachHeadConquersUI;
        }
    }

    /// <summary>
    /// The accumulate-login panel is an overlay at z 12 that leaves GlobalObj alone. A second call
    /// while it is open does nothing.
    /// </summary>
    public void OnAccumulateLoginUIShow()
    {
        if (accumulateLoginUI == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI/AccumulateLoginUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 12);
            accumulateLoginUI = go.GetComponent<AccumulateLoginUI>();
            accumulateLoginUI.Init();
        }
    }

    /// <summary>
    /// The bulletin overlay is created at z 10 only when none is open, and it is not registered as
    /// GlobalObj.
    /// </summary>
    public void OnBulletinUIShow(BulletinUI.BulletinType type)
    {
        if (bulletinUI == null)
        {
            UnityEngine.Object prefab = Resources.Load("GUI/BulletinUI");
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 10);
            bulletinUI = go.GetComponent<BulletinUI>();
            bulletinUI.Init(type);
            prefab = null;
        }
    }

    public void OnFriendDetailShow(BriefPlayersInfo info)
    {
        StartCoroutine(DoOnFriendDetailShow(info));
    }

    IEnumerator DoOnFriendDetailShow(BriefPlayersInfo info)
    {
        if (friendDetailUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Friend/FriendDetailUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            friendDetailUI = go.GetComponent<FriendDetailUI>();
            friendDetailUI.Init(info);

            GlobalObj = friendDetailUI;
        }
    }

    /// <summary>
    /// StartCoroutine runs DoClearCurrentUIObject up to its first wait before returning. By then
    /// the new-guide overlay is gone and the current panel's OnClose has been called.
    /// EnterBattleScene then destroys that panel and hides the bars and background, and
    /// LeaveBattleScene removes the battle-scene panel.
    /// </summary>
    public void ClearCurrentUIObject()
    {
        StartCoroutine(DoClearCurrentUIObject());
        EnterBattleScene();
        LeaveBattleScene();
    }

    IEnumerator DoClearCurrentUIObject()
    {
        OnNewGuideUIShow(false);
        if (GlobalObj != null)
        {
            yield return StartCoroutine(GlobalObjClose());
        }
    }

    /// <summary>
    /// The settings panel uses the usual close and create steps, and ignores repeat requests.
    /// </summary>
    public void OnSettingsShow()
    {
        StartCoroutine(DoOnSettingsShow());
    }

    IEnumerator DoOnSettingsShow()
    {
        if (settingsUI == null)
        {
            if (GlobalObj != null)
            {
                yield return StartCoroutine(GlobalObjClose());
            }

            GameObject go = Instantiate(Resources.Load("GUI/Settings/SettingsUI")) as GameObject;
            go.transform.parent = GameObject.Find("Anchor").transform;
            go.transform.localPosition = new Vector3(0, 0, 20);
            settingsUI = go.GetComponent<SettingsUI>();
            settingsUI.Init();

            GlobalObj = settingsUI;
        }
    }


    /// <summary>
    /// Destroys the card bag panel without the close handshake. If it was GlobalObj, later show
    /// requests find GlobalObj null and skip closing.
    /// </summary>
    public void OnDestroyCardBagUI()
    {
        if (cardBagUI != null)
        {
            Destroy(cardBagUI.gameObject);
        }
    }

    /// <summary>
    /// Loads the prefab at Common/CardIcon/ plus icon, names it, places it under root with the
    /// given position and scale, and makes its first child sprite pixel-perfect.
    /// </summary>
    public void InstantiateRoleCard(string icon, string name, Transform root, Vector3 position, Vector3 scale, bool isFresh=true)
    {
        string iconPath = @"Common/CardIcon/";

        GameObject role = Instantiate(Resources.Load(iconPath + icon)) as GameObject;
        if (role != null)
        {
            role.name = name;
            role.transform.parent = root;
            role.transform.localPosition = position;
            role.transform.localScale = scale;

            UISprite uiSprite = role.GetComponentInChildren<UISprite>();
            if (uiSprite)
            {
                uiSprite.MakePixelPerfect();
            }
        }

        // Any card-fresh effect already under root is removed before a new one may be added, so
        // repeated calls on one root do not stack effects. The old effect stays until the end of
        // the frame.
        ClearCardFresh(root);
        if (isFresh)
        {
            InstantiateCardFresh(icon, root, position, scale);
        }
    }

    /// <summary>
    /// The effect is added only when the icon name ends in a digit above 4. For an icon "card_5",
    /// the last character parses to 5 and the effect is placed one unit lower in z than the card.
    /// "card_3" gives 3 and returns null. A non-digit last character makes int.Parse throw, and an
    /// empty icon makes Substring throw.
    /// </summary>
    public GameObject InstantiateCardFresh(string icon, Transform root, Vector3 position, Vector3 scale)
    {
        Transform cardFresh = root.FindChild("cardfresh");
        if (int.Parse(icon.Substring(icon.Length - 1)) > 4)
        {
            GameObject fresh = Instantiate(Resources.Load("UIEffect/CardFresh")) as GameObject;
            Vector3 freshPosition = new Vector3(position.x, position.y, position.z - 1);
            if (fresh != null)
            {
                fresh.name = "cardfresh";
                fresh.transform.parent = root;
                fresh.transform.localPosition = freshPosition;
                fresh.transform.localScale = scale;
                return fresh;
            }
            // Null is returned both when the digit rule does not apply and when the loaded effect
            // is not a GameObject.
            return null;
        }
        return null;
    }

    /// <summary>
    /// Removes only the single child named cardfresh that FindChild returns, and the removal takes
    /// effect at the end of the frame.
    /// </summary>
    public void ClearCardFresh(Transform root)
    {
        Transform cardFresh = root.FindChild("cardfresh");
        if (cardFresh != null)
        {
            Destroy(cardFresh.gameObject);
        }
    }

    /// <summary>
    /// Must be called before OnCallNormalActivityItemListInside. Otherwise the earlier stored
    /// value, or null, is applied.
    /// </summary>
    public void SaveTempNormalActivityItemsProto(NormalActivityItemsProto info)
    {
        TempNormalActivityItemsProto = info;
    }
    /// <summary>
    /// Opens the activity panel with null info and bInit true, so ActiveUI.Init receives null. The
    /// coroutine below then applies the saved item data.
    /// </summary>
    public void OnCallNormalActivityItemListInside()
    {
        OnActiveUIShow(null, true);

        StartCoroutine(DoOnCallNormalActivityItemListInside());

        
    }
    IEnumerator DoOnCallNormalActivityItemListInside()
    {
        // activeUI is assigned once the previous panel has closed, which may take a while; the
        // stages then follow 0.2 s later, unless another screen has taken its place by then.
        while (activeUI == null)
        {
            yield return 0;
        }
        yield return new WaitForSeconds(0.2f);
        if (activeUI != null)
            activeUI.InitActivityItem(TempNormalActivityItemsProto);
    }
    
    /// <summary>
    /// True while a battle-scene panel exists and no balance panel does. During the fight and on
    /// the result screen it returns true; once DoBattleBalance opens the balance panel it returns
    /// false.
    /// </summary>
    public bool isInBattle()
    {
        if (battleSceneUI != null && battleBalanceUI == null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    
}
