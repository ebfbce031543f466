/*
 * Plays server-computed battle results back on the battle scene UI through Unity coroutines. Each
 * public Start method opens the m_bSkillFinish gate and passes the fighters and left-side win flag
 * to BattleSceneUI. It then records analytics and starts its own playback coroutine. The
 * coroutines wait for UI callbacks to finish the intro steps, then walk rounds, actions and
 * messages, handing each message to ProcessMessage, which deserializes it and forwards it to
 * NetReceiver. Every message clears the shared m_bSkillFinish gate, and the next action waits
 * until it is true again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using myth;
using ProjectM;

public class BattleManager : MonoBehaviour {

	/// <summary>
	/// Holds the tutorial results built by TutorialBattleResult; Clear empties the old list object
	/// before the field is pointed at the newly built one.
	/// </summary>
	public List<BattleResultProto> m_BattleResult = new List<BattleResultProto>();
	
	/// <summary>
	/// Playback gate: true lets the next action start; it is cleared before each message is
	/// dispatched and set true by the Start methods and the 30-round branch.
	/// </summary>
	public bool m_bSkillFinish;
	[HideInInspector]
	public bool isInPVP = false;
	
	[HideInInspector]
	public int m_PVPSilverIncomes = -1;
	
	// Use this for initialization
	void Start () {

		// A party id saved by SetTutorialBattleResult is read back here, so the tutorial results
		// are rebuilt on a later launch without that call being repeated.
		if (PlayerPrefs.HasKey ("KDSG_LEADER_PARTY")) {
			
			TutorialBattleResult tbr = new TutorialBattleResult();
			
			m_BattleResult.Clear ();
			
			m_BattleResult = tbr.Set (PlayerPrefs.GetInt ("KDSG_LEADER_PARTY"));
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetTutorialBattleResult (int id)
	{
		PlayerPrefs.SetInt ("KDSG_LEADER_PARTY", id);

		TutorialBattleResult tbr = new TutorialBattleResult();

		m_BattleResult.Clear ();

		m_BattleResult = tbr.Set (id);

	}

	private IExtensible ParseMessage(BattleMessageProto msg)
	{
		return BattleMessageDeserializer.Instance.Deserialize(msg);
	}

	/// <summary>
	/// Deserializes once and routes START_SKILL, CURE and BE_ATTACK payloads to their NetReceiver
	/// handlers; a null payload is logged as an error and dropped, and any other type only logs a
	/// warning.
	/// </summary>
	private void ProcessMessage(BattleMessageProto msg)
	{
		IExtensible data = ParseMessage(msg);
		if(data == null)
		{
			Debug.LogError("Unknow msg: " + msg.type);
			return;
		}
		
		switch(msg.type)
		{
		case (int)BattleMessageTypeEnum.START_SKILL:
			StartSkillProto ssp = data as StartSkillProto;
			NetReceiver.Instance.ActBattleStartSkill(ssp);
			break;
		case (int)BattleMessageTypeEnum.CURE:
			BeEffectProto cure = data as BeEffectProto;
			NetReceiver.Instance.ActBattleBeCure(cure);
			break;
		case (int)BattleMessageTypeEnum.BE_ATTACK:
			BeEffectProto bep = data as BeEffectProto;
			NetReceiver.Instance.ActBattleBeAttack(bep);
			break;

		default:
			Utility.DebugLogWarning("Unknown msg type: " + msg.type, this);
			break;
		}
	}
	
	/// <summary>
	/// Parses the message a second time and reports whether the skill's first action particle is
	/// not single-target; a non-single first particle with duration 1.5 returns true with duration
	/// 1.5, while a missing skill or empty particle array returns false with duration left at 2.0.
	/// </summary>
	bool IsMassSkill(BattleMessageProto msg, out float duration)
	{
		duration = 2.0f;
		IExtensible data = ParseMessage(msg);
		if(data == null)
		{
			return false;
		}
		
		bool bMassSkill = false;
		StartSkillProto ssp = data as StartSkillProto;
		SkillDataBase skillData = Globals.Instance.SkillDataManager.GetSkillData(ssp.skillId);
		if(skillData != null && skillData.m_ActionParticle != null && skillData.m_ActionParticle.Length > 0)
		{
			if(skillData.m_ActionParticle[0].skillType != EffectSkillType.att_Single)
			{
				bMassSkill = true;
				duration = skillData.m_ActionParticle[0].duration;
			}
		}
		
		return bMassSkill;
	}

	IEnumerator DoBattleDetail(BattleResultProto br, bool bNewGuide, int num)
	{
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;

		// The card-change step runs only when the result lists changed cards, and playback waits
		// until the UI reports it finished with true.
		bool bFinish = false;
		if(br.changeCards != null && br.changeCards.Count > 0)
		{
			battleSceneUI.BattleChangeCard(br.changeCards);
			battleSceneUI.m_OnChangeCardFinish = (bool finish) =>{
				bFinish = finish;
			};
			while(!bFinish)
			{
				yield return 0;
			}
		}

		bFinish = false;
		// The round banner reports completion through the same m_OnChangeCardFinish callback, so
		// the callback is replaced to point at the freshly reset local flag.
		battleSceneUI.ShowRound(num);
		battleSceneUI.m_OnChangeCardFinish = (bool finish) =>{
			bFinish = finish;
		};
		while(!bFinish)
		{
			yield return 0;
		}
		
		int nRound = 0;
		foreach(BattleRoundProto round in br.battleRounds)
		{
			nRound++;
			battleSceneUI.SetRoundCound(nRound);

			foreach(BattleActionProto action in round.battleActions)
			{
				while(!m_bSkillFinish)
				{
					yield return 0;
				}

				yield return new WaitForSeconds(0.1f);

				float fDur = 0.0f;
				bool bMassSkill = false;
				Utility.DebugLog("battleMessages sizes:" + action.battleMessages.Count,this);
				// Every message clears the gate; only START_SKILL messages add a 0.2 second pause
				// and a mass-skill check, and the last such message in the action decides the
				// extra wait below.
				foreach(BattleMessageProto msg in action.battleMessages)
				{
					m_bSkillFinish = false;
					ProcessMessage(msg);
					
					Utility.DebugLog("type:" + msg.type,this);
					if(msg.type == (int)BattleMessageTypeEnum.START_SKILL)
					{
						bMassSkill = IsMassSkill(msg, out fDur);
						yield return new WaitForSeconds(0.2f);
					}
				}

				if(bMassSkill)
				{
					yield return new WaitForSeconds(fDur);
				}
			}
		}
		
		//大于30回合 --> 平局
		bool bEnd = false;
		// This check matches only a round count of exactly 30; it opens the gate and calls
		// BattleOver(1) with a callback that sets bEnd unconditionally, and the common ending
		// below still runs afterwards.
		if(nRound == 30)
		{
			m_bSkillFinish = true;
			battleSceneUI.m_OnBattleOver = (bool bOver) =>{
				bEnd = true;
			};
			battleSceneUI.BattleOver(1);
		}

		while(!m_bSkillFinish)
		{
			yield return 0;
		}

		yield return new WaitForSeconds(0.5f);

		battleSceneUI.m_OnBattleOver = (bool bOver) =>{
			bEnd = bOver;
		};
		battleSceneUI.BattleOver(br.winner);

		while(!bEnd)
		{
			yield return 0;
		}

		// Tutorial battles advance the guide instead of showing results; otherwise winner 0 starts
		// a repeat battle and any other winner opens the result UI with the scene's total price.
		if(!bNewGuide)
		{	
			if(br.winner == 0)
			{
				//重复战斗
				battleSceneUI.BattleContinue();
			}
			else{
				Globals.Instance.GUIListener.OnBattleResultUIShow(false,battleSceneUI.m_totalPrice);
			}
		}
		else
		{
			Globals.Instance.GUIListener.newGuideUI.OnStep();
		}
	}

	/// <summary>
	/// 战斗播放
	/// </summary>
	/// <param name="br">战斗数据</param>
	/// <param name="bNewGuide">新手引导</param>
	/// <param name="num">战斗回合显示图片编号,5--回合数>250  6---回合数>300  7--回合数>350</param>
	public void StartBattle(BattleResultProto br, bool bNewGuide, int num = -1)
	{
		// The gate is opened before the coroutine starts so the first action is not blocked; only
		// winner 1 counts as a left-side win, and tutorial battles record -1 instead of the
		// winner.
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		m_bSkillFinish = true;
		battleSceneUI.StartBattle();
		bool bLeftWin = false;
		if(br.winner == 1)
			bLeftWin = true;

		battleSceneUI.SetFighterInfo(br.fighters, bLeftWin);
		if(!bNewGuide)
		{
			Globals.Instance.DataAnalysisManager.CollectBattleResult(br.winner);
		}
		else{
			Globals.Instance.DataAnalysisManager.CollectBattleResult (-1);
		}
		StartCoroutine(DoBattleDetail(br, bNewGuide, num));
	}

	IEnumerator DoPVPBattleDetail(HegemonyBattleResultProto br)
	{
		PVPUI pvpUI = Globals.Instance.GUIListener.pvpUI;
		SoundManager soundManager = Globals.Instance.SoundManager;
		if(pvpUI == null)
			yield break;
		
		Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		battleSceneUI.OnPVPBattleShow (pvpUI.m_TargetInfo.sandboxInfo.sandboxInfo ,br.stimulated);
		
		// A normal battle waits for the change-card callback, while a stimulated one plays the
		// stimulate animation and waits for its own callback; both branches test br.stimulated, so
		// exactly one runs.
		if(!br.stimulated)
		{	
			bool bFinish = false;
			battleSceneUI.m_OnChangeCardFinish = (bool finish) =>{
				bFinish = finish;
			};
			while(!bFinish)
			{
				yield return 0;
			}
		}
		
		//stimulated
		if(br.stimulated)
		{
			bool bFinish = false;
			battleSceneUI.ShowStimulate();
			battleSceneUI.m_OnPVPStimulateFinish = (bool finish) =>{
				bFinish = finish;
			};
			while(!bFinish)
			{
				yield return 0;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		int nRound = 0;
		foreach(BattleRoundProto round in br.battleResult.battleRounds)
		{
			nRound++;
			battleSceneUI.SetRoundCound(nRound);

			foreach(BattleActionProto action in round.battleActions)
			{
				while(!m_bSkillFinish)
				{
					yield return 0;
				}
				yield return new WaitForSeconds(0.1f);
				
				float fDur = 0.0f;
				bool bMassSkill = false;
				foreach(BattleMessageProto msg in action.battleMessages)
				{
					m_bSkillFinish = false;
					ProcessMessage(msg);
					
					if(msg.type == (int)BattleMessageTypeEnum.START_SKILL)
					{
						bMassSkill = IsMassSkill(msg, out fDur);
						yield return new WaitForSeconds(0.2f);
					}
				}
				
				if(bMassSkill)
				{
					yield return new WaitForSeconds(fDur);
				}
			}
		}
		
		while(!m_bSkillFinish)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		bool bEnd = false;
		
		soundManager.StopBattleMusic();
		battleSceneUI.m_OnBattleOver = (bool bOver) =>{
			bEnd = bOver;
		};
		battleSceneUI.BattleOver(br.battleResult.winner);
		
		while(!bEnd)
		{
			yield return 0;
		}
		
		if(br.battleResult.winner == 0){
			Globals.Instance.GUIListener.OnBattleResultUIShow(true,br.silver,br.rankExp);
		}
		else{
			Globals.Instance.GUIListener.OnBattleResultUIShow(false,br.silver,br.rankExp);
		}
		
		// Polls each frame until a PVP UI is available again before showing the reward box; a null
		// box skips it.
		while(Globals.Instance.GUIListener.pvpUI == null)
			yield return 0;
		
		if(br.box != null)
			Globals.Instance.GUIListener.pvpUI.ShowPvPBattleBox(br.box);
		
	}

	public void StartPVPBattle (HegemonyBattleResultProto br)
	{
		// The battle scene is entered and its UI shown before battleSceneUI is read; the analytics
		// record takes the winner as text.
		Globals.Instance.GUIListener.EnterBattleScene();

		Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		m_bSkillFinish = true;
		bool bLeftWin = false;
		if(br.battleResult.winner == 1)
			bLeftWin = true;

		battleSceneUI.SetFighterInfo(br.battleResult.fighters, bLeftWin);
		Globals.Instance.DataAnalysisManager.CollectData_NormalPVP(br.battleResult.winner.ToString());
		StartCoroutine(DoPVPBattleDetail(br));
	}

	IEnumerator DoBeachHeadBattleDetail(BattleResultProto br, bool stimulated)
	{
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		
		bool bFinish = false;
		// The callback is set before OnBeachHeadBattleShow so it is already in place if that call
		// reports completion at once; a fixed 2 second pause follows.
		battleSceneUI.m_OnChangeCardFinish = (bool finish) =>{
			bFinish = finish;
		};
		
		battleSceneUI.OnBeachHeadBattleShow (br.fighters,stimulated);
		while(!bFinish)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(2.0f);
		
		int nRound = 0;
		foreach(BattleRoundProto round in br.battleRounds)
		{
			nRound++;
			battleSceneUI.SetRoundCound(nRound);
			
			foreach(BattleActionProto action in round.battleActions)
			{
				while(!m_bSkillFinish)
				{
					yield return 0;
				}

				yield return new WaitForSeconds(0.1f);

				float fDur = 0.0f;
				bool bMassSkill = false;
				foreach(BattleMessageProto msg in action.battleMessages)
				{
					m_bSkillFinish = false;
					ProcessMessage(msg);
					
					if(msg.type == (int)BattleMessageTypeEnum.START_SKILL)
					{
						bMassSkill = IsMassSkill(msg, out fDur);
						yield return new WaitForSeconds(0.2f);
					}
				}
				
				if(bMassSkill)
				{
					yield return new WaitForSeconds(fDur);
				}
			}
		}

		while(!m_bSkillFinish)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		bool bEnd = false;
		battleSceneUI.m_OnBattleOver = (bool bOver) =>{
			bEnd = bOver;
		};
		battleSceneUI.BattleOver(br.winner);

		while(!bEnd)
		{
			yield return 0;
		}


		Globals.Instance.SoundManager.StopBattleMusic();

		// bEnd is reused for the result screen: it becomes true once m_BattleResultShow reports
		// the screen hidden, after which the main UI and the occupy UI open.
		bEnd = false;

		if(br.winner == 0)
		{	
			Globals.Instance.GUIListener.OnBattleResultUIShow(true,0);
		}
		else{
			Globals.Instance.GUIListener.OnBattleResultUIShow(false,0);
		}
	
		
		BattleResultUI battleResultUI = Globals.Instance.GUIListener.battleResultUI;
		if(br.winner != 0)
			battleResultUI.OnBeachHeadLayout();

		battleResultUI.m_BattleResultShow = (bool bShow) =>
		{
			bEnd = !bShow;
		};

		while(!bEnd)
		{
			yield return 0;
		}
		
		Globals.Instance.GUIListener.EnterMainUI(false);
		Globals.Instance.GUIListener.OnBeachHeadOccupyUIShow(true);
	}
	
	public void StartBeachHeadBattle (BattleResultProto br,bool stimulated)
	{
		Globals.Instance.GUIListener.CloseMainInfoUI();
		
		Globals.Instance.GUIListener.OnBattleSceneUIShow(true);
		BattleSceneUI battleSceneUI = Globals.Instance.GUIListener.battleSceneUI;
		
		m_bSkillFinish = true;

		bool bLeftWin = false;
		if(br.winner == 1)
			bLeftWin = true;
		
		battleSceneUI.SetFighterInfo(br.fighters, bLeftWin);

		// isResistBattle is consumed here: a resist battle skips the BeachHeadConquer record and
		// resets the flag, so the next plain beach-head battle records again.
		if(!isResistBattle)
			Globals.Instance.DataAnalysisManager.CollectData (DataAnalysisManager.DataAnalysisType.BeachHeadConquer ,br.winner.ToString());
		else
			isResistBattle = false;

		StartCoroutine(DoBeachHeadBattleDetail(br,stimulated));
	}

	bool isResistBattle = false;
	/// <summary>
	/// Raises the flag before delegating so the shared start path suppresses its conquer record,
	/// then records BeachHeadFreedom with the winner as text.
	/// </summary>
	public void StartResistBattle (BaseResistanceBattleResultProto proto)
	{
		isResistBattle = true;
		StartBeachHeadBattle(proto.battleResult,proto.stimulated);
		Globals.Instance.DataAnalysisManager.CollectData (DataAnalysisManager.DataAnalysisType.BeachHeadFreedom,proto.battleResult.winner.ToString());
	}
}
