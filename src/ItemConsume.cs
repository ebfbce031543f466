/*
 * Runs one purchase row in a shop list. SetData fills the row's labels, stores an id and a state,
 * and dims or restores the clickable background to match that state. OnClick starts a payment for
 * m_PriceID, and of the payment routines only YiJieSDKPay is reached from it. Each payment routine
 * maps an integer id to a goods key, reads the goods entry from a lookup sheet on that SDK's
 * singleton manager, and hands it to that manager's pay call. Start turns m_PayBtn off and clears
 * m_IsEnable; Init and SetData set the flag again later, so the order of calls decides its final
 * value.
 */
using UnityEngine;

public class ItemConsume : MonoBehaviour
{
    public UILabel    NameLabel;
    public UILabel    DescLabel;
    public UILabel    DescLabel1;
    public UIImageButton Background;
    public UIButton   m_PayBtn;

    public UIAtlas    m_Atlas;
    /// <summary>
    /// Written by Start, by Init and by EnableBackground, which SetData calls.
    /// </summary>
    private bool      m_IsEnable;	
    /// <summary>
    /// Stays -1 until SetData stores the caller's id.
    /// </summary>
    private int       m_AddValueID = -1;
    /// <summary>
    /// Stays -1 until SetData runs. A value of 1 means the row is drawn dimmed and its collider is
    /// off.
    /// </summary>
    private int       m_State = -1;
    /// <summary>
    /// Refilled from the saved "UserName" preference on each MMPay call, so a name saved since the
    /// last call is picked up.
    /// </summary>
    private string    ExData;
	/// <summary>
	/// Holds the order string that YDJD_Pay builds from the main player's id and then passes to
	/// Billing.
	/// </summary>
	private string exData4YDJD;
	
	/// <summary>
	/// The id that OnClick passes to YiJieSDKPay; it can be set in the inspector. The default of 1
	/// selects the "gold60" entry.
	/// </summary>
	public int        m_PriceID = 1; 
    private string kProductID="com.galredex.shanghai.KDTY.0";

    /// <summary>
    /// Logged and then passed unchanged as the last argument of every LJSDK pay call.
    /// </summary>
    private string callBackURL = string.Empty;

    // Use this for initialization
    void Start ()
    {
        // The button may be left unassigned in the inspector, and SetBtnEnable reads its colors
        // without a null check.
        if (m_PayBtn != null)
        {
            SetBtnEnable(m_PayBtn, false);
        }	
        m_IsEnable = false;
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// Puts language string 163 into DescLabel and sets the flag. The collider is left alone, and a
    /// later SetData overwrites DescLabel.
    /// </summary>
    public void Init()
    {
        if(DescLabel != null)
        {
            DescLabel.text = Globals.Instance.LangManager.GetString(163);
        }
        m_IsEnable = true;
    }

    /// <summary>
    /// All three labels and Background must be assigned, because none of them is null-checked here.
    /// A state of 1 dims the row; any other value, including -1, enables it.
    /// </summary>
    public void SetData(string name, string desc, string desc1, int id, int state)
    {
        NameLabel.text = name;
        DescLabel.text = desc;
        DescLabel1.text = desc1;
        m_AddValueID = id;
        m_State = state;
        if(state == 1)
        {
          	EnableBackground(false);
        }
        else 
        {
             EnableBackground(true);
        }
    }

    /// <summary>
    /// Both branches run the same steps and differ only in the collider flag and the tint. Enabled
    /// gives full white; disabled gives 0.5 grey at full alpha. Transform.Find looks for a direct
    /// child named "Background", and if that child is missing the tint step is skipped.
    /// </summary>
    public void EnableBackground(bool bEnable)
    {
        m_IsEnable = bEnable;
        if(bEnable)
        {
            // NGUI delivers clicks through colliders, so with this collider off the background
            // stops receiving them.
            BoxCollider col = Background.GetComponent<BoxCollider>();
            if(col)
            {
                col.enabled = true;
            }
        	Transform item = Background.transform.Find("Background");
            if(item)
            {
                UISprite sprite = item.GetComponent<UISprite>();
                sprite.color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else 
        {
            BoxCollider col = Background.GetComponent<BoxCollider>();
            if(col)
            {
                col.enabled = false;
            }
        	Transform item = Background.transform.Find("Background");
            if(item)
            {
                UISprite sprite = item.GetComponent<UISprite>();
                sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
        }
    }
	
	/// <summary>
	/// Ids 1 to 7 each pass a fixed first argument and the same second argument to
	/// LeGamePaySdk.pay. Any other id only logs.
	/// </summary>
	public  void  CallPay(int id)
	{
		 Debug.Log ("1111111111111:"+id);
		switch(id)
		{
				case 1:
				LeGamePaySdk.pay(6,"text");
				break;
				case 2:
				LeGamePaySdk.pay(30,"text");
				break;
				case 3:
				Debug.Log ("4");
				LeGamePaySdk.pay(68,"text");
				break;
				case 4:
				Debug.Log ("5");
				LeGamePaySdk.pay(153,"text");
				break;
				case 5:
				Debug.Log ("6");
				LeGamePaySdk.pay(278,"text");
				break;
				case 6:
				Debug.Log ("7");
				LeGamePaySdk.pay(388,"text");
				break;
				case 7:
                Debug.Log("1");
             	LeGamePaySdk.pay(648,"text");
				break;
		}

	}

    /// <summary>
    /// Ids 0 to 9 pick a key in GoodsSheet, and that entry's ToString result becomes the paycode;
    /// for example, id 3 reads "gold778". Any other id leaves paycode null, and Billing receives
    /// that null.
    /// </summary>
    void MMPay(int id)
    {
        string paycode = null;
        ExData = PlayerPrefs.GetString("UserName", string.Empty);
        switch (id)
        {
            case 0:
                paycode = YDMM.Instance.GoodsSheet["gold5"].ToString();
                break;
            case 1:
                paycode = YDMM.Instance.GoodsSheet["gold60"].ToString();
                break;
            case 2:
                paycode = YDMM.Instance.GoodsSheet["gold330"].ToString();
                break;
            case 3:
                paycode = YDMM.Instance.GoodsSheet["gold778"].ToString();
                break;
            case 4:
                paycode = YDMM.Instance.GoodsSheet["gold1778"].ToString();
                break;
            case 5:
                paycode = YDMM.Instance.GoodsSheet["gold3388"].ToString();
                break;
            case 6:
                paycode = YDMM.Instance.GoodsSheet["gold4888"].ToString();
                break;
            case 7:
                paycode = YDMM.Instance.GoodsSheet["gold84888"].ToString();
                break;
            case 8:
                paycode = YDMM.Instance.GoodsSheet["gold20000"].ToString();
                break;
            case 9:
                paycode = YDMM.Instance.GoodsSheet["gold1200"].ToString();
                break;
        }

        Debug.Log(string.Format("ID: {0}, paycode:{1} ", id, paycode));
        YDMM.Instance.Billing(paycode, 1, ExData);
    }

    /// <summary>
    /// Ids 1 to 7 each send a fixed amount and product label, with a quantity of 1, the saved user
    /// name and callBackURL. Other ids send nothing after the logs.
    /// </summary>
    void LJ_Pay(int id)
    {
        string usernameData = PlayerPrefs.GetString("UserName", string.Empty);
        Debug.Log("LJSDK usernameData:" + usernameData);
        Debug.Log("LJSDK callbakcURL:" + callBackURL);
        switch (id)
        {
            case 1:
                LJSDK.Instance.pay(100, "黄金60X2", 1, usernameData, callBackURL);
                break;
            case 2:
                LJSDK.Instance.pay(200, "黄金330X2", 1, usernameData, callBackURL);
                break;
            case 3:
                LJSDK.Instance.pay(300, "黄金778X2", 1, usernameData, callBackURL);
                break;
            case 4:
                LJSDK.Instance.pay(500, "黄金1778X2", 1, usernameData, callBackURL);
                break;
            case 5:
                LJSDK.Instance.pay(600, "黄金3388X2", 1, usernameData, callBackURL);
                break;
            case 6:
                LJSDK.Instance.pay(800, "黄金4488X2", 1, usernameData, callBackURL);
                break;
            case 7:
                LJSDK.Instance.pay(1000, "黄金8488X2", 1, usernameData, callBackURL);
                break;
        }
    }

	//////////////////////////YDJD支付部分///////////////////////////////////////
    void YDJD_Pay(int id)
    {
        // Uses the same 0-to-9 id table as MMPay, but reads the sheet on CmBillingManager. An id
        // outside that range leaves op_id null when Billing is called.
        string op_id = null;
		
		// Needs the main player to be loaded. The player's id with "|" appended goes through
		// AutoFill16BitData, and the result is stored in a field so the log and Billing use the
		// same value.
		string player_id = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_id.ToString();
		string cur_time = Worlds.Instance.AutoFill16BitData(player_id+"|");
		exData4YDJD = cur_time;
        switch (id)
        {
            case 0:
                op_id = CmBillingManager.Instance.GoodsSheet["gold5"].ToString();
                break;
            case 1:
                op_id = CmBillingManager.Instance.GoodsSheet["gold60"].ToString();
                break;
            case 2:
                op_id = CmBillingManager.Instance.GoodsSheet["gold330"].ToString();
                break;
            case 3:
                op_id = CmBillingManager.Instance.GoodsSheet["gold778"].ToString();
                break;
            case 4:
                op_id = CmBillingManager.Instance.GoodsSheet["gold1778"].ToString();
                break;
            case 5:
                op_id = CmBillingManager.Instance.GoodsSheet["gold3388"].ToString();
                break;
            case 6:
                op_id = CmBillingManager.Instance.GoodsSheet["gold4888"].ToString();
                break;
            case 7:
                op_id = CmBillingManager.Instance.GoodsSheet["gold8488"].ToString();
                break;
            case 8:
                op_id = CmBillingManager.Instance.GoodsSheet["gold20000"].ToString();
                break;
            case 9:
                op_id = CmBillingManager.Instance.GoodsSheet["gold1200"].ToString();
                break;
        }

        Debug.Log(string.Format("ID: {0}, paycode:{1},OrderNum:{2}", id, op_id,exData4YDJD));
        CmBillingManager.Instance.Billing(op_id,exData4YDJD);
    }

    /// <summary>
    /// Ids 1 to 7 read the name and price under the same key from two sheets; for other ids both
    /// stay null. The third argument is the id as text, so id 3 becomes "3". The player id comes
    /// from GotMyPlayerID.
    /// </summary>
    void QiHooPay(int id)
    {
        string GoodName = null;
        string Price = null;
        switch (id)
        {
            case 1:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold60"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold60"].ToString();
                break;
            case 2:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold330"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold330"].ToString();
                break;
            case 3:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold778"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold778"].ToString();
                break;
            case 4:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold1778"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold1778"].ToString();
                break;
            case 5:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold3388"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold3388"].ToString();
                break;
            case 6:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold4888"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold4888"].ToString();
                break;
            case 7:
                GoodName = QiHooSDKManager.Instance.GoodsSheet_Name["gold8488"].ToString();
                Price = QiHooSDKManager.Instance.GoodsSheet_Price["gold8488"].ToString();
                break;
        }

        Debug.LogError(string.Format("name : {0}, price : {1}", GoodName, Price)); 
        Debug.LogError("player id : " + QiHooSDKManager.Instance.QiHooUserID);
        QiHooSDKManager.Instance.QiHooSDKPay(Price, GoodName, string.Empty + id, GotMyPlayerID());
    }

    /// <summary>
    /// Ids 1 to 7 read the name and count for one key, while the price argument is always the
    /// parsed constant 1. For any other id num stays null, and int.Parse throws
    /// ArgumentNullException before SDKPay runs. A sheet value that is not an integer throws
    /// FormatException there.
    /// </summary>
    void YiJieSDKPay(int id)
    {
        string GoodName = null;
        string price = "1";
        string num = null;
        switch (id)
        {
            case 1:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold60"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold60"].ToString();
                break;
            case 2:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold330"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold330"].ToString();
                break;
            case 3:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold778"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold778"].ToString();
                break;
            case 4:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold1778"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold1778"].ToString();
                break;
            case 5:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold3388"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold3388"].ToString();
                break;
            case 6:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold4888"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold4888"].ToString();
                break;
            case 7:
                GoodName = YJSDKManager.Instance.GoodsSheet_Name["gold8488"].ToString();
                num = YJSDKManager.Instance.GoodsSheet_Number["gold8488"].ToString();
                break;
        }

        Debug.LogError(string.Format("name : {0}, price : {1}", GoodName, price));
        YJSDKManager.Instance.SDKPay(GoodName, int.Parse(price), int.Parse(num));
    }

    /// <summary>
    /// NGUI sends OnClick to the object that holds the collider. This row always pays through
    /// YiJieSDKPay, using whatever m_PriceID holds.
    /// </summary>
    public void OnClick()
    {	 
            YiJieSDKPay(m_PriceID);
    }

    /// <summary>
    /// If GetMainPlayer returns null, the member access on the next line throws.
    /// </summary>
    private string GotMyPlayerID()
    {
        Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
        PlayerPropertyMain playerInfo = player.m_property.m_mainPro;
        return playerInfo.m_id.ToString();
    }

    /// <summary>
    /// Both colors are read before isEnabled changes. GetComponentsInChildren also includes sprites
    /// on the button's own object. Every sprite except one named "Background" is tinted, and that
    /// one keeps the color the button gives it.
    /// </summary>
    void SetBtnEnable(UIButton btn, bool bEnable)
    {
        Color normal = btn.defaultColor;
        Color disable = btn.disabledColor;
        UISprite[] sprites = btn.GetComponentsInChildren<UISprite>();
       
        btn.isEnabled = bEnable;

        foreach(UISprite sp in sprites)
        {
            if(sp.name != "Background")
            {
                if (bEnable)
                {
                    sp.color = normal;
                }
                else
                {
                    sp.color = disable;
                }
            }
        }
    }
}
