/*
 * Fills one card tile. It shows the name, level and stats scaled by level, a group flag and a head
 * icon that can be clicked and dragged. It also draws a row of stars and a transform-level badge,
 * which blinks when the level is above 0. InitData is the entry point. It adds sprites to the
 * slots rather than replacing the ones already there.
 */
using UnityEngine;
using System.Collections;

public class ItemJiangxinCard : MonoBehaviour
{
    public UILabel          NameLabel;
    public UILabel          LevelLabel;
    public UILabel          AttackLabel;
    public UILabel          LifeLabel;
    public GameObject       FlagSlot;
    public GameObject       IconSlot;
    public GameObject       TransformSlot;
    public GameObject[]     starSlots;
    public UIAtlas          m_Atlas;
    public UIAtlas          m_Atlas1;
    public UIAtlas          m_MainPageAtlas;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void InitData(CardData cd, int level)
    {
        NameLabel.text = cd.m_CardName;
        LevelLabel.text = level.ToString();
        // Base plus level times factor. For example, base 100 with factor 5 at level 10 shows 150.
        AttackLabel.text = (cd.m_BaseAttack + level * cd.m_AttackFactor).ToString();
        LifeLabel.text = (cd.m_BaseLife + level * cd.m_LifeFactor).ToString();
        int GroupID    = cd.m_GroupID;
        int FlagResID  = -1;

        // Groups 0 to 4 each select a flag sprite index. Any other group leaves -1, and the check
        // below then draws no flag.
        if(GroupID == 0)        //力量
        {
            FlagResID = ConstValue.SHUFLAG_ATLAS_INDEX;
        }
        else if(GroupID == 1)   //敏捷
        {
            FlagResID = ConstValue.WUFLAG_ATLAS_INDEX;
        }
        else if(GroupID == 2)   //智力
        {
            FlagResID = ConstValue.WEIFLAG_ATLAS_INDEX;
        }
        else if(GroupID == 3)   //游牧
        {
            FlagResID = ConstValue.QUNFLAG_ATLAS_INDEX;
        }
        else if (GroupID == 4)  //森林
        {
            FlagResID = ConstValue.HANFLAG_ATLAS_INDEX;
        }




        GameObject go = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
        if(go)
        {
            go.transform.parent        = IconSlot.transform;
            go.transform.localPosition = new Vector3(0f,0f,-0.5f);
            // Uses a local size of 1 by 1 by 2. The collider makes the icon receive input, and
            // UIDragPanelContents passes drags on it to the scroll panel.
            BoxCollider boxCollider = go.AddComponent<BoxCollider>();
            if(boxCollider)
            {
                boxCollider.size = new Vector3(1f, 1f, 2f);
            }
            go.AddComponent<UIDragPanelContents>();
            // CardHeadInfo carries this card's id and level on the icon object.
            CardHeadInfo cardHeadInfo = go.AddComponent<CardHeadInfo>();
            if(cardHeadInfo != null)
            {
                cardHeadInfo.m_HeadIcon = string.Empty;
            	cardHeadInfo.m_CardID = cd.m_CardID;
            	cardHeadInfo.m_Level = level;
            }
        }

        if(FlagResID != -1)
        {
            UISprite sprite = NGUITools.AddSprite(FlagSlot, m_Atlas1, m_Atlas1.spriteList[FlagResID].name);
            if(sprite)
            {
                sprite.MakePixelPerfect();
            }
        }

        // Works over 7 fixed slots, so starSlots needs at least 7 entries. For example, star 3 of
        // max 5 shows slots 0 to 4, puts stars in slots 0 to 2, and hides slots 5 and 6.
        int StarLevel = cd.m_StarLevel;
        int MaxStarLevel = cd.m_MaxStarLevel;
        for(int i = 0; i < 7; ++i)
        {
            if(i < MaxStarLevel)
            {
                starSlots[i].SetActiveRecursively(true);
                if(i < StarLevel)
                {
                    UISprite sprite = NGUITools.AddSprite(starSlots[i], m_Atlas, m_Atlas.spriteList[ConstValue.StarFlag].name);
                    if (sprite)
                    {
                        sprite.MakePixelPerfect();
                    }
                }
            }
            else 
            {
                starSlots[i].SetActiveRecursively(false);
            }
        }

        ShowTransformLevel(cd.m_ZhuanVal);
        if(cd.m_ZhuanVal > 0)
        {
            StartCoroutine(DoTransformLevelTwinkle());
        }

    }

    void ShowTransformLevel(int zhuanVal)
    {
        // A value of 0 draws nothing, and the blink is not started for it either. Values above 5
        // leave spriteID at 0.
        if(zhuanVal == 0)
        {
            return;
        }
        int spriteID = 0;
        switch(zhuanVal)
        {
            case 1:
                spriteID = ConstValue.MAINPAGETRANSFORM_ONE;
                break;
            case 2:
                spriteID = ConstValue.MAINPAGETRANSFORM_TWO;
                break;
            case 3:
                spriteID = ConstValue.MAINPAGETRANSFORM_THREE;
                break;
            case 4:
                spriteID = ConstValue.MAINPAGETRANSFORM_FOUR;
                break;
            case 5:
                spriteID = ConstValue.MAINPAGETRANSFORM_MAX;
                break;
        }

        // Level 5 draws a single sprite named "max". Levels 1 to 4 draw an "add" sprite at x 0 and
        // a "number" sprite at x 20.
        if (zhuanVal == 5) //满级
        {
            UISprite sprite = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[spriteID].name);
            if (sprite)
            {
				sprite.name = "max";
                sprite.MakePixelPerfect();
                sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
        }
        else
        {
            UISprite sprite = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[ConstValue.MAINPAGETRANSFORM_ADD].name);
            if (sprite)
            {
				sprite.name = "add";
                sprite.MakePixelPerfect();
                sprite.transform.localPosition = new Vector3(0f, 0f, 0f);
            }
            sprite = NGUITools.AddSprite(TransformSlot, m_MainPageAtlas, m_MainPageAtlas.spriteList[spriteID].name);
            if (sprite)
            {
				sprite.name = "number";
                sprite.MakePixelPerfect();
                sprite.transform.localPosition = new Vector3(20f, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Waits 2 seconds, then fades every sprite under TransformSlot from 1 to 0 in about a second.
    /// It then raises them back to 1 in about a second and pauses 0.5 seconds at full. The loop
    /// never ends on its own; Unity stops it when the object is deactivated or destroyed.
    /// </summary>
    IEnumerator DoTransformLevelTwinkle()
    {
        yield return new WaitForSeconds(2);
        float alpha = 1f;
        bool bFadeOut = true;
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

            int count = TransformSlot.transform.GetChildCount();
            for (int i = 0; i < count; i++)
            {
                UISprite sp = TransformSlot.transform.GetChild(i).GetComponent<UISprite>();
                if (sp)
                {
                    sp.alpha = alpha;
                }
            }

            if (!bFadeOut)
            {
                if (alpha >= 1f)
                {
                    bFadeOut = true;
                    yield return new WaitForSeconds(0.5f);
                }
            }
            else
            {
                if (alpha <= 0f)
                {
                    bFadeOut = false;
                }
            }

            yield return 0;
        }
    }
}
