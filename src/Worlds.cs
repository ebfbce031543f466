/*
 * Checks user-entered text, such as a user name, against a word list whose matches count as
 * illegal, and against a few format rules: Chinese characters, a 16-byte limit and zero padding to
 * 16 bytes. Start splits the embedded list into words and publishes the component through the
 * static Instance, so checks made before Start see an empty list. ShowWindow_Cancel shows a given
 * message in a tip window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Worlds : MonoBehaviour 
{
	public static Worlds Instance;
	/// <summary>
	/// Entries are split at each single space or tab, so runs of tabs add empty entries to words.
	/// </summary>
	private string wordsText ="习近平 1夜情 K粉\t操 李源潮\tAV出售\t本拉登 操你妈 李克强 AV电影\t冰毒\t操你奶奶 攻击党政\tAV女 病毒营销\t干你娘 攻击共党\tAV女优\t催情药 他妈的 共匪\tA级\t盗窃\t我操 獨立臺灣 A片\t盗取\t日你妈 台独\ta片网 东突\tfuck 疆独 bt成人\t动乱\t操尼妈 新疆独立\tb好痒 動乱\t幹你娘 反共\tb穴\t毒品\t逼样 分裂国家 b痒\t發票\t草逼 反政府\tH电影 法lun功\t草你妈 反动\tH片\t法轮\t草你吗 反革命 H图\t法轮大法\t草死 反华\tH站\t法轮功 草他 反右题材 j巴\t法輪功 草她 反中游行 j吧\t仿54 荡妇 藏独\tsex 仿64 狗b 藏獨\tSF网站定做\t仿六四 狗操 西藏獨立 SM虐待\t仿五四 狗卵子 西藏流亡政府\tx伴侣 仿真假钞\t贱逼\tyindi\t仿真枪 贱比\tyinshui 高薪日结\t贱货\tyin部\t假币\t贱人\tyin道\t假钞\t你妈\tyin毛\t假钱\t靠\ty蒂\t买卖枪支\t傻B\ty户\t买枪\t傻逼\ty茎\t卖枪\t\t爱液\t枪支弹药\t\t爆乳\t窃听\t\t被人干 窃听器\t\t屄儿\t窃听器材\t\t屄裏\t售枪\t\t屄友\t双管立式猎枪\t\t逼好痒 双管猎枪\t\t逼毛\t小口径步枪\t\t逼穴\t证件办理\t\t逼痒\t自制枪\t\t博彩\t自制手枪\t\t彩票机 枪\t\t插爆\t海洛因\t\t插逼\t骰宝\t\t插的好舒服\tFaLunGong\t\t插肛\tFa Lun Gong\t\t插进来 FLG\t\t插进你下面\t\t\t插进穴\t\t\t插妹妹\t\t\t插弄\t\t\t插女\t\t\t插肉\t\t\t插入穴\t\t\t插穴\t\t\t潮吹\t\t\t成人\t\t\t激情\t\t\t赤裸\t\t\t抽插\t\t\t出售AV\t\t\t出售处男\t\t\t出售处女\t\t\t出售假币\t\t\t出售美女\t\t\t出售妹妹\t\t\t出售枪支\t\t\t出售手枪\t\t\t处男出售\t\t\t处女\t\t\t处女出售\t\t\t处女穴\t\t\t處女\t\t\t處女膜\t\t\t吹箫\t\t\t春宫图\t\t\t春宵\t\t\t春药\t\t\t肏屄\t\t\t肏干\t\t\t肏她\t\t\t肏妹妹\t\t\t肏妳\t\t\t肏娘\t\t\t肏破\t\t\t肏入\t\t\t肏死\t\t\t肏我\t\t\t肏穴\t\t\t肏这\t\t\t操逼\t\t\t操比\t\t\t操小逼\t\t\t操穴\t\t\t打飞机\t\t\t打炮\t\t\t等你插\t\t\t第一次破处\t\t\t点对点裸聊\t\t\t电车之狼\t\t\t电影色情\t\t\t赌博\t\t\t赌场\t\t\t赌城\t\t\t赌钱\t\t\t赌球\t\t\t赌骰子\t\t\t发浪\t\t\t发情\t\t\t发骚\t\t\t粉红小b\t\t\t粉红小逼\t\t\t丰满坚挺\t\t\t丰乳肥臀\t\t\t丰韵少妇\t\t\t风尘劫\t\t\t风骚\t\t\t风骚侍女\t\t\t肤白胸大\t\t\t肛插\t\t\t肛交\t\t\t肛恋\t\t\t高潮\t\t\t睪丸\t\t\t搞个处女\t\t\tjj\t\t\t合采开奖\t\t\t合彩\t\t\t合彩开奖\t\t\t和采开奖\t\t\t和彩开奖\t\t\t黃色小電影\t\t\t黄片\t\t\t黄色\t\t\t黄小说\t\t\t黄站\t\t\t鸡巴\t\t\t鸡吧\t\t\t雞八\t\t\t雞巴\t\t\t雞雞\t\t\t妓女\t\t\t奸淫\t\t\t茎精\t\t\t精液\t\t\t老虎机\t\t\t菊花洞\t\t\t菊花蕾\t\t\t菊花穴\t\t\t菊穴\t\t\t巨乳\t\t\t抠b\t\t\t抠逼\t\t\t口活\t\t\t口技\t\t\t口交\t\t\t狂插\t\t\t狂穴\t\t\t两乳之间\t\t\t淫乱\t\t\t露逼\t\t\t露穴\t\t\t卵蛋\t\t\t乱伦\t\t\t乱伦熟女\t\t\t乱淫\t\t\t亂倫\t\t\t伦理片\t\t\t轮奸\t\t\t裸聊\t\t\t裸陪\t\t\t裸体\t\t\t裸體\t\t\t裸照\t\t\t卖逼\t\t\t卖骚\t\t\t卖淫\t\t\t毛片\t\t\t美屄\t\t\t美女出售\t\t\t美女会所\t\t\t美女兼职\t\t\t美女裸体\t\t\t美女全套\t\t\t美女上门\t\t\t美女脱衣\t\t\t美少妇的哀羞\t\t\t美少女\t\t\t美穴\t\t\t妹的服务\t\t\t妹开苞\t\t\t妹妹出售\t\t\t妹妹的屄\t\t\t妹妹穴\t\t\t猛操\t\t\t猛插\t\t\t猛料\t\t\t蒙汗\t\t\t蒙汗药\t\t\t迷幻喷雾\t\t\t迷幻香烟\t\t\t迷昏药\t\t\t迷魂\t\t\t迷魂药\t\t\t迷奸\t\t\t迷奸药\t\t\t迷歼药\t\t\t迷情\t\t\t迷药\t\t\t秘部\t\t\t秘處\t\t\t秘唇\t\t\t秘肉\t\t\t密穴\t\t\t蜜唇\t\t\t蜜洞\t\t\t蜜壶\t\t\t蜜穴\t\t\t免费a片\t\t\t摸奶\t\t\t摸胸\t\t\t内射\t\t\t奶子\t\t\t公关\t\t\t嫩b\t\t\t嫩屄\t\t\t嫩逼\t\t\t嫩穴\t\t\t你敢上吗\t\t\t弄穴\t\t\t女孩上门\t\t\t女模招聘\t\t\t女人穴\t\t\t女上门\t\t\t女死囚\t\t\t女体\t\t\t女优\t\t\t虐恋\t\t\t欧美色图\t\t\t歐美bt\t\t\t牌九\t\t\t炮片\t\t\t炮图\t\t\t陪护私人\t\t\t陪裸\t\t\t喷潮\t\t\t喷尿\t\t\t喷雾型迷药\t\t\t屁穴\t\t\t屁眼\t\t\t嫖娼\t\t\t破处\t\t\t枪淫少妇\t\t\t强j\t\t\t强奸\t\t\t强姦\t\t\t亲蛋蛋\t\t\t亲吻蛋蛋\t\t\t情色\t\t\t情色网\t\t\t情欲\t\t\t全套美女\t\t\t群奸\t\t\t群交\t\t\t人妻小说\t\t\t肉棒\t\t\t肉屄\t\t\t肉洞\t\t\t肉缝\t\t\t肉根\t\t\t肉棍\t\t\t肉壶\t\t\t肉击\t\t\t肉茎\t\t\t肉具\t\t\t肉门\t\t\t肉丘\t\t\t肉圈\t\t\t肉体交融\t\t\t肉臀\t\t\t肉穴\t\t\t肉芽\t\t\t乳fan\t\t\t乳房\t\t\t乳交\t\t\t乳球\t\t\t乳首\t\t\t乳晕\t\t\t色情\t\t\t三级片\t\t\t搔穴\t\t\t骚屄\t\t\t骚逼\t\t\t骚比\t\t\t骚婊\t\t\t骚货\t\t\t骚姐姐\t\t\t骚浪\t\t\t骚妹\t\t\t骚水\t\t\t骚穴\t\t\t骚痒\t\t\t骚姊姊\t\t\t騷逼\t\t\t騷穴\t\t\t色电影\t\t\t色图\t\t\t色淫\t\t\t色友\t\t\t色诱\t\t\t色欲\t\t\t少妇穴\t\t\t少女高潮\t\t\t舌头添\t\t\t舌头舔\t\t\t射出来\t\t\t射精\t\t\t射乳\t\t\t涉毒\t\t\t涉黄\t\t\t涉枪\t\t\t绳虐\t\t\t湿穴\t\t\t手淫\t\t\t兽交\t\t\t熟女俱乐部\t\t\t双腿叉开\t\t\t双腿间的禁地\t\t\t爽电影\t\t\t爽片\t\t\t私密处\t\t\t添逼\t\t\t添你下面\t\t\t添阴\t\t\t舔xue\t\t\t舔逼\t\t\t舔便\t\t\t舔遍\t\t\t舔肛\t\t\t舔花苞\t\t\t舔奶\t\t\t舔弄\t\t\t舔批\t\t\t舔舐\t\t\t舔吮\t\t\t舔下面\t\t\t舔穴\t\t\t舔阴\t\t\t偷窥\t\t\t偷拍\t\t\t透视\t\t\t臀洞\t\t\t臀沟\t\t\t臀孔\t\t\t臀丘\t\t\t无码片\t\t\t小屄\t\t\t小电影\t\t\t小洞\t\t\t小姐\t\t\t坐台\t\t\t小穴\t\t\t小姨子穴\t\t\t性爱\t\t\t性吧\t\t\t性伴侣\t\t\t性电影\t\t\t性服务\t\t\t性服务工作者\t\t\t性感\t\t\t性高潮\t\t\t性虎\t\t\t性交\t\t\t性教官\t\t\t性开放的\t\t\t性开放俱乐部\t\t\t性奴\t\t\t性虐待\t\t\t性启蒙老师\t\t\t性器\t\t\t性色\t\t\t性色社区\t\t\t性事\t\t\t性学教授\t\t\t性游戏\t\t\t性友谊\t\t\t性欲\t\t\t穴洞\t\t\t穴口\t\t\t穴里\t\t\t穴前庭\t\t\t穴肉\t\t\t穴穴\t\t\t穴淫\t\t\t亚洲色图\t\t\t亞洲bt\t\t\t亞洲圖區\t\t\t阳具\t\t\t阳物\t\t\t摇头丸\t\t\t夜场兼职\t\t\t夜场女模特\t\t\t夜场招聘\t\t\t夜场直招\t\t\t夜情\t\t\t夜总会公关\t\t\t夜总会模特\t\t\t夜总会招聘\t\t\t一夜情\t\t\t阴chun\t\t\t阴dao\t\t\t阴di\t\t\t阴壁\t\t\t阴部\t\t\t阴纯\t\t\t阴唇\t\t\t阴道\t\t\t阴蒂\t\t\t阴阜\t\t\t阴核\t\t\t阴户\t\t\t阴护\t\t\t阴茎\t\t\t阴毛\t\t\t阴丘\t\t\t阴水\t\t\t阴穴\t\t\t陰部\t\t\t陰唇\t\t\t陰道\t\t\t陰蒂\t\t\t陰核\t\t\t陰戶\t\t\t陰户\t\t\t陰茎\t\t\t陰莖\t\t\t陰毛\t\t\t陰穴\t\t\t婬水\t\t\t淫b\t\t\t淫暴\t\t\t淫屄\t\t\t淫逼\t\t\t淫传\t\t\t淫唇\t\t\t淫荡\t\t\t淫蕩少婦\t\t\t淫蕩丗家\t\t\t淫蕩孕婦\t\t\t淫道\t\t\t淫电影\t\t\t淫洞\t\t\t淫妇\t\t\t淫棍\t\t\t淫秽词语\t\t\t淫奸\t\t\t淫间道\t\t\t淫叫\t\t\t淫浪\t\t\t淫乱电影\t\t\t淫亂\t\t\t淫美贴图\t\t\t淫妹\t\t\t淫靡\t\t\t淫民\t\t\t淫魔舞会\t\t\t淫男\t\t\t淫娘\t\t\t淫女\t\t\t淫虐\t\t\t淫片\t\t\t淫妻\t\t\t淫情女教师\t\t\t淫情贴图\t\t\t淫色\t\t\t淫色网站\t\t\t淫声\t\t\t淫兽\t\t\t淫兽学园\t\t\t淫术炼金士\t\t\t淫水\t\t\t淫贴图\t\t\t淫图\t\t\t淫臀\t\t\t淫穴\t\t\t淫液\t\t\t淫阴\t\t\t淫影\t\t\t淫影片\t\t\t淫影院\t\t\t淫欲\t\t\t淫汁\t\t\t有码片\t\t\t有碼\t\t\t幼b\t\t\t幼逼\t\t\t幼交\t\t\t幼女\t\t\t幼穴\t\t\t诱惑电影\t\t\t诱惑视频\t\t\t诱奸\t\t\t诱人双峰\t\t\t玉女吹箫\t\t\t玉蒲团\t\t\t玉穴\t\t\t欲生欲死\t\t\t援交\t\t\t自慰\t\t\t最新黄站\t\t\t最淫官员\t\t\t作爱\t\t\t做ai\t\t\t做爱\t\t\t做愛\t\t\t做鸡\t\t\t日逼\t\t\tG点高潮\t\t\tH动漫\t\t\tH漫画\t\t\tP眼\t\t\tSM\t\t\t屄\t\t\t獸交\t\t\t包皮\t\t\t避孕套\t\t\t操屄\t\t\t操蛋\t\t\t操\t\t\t超级性虐\t\t\t成人交友\t\t\t成人书库\t\t\t成人图\t\t\t成人用品\t\t\t臭逼\t\t\t处女膜\t\t\t处女终结者\t\t\t床上猛男\t\t\t吹气娃娃\t\t\t激情陪聊\t\t\t鸡八\t\t\t鸡把\t\t\t鸡奸\t\t\t奸尸\t\t\t奸幼\t\t\t性交易\t\t\t性经验\t\t\t性\t\t\t性骚扰\t\t\t淫";

	/// <summary>
	/// Filled once in Start; duplicates and empty strings are kept as they come from the split.
	/// </summary>
	public  List<string> words= new List<string>();

	/// <summary>
	/// Public string fields are serialized, so values saved in the scene replace these
	/// initializers.
	/// </summary>
	public string ContainsIllegalInfo = "包含非法文字，请重新输入！";
	public string InputInfoIsError = "用户信息有误！";
	public string IsLoginNow = "正在登陆，请稍后！";
	public string UserNameFormat = "格式要求：不大于16位的非汉字！";
	
	/// <summary>
	/// Twenty-five zeros, more than the at most sixteen that AutoFill16BitData takes.
	/// </summary>
	private string zeros = "0000000000000000000000000";
	public string UserName = string.Empty;
	
	void Start() 
	{
		// Instance stays null until this Start runs, so code that runs earlier cannot use it.
		Instance = this;
		// Split(params char[]) cuts at every separator: "a\t\tb" yields "a", "", "b".
		string[] names = wordsText.Split(' ', '\t');
		foreach (string name in names)
		{
			words.Add(name);
		}
		
		
	}
	
	
	/// <summary>
	/// Case-sensitive: the input is illegal when it is a list entry or contains a non-empty one. An
	/// empty input matches the empty entries.
	/// </summary>
	public bool isIlegalWord(string inputTxt)
	{
		if (words.Contains(inputTxt)) {
			return true;
		}		
		// The scan walks every entry, so a check costs the list length times a substring search of
		// the input.
		foreach (string word in words)
		{
			// Empty entries are skipped because every string contains the empty string, so any
			// input would be flagged.
			if (word.Length > 0 && inputTxt.Contains(word)) {
				return true;
			}
		}
		return false;
	}
	

	/// <summary>
	/// Shows info in a tip window of the InputNameUnLegal type, whatever message is passed.
	/// </summary>
	public void ShowWindow_Cancel(string info)
	{
		// The returned tip object is tagged and placed at z -10 in its parent's space; setting a
		// tag not defined in the project's tag list throws.
		GameObject objTips = Globals.Instance.GUIListener.OnTipsUIShow( TipsUI.TipType.InputNameUnLegal, null );		
		objTips.tag = "mywindows";
		objTips.transform.localPosition = new Vector3(0, 0, -10);
		objTips.GetComponent<TipsUI>().DescLabel.text = info;
		
	}
	
	public bool HasChineseWord(string str)
	{
        // Matches any one character from U+4E00 to U+9FA5, the main CJK unified ideograph range;
        // "ab中" gives true and "abc" gives false.
        Regex rx = new Regex("[\\u4e00-\\u9fa5]+");
        
        Match mc = rx.Match(str);
        
        // A failed match has length zero, so any hit returns true.
        if (mc.Length != 0)
        {
        	return true;
        }
        
		return false;
	}

	public bool isOverLength(string str)
	{
		// Counts bytes in Encoding.Default, which depends on the runtime and platform, not
		// characters; for ASCII each character is one byte, so 16 letters pass and 17 fail.
		if (System.Text.Encoding.Default.GetBytes(str).Length <= 16) {
			return false;
		}
		return true;
	}

	public string AutoFill16BitData(string str)
	{
		// Precondition: at most 16 bytes, as isOverLength checks; a longer string makes needlengh
		// negative and Substring throws.
		int needlengh = 16 - System.Text.Encoding.Default.GetBytes(str).Length;
				
		// Example: "abc" is 3 bytes, so 13 zeros are added, giving "abc0000000000000".
		return str + zeros.Substring(0,needlengh );
	}
	
}
