/*
 * Records game events for analytics and forwards each one to an ExternAPIProxy logging call. The
 * Collect* methods store the pieces of an event as it happens, some in PlayerPrefs keys and the
 * rest in instance fields. CollectData, or one of the CollectData_* methods, later reads those
 * pieces and sends a single log event. CollectData is the central dispatcher: it switches on
 * DataAnalysisType and either logs straight from its args or hands off to a CollectData_* method.
 * The Collect calls for an event must come before its CollectData call, or the log carries empty
 * or stale values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataAnalysisManager : MonoBehaviour{
	
	/// <summary>
	/// Stored as an int under KD_BATTLE_TYPE; CollectData_BattleData ignores any value not above
	/// zero, so None means no battle is recorded.
	/// </summary>
	public enum BattleType
	{
		None = 0,
		Normal,		//普通战斗
		Elite,		//精英战斗
		Activity,	//活动战斗
		_NUM
	};
	#region DataAnalysisManager_Type
	/// <summary>
	/// Each value selects one branch in CollectData; _NUM has no branch, so passing it logs
	/// nothing.
	/// </summary>
	public enum DataAnalysisType
	{
		NormalBattle = 0, 			//普通战斗
		EliteBattle,				//精英战斗
		ActivityBattle, 			//活动战斗
		BuyEnergy, 					//购买体力
		BattleRevive,				//战斗复活
		NormalPVP, 					//普通PVP
		StrengthenPVP, 				//强敌PVP
		BuyPVPCoin, 				//购买PVP竞技币
		RefreshPVPList_Allwin,		//刷新PVP列表 全胜
		RefreshPVPList_NoneAllwin, 	//刷新PVP列表 非全胜
		GetPVPIncome, 				//领取PVP收益
		BeachHeadManage,			//据点管理
		BeachHeadConquer,			//据点攻克(打据点)
		BeachHeadFreedom,			//据点解放(打副本)
		LevelupCard,				//卡牌升级
		TransCard,					//卡牌转化
		SellCard, 					//卡牌出售
		GACHACard,					//召唤卡牌
		InviteFriendAfterBattle, 	//战斗后邀请好友
		InviteFriendByID,			//根据ID邀请好友
		InviteFriendByList,			//邀请列表中的好友
		FinishQuest, 				//完成任务
		ComposeTreasure,			//信物合成
		RechargeGold,				//充值
		GetVIPGift,					//领取VIP礼包
		ReadMail,					//读取邮件 
		ReadHelp,					//读取帮助
		
		_NUM
	};
	#endregion
	
	#region DataAnalysisManager_Btl	
	/// <summary>
	/// Battle type, id and result go into PlayerPrefs rather than fields, so they stay available
	/// until CollectData_BattleData reads them, even if this object is recreated in between.
	/// </summary>
	public void CollectBattleType(BattleType type)
	{
		PlayerPrefs.SetInt("KD_BATTLE_TYPE", (int)type);
	}
	public void CollectBattleID(int id)
	{
		PlayerPrefs.SetString("KD_BATTLE_ID", id.ToString());
	}
	/// <summary>
	/// The result is stored as a string; CollectData_BattleData treats "-1" as no result and skips
	/// logging.
	/// </summary>
	public void CollectBattleResult(int isWinner)
	{
		PlayerPrefs.SetString("KD_BATTLE_RESULT", isWinner.ToString());
	}
	/// <summary>
	/// Logs only when all three keys exist, the type is above zero and the result is not "-1". For
	/// example, type 2 with result "1" calls CollectData(EliteBattle, data), which sends the stored
	/// id, "1" and data[0..3], so data needs at least four entries. The keys are left in place, so
	/// calling this again logs the same battle again.
	/// </summary>
	public void CollectData_BattleData(string[] data){
		if(!PlayerPrefs.HasKey("KD_BATTLE_TYPE"))return;
		if(!PlayerPrefs.HasKey("KD_BATTLE_ID"))return;
		if(!PlayerPrefs.HasKey("KD_BATTLE_RESULT"))return;
		if(PlayerPrefs.GetInt("KD_BATTLE_TYPE") > 0 && PlayerPrefs.GetString("KD_BATTLE_RESULT") != "-1")
		{
			switch(PlayerPrefs.GetInt("KD_BATTLE_TYPE"))
			{
			case (int)DataAnalysisManager.BattleType.Normal :
				CollectData(DataAnalysisManager.DataAnalysisType.NormalBattle, data);
				break;
			case (int)DataAnalysisManager.BattleType.Elite :
				CollectData(DataAnalysisManager.DataAnalysisType.EliteBattle, data);
				break;
			case (int)DataAnalysisManager.BattleType.Activity :
				CollectData(DataAnalysisManager.DataAnalysisType.ActivityBattle, data);
				break;
			}
		}
	}
	#endregion	
	
	#region DataAnalysisManager_Btl_Rev	
	/// <summary>
	/// Incremented once per revive; the BattleRevive case in CollectData logs it only when it is
	/// above zero.
	/// </summary>
	int m_BattleReviveTimes = 0;
	
	public void CollectBattleReviveTimes()
	{
		m_BattleReviveTimes ++;
	}
	#endregion	
	
	
	#region DataAnalysisManager_BuyEnergy	
	int[] m_BuyEnergy = new int[2];/* [0] times, [1] cost */
	public void CollectBuyEnergyTimes()
	{
		m_BuyEnergy[0] ++;
	}
	public void CollectBuyEnergyCost(int cost)
	{
		m_BuyEnergy[1] += cost;
	}
	/// <summary>
	/// Sends the purchase count and the total cost as one event, then zeroes both, so the next
	/// report covers only later purchases. For example, two buys costing 50 and 100 send "2" and
	/// "150". Nothing is sent while the count is zero, even if cost has been added.
	/// </summary>
	public void CollectData_BuyEnergy(){
		if(m_BuyEnergy[0] != 0){
			ExternAPIProxy.LogEvent_ID4(m_BuyEnergy[0].ToString(), m_BuyEnergy[1].ToString());
			m_BuyEnergy[0] = 0;
			m_BuyEnergy[1] = 0;
		}
	}
	#endregion	
	
	
	#region DataAnalysisManager_PVP_Normal
	/// <summary>
	/// Kept until overwritten, so a result reported without a new CollectPVPTarget call reuses the
	/// previous target, or an empty string if none was ever set.
	/// </summary>
	string m_NormalpvpTarget = string.Empty;
	public void CollectPVPTarget(int id)
	{
		m_NormalpvpTarget = id.ToString();
	}	
	bool isStrengthenPVPBattle = false;
	public void CollectPVPFlag(bool isStrengthen)
	{
		isStrengthenPVPBattle = isStrengthen;
	}	
	/// <summary>
	/// Pairs the stored target with the result; the strengthen flag routes the pair to
	/// StrengthenPVP (LogEvent_ID7), otherwise to NormalPVP (LogEvent_ID6).
	/// </summary>
	public void CollectData_NormalPVP(string result){
		string[] data = new string[2];
		data[0] = m_NormalpvpTarget;
		data[1] = result;
		if(!isStrengthenPVPBattle)
		{
			CollectData(DataAnalysisType.NormalPVP, data);
		}
		else
		{
			CollectData(DataAnalysisType.StrengthenPVP, data);
		}
	}
	#endregion
	
	#region DataAnalysisManager_PVP_Lobby	
	int m_pvpBuyToken = 0;
	/// <summary>
	/// The RefreshPVPList_Allwin and RefreshPVPList_NoneAllwin cases in CollectData each log their
	/// count only when it is non-zero.
	/// </summary>
	int[] m_pvpRefreshTimes = new int[2]; /* [0] base : all win, [1] : not all win */
	public void CollectPVPBuyToken()
	{
		m_pvpBuyToken ++;
	}
	public void CollectPVPRefreshTimes(bool isTotalWin)
	{
		if(isTotalWin)
		{
			m_pvpRefreshTimes[0] ++;
		}
		else
		{
			m_pvpRefreshTimes[1] ++;
		}
	}
	#endregion	
	
	#region DataAnalysisManager_BCH_Conquer
	/// <summary>
	/// The target is set before the battle and the result is filled in when it is reported, so the
	/// target is null if CollectConquerTarget was never called.
	/// </summary>
	string[] m_conquerArgs = new String[2];/* [0]:Target, [1]:Result */
	public void CollectConquerTarget(int id)
	{
		m_conquerArgs[0] = id.ToString();
	}
	/// <summary>
	/// Only args[0] is used, as the result, so args must have at least one entry.
	/// </summary>
	public void CollectData_ConquerBattle(string[] args){
		m_conquerArgs[1] = args[0];
		ExternAPIProxy.LogEvent_ID13(m_conquerArgs[0], m_conquerArgs[1]);
	}
	#endregion
	
	#region DataAnalysisManager_BCH_Freedom
	string[] m_resistenceArgs = new String[2]; /* [0]:Target, [1]:Result */
	public void CollectFreedomBattleBoss(int id)
	{
		m_resistenceArgs[0] = id.ToString();
	}
	/// <summary>
	/// Follows the same pattern as the conquer battle: the boss id is set first and args[0]
	/// supplies the result.
	/// </summary>
	public void CollectData_FreedomBattle(string[] args){
		m_resistenceArgs[1] = args[0];
		ExternAPIProxy.LogEvent_ID14(m_resistenceArgs[0], m_resistenceArgs[1]);
	}
	#endregion
	
	#region DataAnalysisManager_Card_Levelup	
	/// <summary>
	/// Entry [1] is rebuilt from m_LevelupMaterialList each time the event is reported.
	/// </summary>
	string[] m_CardLevelupArgs = new string[4]; /* [0]:Main card id, [1]:Material list, [2]:Money, [3]:Level*/
	/// <summary>
	/// Maps a material card id to how many copies of that card are currently selected.
	/// </summary>
	Dictionary<int, int> m_LevelupMaterialList = new Dictionary<int, int>(); 
	public void CollectCardLevelupMain(int id)
	{
		m_CardLevelupArgs[0] = id.ToString();
	}
	/// <summary>
	/// Call this when a new level-up selection starts; otherwise materials from the earlier
	/// selection are reported with the new one.
	/// </summary>
	public void ClearCardLevelupMaterialList()
	{
		m_CardLevelupArgs[1] = string.Empty;
		m_LevelupMaterialList.Clear();
	}
	/// <summary>
	/// Adding increments the count, starting at 1. Removing decrements it and deletes the entry
	/// instead of reaching zero; removing an id that is not present does nothing. For example,
	/// adding 5 twice and removing it once leaves {5:1}.
	/// </summary>
	public void CollectCardLevelupMaterial(int card_id = 0, bool isAdd = true)
	{
		if(isAdd)
		{
			if(m_LevelupMaterialList.ContainsKey(card_id)){
				m_LevelupMaterialList[card_id] ++;
			}else{
				m_LevelupMaterialList.Add(card_id, 1);
			}
		}
		else
		{
			if(m_LevelupMaterialList.ContainsKey(card_id)){
				if(m_LevelupMaterialList[card_id] > 1){
					m_LevelupMaterialList[card_id] --;
				}else{
					m_LevelupMaterialList.Remove(card_id);
				}
			}
		}
	}
	public void CollectCardLevelupPrice_UpLevel(int money, int level)
	{
		m_CardLevelupArgs[2] = money.ToString();
		m_CardLevelupArgs[3] = level.ToString();	
	}
	/// <summary>
	/// Serialises the materials as "id:count:" pairs in the dictionary's enumeration order; for
	/// example, {5:2, 9:1} becomes "5:2:9:1:". The dictionary itself is not cleared here.
	/// </summary>
	public void CollectData_CardLevelup(){
		m_CardLevelupArgs[1] = string.Empty;
		foreach(KeyValuePair<int, int> d in m_LevelupMaterialList)
		{
			m_CardLevelupArgs[1] += (d.Key.ToString() + ":" + d.Value.ToString() + ":");
		}
		ExternAPIProxy.LogEvent_ID15(m_CardLevelupArgs[0], m_CardLevelupArgs[1], m_CardLevelupArgs[2], m_CardLevelupArgs[3]);
	}
	#endregion	
	
	#region DataAnalysisManager_Card_Transfrom	
	/// <summary>
	/// Entry [3] is filled from args[0] by the TransCard case in CollectData just before logging.
	/// </summary>
	string[] m_CardTransfromArgs = new string[4];/* [0]:Main id, [1]:Material id, [2]:Item id, [3]:Coin id*/
	public void CollectCardTransfromMain(int id)
	{
		m_CardTransfromArgs[0] = id.ToString();
	}
	/// <summary>
	/// Resets only the material and item lists; the main id and entry [3] keep their values.
	/// </summary>
	public void ClearCardTransfromMaterialList()
	{
		m_CardTransfromArgs[1] = string.Empty;
		m_CardTransfromArgs[2] = string.Empty;	
	}
	/// <summary>
	/// Each call appends "id:", so ids 3 and then 7 build "3:7:".
	/// </summary>
	public void CollectCardTransfromMaterial(int id)
	{
		m_CardTransfromArgs[1] += (id.ToString() + ":");
	}
	public void CollectCardTransfromItem(int id)
	{
		m_CardTransfromArgs[2] += (id.ToString() + ":");
	}
	#endregion	
	
	#region DataAnalysisManager_Card_Sell
	/// <summary>
	/// Maps a card id to how many copies of it are selected for sale.
	/// </summary>
	Dictionary<int, int> m_SellCardList = new Dictionary<int, int>(); 
	public void ClearSellCardList()
	{
		m_SellCardList.Clear();
	}
	/// <summary>
	/// Uses the same add and remove counting as CollectCardLevelupMaterial.
	/// </summary>
	public void CollectSellCardID(int card_id = 0, bool isAdd = true)
	{
		if(isAdd)
		{
			if(m_SellCardList.ContainsKey(card_id)){
				m_SellCardList[card_id] ++;
			}else{
				m_SellCardList.Add(card_id, 1);
			}
		}
		else
		{
			if(m_SellCardList.ContainsKey(card_id)){
				if(m_SellCardList[card_id] > 1)	{
					m_SellCardList[card_id] --;
				}else{
					m_SellCardList.Remove(card_id);
				}
			}
		}
	}
	/// <summary>
	/// Sends the selection as "id:count:" pairs and then clears it, so each sale is reported once.
	/// </summary>
	public void CollData_SellCard(){
		string card_id_list = string.Empty;
		foreach(KeyValuePair<int, int> d in m_SellCardList)
		{
			card_id_list += (d.Key.ToString() + ":" + d.Value.ToString() + ":");
		}
		ExternAPIProxy.LogEvent_ID17(card_id_list);
		ClearSellCardList();
	}
	#endregion
	
	#region DataAnalysisManager_InviteFriend	
	/// <summary>
	/// The pending invitee is kept in PlayerPrefs, and 0 means no invite is pending.
	/// </summary>
	public void CollectInviteFriendAfterBattle(int player_id)
	{
		PlayerPrefs.SetInt("KD_INVITE_FRIEND_AFTER_BATTLE", player_id);
	}
	/// <summary>
	/// Logs only when the stored id equals player_id, then sets the key to 0 so the same invite is
	/// not logged twice. int.Parse throws if player_id is not numeric, and a stored 0 returns
	/// before parsing.
	/// </summary>
	public void CollectData_InviteFriendAfterBattle(string player_id){
		if(!PlayerPrefs.HasKey("KD_INVITE_FRIEND_AFTER_BATTLE"))return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_AFTER_BATTLE") == 0)return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_AFTER_BATTLE") == int.Parse(player_id)) {
			ExternAPIProxy.LogEvent_ID19();
			PlayerPrefs.SetInt("KD_INVITE_FRIEND_AFTER_BATTLE", 0);
		}
	}
	/// <summary>
	/// Uses the same pending-id scheme as the after-battle invite, under its own key.
	/// </summary>
	public void CollectInviteFriendByID(int player_id)
	{
		PlayerPrefs.SetInt("KD_INVITE_FRIEND_BY_ID", player_id);	
	}
	public void CollectData_InviteFriendByID(string player_id){
		if(!PlayerPrefs.HasKey("KD_INVITE_FRIEND_BY_ID"))return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_BY_ID") == 0)return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_BY_ID") == int.Parse(player_id)) {
			ExternAPIProxy.LogEvent_ID20();
			PlayerPrefs.SetInt("KD_INVITE_FRIEND_BY_ID", 0);
		}
	}
	/// <summary>
	/// Uses the same pending-id scheme, under its own key.
	/// </summary>
	public void CollectInviteFriendByList(int player_id)
	{
		PlayerPrefs.SetInt("KD_INVITE_FRIEND_BY_LIST", player_id);	
	}	
	public void CollectData_InviteFriendByList(string player_id){
		if(!PlayerPrefs.HasKey("KD_INVITE_FRIEND_BY_LIST"))return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_BY_LIST") == 0)return;
		if(PlayerPrefs.GetInt("KD_INVITE_FRIEND_BY_LIST") == int.Parse(player_id)) {
			ExternAPIProxy.LogEvent_ID21();
			PlayerPrefs.SetInt("KD_INVITE_FRIEND_BY_LIST", 0);
		}
	}
	#endregion
	
	/// <summary>
	/// Stored in PlayerPrefs; 0 means no recharge is waiting to be logged.
	/// </summary>
	public void CollectRechangeMoneyID(int id)
	{
		PlayerPrefs.SetInt("KD_RECHANGE_MONEY_ID", id);	
	}
	
	/// <summary>
	/// Maps a stored id from 1 to 7 to the code string sent to LogEvent_ID24; any other non-zero id
	/// keeps the initial "6". The key is then set to 0, so one recharge is logged once.
	/// </summary>
	public void CollcetData_RechangeMoney()
	{
		if(!PlayerPrefs.HasKey("KD_RECHANGE_MONEY_ID"))return;
		if(PlayerPrefs.GetInt("KD_RECHANGE_MONEY_ID") == 0)return;
		
		string id = "6";
		switch(PlayerPrefs.GetInt("KD_RECHANGE_MONEY_ID"))
		{
		case 1:
			id = "6";
			break;
		case 2:
			id = "30";
			break;
		case 3:
			id = "68";
			break;
		case 4:
			id = "153";
			break;
		case 5:
			id = "278";
			break;
		case 6:
			id = "388";
			break;
		case 7:
			id = "648";
			break;		
		}
		
		ExternAPIProxy.LogEvent_ID24(id);
		PlayerPrefs.SetInt("KD_RECHANGE_MONEY_ID", 0);
	}
	
	#region DataAnalysisManager_ReadMailReward
	/// <summary>
	/// Replaced by reference with the caller's array, which must hold at least four entries for the
	/// ReadMail case.
	/// </summary>
	string[] m_ReadMailReward = new string[4];
	public void CollectReadMailReward(string[] reward)
	{
		m_ReadMailReward = reward;
	}
	#endregion
	
	#region DataAnalysisManager_ReadHelp
	/// <summary>
	/// Reset to zero by the ReadHelp case after it is logged.
	/// </summary>
	int m_ReadHelpTimes = 0;
	public void CollectReadHelpTimes()
	{
		m_ReadHelpTimes ++;
	}
	#endregion
	
	/// <summary>
	/// The needed args depend on the type. The three battle types need four. NormalPVP,
	/// StrengthenPVP, GACHACard and FinishQuest need two, and GetPVPIncome needs three.
	/// BeachHeadConquer, BeachHeadFreedom, TransCard, the invite types, ComposeTreasure and
	/// GetVIPGift need one. The other types read only stored state. Passing fewer args than a type
	/// needs throws IndexOutOfRangeException.
	/// </summary>
	public void CollectData(DataAnalysisType type, params string[] args)
	{
		switch(type)
		{
		case DataAnalysisType.NormalBattle :
			// The battle id and result come from PlayerPrefs, as set by CollectBattleID and
			// CollectBattleResult.
			ExternAPIProxy.LogEvent_ID1(PlayerPrefs.GetString("KD_BATTLE_ID"),PlayerPrefs.GetString("KD_BATTLE_RESULT"), 
				args[0], args[1], args[2], args[3]);
			break;		
		case DataAnalysisType.EliteBattle :
			ExternAPIProxy.LogEvent_ID2(PlayerPrefs.GetString("KD_BATTLE_ID"),PlayerPrefs.GetString("KD_BATTLE_RESULT"), 
				args[0], args[1], args[2], args[3]);
			break;
		case DataAnalysisType.ActivityBattle :
			ExternAPIProxy.LogEvent_ID3(PlayerPrefs.GetString("KD_BATTLE_ID"),PlayerPrefs.GetString("KD_BATTLE_RESULT"), 
				args[0], args[1], args[2], args[3]);
			break;	
		case DataAnalysisType.BuyEnergy :
			CollectData_BuyEnergy();
			break;	
		case DataAnalysisType.BattleRevive :
			if(m_BattleReviveTimes > 0)
			{
 				ExternAPIProxy.LogEvent_ID5(m_BattleReviveTimes.ToString());
			}
			break;
		
		case DataAnalysisType.NormalPVP :	
			ExternAPIProxy.LogEvent_ID6(args[0],args[1]);
			break;
		case DataAnalysisType.StrengthenPVP :
			ExternAPIProxy.LogEvent_ID7(args[0], args[1]);
			break;
		case DataAnalysisType.BuyPVPCoin :
			if(m_pvpBuyToken != 0)
			{
				ExternAPIProxy.LogEvent_ID8(m_pvpBuyToken.ToString());				
			}
			break;
		case DataAnalysisType.RefreshPVPList_Allwin :
			if(m_pvpRefreshTimes[0] != 0)
			{
				ExternAPIProxy.LogEvent_ID9(m_pvpRefreshTimes[0].ToString());
			}
			break;
		case DataAnalysisType.RefreshPVPList_NoneAllwin :
			if(m_pvpRefreshTimes[1] != 0)
			{
				ExternAPIProxy.LogEvent_ID10(m_pvpRefreshTimes[1].ToString());
			}
			break;	
		case DataAnalysisType.GetPVPIncome :
			ExternAPIProxy.LogEvent_ID11(args[0], args[1], args[2]);
			break;
	
		case DataAnalysisType.BeachHeadManage :
			ExternAPIProxy.LogEvent_ID12();
			break;
		case DataAnalysisType.BeachHeadConquer :
			CollectData_ConquerBattle(args);
			break;		
		case DataAnalysisType.BeachHeadFreedom :
			CollectData_FreedomBattle(args);
			break;

		case DataAnalysisType.LevelupCard :
			CollectData_CardLevelup();
			break;		
		case DataAnalysisType.TransCard :
			// args[0] fills entry [3] before all four transform fields are logged together.
			m_CardTransfromArgs[3] = args[0];
			ExternAPIProxy.LogEvent_ID16(m_CardTransfromArgs[0], m_CardTransfromArgs[1], m_CardTransfromArgs[2], m_CardTransfromArgs[3]);
			break;			
		case DataAnalysisType.SellCard :
			CollData_SellCard();
			break;
		case DataAnalysisType.GACHACard :
			ExternAPIProxy.LogEvent_ID18(args[0], args[1]);
			break;
		case DataAnalysisType.InviteFriendAfterBattle :
			CollectData_InviteFriendAfterBattle(args[0]);
			break;
		case DataAnalysisType.InviteFriendByID :
			CollectData_InviteFriendByID(args[0]);
			break;
		case DataAnalysisType.InviteFriendByList :
			CollectData_InviteFriendByList(args[0]);
			break;
		case DataAnalysisType.FinishQuest :
			ExternAPIProxy.LogEvent_ID22(args[0], args[1]);
			break;
		case DataAnalysisType.ComposeTreasure :
			ExternAPIProxy.LogEvent_ID23(args[0]);
			break;
		case DataAnalysisType.RechargeGold :
			CollcetData_RechangeMoney();
			break;
		case DataAnalysisType.GetVIPGift :
			ExternAPIProxy.LogEvent_ID25(args[0]);
			break;
		case DataAnalysisType.ReadMail :
			// Logs only when the second reward entry is set and not empty.
			if(!string.IsNullOrEmpty(m_ReadMailReward[1]))
			{
				ExternAPIProxy.Logevent_ID26(m_ReadMailReward[0], m_ReadMailReward[1], m_ReadMailReward[2], m_ReadMailReward[3]);
			}
			break;
		case DataAnalysisType.ReadHelp :
			if(m_ReadHelpTimes > 0)
			{
 				ExternAPIProxy.LogEvent_ID27(m_ReadHelpTimes.ToString());
				m_ReadHelpTimes = 0;
			}
			break;
		}	

	}
}
