/*
 * Shows a card transformation screen. Init takes a card instance id and fills the left side with
 * the card's current level, attack, life, skill and stars. It fills the right side with the same
 * values for the card's transform target, and lays out the required cards and items in the
 * material slots, recording which owned cards will be spent and whether every requirement is met.
 * OnStartZhuanBtnClick checks those results and sends the transform command. Start registers this
 * object as an observer of the main player, so a later Refresh plays the DoTransformEffect
 * coroutine chain, while isTransformPlaying and the initTime timestamp keep slot clicks from
 * reopening selection at the wrong moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardZhuanUI : CommonUI, IObserver
{
    /// <summary>
    /// Init hides this first and shows it again only when the given instance id resolves to a card.
    /// </summary>
    public UIButton m_ReturnBtn;

    /// <summary>
    /// Left-side values for the current card; DoTransformEffect empties them once the card icon is
    /// replaced.
    /// </summary>
    public UILabel LevelLabel;
    public UILabel AttackLabel;
    public UILabel LifeLabel;
    public UILabel SkillLabel;

    /// <summary>
    /// Caption labels, set from LangManager strings to the same text as their right-side
    /// counterparts.
    /// </summary>
    public UILabel StrLevelLabel;
    public UILabel StrAttackLabel;
    public UILabel StrLifeLabel;
    public UILabel StrSkillLabel;

    /// <summary>
    /// ShowCardStar adds one sprite to each of the first m_StarLevel entries, so the array needs at
    /// least that many.
    /// </summary>
    public GameObject[] StarSlots;
    /// <summary>
    /// Holds the current card's icon, named "CardIcon" by ShowCardIcon so DoTransformEffect can
    /// find and replace it.
    /// </summary>
    public GameObject CardSlot;
    /// <summary>
    /// Made to blink endlessly by Init when no card is selected.
    /// </summary>
    public GameObject SelectCardSprite;

    /// <summary>
    /// Right-side values for the transform target, computed at the current card's level and shown
    /// mostly in green.
    /// </summary>
    public UILabel LevelLabel1;
    public UILabel AttackLabel1;
    public UILabel LifeLabel1;
    public UILabel SkillLabel1;

    public UILabel StrLevelLabel1;
    public UILabel StrAttackLabel1;
    public UILabel StrLifeLabel1;
    public UILabel StrSkillLabel1;

    public GameObject[] StarSlots1;
    public GameObject CardSlot1;
    /// <summary>
    /// Index 0 shows the current card's transform level, index 1 the target's, and index 2 onward
    /// one per material card; two loops walk indexes 0 to 6, so seven entries are required.
    /// </summary>
    public GameObject[] TransformSlots;

    /// <summary>
    /// Source atlas for the star sprite placed in both star rows.
    /// </summary>
    public UIAtlas m_Atlas;

    /// <summary>
    /// Cards fill these from index 0 and items continue after them; DoTransformEffect touches the
    /// first five, each of which may have a "num" label child.
    /// </summary>
    public GameObject[] MatSlots;
    /// <summary>
    /// Supplies the plus sign, digit and max sprites drawn into TransformSlots.
    /// </summary>
    public UIAtlas m_MainPageAtlas; 
    /// <summary>
    /// Supplies the flash sprite shown over the target card after a successful transform.
    /// </summary>
    public UIAtlas CardLevelupAtlas; 
    /// <summary>
    /// Init presses entry 0 and releases entry 1, so at least two entries must be assigned.
    /// </summary>
    public List<ImageButtonController> m_BtnGroup = new List<ImageButtonController>(); 

    /// <summary>
    /// Stays -1 until Init runs; it is sent with the transform command and passed when opening the
    /// selection screen.
    /// </summary>
    private int m_InstID = -1;
    /// <summary>
    /// True from the start of DoTransformEffect until two seconds after the flash;
    /// OnMainCardSlotClick does nothing while it is set.
    /// </summary>
    private bool isTransformPlaying;
    /// <summary>
    /// Filled by ShowMaterial with the sid of each owned material card whose required count is met,
    /// then sent with the transform command.
    /// </summary>
    private List<int> m_CardMatList = new List<int>();
    private List<string> m_CardBundleNames = new List<string>();
    /// <summary>
    /// ShowMaterial sets this to false when any card or item requirement is short;
    /// OnStartZhuanBtnClick refuses to send while it is false.
    /// </summary>
    private bool bEnough = true;
    /// <summary>
    /// CurTimeMillisecond captured at the end of Init; click handlers ignore input until enough
    /// time has passed since then.
    /// </summary>
    private double initTime;


	// Use this for initialization
	void Start () {
        // Registering is what routes player notifications into Refresh; OnDestroy undoes it.
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        actor.Register(this);

        // Stretches the whole screen horizontally by WidthScale while keeping height and depth
        // unchanged.
        transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
        isTransformPlaying = false;
	}
	
	// Update is called once per frame
	void Update () {
	}

    public ObserverType GetType() 
    {
        return ObserverType.OT_CardTransform;
    }

    /// <summary>
    /// Both arguments are ignored, so every notification delivered to this observer plays the full
    /// transform animation.
    /// </summary>
    public void Refresh(IObservable obs, int id)
    {
        TransformSucced();
    }

    private void TransformSucced()
    {
        StartCoroutine(DoTransformEffect());
    }

    /// <summary>
    /// When the first LoadBundle returns nothing, it polls CheckBundleExist once per frame, so it
    /// never finishes if the bundle never appears.
    /// </summary>
    IEnumerator DoLoadTransformEffect(string bundleName)
    {
        BundleManager bMgr = Globals.Instance.BundleManager;
        Object bundle = bMgr.LoadBundle(bundleName);
        if (!bundle)
        {
            while(!bMgr.CheckBundleExist(bundleName))
            {
                yield return 0;
            }
        }

        yield return 0;
    }

    IEnumerator DoTransformEffect()
    {
        // Set before any yield so the main slot click is blocked for the whole sequence, about 2.5
        // seconds plus the card animation.
        isTransformPlaying = true;

        BundleManager bMgr = Globals.Instance.BundleManager;

        Object transformEffect = Resources.Load("UIEffect/TransformEffect1");
        Object transformMatEffect = Resources.Load("UIEffect/TransformEffect2");

        GameObject matEffectInstance = null;
        GameObject cardEffectInstance = null;

        // Only the first five material slots get an effect; matEffectInstance ends up holding just
        // the last one created.
        for (int i = 0; i < 5; i++)
        {
            Transform effObj = MatSlots[i].transform.Find("MatIcon");
            if (effObj)
            {
                // The 0.4 s delay keeps the icon visible under the new effect briefly before it
                // disappears.
                GameObject.DestroyObject(effObj.gameObject, 0.4f);
                matEffectInstance = GameObject.Instantiate(transformMatEffect) as GameObject;
                if (matEffectInstance != null)
                {
                    matEffectInstance.name = "Effect";
                    matEffectInstance.transform.parent = MatSlots[i].transform;
                    matEffectInstance.transform.localPosition = new Vector3(0, 0, -1);
                }
            }

            effObj = MatSlots[i].transform.Find("num");
            if (effObj)
            {
                UILabel numLabel = effObj.GetComponent<UILabel>();
                if (numLabel)
                {
                    // Emptying the count stops a stale have/need figure from showing over the
                    // effect.
                    numLabel.text = string.Empty;
                }
            }
        }

        // Removes the extra object that ShowCardIcon added through InstantiateCardFresh on this
        // slot.
        Globals.Instance.GUIListener.ClearCardFresh(CardSlot.transform);
        // Runs alongside this coroutine and clears material effects and transform-level sprites
        // 1.5 s from now, about one second after the card effect starts.
        StartCoroutine(DoDestroyMatEffect());

        // Gives the material effects half a second before the card icon itself is replaced.
        yield return new WaitForSeconds(0.5f);

        {
            Transform effObj = CardSlot.transform.Find("CardIcon");
            if (effObj)
            {
                // The old icon lingers 0.8 s while the effect, at z -3, plays in front of it at z
                // -2.
                GameObject.DestroyObject(effObj.gameObject, 0.8f);

                cardEffectInstance = GameObject.Instantiate(transformEffect) as GameObject;
                if (cardEffectInstance != null)
                {
                    cardEffectInstance.name = "Effect";
                    cardEffectInstance.transform.parent = CardSlot.transform;
                    cardEffectInstance.transform.localPosition = new Vector3(0, 0, -3);
                }
            }
        }

        LevelLabel.text = string.Empty;
        AttackLabel.text = string.Empty;
        LifeLabel.text = string.Empty;
        SkillLabel.text = string.Empty;

        // cardEffectInstance is only assigned when a CardIcon child was found and the effect loaded.
        UISpriteAnimation anim = null;
        if (cardEffectInstance != null)
        {
            anim = cardEffectInstance.GetComponent<UISpriteAnimation>();
        }
        // Waits frame by frame until the sprite animation stops; without an animation component
        // the wait is skipped entirely.
        if (anim != null)
        {
            while (true)
            {
                if (!anim.isPlaying)
                {
                    break;
                }

                yield return 0;
            }
        }

        {
            // The finished card effect is located by the name "Effect" given when it was created.
            Transform effObj = CardSlot.transform.Find("Effect");
            if (effObj)
            {
                GameObject.Destroy(effObj.gameObject);
            }
        }

        // ShowCardIcon grayed this target icon to 0.5; restoring white shows the transform has
        // taken effect.
        UISprite sp = CardSlot1.GetComponentInChildren<UISprite>();
        if (sp)
        {
            sp.color = new Color(1, 1, 1);

            // The flash sprite gets its own UIPanel child, offset 6 units down and at z -3 so it
            // sits in front of the icon.
            GameObject go = new GameObject("panel");
            go.transform.parent = CardSlot1.transform;
            go.transform.localPosition = new Vector3(0, -6, -3);
            go.AddComponent<UIPanel>();

            sp = NGUITools.AddSprite(go, CardLevelupAtlas, CardLevelupAtlas.spriteList[ConstValue.CardTransformEffect].name);
            if (sp != null)
            {
                sp.MakePixelPerfect();
                sp.transform.localPosition = new Vector3(0, 0, 0);

                StartCoroutine(DoSpriteFadeInAndOut(sp));
            }
        }

        transformEffect = null;
        transformMatEffect = null;

        yield return 0;
        // The extra two seconds keep clicks blocked well after the flash, which itself lasts only
        // about 0.37 s.
        yield return new WaitForSeconds(2.0f);

        isTransformPlaying = false;
    }

    /// <summary>
    /// For indexes 0 to 6, it removes the "Effect" child from the first five material slots, and
    /// the "add" and "number" sprites from every transform slot; sprites named "max" are left in
    /// place.
    /// </summary>
    IEnumerator DoDestroyMatEffect()
    {
        yield return new WaitForSeconds(1.5f);

        for (int i = 0; i < 7; i++)
        {
            Transform effObj = null;
            if (i < 5)
            {
                effObj = MatSlots[i].transform.Find("Effect");
                if (effObj)
                {
                    GameObject.Destroy(effObj.gameObject);
                }
            }

            effObj = TransformSlots[i].transform.Find("add");
            if (effObj)
            {
                GameObject.Destroy(effObj.gameObject);
            }

            effObj = TransformSlots[i].transform.Find("number");
            if (effObj)
            {
                GameObject.Destroy(effObj.gameObject);
            }
        }
    }

    /// <summary>
    /// Alpha rises at 6 per second, reaching 1 in about 0.17 s, then falls at 5 per second to 0 in
    /// about 0.2 s, after which the sprite's object is destroyed.
    /// </summary>
    IEnumerator DoSpriteFadeInAndOut(UISprite sp)
    {
        bool bFadeOut = false;
        float alpha = 0;

        while(true)
        {
            if (!bFadeOut)
            {
                alpha += Time.deltaTime * 6;
            }
            else
            {
                alpha -= Time.deltaTime * 5;
            }

            sp.alpha = alpha;

            if (!bFadeOut)
            {
                if (alpha >= 1.0f)
                {
                    bFadeOut = true;
                }
            }
            else
            {
                if (alpha <= 0.0f)
                {
                    break;
                }
            }
            
            yield return 0;
        }

        GameObject.Destroy(sp.gameObject);
    }

    /// <summary>
    /// Cycles alpha from 1 down to 0 and back at one unit per second, about a two-second cycle,
    /// with no exit from the loop.
    /// </summary>
    IEnumerator DoSpriteTwinkle(GameObject go)
    {
        UISprite sp = go.GetComponent<UISprite>();

        bool bFadeOut = true;
        float alpha = 1.0f;

        while (true)
        {
            if (bFadeOut)
            {
                alpha -= Time.deltaTime;
            }
            else
            {
                alpha += Time.deltaTime;
            }

            sp.alpha = alpha;

            if (!bFadeOut)
            {
                if (alpha >= 1.0f)
                {
                    bFadeOut = true;
                }
            }
            else
            {
                if (alpha <= 0.0f)
                {
                    bFadeOut = false;
                }
            }

            yield return 0;
        }
    }

    public void Init(int instID)
    {
        // Resets the tab buttons so the first one is shown as pressed.
        m_BtnGroup[0].isPressed = true;
        m_BtnGroup[1].isPressed = false;

        m_ReturnBtn.gameObject.SetActiveRecursively(false);

        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyCard cardProp = actor.m_property.m_CardPro;
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;

        StrLevelLabel.text = StrLevelLabel1.text = Globals.Instance.LangManager.GetString(150);
        StrAttackLabel.text = StrAttackLabel1.text = Globals.Instance.LangManager.GetString(88);
        StrLifeLabel.text = StrLifeLabel1.text = Globals.Instance.LangManager.GetString(87);
        StrSkillLabel.text = StrSkillLabel1.text = Globals.Instance.LangManager.GetString(1);

        // Stored before the lookup, so an id that resolves to no card is still kept and later
        // re-checked by the click handlers.
        m_InstID = instID;
        CardInfo cardInfo = cardProp.GetCard(instID);
        if (cardInfo != null)
        {
            m_ReturnBtn.gameObject.SetActiveRecursively(true);

            // Records the card's data id with DataAnalysisManager as the transform subject.
            Globals.Instance.DataAnalysisManager.CollectCardTransfromMain(cardInfo.id);

            CardData cardData = Globals.Instance.CardManager.GetCardData(cardInfo.id);

            if (cardData != null)
            {
                // Below max level the current level is red, since OnStartZhuanBtnClick rejects
                // cards not at max; level 30 of 40 gives "[ff0000]30[ffffff]/40".
                if (cardInfo.level < cardData.m_MaxLevel)
                {
                    LevelLabel.text = "[ff0000]" + cardInfo.level + "[ffffff]/" + cardData.m_MaxLevel;
                }
                else
                {
                    LevelLabel.text = cardInfo.level + "/" + cardData.m_MaxLevel;
                }
                // Stats grow linearly with level: base attack 100, factor 5 and level 40 give 100
                // + 5 * 40 = 300.
                AttackLabel.text = (cardData.m_BaseAttack + cardData.m_AttackFactor * cardInfo.level).ToString();
                LifeLabel.text = (cardData.m_BaseLife + cardData.m_LifeFactor * cardInfo.level).ToString();
                string skillName = cardData.m_ZhanName;
                SkillLabel.text = cardData.m_ZhanName;

                ShowCardStar(cardData.m_StarLevel, true);
                ShowCardIcon(cardData.m_CardIcon, CardSlot, false);

                ShowMaterial(cardInfo.id, cardData.m_NeedCards, cardData.m_NeedItems);
                // Transform slot 0 holds the current card's transform level; slot 1 is filled
                // below for the target.
                ShowTransformLevel(0, cardData.m_ZhuanVal);

                // cardData is reused for the target, but cardInfo.level still drives the numbers,
                // so the right side shows the target's stats at the current level.
                cardData = Globals.Instance.CardManager.GetCardData(cardData.m_ZhuanTargetID);

                if (cardData != null)
                {
                    LevelLabel1.text = cardInfo.level + "/[00ff00]" + cardData.m_MaxLevel;
                    AttackLabel1.text = "[00ff00]" + (cardData.m_BaseAttack + cardData.m_AttackFactor * cardInfo.level).ToString();
                    LifeLabel1.text = "[00ff00]" + (cardData.m_BaseLife + cardData.m_LifeFactor * cardInfo.level).ToString();
                    // The skill name is highlighted only when the target's skill differs from the
                    // current one.
                    if (!cardData.m_ZhanName.Equals(skillName))
                    {
                        SkillLabel1.text = "[00ff00]" + cardData.m_ZhanName;
                    }
                    else
                    {
                        SkillLabel1.text = cardData.m_ZhanName;
                    }

                    ShowCardStar(cardData.m_StarLevel, false);
                    // The target icon starts grayed; DoTransformEffect restores its color after
                    // success.
                    ShowCardIcon(cardData.m_CardIcon, CardSlot1, true);
                    ShowTransformLevel(1, cardData.m_ZhuanVal);
                }
            }

            // Begins two seconds later and fades every sprite in all seven transform slots
            // together, forever.
            StartCoroutine(DoTransformLevelTwinkle());
        }
        else
        {
            StartCoroutine(DoSpriteTwinkle(SelectCardSprite));
        }

        // Taken last, so the two-second gate on the main slot and the one-second gate on the
        // treasure button count from the end of setup.
        initTime = mainProp.CurTimeMillisecond;
    }

    /// <summary>
    /// Fills only the right side, for the card in the sandbox leader slot. It does not set
    /// m_InstID, initTime, materials or transform levels, and the target icon is not grayed.
    /// </summary>
    public void InitDataByNewGuide()
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyCard cardProp = actor.m_property.m_CardPro;
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;

        StrLevelLabel.text = StrLevelLabel1.text = Globals.Instance.LangManager.GetString(150);
        StrAttackLabel.text = StrAttackLabel1.text = Globals.Instance.LangManager.GetString(88);
        StrLifeLabel.text = StrLifeLabel1.text = Globals.Instance.LangManager.GetString(87);
        StrSkillLabel.text = StrSkillLabel1.text = Globals.Instance.LangManager.GetString(1);

        // leader is an index into slots, and the slot's value is cast to int and used as the card
        // instance id.
        int leader = mainProp.m_SandboxInfo.leader;
        CardInfo cardInfo = cardProp.GetCard((int)mainProp.m_SandboxInfo.slots[leader]);

        if (cardInfo != null)
        {
            CardData cardData = Globals.Instance.CardManager.GetCardData(cardInfo.id);

            if (cardData != null)
            {
                string skillName = cardData.m_ZhanName;

                cardData = Globals.Instance.CardManager.GetCardData(cardData.m_ZhuanTargetID);

                if (cardData != null)
                {
                    LevelLabel1.text = cardInfo.level + "/[00ff00]" + cardData.m_MaxLevel;
                    AttackLabel1.text = "[00ff00]" + (cardData.m_BaseAttack + cardData.m_AttackFactor * cardInfo.level).ToString();
                    LifeLabel1.text = "[00ff00]" + (cardData.m_BaseLife + cardData.m_LifeFactor * cardInfo.level).ToString();
                    if (!cardData.m_ZhanName.Equals(skillName))
                    {
                        SkillLabel1.text = "[00ff00]" + cardData.m_ZhanName;
                    }
                    else
                    {
                        SkillLabel1.text = cardData.m_ZhanName;
                    }

                    ShowCardStar(cardData.m_StarLevel, false);
                    ShowCardIcon(cardData.m_CardIcon, CardSlot1, false);
                }
            }
        }
    }

    void ClearTransformSlot(int slot)
    {
        // Destroy is deferred to the end of the frame, so the child count and GetChild indexes
        // stay valid throughout this loop.
        int childCount = TransformSlots[slot].transform.GetChildCount();
        for(int i = 0; i < childCount; ++i)
        {
            Transform child = TransformSlots[slot].transform.GetChild(i);
            GameObject.Destroy(child.gameObject);
        }
    }

    IEnumerator DoShowTransformLevel(int slot, int zhuanVal)
    {
        // After 0.1 s the children removed by ClearTransformSlot are already gone before new
        // sprites are added.
        yield return new WaitForSeconds(0.1f);

        // A transform level of 0 shows nothing; values outside 1 to 5 leave index at 0.
        if (zhuanVal == 0)
        {
            yield break;
        }

        int index = 0;
        switch (zhuanVal)
        {
            case 1:
                index = ConstValue.MAINPAGETRANSFORM_ONE;
                break;
            case 2:
                index = ConstValue.MAINPAGETRANSFORM_TWO;
                break;
            case 3:
                index = ConstValue.MAINPAGETRANSFORM_THREE; 
                break;
            case 4:
                index = ConstValue.MAINPAGETRANSFORM_FOUR;
                break;
            case 5:
                index = ConstValue.MAINPAGETRANSFORM_MAX;
                break;
        }

        // Level 5 draws one "max" sprite; levels 1 to 4 draw an "add" sprite at x 0 plus a digit
        // sprite at x 20, e.g. 3 gives add plus MAINPAGETRANSFORM_THREE.
        if (zhuanVal == 5)
        {
            UISprite sp = NGUITools.AddSprite(TransformSlots[slot], m_MainPageAtlas, m_MainPageAtlas.spriteList[index].name);
            if (sp)
            {
                sp.name = "max";
                sp.MakePixelPerfect();
                sp.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            UISprite sp = NGUITools.AddSprite(TransformSlots[slot], m_MainPageAtlas, m_MainPageAtlas.spriteList[ConstValue.MAINPAGETRANSFORM_ADD].name);
            if (sp)
            {
                sp.name = "add";
                sp.MakePixelPerfect();
                sp.transform.localPosition = new Vector3(0, 0, 0);
            }

            sp = NGUITools.AddSprite(TransformSlots[slot], m_MainPageAtlas, m_MainPageAtlas.spriteList[index].name);
            if (sp)
            {
                sp.name = "number";
                sp.MakePixelPerfect();
                sp.transform.localPosition = new Vector3(20, 0, 0);
            }
        }
    }

    /// <summary>
    /// Clears first so repeated calls for the same slot do not stack sprites.
    /// </summary>
    void ShowTransformLevel(int slot, int zhuanVal)
    {
        ClearTransformSlot(slot);
        StartCoroutine(DoShowTransformLevel(slot, zhuanVal));
    }

    IEnumerator DoTransformLevelTwinkle()
    {
        // The two-second delay lets the sprites from the delayed DoShowTransformLevel calls exist
        // before fading starts.
        yield return new WaitForSeconds(2.0f);
        float alpha = 1.0f;
        bool bFadeOut = true;
        while(true)
        {
            if (bFadeOut)
            {
                alpha -= Time.deltaTime;
            }
            else
            {
                alpha += Time.deltaTime;
            }

            // Children are re-read every frame, so sprites added or removed later are picked up
            // automatically.
            for (int j = 0; j < 7; j++)
            {
                int childCount = TransformSlots[j].transform.GetChildCount();
                for (int i = 0; i < childCount; i++)
                {
                    UISprite sp = TransformSlots[j].transform.GetChild(i).GetComponent<UISprite>();
                    if (sp)
                    {
                        sp.alpha = alpha;
                    }
                }
            }

            if (!bFadeOut)
            {
                if (alpha >= 1.0f)
                {
                    bFadeOut = true;
                    // Holds at full visibility for half a second at the top of each cycle.
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                if (alpha <= 0.0f)
                {
                    bFadeOut = false;
                }
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Material cards fill slots from index 0 and items continue after them; i advances only for
    /// entries whose data is found.
    /// </summary>
    void ShowMaterial(int cardID, Dictionary<int, int> cards, Dictionary<int, int> items)
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;
        PlayerPropertyCard cardProp = actor.m_property.m_CardPro;

        // Clears the analytics material list before this call collects the new card and item ids.
        Globals.Instance.DataAnalysisManager.ClearCardTransfromMaterialList();

        int i = 0;
        if (cards.Count > 0)
        {
            foreach (KeyValuePair<int, int> pairData in cards)
            {
                CardData itemData = Globals.Instance.CardManager.GetCardData(pairData.Key);
                if (itemData != null)
                {
                    GameObject icon = Globals.Instance.IconManager.GetHeadIcon(itemData.m_CardIcon);
                    if (icon)
                    {
                        icon.name = "MatIcon";
                        icon.transform.parent = MatSlots[i].transform;
                        icon.transform.localPosition = new Vector3(0, 0, -0.5f);
                    }

                    Globals.Instance.DataAnalysisManager.CollectCardTransfromMaterial(pairData.Key);
                    
                    int sid = 0;
                    int curNum = cardProp.GetCardNum(pairData.Key, m_InstID, out sid);
                    // When the required card has the same id as the card being transformed, one
                    // copy is subtracted so the card does not count toward its own cost; owning 3
                    // with 2 needed leaves 2, which is enough.
                    if (pairData.Key == cardID)
                    {
                        curNum -= 1;
                    }

                    Transform numChild = MatSlots[i].transform.Find("num");
                    if (numChild)
                    {
                        UILabel label = numChild.GetComponent<UILabel>();
                        if (label != null)
                        {
                            if (curNum > 0)
                            {
                                if (curNum < pairData.Value)
                                {
                                    label.text = "[ff0000]0/" + pairData.Value;
                                    bEnough = false;
                                }
                                else
                                {
                                    label.text = curNum + "/" + pairData.Value;
                                    // Only one sid is recorded per requirement entry, whatever its
                                    // required count.
                                    m_CardMatList.Add(sid);
                                }
                            }
                            else
                            {
                                bEnough = false;
                                label.text = "[ff0000]0/" + pairData.Value;
                            }
                        }
                    }
                    // Each material card shows its own transform level in TransformSlots[i + 2];
                    // items get none.
                    ShowTransformLevel(i + 2, itemData.m_ZhuanVal);
                    i++;
                }
            }
        }

        if (items.Count > 0)
        {
            foreach (KeyValuePair<int, int> pairData in items)
            {
                Globals.Instance.DataAnalysisManager.CollectCardTransfromItem(pairData.Key);

                ItemData itemData = Globals.Instance.ItemManager.GetItemData(pairData.Key);
                if (itemData != null)
                {
                    GameObject icon = Globals.Instance.IconManager.GetHeadIcon(itemData.m_ItemIcon);
                    if (icon)
                    {
                        icon.name = "MatIcon";
                        icon.transform.parent = MatSlots[i].transform;
                        icon.transform.localPosition = new Vector3(0, 0, -0.5f);
                    }

                    int itemNum = mainProp.GetItemNum(pairData.Key);

                    Transform numChild = MatSlots[i].transform.Find("num");
                    if (numChild)
                    {
                        UILabel label = numChild.GetComponent<UILabel>();
                        if (label != null)
                        {
                            if (itemNum > 0)
                            {
                                if (itemNum < pairData.Value)
                                {
                                    // A short item count shows what is held, e.g. holding 2 of 5
                                    // gives "[ff0000]2/5".
                                    label.text = "[ff0000]" + itemNum + "/" + pairData.Value;
                                    bEnough = false;
                                }
                                else
                                {
                                    label.text = itemNum + "/" + pairData.Value;
                                }
                            }
                            else
                            {
                                label.text = "[ff0000]0/" + pairData.Value;
                                bEnough = false;
                            }
                        }
                    }
                    i++;
                }
            }
        }
    }

    void ShowCardIcon(string icon, GameObject parent, bool bGray)
    {
        string folder = "Common/CardIcon/";
        // The prefab path is "Common/CardIcon/" plus the icon name, and it is placed at z -2 under
        // parent.
        GameObject go = GameObject.Instantiate(Resources.Load(folder + icon)) as GameObject;
        if (go != null)
        {
            go.name = "CardIcon";
            go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(0, 0, -2);

            // Adds a second object at the same position; for CardSlot it is removed again by
            // ClearCardFresh in DoTransformEffect.
            Globals.Instance.GUIListener.InstantiateCardFresh(icon, parent.transform, new Vector3(0, 0, -2), new Vector3(1, 1, 1));

            if (bGray)
            {
                UISprite sp = go.GetComponentInChildren<UISprite>();
                if (sp)
                {
                    // Half-brightness marks the target as not yet obtained.
                    sp.color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
        }
    }

    void ShowCardStar(int starLvl, bool bLeft)
    {
        // The star count comes straight from card data and indexes the chosen slot array directly.
        for (int i = 0; i < starLvl; ++i)
        {
            if (bLeft)
            {
                UISprite sp = NGUITools.AddSprite(StarSlots[i], m_Atlas, m_Atlas.spriteList[ConstValue.StarFlag].name);
                if (sp)
                {
                    sp.MakePixelPerfect();
                }
            }
            else
            {
                UISprite sp = NGUITools.AddSprite(StarSlots1[i], m_Atlas, m_Atlas.spriteList[ConstValue.StarFlag].name);
                if (sp)
                {
                    sp.MakePixelPerfect();
                }
            }
        }
    }

    public void OnMainCardSlotClick()
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;
        // Clicks within two seconds of Init are ignored, and none are accepted while the transform
        // effect plays.
        if ((mainProp.CurTimeMillisecond - initTime) < 2000)
        {
            return;
        }

        if (!isTransformPlaying)
        {
            // Opens card selection in CardZhuan mode with the current instance id.
            Globals.Instance.GUIListener.OnSelectCardLevelupUIShow(-1, m_InstID, SelectCardLevelupUI.SelectCardFromType.CardZhuan, false);
        }    
    }
    
    public void OnReturnBtnClick()
    {
        // When this screen was reached from level-up, return goes back to level-up selection and
        // clears the flag so the next return uses transform selection.
        if (Globals.Instance.GUIListener.isFromLevelup2Transfrom)
        {
            Globals.Instance.GUIListener.OnSelectCardLevelupUIShow(-1, m_InstID, SelectCardLevelupUI.SelectCardFromType.CardLevelup, false);
            Globals.Instance.GUIListener.isFromLevelup2Transfrom = false;
        }
        else
        {
            Globals.Instance.GUIListener.OnSelectCardLevelupUIShow(-1, m_InstID, SelectCardLevelupUI.SelectCardFromType.CardZhuan, false);
        }
    }

    /// <summary>
    /// Checks run in order: card selected, card at max level, materials enough, each material sid
    /// not in a build or the sandbox, leadership not full. The first failure shows its tip and
    /// stops; a missing CardData skips the max-level check.
    /// </summary>
    public void OnStartZhuanBtnClick()
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;
        PlayerPropertyCard cardProp = actor.m_property.m_CardPro;
        PlayerPropertyBeachHead beachHeadProp = actor.m_property.m_BeachHeadPro;

        CardInfo cardInfo = cardProp.GetCard(m_InstID);
        if (cardInfo == null)
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.WarningSelectTransCard, null);
            return;
        }

        CardData cardData = Globals.Instance.CardManager.GetCardData(cardInfo.id);
        if (cardData != null && cardInfo.level < cardData.m_MaxLevel)
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardNotToMaxLevel, null);
            return;
        }

        if (m_InstID != -1)
        {
            if (bEnough)
            {
                foreach (int sid in m_CardMatList)
                {
                    if (beachHeadProp.HasCardInBuild(sid))
                    {
                        Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardInBeachHead, null);
                        return;
                    }
                    else if (mainProp.HasCard(sid))
                    {
                        Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardInSandbox, null);
                        return;
                    }
                }

                if (mainProp.IsLeaderShipFull())
                {
                    Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.MaxLeaderShip, null);
                    return;
                }

                // Success is reported back through Refresh, which plays DoTransformEffect.
                NetSender.Instance.SendCardTransformCmd(m_InstID, m_CardMatList);
            }
            else
            {
                Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.CardTransformMaterialNotEnough, null);
            }
        }
    }

    public void OnDestroy()
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        // Matches the Register call in Start.
        actor.Unregister(this);
    }

    public override void OnClose()
    {
        // Invokes the close callback with true, as the base class does.
        if (m_OnCommonUIClose != null)
        {
            m_OnCommonUIClose(true);
        }
    }

    public void OnTransBtnClick()
    {
    }
    public void OnTreasureBtnClick()
    {
        Actor actor = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain mainProp = actor.m_property.m_mainPro;
        // Ignores clicks within one second of Init before calling OnItemUIShow.
        if ((mainProp.CurTimeMillisecond - initTime) < 1000)
        {
            return;
        }

        Globals.Instance.GUIListener.OnItemUIShow();
    }
}
