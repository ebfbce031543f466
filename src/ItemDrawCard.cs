/*
 * Fills one card-pack row. SetData shows the pack's prices, scaled by a discount while one is
 * active. It places the pack icon in slot 0 and the bonus card icons in the later slots, then
 * starts DoTwinkle to fade between them. The pack data and discount are kept in fields, so each
 * button handler checks the player's funds at the price shown. After that check, the handler opens
 * a confirmation tip. The tip's confirm callback tells m_OnDrawCard and sends the draw command
 * with type 0 to 3: single silver, single gold, six silver, six gold.
 */
using UnityEngine;
using System.Collections;

public class ItemDrawCard : MonoBehaviour 
{
    public UILabel     NameLabel;
    public UILabel     DescLabel;
    public UILabel     CardLabel;
    public UILabel     ContCardLabel;
    public GameObject[] IconSlots;
    public UIAtlas     DrawCardBagAtlas;

    private CardBagData m_CardBagData;
    /// <summary>
    /// Stays 1.0 unless SetData finds an active discount. The button handlers multiply by it so
    /// they charge the price that is shown.
    /// </summary>
    private float       m_Discount = 1.0f;
    /// <summary>
    /// Loop condition of DoTwinkle's outer loop.
    /// </summary>
    private bool        m_bTwinkle;
    /// <summary>
    /// Receives the pack id and the draw type, 0 to 3, just before the draw command is sent.
    /// </summary>
    public  delegate void OnDrawCard(int id, int type);
    public OnDrawCard m_OnDrawCard;
	
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void SetData(CardBagData data, CardDrawActivityInfo actInfo)
    {
        LangManager langMgr = Globals.Instance.LangManager;
        Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain playerInfo = player.m_property.m_mainPro;

        NameLabel.text = data.m_Name;
        DescLabel.text = "[00ff00]" + data.m_Desc;

        string[] args = new string[1];
        float discount = 1.0f;
        // Both ends of the window are inclusive and compare against the player's
        // CurTimeMillisecond. Each step of discountID takes 0.1 off: id 0 gives 0.88 and id 1
        // gives 0.78.
        if(actInfo != null && actInfo.discountInfo != null && actInfo.discountInfo.startTime <= playerInfo.CurTimeMillisecond && actInfo.discountInfo.endTime >= playerInfo.CurTimeMillisecond)
        {
            //DisCountID从0开始
            discount = 0.88f - actInfo.discountInfo.discountID * 0.1f;
            //加打折标记
            UISprite sprite = NGUITools.AddSprite(gameObject, DrawCardBagAtlas, DrawCardBagAtlas.spriteList[ConstValue.DrawCardDiscount_88].name);
            if(sprite)
            {
                sprite.MakePixelPerfect();
                sprite.transform.localPosition = new Vector3(0f, 0f,-3f);
            }            
        }

        if (data.m_Silver > 0)
        {
            // The cast truncates. For example, 999 silver at 0.88 is 879.12 and shows as 879.
            // Silver wins over gold, and when both are 0 the label keeps its earlier text.
            args[0] = ((int)(data.m_Silver * discount)).ToString();
            CardLabel.text = "[fff900]" + langMgr.GetStringWithArgs(29, args);
        }
        else if (data.m_Gold > 0)
        {
            args[0] = ((int)(data.m_Gold * discount)).ToString();
            CardLabel.text = "[fff900]" + langMgr.GetStringWithArgs(31, args);
        }

        // Same rule for the six-draw prices, using their own language strings.
        if (data.m_SixContSilver > 0)
        {
            args[0] = ((int)(data.m_SixContSilver * discount)).ToString();
            ContCardLabel.text = "[fff900]" + langMgr.GetStringWithArgs(30, args);
        }
        else if (data.m_SixContGold > 0)
        {           
            args[0] = ((int)(data.m_SixContGold * discount)).ToString();
            ContCardLabel.text = "[fff900]" + langMgr.GetStringWithArgs(32, args);
        }

        // The pack icon goes into slot 0 as "card0" at 0.8 scale. DoTwinkle fades this slot.
        GameObject go = Globals.Instance.IconManager.GetCardBagIcon(data.m_Icon);
        if (go)
        {
            go.name = "card0";
            go.transform.parent = IconSlots[0].transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            UISprite sp = go.GetComponent<UISprite>();
            if(sp)
            {
                sp.transform.localScale = sp.transform.localScale * 0.8f;
            }
        }

        // Bonus card i goes into slot i + 1, so IconSlots needs one more entry than there are
        // cards. The time window is checked for each card.
        if(actInfo != null && actInfo.cardInfo != null)
        {
            string path = "Common/CardIcon/";
            int cardNum = actInfo.cardInfo.items.Count;
            for (int i = 0; i < cardNum; ++i)
            {
                CardDrawAddCardItemInfo actInfoSub = actInfo.cardInfo.items[i];
				if (actInfo.cardInfo.startTime <= playerInfo.CurTimeMillisecond && actInfo.cardInfo.endTime >= playerInfo.CurTimeMillisecond)
				{
	                CardData cd = Globals.Instance.CardManager.GetCardData(actInfoSub.cardID);
	                if(cd != null)
	                {
	                    GameObject cardIcon = (GameObject)GameObject.Instantiate(Resources.Load(path+cd.m_CardIcon));
	                    if (cardIcon != null)
	                    {
	                        cardIcon.name = "card" + i;
	                        cardIcon.transform.parent = IconSlots[i + 1].transform;
	                        cardIcon.transform.localPosition = new Vector3(0, 0, 0);
	                        cardIcon.transform.localScale = cardIcon.transform.localScale * 0.7f;
							Globals.Instance.GUIListener.InstantiateCardFresh(cd.m_CardIcon,IconSlots[i + 1].transform,Vector3.zero,new Vector3(0.7f,0.7f,1.0f));
	                        UISprite sp = null;
	                        // Type 0 also gets a rate marker, which starts invisible so that it
	                        // fades in along with its card.
	                        if(actInfoSub.type == 0)
	                        {
	                            sp = NGUITools.AddSprite(IconSlots[i + 1], DrawCardBagAtlas, DrawCardBagAtlas.spriteList[ConstValue.DrawCardRateDouble].name);
	                            if(sp)
	                            {
	                                sp.MakePixelPerfect();
	                                sp.transform.localPosition = new Vector3(0f, 0f,-1f);
	                                sp.alpha = 0f;
	                            }        
	                        }

	                        // The card sprite starts at alpha 0 so it stays hidden until DoTwinkle
	                        // reaches its slot.
	                        sp = cardIcon.GetComponentInChildren<UISprite>();
	                        if(sp)
	                        {
	                            sp.alpha = 0f;
	                        }

	                    }
	                }
				}
            }

            // The blink starts whenever the list has entries, even if the time window skipped
            // every card. DoTwinkle passes over empty slots.
            if(cardNum > 0)
            {
                m_bTwinkle = true;
                StartCoroutine(DoTwinkle());
            }
        }


        // Stored last, so the button handlers use the same data and multiplier that the labels
        // show.
        m_CardBagData = data;
        m_Discount = discount;
    }


    /// <summary>
    /// Endless loop while m_bTwinkle is true: the pack icon fades from 1 down to 0.4, then slots 1
    /// to 4 cross-fade in turn, each taking about one second to show and holding for two.
    /// </summary>
    IEnumerator DoTwinkle()
    {
        yield return new WaitForSeconds(1);
        float alpha = 1f;
        bool bFlag = true;
        int index = 0;
        while (m_bTwinkle)
        {
            while (true)
            {
                // On the first pass the pack fades at half speed, taking about 1.2 seconds to go
                // from 1 to 0.4, and then stops without a pause. Later passes enter with bFlag
                // false, so the pack fades back in at full speed instead.
                if (bFlag)
                {
                    alpha -= Time.deltaTime *0.5f;
                }
                else 
                {
                    alpha += Time.deltaTime;
                }

                int count = IconSlots[0].transform.GetChildCount();
                for (int i = 0; i < count; i++)
                {
                    UISprite sp = IconSlots[0].transform.GetChild(i).GetComponentInChildren<UISprite>();
                    if(sp)
                    {
                        sp.alpha = alpha; 
                    }
                }

                // While fading in, slot index fades out as 1 - alpha. If the filled slots run on
                // from 1, index is the last filled one.
                if(!bFlag)
                {
                    count = IconSlots[index].transform.GetChildCount();
                    for (int i = 0; i < count; i++)
                    {
                        UISprite sp = IconSlots[index].transform.GetChild(i).GetComponentInChildren<UISprite>();
                        if (sp)
                        {
                            sp.alpha = 1f-alpha;
                        }
                    }
                }
                
                if (!bFlag)
                {
                    if (alpha >= 1f)
                    {
                        bFlag = true;
                        // After a fade-in the pack holds for 2 seconds. Because bFlag is now true,
                        // control goes straight on to the card slots without dipping to 0.4 again.
                        yield return new WaitForSeconds(2);
                        break;
                    }
                }
                else
                {
                    if(alpha <= 0.4f)
                    {
                        break;
                    }
                }

               
                yield return 0;
            }

            // Each filled slot fades in over about one second while the slot before it fades out,
            // then holds for 2 seconds. For j = 1, the slot before is the pack. index counts only
            // the filled slots.
            index = 0;
            for (int j = 1; j <= 4; j++)
            {
                bFlag = true;
                alpha = 0f;
                int count = IconSlots[j].transform.GetChildCount();
                if(count <= 0)
                {
                    continue;
                }
                while (true)
                {
                    if (bFlag)
                    {
                        alpha += Time.deltaTime ;
                    }
                    else
                    {
                        alpha -= Time.deltaTime * 0.5f;
                    }

                    for (int i = 0; i < count; i++)
                    {
                        UISprite sp = IconSlots[j].transform.GetChild(i).GetComponentInChildren<UISprite>();
                        if (sp)
                        {
                            sp.alpha = alpha;
                        }
                    }

                    int prevCount = IconSlots[j-1].transform.GetChildCount();
                    for (int i = 0; i < prevCount; i++)
                    {
                        UISprite sp = IconSlots[j-1].transform.GetChild(i).GetComponentInChildren<UISprite>();
                        if (sp)
                        {
                            sp.alpha = 1f - alpha;
                        }
                    }

                    if(alpha >= 1f )
                    {
                        bFlag = false;
                        yield return new WaitForSeconds(2);
                        break;
                    }
                    yield return 0; 


                }

                index++;
	      
            }


        
            // Makes the next outer pass start the pack fading in from 0.
            bFlag = false;
            alpha = 0f;

            // yield return 0 waits one frame, so the loop never spins within a single frame.
            yield return 0;
        }
    }



    public void OnDrawCardBtnClick()
    {
        Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain playerInfo = player.m_property.m_mainPro;

        // Silver is checked first, at the price the row shows; a price the player cannot afford
        // only brings up a note.
        if (m_CardBagData.m_Silver > 0 && playerInfo.CheckSilver((int)(m_CardBagData.m_Silver * m_Discount)))
        {
            // The confirm callback on the shared tip UI is replaced on every click, so only the
            // most recent click's draw is sent. If silver is priced but fails its check, gold is
            // tried next when it is priced.
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.DrawCard);
            Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = delegate
            {
                if(m_OnDrawCard != null)
                {
                    m_OnDrawCard(m_CardBagData.m_ID, 0);
                }
                NetSender.Instance.SendDrawCardCmd(m_CardBagData.m_ID, 0);
            };//回调函数
        }
        else if (m_CardBagData.m_Gold > 0 && playerInfo.CheckGold((int)(m_CardBagData.m_Gold * m_Discount)))
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.DrawCard);
            Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = delegate
            {
                if(m_OnDrawCard != null)
                {
                    m_OnDrawCard(m_CardBagData.m_ID, 1);
                }
                NetSender.Instance.SendDrawCardCmd(m_CardBagData.m_ID, 1);
            };//回调函数
        }
    }

    /// <summary>
    /// Same pattern as the single draw, for the six-draw prices with types 2 (silver) and 3 (gold).
    /// </summary>
    public void OnDrawCardContBtnClick()
    {
        Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain playerInfo = player.m_property.m_mainPro;

        if (m_CardBagData.m_SixContSilver > 0 && playerInfo.CheckSilver((int)(m_CardBagData.m_SixContSilver * m_Discount)))
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.DrawCard);
            Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = delegate
            {
                if(m_OnDrawCard != null)
                {
                    m_OnDrawCard(m_CardBagData.m_ID, 2);
                }
                NetSender.Instance.SendDrawCardCmd(m_CardBagData.m_ID, 2);
            };//回调函数
        }
        else if (m_CardBagData.m_SixContGold > 0 && playerInfo.CheckGold((int)(m_CardBagData.m_SixContGold * m_Discount)))
        {
            Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.DrawCard);
            Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = delegate
            {
                if(m_OnDrawCard != null)
                {
                    m_OnDrawCard(m_CardBagData.m_ID, 3);
                }
                NetSender.Instance.SendDrawCardCmd(m_CardBagData.m_ID, 3);
            };//回调函数
        }

    }

}
