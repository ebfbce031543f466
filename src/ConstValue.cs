/**
 @file ConstValue.cs
	@desc 存储一些魔术数
 */
public class ConstValue{
		//吃材料卡增加的经验比率
		public const float EatCardExp_Discount = 0.25f;
		/// <summary>
		/// 180000 ms is 180 seconds, or three minutes. The unit is milliseconds, so a timer
		/// counting in seconds has to divide by 1000.
		/// </summary>
		public const int EnergyAdd_CoolDown    = 180000;//ms
    
		/// <summary>
		/// Every member here is a public const, so its value is copied into each caller at compile
		/// time. A change takes effect only in code that is rebuilt against it.
		/// </summary>
		public const int BigStage_DayTimes     = 2;       //大副本每日可挑战的次数
	
		public const float BeachHead_Tribute_Factor = 0.3f;     //滩头堡进攻，cape点数上贡的比例系数
	
		//reconnect的相关常量
		public const int Reconnect_ShowSignalWeak = 2;
		/// <summary>
		/// Globals.DoWaitFromServer reads Reconnect_ShowSignalWeak as a number of seconds. Once a
		/// pending reply has waited 2 seconds, the weak-signal tip appears; the later disconnect
		/// there uses its own literal of 12 seconds.
		/// </summary>
		public const int Reconnect_ShowSignalWeak_Continue = 10;
	
		//cardmanager中与枚举相对应而设置的一些常量
		public const int StarFlag_Background = 2;
		public const int StarFlag = 3;
		
		public const int DrawCardDiscount_88 = 14;
		public const int DrawCardRateDouble = 15;
	
	
		//宝箱UI
		public const int MailReaded = 1;
		/// <summary>
		/// The mail values are not in order of their meaning: read is 1, unread is 4 and new is 5.
		/// Compare against the named constants, not against ranges.
		/// </summary>
		public const int MailNotReaded = 4;
		public const int MailNewBackground_CommonAtlas = 8;
		public const int MailNew = 5;
		public const int MailGetItem = 9;
		public const int MailHasGetItem = 6;
	
		
		//充值
		public const int CheckVIPtq = 17;
		public const int ImmediateBill = 39;
	
		public const int CardTransformEffect = 26;

		//commonatlas
		public const int CommonAtlas_MainCardFlag = 13;
		public const int CommonAtlas_HelperFlag = 12;
		
		//BattleResult
		public const int Battle_EnenyComing_Background = 3;
		public const int Battle_EnenyComing = 2;
		public const int Battle_ChangeCard = 1;
		public const int Battle_ChangeCard_Background = 6;
		public const int BattleRound_1 = 13;
		public const int BattleRound_2 = 14;
		public const int BattleRound_3 = 16;
		public const int BattleRound_Seperate = 15;
		public const int Battle_Die = 12;    //“死”
		public const int Battle_Die_Zhen = 11;  //“甄”
		public const int Battle_Die_Wang = 10;  //“王”
		
		//缺损十字架图
		public const int BATTLE_MISSING = 8;
	
		//PVP
		public const int PVP_Win = 1;
		public const int PVP_Lose = 14;
		public const int PVP_GrayMask = 13;
		public const int PVP_TokenIcon = 21;
		public const int PVP_StimulateBattle = 13;
	
		//junqi
		public const int BATTLESCENE_BOXDROP_BATTLEATLASINDEX = 27;
		public const int BATTLESCENE_SILVERBOXDROP = 41;  //宝箱掉落--银宝箱
	
		//battle被动技能
		public const int BATTLE_ADD = 37;
		public const int BATTLE_MINUS = 36;
		public const int BattleAtlas_Pass = 15;         //通关
		public const int BattleAtlas_Box = 35;          //宝箱掉落
	
		//com atlas
		public const int SHUFLAG_ATLAS_INDEX = 3;
		/// <summary>
		/// The five flag indexes take 2, 3, 4, 6 and 7, so each is distinct from the others in the
		/// group.
		/// </summary>
		public const int WUFLAG_ATLAS_INDEX = 2;
		public const int WEIFLAG_ATLAS_INDEX = 4;
		public const int QUNFLAG_ATLAS_INDEX = 7;
		public const int HANFLAG_ATLAS_INDEX = 6;
	
		//quest
		public const int CONTSIGN_FINISH = 1;
		/// <summary>
		/// The task sign values run from 1 to 3, while Reward_Gotten is 5, so the four do not form
		/// one continuous range.
		/// </summary>
		public const int CONTSIGN_UNFINISH = 2;
		public const int CONTSIGN_GOTTEN = 3;
		public const int Reward_Gotten = 5;
	
		//PanelElementScroll
	  public const int PANELSCROLL_ITEMGNORMAL = 11;
	
		//NewSkill
		public const int  BATTLESCENE_RESTRAIN = 40;//克制技能特效
		public const int  BATTLESCENE_BERESTRAIN = 39;//被克制技能特效
	
		//battle
		public const int BATTLEGLARE_WIN = 0;
		public const int BATTLEGLARE_LOSE = 0;
	
		//drawcard
		public const int DRAWCARD_GLARE = 0;
	
		//MainPageTransform
		public const int MAINPAGETRANSFORM_ADD = 9;//空文件夹
		public const int MAINPAGETRANSFORM_ONE = 7;//煎饼主页文件夹
		public const int MAINPAGETRANSFORM_TWO = 12;//卡片强化文件夹
		public const int MAINPAGETRANSFORM_THREE = 10;//舰长培养文件夹
		public const int MAINPAGETRANSFORM_FOUR = 11;//卡片进化文件夹
		public const int MAINPAGETRANSFORM_MAX = 8;//头上升级和领取经验的动效
		
		//BattleSpeedup
		public const int BattleSpeedup_1 = 43;
		public const int BattleSpeedup_2 = 26;
		public const int BattleSpeedup_3 = 44;
	
		//阵容
		public const int BeachHead_Cape = 9;

}
