/*
 * Runs the battle screen. It fills six bottom slots for the player's cards and six top slots for
 * the enemy's cards, scrolls the background between battles, and passes server battle messages
 * (skill starts, hits, cures, HP changes, deaths) on to the actor in each slot. OnShow for stages,
 * OnBeachHeadBattleShow and OnPVPBattleShow each start a coroutine. It loads a background,
 * rebuilds the own cards with ShowOwnSandbox, clears and fills the enemy slots with
 * EnemyCardCreate, and sets the visible controls with AjustLayout. In battle messages, slot ids
 * 0–5 address bottleSlots and 6–11 address topSlots[id - 6]. Results go back to callers through
 * the delegate fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using myth;
public class BattleSceneUI : MonoBehaviour
{
	/// <summary>
	/// Shrink factor for ordinary card sprites, their shadows and the own death sprites. Boss
	/// sprites in EnemyCardCreate are left at full size.
	/// </summary>
	private const float SCALE_FACTOR = 0.7f;
	public UISprite background;
	/// <summary>
	/// The player's slots, indexed 0–5. Every loop here walks six entries, so the array needs at
	/// least six.
	/// </summary>
	public GameObject[] bottleSlots;
	/// <summary>
	/// The enemy's slots. A server slot id of 6–11 maps to index id - 6 here.
	/// </summary>
	public GameObject[] topSlots;
	public UISprite speedupSprite;
	public GameObject BloodProgressBarPrefab;
	public GameObject LongBloodProgressBarPrefab;
	public GameObject BattleSandboxFramePrefab;
	public GameObject CardShadowPrefab;
	public GameObject OnePointFivePrefab;
	public UIButton StartBattleBtn;
	public UIButton LeaveBtn;
	public UIButton SpeedBtn;
	public GameObject InfoPanelWnd;
	public UILabel m_num1;
	public UILabel m_RoundCount;
	/// <summary>
	/// Number of reward items shown in m_num1. SetRewardItem(RewardProto) resets it to the item
	/// count, and each enemy death that drops a reward adds one.
	/// </summary>
	private int m_num1Val = 0;
	public UIAtlas BattleAtlas;
	public UIAtlas PVPAtlas;
	public UIAtlas BattleSceneAtlas;

	/// <summary>
	/// Vertical texture offset of the background. DoMove advances it, and each battle step covers
	/// 0.23.
	/// </summary>
	private float yPos;
	/// <summary>
	/// True while DoMove is scrolling. DoOnShow waits for it to turn false before it places the
	/// enemies.
	/// </summary>
	private bool bMove = false;
	/// <summary>
	/// Loop condition shared by every DoFrameTwinkle coroutine. Clearing it stops all of them at
	/// their next frame.
	/// </summary>
	private bool bSandboxFrameTwinkle = false;
	/// <summary>
	/// Number of enemy death animations still running. SetBloodbar raises it, DoEnemyDie lowers it,
	/// and DoBattleOver waits for zero.
	/// </summary>
	private int m_EnemyDieCount = 0;
	/// <summary>
	/// Set by DoOwnDie. Once it is true, ShowOwnSandbox rebuilds the own slots instead of only
	/// refilling their HP bars.
	/// </summary>
	private bool bHasOwnDie = false;
	/// <summary>
	/// Set after the first full build of the own slots. It lets a later stage step take the cheap
	/// HP-refill path.
	/// </summary>
	private bool bOwnSandboxShow = false;
	private bool bStartBtnTwinkle = false;
	public int m_CurrrentBattleID = -1;
	public int m_StageID = -1;
	/// <summary>
	/// Per-fighter data from the last SetFighterInfo call. IsBoss and SetBloodbar look fighters up
	/// here by their server slot id.
	/// </summary>
	private List<FighterInfo> m_FighterInfoList = new List<FighterInfo>();
	public int m_iLeaveStageType;

	/// <summary>
	/// Revive cost worked out by CalculateReviveCost. It is handed to the battle result UI and to
	/// the balance screen.
	/// </summary>
	public int m_totalPrice = 0;
	public string m_BackgroundBundleName;
	/// <summary>
	/// Stage state from the last DoOnShow. StageRevive, ShowRound and CalculateReviveCost read it,
	/// and it stays null until a stage has been shown.
	/// </summary>
	private StageStateProto m_StageStateProto = null;
	/// <summary>
	/// Enemy layout saved by OnPVPBattleShow. OnPVPCompareSandboxShow reads it back, so it must be
	/// called after OnPVPBattleShow.
	/// </summary>
	private List<TargetSandboxSlotInfo> m_PvpSandbox = null;

	public delegate void OnBattleOver(bool bEnd);
	/// <summary>
	/// Called with true both for an immediate win (winner 1) and at the end of DoBattleOver.
	/// </summary>
	public OnBattleOver m_OnBattleOver;

	public delegate void OnChangeCardFinish(bool bFinish);
	/// <summary>
	/// Called with true when a change-card sequence, a round banner, a beachhead setup or a PVP
	/// setup has finished.
	/// </summary>
	public OnChangeCardFinish m_OnChangeCardFinish;

	public delegate void OnNewGuideStep();
	public OnNewGuideStep m_OnNewGuideStep;

	public delegate void OnPVPStimulateFinish(bool bFinish);
	public OnPVPStimulateFinish m_OnPVPStimulateFinish;

	/// <summary>
	/// Hides the start button, the HP bars and the slot frames before any cards exist. The leave
	/// button is shown only by the PVP comparison view.
	/// </summary>
	private void Awake()
	{
		AjustLayout(false, false, false);
		LeaveBtn.gameObject.SetActiveRecursively(false);
	}
	
	void Start () 
	{
		// Stretches the whole screen horizontally by the global width scale and leaves height and
		// depth unchanged.
		transform.localScale = new Vector3(Globals.Instance.WidthScale, 1, 1);
	}

	/// <summary>
	/// Scrolls the background one battle step. times 1 starts yPos at 0 and times 2 starts it at
	/// 0.23, and DoMove stops at 0.23 * times. Other values keep the current yPos. Example: times 2
	/// scrolls from 0.23 to 0.46 at 0.1 per scaled second, which takes about 2.3 s at normal speed.
	/// </summary>
	public void BeginMove(int times)
	{
		StartCoroutine(DoAnim());
		if(times == 1)
		{
			yPos = 0f;
		}
		else  if(times == 2)
		{
			yPos = 0.23f;
		}

		// bMove is set before the coroutines run, so a caller that is waiting on it, such as
		// DoOnShow, sees the move as busy right away.
		bMove = true;
		BattleOnMoving();
		StartCoroutine(DoMove(times));
	}

	/// <summary>
	/// Calls Init on every own actor, waits 0.2 s, then starts the looping "Move" animation on one
	/// slot every 0.1 s. This staggers the six cards.
	/// </summary>
	IEnumerator DoAnim()
	{
		for(int i = 0; i < 6; i++)
		{
			Actor actor = bottleSlots[i].GetComponentInChildren<Actor>();
			if( actor )
			{
				actor.Init();
			}
		}

		yield return new WaitForSeconds(0.2f);

		for(int i = 0; i < 6; i++)
		{
			Actor actor = bottleSlots[i].GetComponentInChildren<Actor>();
			if( actor )
			{
				actor.m_animController.PlayAnim("Move", WrapMode.Loop);
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator DoMove(int times)
	{		
		// The background material can still be null just after the atlas has been swapped, so the
		// coroutine waits a frame at a time.
		while(background.material == null)
			yield return 0;
		
		while(true)
		{
			// Time.deltaTime follows Time.timeScale, so the speed-up setting also makes the scroll
			// faster.
			yPos += Time.deltaTime * 0.1f;
			if(yPos >= 0.23f * times)
			{
				// Reaching the target calls OnStop, which clears bMove and so releases DoOnShow.
				OnStop();
				break;
			}
			background.material.mainTextureOffset = new Vector2(0, yPos);

			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Stops every own actor's animation and puts each CardIcon back at its slot's origin.
	/// </summary>
	void OnStop()
	{
		for(int i = 0; i < 6; i++)
		{
			Actor actor = bottleSlots[i].GetComponentInChildren<Actor>();
			if( actor )
			{
				actor.m_animController.Stop();
			}

			Transform t = bottleSlots[i].transform.Find("ActorProto");
			if( t )
			{
				t = t.Find("CardIcon");
				if( t )
				{
					t.localPosition = new Vector3(0, 0, 0);
				}
			}
		}

		bMove = false;
	}

	/// <summary>
	/// Replaces the fighter list with one FighterInfo per proto. When bHpCal is true it also
	/// recomputes the revive cost.
	/// </summary>
	public void SetFighterInfo(List<FighterProto> info, bool bHpCal)
	{
		m_FighterInfoList.Clear();

		for(int i = 0, count = info.Count; i < count; i++ )
		{
			FighterInfo data = new FighterInfo();
			data.SetData(info[i]);
			m_FighterInfoList.Add(data);
		}

		if( bHpCal )
		{
			CalculateReviveCost();
		}
	}

	/// <summary>
	/// Sums the base price plus level times price factor for each own sandbox card, adds the
	/// helper's leader card when the stage has one, then scales the total by the value of
	/// other-data entry 8. Example: two cards with base 100 and factor 10 at levels 3 and 5 give
	/// 130 + 150 = 280. With a value of 0.5 the cost is 140. Cards without info or data add
	/// nothing.
	/// </summary>
	void CalculateReviveCost()
	{
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;
		PlayerPropertyCard pc = mainPlayer.m_property.m_CardPro;
		m_totalPrice = 0;
		foreach(KeyValuePair<int, long> slot in pm.m_SandboxInfo.slots)
		{
			CardInfo ci = pc.GetCard((int)slot.Value);
			if( ci != null )
			{
				CardData cd = Globals.Instance.CardManager.GetCardData(ci.id);
				if( cd != null )
				{
					m_totalPrice += cd.m_BasePrice + ci.level * cd.m_PriceFactor;
				}
			}
		}

		if( m_StageStateProto != null && m_StageStateProto.helper != null)
		{
			CardData cd = Globals.Instance.CardManager.GetCardData(m_StageStateProto.helper.leaderCardId);
			if( cd != null )
			{
				m_totalPrice += cd.m_BasePrice + m_StageStateProto.helper.leaderCardLevel * cd.m_PriceFactor;
			}
		}

		OthersData data = Globals.Instance.OtherDataManager.GetOtherData(8);
		// The cast truncates the scaled float toward zero.
		m_totalPrice = (int)(data.m_Value * m_totalPrice);
	}

	/// <summary>
	/// Uses DestroyImmediate so that a Find for "ActorProto" in the same frame, while new enemies
	/// are being added, cannot return the old child.
	/// </summary>
	public void ClearEenemySlots()
	{
		for(int i = 0; i < 6; i++)
		{
			Transform t = topSlots[i].transform.FindChild("ActorProto");
			if( t )
			{
				Object.DestroyImmediate(t.gameObject);
			}
		}
	}

	/// <summary>
	/// Removes the ActorProto, BloodBar and BattleFrame children from each own slot right away, so
	/// the rebuild that follows starts from empty slots.
	/// </summary>
	public void ClearOwnSlots()
	{
		for(int i = 0; i < 6; i++)
		{
			Transform t = bottleSlots[i].transform.FindChild("ActorProto");
			if( t )
			{
				Object.DestroyImmediate(t.gameObject);
			}

			t = bottleSlots[i].transform.FindChild("BloodBar");
			if( t )
			{
				Object.DestroyImmediate(t.gameObject);
			}

			t = bottleSlots[i].transform.FindChild("BattleFrame");
			if( t )
			{
				Object.DestroyImmediate(t.gameObject);
			}
		}
	}

	/// <summary>
	/// Closes the result and tips windows, clears needRevive and replays OnShow without the guide.
	/// If no stage state is stored, only the windows are closed.
	/// </summary>
	public void StageRevive()
	{
		Globals.Instance.DataAnalysisManager.CollectBattleReviveTimes();
		BattleResultUI battleResultUI = Globals.Instance.GUIListener.battleResultUI;
		if (battleResultUI != null)
		{
			GameObject.Destroy(battleResultUI.gameObject);
		}

		TipsUI tipsUI = Globals.Instance.GUIListener.tipsUI;
		if (tipsUI != null)
		{
			GameObject.Destroy(tipsUI.gameObject);
		}

		if (m_StageStateProto != null)
		{
			m_StageStateProto.needRevive = false;
			OnShow(m_StageStateProto, false);
		}
	}

	/// <summary>
	/// Builds the own side. Six ActorProto clones of obj are made. Unless bCheckCard is set, each
	/// gets drag support, a collider and a BattleFrame. Each sandbox entry then gets a card icon, a
	/// hidden blood bar and a shadow. Finally the stage helper is put in the friend slot.
	/// bCheckCard is the PVP comparison mode: no dragging, frames or blood bars, but icons get a
	/// collider and a CardHeadInfo. A null info always takes the full rebuild.
	/// </summary>
	void ShowOwnSandbox(Object obj, StageStateProto info, bool bCheckCard)
	{
		if (info != null && info.currentBattleId != 0 && bOwnSandboxShow == true && bHasOwnDie == false)
		{
			//to update hp bar
			for (int i = 0; i < 6; i++)
			{
				//for cards in battle slots
				UISlider us = bottleSlots[i].GetComponentInChildren<UISlider>();
				if (us != null)
				{
					// A slider value of 1 shows the HP bar as full for the next battle of the
					// stage.
					us.sliderValue = 1;
				}
			}

			return;
		}

		ClearOwnSlots();

		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;
		PlayerPropertyCard pc = mainPlayer.m_property.m_CardPro;
		PlayerPropertyFriend pf = mainPlayer.m_property.m_FriendPro;
		// Slot index the player chose for the helper card.
		int friendSlot = pm.m_SandboxInfo.friend;

		for(int i = 0; i < 6; i++)
		{
			GameObject go = Object.Instantiate(obj) as GameObject;
			if( go )
			{
				go.name = "ActorProto";
				go.transform.parent = bottleSlots[i].transform;
				go.transform.localPosition = new Vector3(0.0f, 0, 0);
				
				BattleSandboxSlotInfo ssi = go.AddComponent<BattleSandboxSlotInfo>();
				// The friend flag is set on the empty clone. It is cleared again below if that
				// slot also holds one of the player's own cards.
				if (i == friendSlot)
				{
					ssi.bFriend = true;
				}

				if (bCheckCard == false)
				{
					go.AddComponent<DragAndDrop>();

					BoxCollider bc = go.AddComponent<BoxCollider>();
					// Collider size is in the slot's local units and is only used for dragging.
					bc.size = new Vector3(130, 150, 2);
				}
			}

			if (bCheckCard == false)
			{
				//set bottle frame appearance
				GameObject newObj = Object.Instantiate(BattleSandboxFramePrefab) as GameObject;
				newObj.name = "BattleFrame";
				newObj.transform.parent = bottleSlots[i].transform;
				newObj.transform.localPosition = new Vector3(0, -10f, 0);
			}
		}

		string path = "Common/CardIcon/";
		foreach(KeyValuePair<int, long> slot in pm.m_SandboxInfo.slots)
		{
			// slot.Key indexes bottleSlots directly, so sandbox keys have to be 0–5.
			Transform t = bottleSlots[slot.Key].transform.Find("ActorProto");
			if( t )
			{
				BattleSandboxSlotInfo ssi = t.GetComponent<BattleSandboxSlotInfo>();
				if( ssi == null)
				{
					ssi = t.gameObject.AddComponent<BattleSandboxSlotInfo>();
				}

				// The card's instance id is kept so ProcessSandbox can tell whether the layout was
				// changed by dragging.
				ssi.m_InstID = (int)slot.Value;
				if (slot.Key == pm.m_SandboxInfo.leader)
				{
					ssi.bLeader = true;
					ssi.bFriend = false;
				}
				else
				{
					ssi.bFriend = false;
					ssi.bLeader = false;
				}

				// -1 marks a slot whose instance id matches no owned card. That slot keeps an
				// empty ActorProto with no icon.
				int cardId = -1;
				CardInfo ci = pc.GetCard((int)slot.Value);
				if( ci != null )
				{
					cardId = ci.id;
				}
				// in the tutorial battles fighter 0 is the chosen party's card
				if( ci != null && slot.Key == 0 && Globals.Instance.GUIListener.inNewGuide && Globals.Instance.BattleManager.m_BattleResult.Count > 0 )
				{
					cardId = Globals.Instance.BattleManager.m_BattleResult[0].fighters[0].cardId;
				}

				if( cardId == -1 )
				{
					continue;	
				}

				// A card with no CardData is skipped in the same way, and m_armID stays unset for
				// it.
				CardData cd = Globals.Instance.CardManager.GetCardData(cardId);
				if( cd != null )
				{	
					ssi.m_armID = cd.m_CardTypeID;
					// Icon prefabs are loaded from Resources under Common/CardIcon/ by the card's
					// icon name.
					GameObject proto = Object.Instantiate(Resources.Load(path + cd.m_CardIcon)) as GameObject;
					if( proto != null )
					{
						proto.name = "CardIcon";
						proto.transform.parent = t;
						proto.transform.localPosition = new Vector3(0, 0, -1);
						Transform tt = proto.transform.Find("Sprite");
						if( tt )
						{
							tt.transform.localScale *= SCALE_FACTOR;
							if( bCheckCard )
							{
								BoxCollider bc = proto.GetComponent<BoxCollider>();
								if( bc == null )
								{
									bc = proto.AddComponent<BoxCollider>();
								}
								// The collider takes the sprite's already scaled localScale as its
								// size.
								bc.size = tt.transform.localScale;

								CardHeadInfo chi = proto.GetComponent<CardHeadInfo>();
								if( chi == null )
								{
									chi = proto.AddComponent<CardHeadInfo>();
								}
								
								chi.m_CardID = ci.id;
								chi.m_Level = ci.level;
							}
						}

						if( bCheckCard == false )
						{
							GameObject newobj = Object.Instantiate(BloodProgressBarPrefab) as GameObject;
							newobj.name = "BloodBar";
							newobj.transform.parent = proto.transform;
							newobj.transform.localPosition = new Vector3(-52,  -96, 0);

							// Blood bars start hidden. AjustLayout turns them on when the battle
							// starts.
							newobj.active = false;
							newobj.SetActiveRecursively(false);
						}

						GameObject cardshadow = Object.Instantiate(Resources.Load(path + "CardShadow")) as GameObject;
						if( cardshadow != null )
						{
							cardshadow.name = "CardShadow";
							cardshadow.transform.parent = proto.transform;
							cardshadow.transform.localPosition = new Vector3(8, -8, 1);
							cardshadow.transform.localScale *= SCALE_FACTOR;
						}
					}
				}
			}
		}

		// Marks the own side as built, for the HP-refill shortcut at the top of this method.
		bOwnSandboxShow = true;

		//show helper in sandbox
		if( info != null && info.helper != null)
		{
			// The helper goes into friendSlot. Its id and flags replace whatever that slot's info
			// held.
			Transform t = bottleSlots[friendSlot].transform.Find("ActorProto");
			if( t )
			{
				BattleSandboxSlotInfo ssi = t.GetComponent<BattleSandboxSlotInfo>();
				if( ssi == null)
				{
					ssi = t.gameObject.AddComponent<BattleSandboxSlotInfo>();
				}
				
				ssi.m_InstID = info.helper.id;
				ssi.bFriend = true;
				ssi.bLeader = false;

				// The helper is drawn from its leader card id. Unlike the own cards, it always
				// gets a blood bar, whatever bCheckCard is.
				CardData cd = Globals.Instance.CardManager.GetCardData(info.helper.leaderCardId);
				if( cd != null )
				{					
					ssi.m_armID = cd.m_CardTypeID;
					GameObject proto = Object.Instantiate(Resources.Load(path + cd.m_CardIcon)) as GameObject;
					if( proto != null )
					{
						proto.name = "CardIcon";
						proto.transform.parent = t;
						proto.transform.localPosition = new Vector3(0, 0, -1);
						Transform tt = proto.transform.Find("Sprite");
						if( tt )
						{
							tt.transform.localScale *= SCALE_FACTOR;
						}
						
						GameObject newobj = Object.Instantiate(BloodProgressBarPrefab) as GameObject;
						newobj.name = "BloodBar";
						newobj.transform.parent = proto.transform;
						newobj.transform.localPosition = new Vector3(-52,  -96, 0);
						
						newobj.active = false;
						newobj.SetActiveRecursively(false);
					}

					GameObject go = Object.Instantiate(Resources.Load(path + "CardShadow")) as GameObject;
					if( go != null )
					{
						go.name = "CardShadow";
						go.transform.parent = proto.transform;
						go.transform.localPosition = new Vector3(8, -8, 1);
						go.transform.localScale *= SCALE_FACTOR;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the background load as a coroutine, because DoOnBattleBackgroundShow yields.
	/// </summary>
	void OnBattleBackgroundShow(int stageid,int stageType)
	{
		StartCoroutine(DoOnBattleBackgroundShow(stageid, stageType));
	}

	/// <summary>
	/// Picks stage data by stageType: 0 uses GetStageData, 1 uses GetBigStageData and 2 uses
	/// GetActStageData. The number after "BG_" in the scene id chooses an atlas, with every three
	/// scenes sharing one. Example: "BG_7" gives 7 / 3 + 1 = 3, so BattleBackground3 is loaded, and
	/// the background sprite is set to the atlas sprite named "BG_7". A scene id that is not a
	/// number ends the coroutine with the background unchanged.
	/// </summary>
	IEnumerator DoOnBattleBackgroundShow(int stageid, int stageType)
	{
		BundleManager bMgr = Globals.Instance.BundleManager;

		bool bEnd = false;
		StageData sd = null;
		if(stageType == 0)
		{
			sd = Globals.Instance.StageManager.GetStageData(stageid, out bEnd);
		}
		else if(stageType == 1)
		{
			sd = Globals.Instance.StageManager.GetBigStageData(stageid, out bEnd);
		}
		else if(stageType == 2)
		{
			sd = Globals.Instance.StageManager.GetActStageData(stageid);
		}
		if( sd != null )
		{
			string scenestr = sd.sceneID.Replace("BG_", string.Empty);
			int sceneID = 0;
			if( int.TryParse (scenestr, out sceneID) == false)
			{
				yield break;
			}
			sceneID = (sceneID / 3) + 1;
			m_BackgroundBundleName = "BattleBackground" + sceneID;
			// The atlas prefab is loaded from Resources and made a child of this object, so it is
			// destroyed together with the screen.
			Object obj = Resources.Load("Atlases/" + m_BackgroundBundleName, typeof(GameObject));
			if(obj)
			{
				GameObject go = Object.Instantiate(obj) as GameObject;
				go.transform.parent = transform;
				UIAtlas backAtlas = go.GetComponent<UIAtlas>();
				if( backAtlas != null )
				{
					Utility.DebugLog("count" + backAtlas.spriteList.Count.ToString(), this);
					UISprite sp = background.GetComponent<UISprite>();
					if( sp != null)
					{
						sp.atlas = backAtlas;
						sp.spriteName = backAtlas.GetSprite(sd.sceneID).name;
					}
				}
			}
			obj = null;
		}
	}

	/// <summary>
	/// Sets a fixed background offset once the material exists, waiting one frame at a time until
	/// it does.
	/// </summary>
	IEnumerator DoSetBackgroundTextureOffest(float offset)
	{
		while(true)
		{
			if( background.material != null )
			{
				background.material.mainTextureOffset = new Vector2(0, offset);
				break;
			}
			else
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Stores the stage state and waits for the background. It then rebuilds the own side and
	/// clears the enemies, and scrolls or places the background according to the battle id. It
	/// waits for the scroll to end before placing the enemies, and finally shows the restraint
	/// markers and the start button. The delays here must finish before PrepareBattle runs, or the
	/// player could start a battle while cards are still appearing.
	/// </summary>
	IEnumerator DoOnShow(StageStateProto info, bool bNewGuide)
	{
		m_StageStateProto = info;
		yield return StartCoroutine(DoOnBattleBackgroundShow(info.stageId, info.stageType));

		Object obj = Globals.Instance.BundleManager.LoadActorProto();
		ClearEenemySlots();
		ShowOwnSandbox(obj, info, false);
		
		// Battle id 3 is the value for which OnShow opens the balance screen. That view gets the
		// end offset 0.46 and the frames but no start button. Ids 1 and 2 scroll one step unless a
		// revive is pending, and id 0 sits at offset 0.
		if (info.currentBattleId > 0)
		{
			if( info.currentBattleId == 3)
			{
				StartCoroutine(DoSetBackgroundTextureOffest(0.46f));

				AjustLayout(false, false, true);
			}
			else if (info.needRevive == false)
			{
				BeginMove(info.currentBattleId);
			}
		}
		else
		{
			StartCoroutine(DoSetBackgroundTextureOffest(0f));
		}

		if (info.needRevive == true)
		{
			// The revive cost is computed again here, before the result UI is shown with it.
			CalculateReviveCost();
			Globals.Instance.GUIListener.OnBattleResultUIShow(false, m_totalPrice);
		}

		// The round counter restarts at 0 for every stage battle; SetRoundCound updates it as
		// rounds pass.
		m_RoundCount.text = "0/30";

		// Enemies are placed only after the background scroll has stopped.
		while (bMove == true)
		{
			yield return 0;
		}

		if (info.currentBattleId == 2 && info.needRevive == false)
		{
			// The enemy-coming banner plays before the enemies of battle 2 appear.
			yield return StartCoroutine(DoEnemyComing(false));
		}
		
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;
		PlayerPropertyCard pc = mainPlayer.m_property.m_CardPro;
		PlayerPropertyFriend pf = mainPlayer.m_property.m_FriendPro;
		foreach(StageBattleEnemyProto enemy in info.currentBattleEnemies)
		{
			int slot = enemy.slotId;
			// Stage enemy slot ids run 6–11, so subtracting 6 gives the topSlots index.
			EnemyCardCreate(obj, slot -6, enemy.cardId, enemy.level, enemy.isBoss, false);
		}

		if (bNewGuide == false)
		{
			if( info.currentBattleId != 3)
			{
				// Restraint markers are skipped for battle id 3.
				SandboxRestraintShow();
			}

			if (info.currentBattleId == 2)
			{
				// For battle 2 the coroutine waits 2 s, flags a share and captures a screenshot
				// under the boss-defeat share stage, then waits 0.5 s more.
				yield return new WaitForSeconds(2.0f);
				
				//open the share page
				Globals.Instance.ShareManager.isNeedShare = true;
				Globals.Instance.ShareManager.CaptureScreenshot(ShareManager.ShareStage.STAGE_DEFEAT_BOSS);
				yield return new WaitForSeconds(0.5f);
			}

		}
		else
		{
			if( m_OnNewGuideStep != null )
			{
				// During the guide the guide callback runs instead of the restraint markers and
				// the share.
				m_OnNewGuideStep();
			}
		}
	
		
		if (bNewGuide == false)
		{
			if( info.currentBattleId >= 0 && info.currentBattleId < 3)
			{
				// Only battle ids 0–2 get the start button and the draggable frames.
				PrepareBattle();
			}

			SetRewardItem(info.box);
		}
		else
		{
			// In the guide every control stays hidden. The guide code is left to drive what comes
			// next.
			AjustLayout(false, false, false);
		}

		yield return 0;
	}

	/// <summary>
	/// Places one enemy card in topSlots[slot], where slot is 0–5. Bosses keep their full-size
	/// sprite and get the long blood bar. A boss in slots 3–5 is moved down 60 and one in slots 0–2
	/// is moved up 60. The icon, the blood bar parts and the shadow all fade in from alpha 0. With
	/// bCheckCard there is no blood bar, and non-boss icons get a collider and a CardHeadInfo.
	/// </summary>
	void EnemyCardCreate(Object obj, int slot, int cardID, int level, bool isBoss, bool bCheckCard)
	{
		GameObject go = Object.Instantiate(obj) as GameObject;
		if( go )
		{
			BattleSandboxSlotInfo ssi = go.GetComponent<BattleSandboxSlotInfo>();
			if( ssi == null)
			{
				ssi = go.AddComponent<BattleSandboxSlotInfo>();
			}
			go.name = "ActorProto";
			go.transform.parent = topSlots[slot].transform;
			if( isBoss == false)
			{
				go.transform.localPosition = new Vector3(0.0f, 0, 0);
			}
			else if( slot > 2 && slot < 6)
			{
				go.transform.localPosition = new Vector3(0.0f, -60.0f, 0);
			}
			else if( slot >=0 && slot < 3)
			{
				go.transform.localPosition = new Vector3(0.0f, 60.0f, 0);
			}
			string path = "Common/CardIcon/";

			CardData cd = Globals.Instance.CardManager.GetCardData(cardID);
			if( cd != null )
			{
				ssi.m_armID = cd.m_CardTypeID;
				Utility.DebugLog(cd.m_CardIcon, this);
				GameObject proto = Object.Instantiate(Resources.Load(path+cd.m_CardIcon)) as GameObject;
				if( proto != null )
				{
					proto.name = "CardIcon";
					proto.transform.parent = go.transform;
					proto.transform.localPosition = new Vector3(0, 0, 0);
					UISprite us = proto.GetComponentInChildren<UISprite>();
					if( us )
					{
						us.MakePixelPerfect();
						// Alpha is set to 0 before the fade so the icon does not flash at full
						// opacity for one frame.
						us.alpha = 0f;
					}
					StartCoroutine(DoSpriteFadeInOut(proto, 0.5f, true));

					Transform tt = proto.transform.Find("Sprite");
					if( isBoss == false)
					{
						if( tt )
						{
							//default
							tt.transform.localScale *= SCALE_FACTOR;
							if( bCheckCard )
							{
								BoxCollider bc = proto.GetComponent<BoxCollider>();
								if( bc == null )
								{
									bc = proto.AddComponent<BoxCollider>();
								}
								bc.size = tt.transform.localScale;

								CardHeadInfo chi = proto.GetComponent<CardHeadInfo>();
								if( chi == null )
								{
									chi = proto.AddComponent<CardHeadInfo>();
								}
								
								chi.m_CardID = cardID;
								chi.m_Level = level;
							}
						}
					}

					if( bCheckCard == false )
					{
						GameObject newobj = null;
						if( isBoss == false)
						{
							newobj = Object.Instantiate(BloodProgressBarPrefab) as GameObject;
							newobj.name = "BloodBar";
							newobj.transform.parent = proto.transform;
							newobj.transform.localPosition = new Vector3(-52,  -96, 0);
						}
						else
						{
							newobj = Object.Instantiate(LongBloodProgressBarPrefab) as GameObject;
							newobj.name = "BloodBar";
							newobj.transform.parent = proto.transform;
							newobj.transform.localPosition = new Vector3(-95,  -125, 0);
						}
						// The blood bar prefabs must have children named Background and
						// Foreground. The two fade in at different speeds, 0.8 and 0.5.
						tt = newobj.transform.Find("Background");
						StartCoroutine(DoSpriteFadeInOut(tt.gameObject, 0.8f, true));
						tt = newobj.transform.Find("Foreground");
						StartCoroutine(DoSpriteFadeInOut(tt.gameObject, 0.5f, true));
					}

					GameObject cardshadow = Object.Instantiate(CardShadowPrefab) as GameObject;
					if( cardshadow != null )
					{
						cardshadow.name = "CardShadow";
						cardshadow.transform.parent = proto.transform;
						cardshadow.transform.localPosition = new Vector3(8, -8, 2);
						if( isBoss == false)
						{
							cardshadow.transform.localScale *= SCALE_FACTOR;
						}

						StartCoroutine(DoSpriteFadeInOut(cardshadow, 0.5f, true));
					}

					// Init runs after the icon and the bar are attached, so the actor can find
					// them.
					Actor actor = go.transform.GetComponent<Actor>();
					if( actor != null)
					{
						actor.Init();
					}
				}
			}
		}
	}	

	/// <summary>
	/// Banner sequence: the background strip springs in from x -600 over 0.4 s. The title then
	/// fades in at speed 4, which takes about 0.25 s, while shrinking from a large scale, and the
	/// object named "Camera" shakes. After 1.5 s both slide out in opposite directions, fade, and
	/// are destroyed 0.6 s later, about 3.2 s in all. bChangeCard switches to the change-card
	/// sprites.
	/// </summary>
	IEnumerator DoEnemyComing(bool bChangeCard)
	{
		yield return new WaitForSeconds(0.2f);
	
		int index = ConstValue.Battle_EnenyComing_Background;
		int index1 = ConstValue.Battle_EnenyComing;
		if( bChangeCard )
		{
			index = ConstValue.Battle_ChangeCard_Background;
			index1 = ConstValue.Battle_ChangeCard;
		}
		UISprite sp = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[index].name);
		UISprite sp1 = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[index1].name);
		
		if( sp != null )
		{
			sp.MakePixelPerfect();
			// Depth 1 and 2 keep the title drawn above its background strip.
			sp.depth = 1;
			sp.transform.localPosition = new Vector3(-600, 200, -3);
			iTween.MoveTo(sp.gameObject, iTween.Hash(	"position", new Vector3(0, 200, -3), 
			                                          	"islocal", true,
			                                          	"easetype", iTween.EaseType.spring,
			                                          	"time", 0.4f)  );
		}

		if( sp1 != null )
		{
			sp1.MakePixelPerfect();
			sp1.depth = 2;
			sp1.alpha = 0;
			sp1.transform.localPosition = new Vector3(0, 200, -3);
			
			yield return new WaitForSeconds(0.4f);
			
			StartCoroutine(DoSpriteFadeInOut(sp1.gameObject, 4, true));
			
			iTween.ScaleFrom(sp1.gameObject, iTween.Hash(		"scale", new Vector3(798, 272, -3), 
			                                             	"islocal", true,
			                                             	"easetype", iTween.EaseType.bounce,
			                                             	"time", 0.4f)  );
			yield return new WaitForSeconds(0.2f);
			
			GameObject camObj = GameObject.Find("Camera");
			if (camObj != null)
			{
				iTween.ShakePosition(camObj, new Vector3(10, 10, 1), 0.5f);
			}
		}

		yield return new WaitForSeconds(1.5f);
		
		iTween.MoveTo(sp.gameObject, iTween.Hash(	"position", new Vector3(550, 200, -3), 
		                                    	"islocal", true,
		                                    	"easetype", iTween.EaseType.easeInBack,
		                                    	"time", 0.6f)  );
		iTween.MoveTo(sp1.gameObject, iTween.Hash(		"position", new Vector3(-550, 200, -3), 
		                                  			"islocal", true,
		                                         	"easetype", iTween.EaseType.easeInBack,
		                                         	"time", 0.6f)  );
		yield return new WaitForSeconds(0.3f);

		StartCoroutine(DoSpriteFadeInOut(sp.gameObject, 4, false));
		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject,4, false));
		yield return new WaitForSeconds(0.6f);

		Destroy(sp.gameObject);
		Destroy(sp1.gameObject);
	}

	/// <summary>
	/// Fades the first UISprite, UISlicedSprite or UIFilledSprite found under go. Alpha moves by
	/// speed times scaled deltaTime each frame, from 0 up to at least 1 or from 1 down to at most
	/// 0. Example: speed 4 takes about 0.25 s and speed 0.5 about 2 s. The last value written can
	/// pass 1 or 0 by one frame's step. The coroutine ends at once if go is null or holds no
	/// sprite, and stops as soon as the sprite is gone.
	/// </summary>
	IEnumerator DoSpriteFadeInOut(GameObject go, float speed, bool bIn)
	{
		if( go == null )
		{
			yield break;
		}
		UIWidget sp = null;


		if(go.GetComponentInChildren<UISprite>())
		{
			sp = go.GetComponentInChildren<UISprite>();
		}
		else if(go.GetComponentInChildren<UISlicedSprite>())
		{
			sp = go.GetComponentInChildren<UISlicedSprite>();
		}
		else if(go.GetComponentInChildren<UIFilledSprite>())
		{
			sp = go.GetComponentInChildren<UIFilledSprite>();
		}
			
		float alpha = 1.0f;
		if( bIn )
		{
			alpha = 0.0f;
		}
		while(true)
		{
			if( bIn )
			{
				alpha += Time.deltaTime * speed;
			}
			else
			{
				alpha -= Time.deltaTime * speed;
			}

			if( sp )
			{
				sp.alpha = alpha;
				if( bIn )
				{
					if( alpha >= 1.0f )
					{
						break;
					}
				}
				else
				{
					if( alpha <= 0.0f )
					{
						break;
					}
				}
			}
			else
			{
				yield break;
			}
			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Removes the markers named RestraintSlot0 to RestraintSlot2 from this object.
	/// </summary>
	void ClearSandboxRestraint()
	{
		for( int i = 0; i < 3; i++)
		{
			Transform t = transform.Find("RestraintSlot" + i);
			if( t )
			{
				Object.DestroyImmediate(t.gameObject);
			}
		}
	}

	/// <summary>
	/// Compares the arm types of the three front slot pairs, own slot i against enemy slot i. When
	/// GetRestraintState returns 0 or 1, a marker is placed between them at x = -180, 0 or 180 and
	/// faded in. A result of -1, or a side without slot info, gets no marker.
	/// </summary>
	public void SandboxRestraintShow()
	{
		ClearSandboxRestraint();

		OtherDataManager odm = Globals.Instance.OtherDataManager;
		for(int i = 0; i < 3; i++)
		{
			BattleSandboxSlotInfo ssiown = bottleSlots[i].GetComponentInChildren<BattleSandboxSlotInfo>();
			int ownArmType = -1;
			int enemyArmType = -1;
			if (ssiown != null)
			{
				ownArmType = ssiown.m_armID;
			}
			
			BattleSandboxSlotInfo ssienemy = topSlots[i].GetComponentInChildren<BattleSandboxSlotInfo>();
			if (ssienemy != null)
			{
				enemyArmType = ssienemy.m_armID;
			}

			if( ownArmType == -1 || enemyArmType == -1 )
			{
				continue;	
			}
			
			int restraintType = odm.GetRestraintState(ownArmType, enemyArmType);
			if( restraintType == -1 )
			{
				continue;
			}
			
			GameObject objRestraint = new GameObject();
			objRestraint.name = "RestraintSlot" + i;
			objRestraint.transform.parent = transform;
			objRestraint.transform.localPosition = new Vector3( -180 + i * 180, 0, 0);

			int spriteIndex = -1;
			// Each state uses a different BattleAtlas sprite index. Any other state leaves
			// spriteIndex at -1, so the marker object is created empty.
			if( restraintType == 0)	//restrained
			{
				spriteIndex = 40;
			}
			else if( restraintType == 1)	//restraint
			{
				spriteIndex = 39;
			}
			
			if( spriteIndex != -1 )
			{
				UISprite sp = NGUITools.AddSprite(objRestraint, BattleAtlas, BattleAtlas.spriteList[spriteIndex].name);
				StartCoroutine(DoSpriteFadeInOut(objRestraint.gameObject, 0.5f, true));
			}
		}
	}

	/// <summary>
	/// Picks the speed icon for m_Speedup 0, 1 or 2 and sets Time.timeScale to m_Speedup + 1,
	/// giving 1, 2 or 3. A value outside 0–2 keeps the old icon but still changes the time scale.
	/// </summary>
	void OnSpeedupShow()
	{
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;
		
		switch( pm.m_Speedup )
		{
		case 0:		//normal
		{
			speedupSprite.spriteName = BattleAtlas.spriteList[ConstValue.BattleSpeedup_1].name;
			break;
		}
		case 1:		//one and half
		{
			speedupSprite.spriteName = BattleAtlas.spriteList[ConstValue.BattleSpeedup_2].name;
			break;
		}
		case 2:		//double
		{
			speedupSprite.spriteName = BattleAtlas.spriteList[ConstValue.BattleSpeedup_3].name;
			break;
		}
		default:
			break;
		}
		Time.timeScale = pm.m_Speedup + 1;
	}

	public void BattleChangeCard(List<ChangeCardProto> changeCards)
	{
		StartCoroutine(DoBattleChangeCard(changeCards));
	}

	/// <summary>
	/// Plays the change-card banner and then, for each change, adds the new card's icon under the
	/// enemy's ActorProto. It hands the swap to DoChangeCardAnim, which runs in parallel, and
	/// reports m_OnChangeCardFinish(true) 0.5 s after the last swap starts. Changes whose slot has
	/// no ActorProto, no CardIcon or no card data are skipped.
	/// </summary>
	IEnumerator DoBattleChangeCard(List<ChangeCardProto> changeCards)
	{
		yield return StartCoroutine(DoEnemyComing(true));

		string pathstr = "Common/CardIcon/";
		int count = changeCards.Count;
		for(int i = 0; i < count; i++)
		{
			int slotid = changeCards[i].slotId;
			Transform t = topSlots[slotid - 6].transform.FindChild("ActorProto");
			if( t )
			{
				Transform t1 = t.Find("CardIcon");
				if( t1 )
				{
					CardData cd = Globals.Instance.CardManager.GetCardData(changeCards[i].toCardId);
					if( cd != null )
					{				
						GameObject cardIcon = Object.Instantiate(Resources.Load(pathstr + cd.m_CardIcon)) as GameObject;
						if( cardIcon != null )
						{
							cardIcon.name = "CardIcon";
							cardIcon.transform.parent = t;
							cardIcon.transform.localPosition = new Vector3(0, 0, 0);
							// IsBoss is given the server slot id (6–11), because m_FighterInfoList
							// is keyed that way.
							bool isBoss = IsBoss(slotid);
							Transform tt = cardIcon.transform.Find("Sprite");
							if( tt )
							{
								if( isBoss == false )
								{
									tt.localScale *= SCALE_FACTOR;
								}
								else
								{
									// Server slots 9–11 and 6–8 match topSlots 3–5 and 0–2, so
									// bosses get the same ±60 shift as in EnemyCardCreate.
									if( slotid > 8 && slotid < 12)
									{
										t.localPosition = new Vector3(0.0f, -60.0f, 0);
									}
									else if( slotid < 9 && slotid >=6)
									{
										t.localPosition = new Vector3(0.0f, 60.0f, 0);
									}
								}
							}
							
							Actor actor = topSlots[slotid - 6].GetComponentInChildren<Actor>();
							if (actor)
							{
								StartCoroutine(DoChangeCardAnim(cardIcon, t1.gameObject, actor, isBoss));
							}
						}
					}
					
				}
			}
		}

		yield return new WaitForSeconds(0.5f);

		if (m_OnChangeCardFinish != null)
			m_OnChangeCardFinish(true);
	}

	/// <summary>
	/// Moves the HP bar from the old icon to the new one so the current HP display is kept, then
	/// destroys the old icon. DestroyImmediate leaves only the new "CardIcon" for later lookups by
	/// name. The new icon fades in and bounces down from twice its size, and the actor is
	/// re-initialised 0.1 s later.
	/// </summary>
	IEnumerator DoChangeCardAnim(GameObject tocard, GameObject fromCard, Actor actor, bool isBoss)
	{
		Transform blood = fromCard.transform.Find("BloodBar");
		if( blood )
		{
			blood.transform.parent = tocard.transform;
			if( isBoss == false )
			{
				blood.transform.localPosition = new Vector3(-52,  -96, 0);
			}
			else
			{
				blood.transform.localPosition = new Vector3(-95,  -125, 0);
			}
		}

		Object.DestroyImmediate(fromCard.gameObject);

		UISprite sp = tocard.GetComponentInChildren<UISprite>();
		
		Vector3 fromVec3 = new Vector3(2, 2, 0);
		StartCoroutine(DoSpriteFadeInOut(tocard, 4, true));
		
		iTween.ScaleFrom(tocard, iTween.Hash(		"scale", fromVec3, 
		                                        "islocal", true,
		                                        "easetype", iTween.EaseType.bounce,
		                                        "time", 0.4f)  );
		yield return new WaitForSeconds(0.1f);

		actor.Init();
	}

	/// <summary>
	/// Shows a "round X / 3" banner. With num -1 the stored battle id decides: 1 shows round 2, 2
	/// shows round 3, and anything else shows round 1. num 1–3 picks the round directly. Without
	/// stored stage state it shows round 1. The second number is always the round-3 sprite.
	/// </summary>
	public void ShowRound(int num = -1)
	{
		UISprite sp1 = null;
		UISprite sp2 = null;
		UISprite sp3 = null;

		int index = ConstValue.BattleRound_1;
		if (m_StageStateProto != null)
		{
			if (num == -1)
			{
				//it is a old save data
				if (m_StageStateProto.currentBattleId == 1)
				{
					index = ConstValue.BattleRound_2;
				}
				else if (m_StageStateProto.currentBattleId == 2)
				{
					index = ConstValue.BattleRound_3;
				}
				
			}
			else
			{
				//set round number
				if (num == 1)
				{
					index = ConstValue.BattleRound_1;
				}
				else if (num == 2)
				{
					index = ConstValue.BattleRound_2;
				}
				else if (num == 3)
				{
					index = ConstValue.BattleRound_3;
				}
			}
		}

		sp1 = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[index].name);

		if( sp1 )
		{
			sp1.name = "num1";
			sp1.MakePixelPerfect();
			sp1.transform.localPosition = new Vector3(-50, 20, -1);
		}

		sp2 = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[ConstValue.BattleRound_Seperate].name);
		if( sp2 )
		{
			sp2.name = "sep";
			// The separator starts invisible and is faded in by DoRoundShow 0.2 s after the
			// numbers arrive.
			sp2.alpha = 0f;
			sp2.MakePixelPerfect();
			sp2.transform.localPosition = new Vector3(0, 0, -1);
		}

		sp3 = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[ConstValue.BattleRound_3].name);
		if( sp3 )
		{
			sp3.name = "num2";
			sp3.MakePixelPerfect();
			sp3.transform.localPosition = new Vector3(30, -20, -1);
		}
		
		StartCoroutine(DoRoundShow(sp1.gameObject, sp2.gameObject, sp3.gameObject));
	}

	/// <summary>
	/// Both numbers spring in from x ±600 over 0.4 s and the separator fades in at 0.2 s. All three
	/// fade out after a further 1 s and are destroyed 0.4 s later, and then
	/// m_OnChangeCardFinish(true) is called.
	/// </summary>
	IEnumerator DoRoundShow(GameObject sp1, GameObject sp2, GameObject sp3)
	{
		iTween.MoveFrom(sp1, iTween.Hash(	"position", new Vector3(-600, 0, -1),
		                                 "islocal", true,
		                                 "easetype", iTween.EaseType.spring,
		                                 "time", 0.4f) );
		
		iTween.MoveFrom(sp3, iTween.Hash(	"position", new Vector3(600, 0, -1),
		                                 "islocal", true,
		                                 "easetype", iTween.EaseType.spring,
		                                 "time", 0.4f) );

		yield return new WaitForSeconds(0.2f);

		StartCoroutine(DoSpriteFadeInOut(sp2.gameObject, 4, true));

		yield return new WaitForSeconds(1.0f);
		
		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject, 4, false));
		StartCoroutine(DoSpriteFadeInOut(sp2.gameObject, 4, false));
		StartCoroutine(DoSpriteFadeInOut(sp3.gameObject,4, false));

		yield return new WaitForSeconds(0.4f);
		
		Destroy(sp1.gameObject);
		Destroy(sp2.gameObject);
		Destroy(sp3.gameObject);

		if (m_OnChangeCardFinish != null)
			m_OnChangeCardFinish(true);
	}
	
	/// <summary>
	/// Applies the stored speed first. For battle id 3 it opens the balance screen, passing the
	/// helper's player info (null without a helper) and the current m_totalPrice, which is not
	/// recomputed here. It then starts the stage setup coroutine.
	/// </summary>
	public void OnShow(StageStateProto info, bool bNewGuide)
	{
		OnSpeedupShow();
		if(info.currentBattleId == 3)
		{
			Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
			PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;
			PlayerPropertyFriend pf = mainPlayer.m_property.m_FriendPro;
			BriefPlayersInfo bi = null;
			if( info.helper != null )
			{
				bi = pf.GetPlayerInfo(info.helper.id);
			}
			Utility.DebugLog("EnterBattleBalance", this);
			Globals.Instance.GUIListener.EnterBattleBalance(info.box, bi, pm.m_level, pm.m_exp, pm.m_energy, m_totalPrice);
		}

		StartCoroutine(DoOnShow(info, bNewGuide));
	}

	/// <summary>
	/// Beachhead setup. The stage background is hidden in favour of the PVP backdrop and the own
	/// side is rebuilt. The stimulate animation runs first if requested. Enemies come from fighters
	/// whose id is above 5 and are all placed at level 1. HP bars are shown straight away and
	/// m_OnChangeCardFinish(true) reports the end.
	/// </summary>
	IEnumerator DoOnBeachHeadBattleShow(List<FighterProto> cards, bool stimulated)
	{
		background.gameObject.active = false;
		LoadPvpBackground();

		Object obj = Globals.Instance.BundleManager.LoadActorProto();
		ClearEenemySlots();
		ShowOwnSandbox(obj, null, false);
		if( stimulated )
		{
			yield return StartCoroutine(DoShowStimulate());
		}
		foreach(FighterProto enemy in cards)
		{
			int slot = enemy.id;
			if( slot <= 5 )
			{
				continue;
			}

			EnemyCardCreate(obj, slot -6, enemy.cardId, 1, enemy.isBoss, false);
		}

		AjustLayout(false, true, false);
		m_RoundCount.text = "0/30";

		if (m_OnChangeCardFinish != null)
			m_OnChangeCardFinish(true);

		yield return 0;
	}

	public void OnBeachHeadBattleShow(List<FighterProto> cards, bool stimulated)
	{
		OnSpeedupShow();
		StartCoroutine(DoOnBeachHeadBattleShow(cards, stimulated));

		// Switches the music to the battle track as the setup coroutine starts.
		Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
	}

	/// <summary>
	/// Instantiates the PVP background atlas under this object and adds its first sprite as a full
	/// backdrop at z 3, behind the cards.
	/// </summary>
	void LoadPvpBackground()
	{
		Object obj = Resources.Load("Atlases/PVPBackground", typeof(GameObject));
		if(obj != null)
		{
			GameObject go = Object.Instantiate(obj) as GameObject;
			go.transform.parent = transform;
			UIAtlas backAtlas = go.GetComponent<UIAtlas>();
			if( backAtlas != null )
			{	
				UISprite sp = NGUITools.AddSprite(gameObject, backAtlas, backAtlas.spriteList[0].name);
				if( sp != null )
				{
					sp.MakePixelPerfect();
					sp.transform.localPosition = new Vector3(0, 0f, 3);
				}
			}
		}
		
		obj = null;
	}

	/// <summary>
	/// PVP setup. Unlike stage enemies, the enemy slotId is used as the topSlots index directly,
	/// with no minus 6. The enemy-coming banner plays only when the battle is not stimulated, and
	/// the finish callback follows 0.2 s after the enemies are placed.
	/// </summary>
	IEnumerator DoOnPVPBattleShow(List<TargetSandboxSlotInfo> sandbox, bool stimulate)
	{
		background.gameObject.active = false;
		LoadPvpBackground();

		Object obj = Globals.Instance.BundleManager.LoadActorProto();
		ClearEenemySlots();
		ShowOwnSandbox(obj, null, false);
		AjustLayout(false, true, false);
		m_RoundCount.text = "0/30";

		if( stimulate == false )
		{
			yield return StartCoroutine(DoEnemyComing(false));
		}

		foreach(TargetSandboxSlotInfo enemy in sandbox)
		{
			int slot = enemy.slotId;
			EnemyCardCreate(obj, slot, enemy.cardID, enemy.cardLevel, false, false);
		}

		yield return new WaitForSeconds(0.2f);

		if (m_OnChangeCardFinish != null)
			m_OnChangeCardFinish(true);
		
		yield return 0;
	}

	public void OnPVPBattleShow(List<TargetSandboxSlotInfo> sandbox, bool stimulate)
	{
		OnSpeedupShow();
		// Kept for OnPVPCompareSandboxShow, which lays out the same enemies again.
		m_PvpSandbox = sandbox;
		StartCoroutine(DoOnPVPBattleShow(sandbox, stimulate));

		Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.BattleSound);
	}

	/// <summary>
	/// After a PVP battle, shows both sides again in check mode, so icons can be tapped for card
	/// info. It adds the restraint markers, shows the leave button and hides the info panel.
	/// </summary>
	public void OnPVPCompareSandboxShow()
	{
		Object obj = Globals.Instance.BundleManager.LoadActorProto();
		ClearEenemySlots();
		ShowOwnSandbox(obj, null, true);

		foreach(TargetSandboxSlotInfo enemy in m_PvpSandbox)
		{
			int slot = enemy.slotId;
			EnemyCardCreate(obj, slot, enemy.cardID, enemy.cardLevel, false, true);
		}

		SandboxRestraintShow();

		LeaveBtn.gameObject.SetActiveRecursively(true);
		InfoPanelWnd.SetActiveRecursively(false);
	}

	public void ShowStimulate()
	{
		StartCoroutine(DoShowStimulate());
	}

	/// <summary>
	/// Stimulate banner: the strip springs in, the title bounces and fades in, the camera shakes,
	/// and both fade out at speed 1 and are destroyed. After that a rising "mark" from
	/// OnePointFivePrefab appears over each filled own slot for 2 s. The marks are then removed and
	/// m_OnPVPStimulateFinish(true) is called.
	/// </summary>
	IEnumerator DoShowStimulate()
	{
		int index = 6;
		int index1 = ConstValue.PVP_StimulateBattle;

		UISprite sp = NGUITools.AddSprite(gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[index].name);
		if( sp )
		{
			sp.depth = 0;
			sp.transform.localPosition = new Vector3(0, 0, -1);
			sp.MakePixelPerfect();
		}

		UISprite sp1 = NGUITools.AddSprite(gameObject, PVPAtlas, PVPAtlas.spriteList[index1].name);
		if( sp1 )
		{
			sp1.depth = 1;
			sp1.alpha = 0f;
			sp1.transform.localPosition = new Vector3(0, 0, -2);
			sp1.MakePixelPerfect();
		}

		iTween.MoveFrom(sp.gameObject, iTween.Hash(	"position", new Vector3(-620, 0, -1),
		                                           "islocal", true,
		                                           "easetype", iTween.EaseType.spring,
		                                           "time", 0.4f) );
		
		yield return new WaitForSeconds(0.4f);

		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject, 4, true));
	
		iTween.ScaleFrom(sp1.gameObject, iTween.Hash(		"scale", new Vector3(560, 154, -1), 
		                                             		"islocal", true,
		                                             		"easetype", iTween.EaseType.bounce,
		                                             		"time", 0.4f)  );
		yield return new WaitForSeconds(0.2f);
		
		GameObject camObj = GameObject.Find("Camera");
		if (camObj != null)
		{
			iTween.ShakePosition(camObj, new Vector3(10, 10, 1), 0.5f);
		}
	
		yield return new WaitForSeconds(0.5f);

		StartCoroutine(DoSpriteFadeInOut(sp.gameObject, 1, false));
		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject,1, false));

		yield return new WaitForSeconds(1.0f);

		Object.Destroy(sp.gameObject.gameObject);
		Object.Destroy(sp1.gameObject.gameObject);

		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;

		foreach(KeyValuePair<int, long> slot in pm.m_SandboxInfo.slots)
		{
			GameObject go = Object.Instantiate(OnePointFivePrefab) as GameObject;
			go.name = "mark";
			go.transform.parent = bottleSlots[slot.Key].transform;
			go.transform.localPosition = new Vector3(0, 0, -2);
			
			// Only the y coordinate is tweened, to 100 in local space over 2 s.
			iTween.MoveTo(go, iTween.Hash(		"y", 100,
			                              		"time", 2,
			                              		"islocal", true,
			                              		"easetype", iTween.EaseType.linear)  );
		}

		yield return new WaitForSeconds(2.0f);

		for(int ii = 0; ii < 6; ii++)
		{
			Transform t = bottleSlots[ii].transform.Find("mark");
			if( t )
			{
				Object.Destroy(t.gameObject);
			}
		}

		if (m_OnPVPStimulateFinish != null)
		{
			m_OnPVPStimulateFinish(true);
		}
	}

	/// <summary>
	/// Returns to the main UI, closes the PVP window and switches back to the main page music.
	/// </summary>
	public void OnLeaveBtnClick()
	{	
		Globals.Instance.GUIListener.EnterMainUI(false);
		Globals.Instance.GUIListener.OnPvpUIShow(false);

		Globals.Instance.SoundManager.NotifySoundSwitch(SoundManager.SoundType.MainPageSound);
	}

	/// <summary>
	/// Resets the counter to the number of items in the reward and shows it at once.
	/// </summary>
	void SetRewardItem(RewardProto info)
	{
		m_num1Val = 0;
		foreach( RewardItemProto rip in info.items )
		{
			m_num1Val += 1;
		}
		
		m_num1.text = m_num1Val.ToString();
	}

	/// <summary>
	/// Removes the old enemies and asks the server to continue the stage. The next stage state is
	/// expected to arrive through OnShow.
	/// </summary>
	public void BattleContinue()
	{
		ClearEenemySlots();
		NetSender.Instance.SendStageContinueCmd();
	}

	/// <summary>
	/// Sets three parts of the screen. bStartBtnShow shows the start button and starts its
	/// blinking; hiding it also removes the restraint markers. bProgressBarShow shows the own HP
	/// bars. bSandboxFrameShow shows the blinking slot frames and enables dragging, so cards can
	/// only be rearranged while the frames are shown. BattleOnMoving, PrepareBattle and StartBattle
	/// are the three presets.
	/// </summary>
	void AjustLayout(bool bStartBtnShow, bool bProgressBarShow, bool bSandboxFrameShow)
	{
		StartBattleBtn.gameObject.active = bStartBtnShow;
		StartBattleBtn.gameObject.SetActiveRecursively(bStartBtnShow);
		if (bStartBtnShow == false)
		{
			ClearSandboxRestraint();
			bStartBtnTwinkle = false;
		}
		else
		{
			// Every call with the button shown starts another blink coroutine. They all stop
			// together when the flag is cleared.
			bStartBtnTwinkle = true;
			StartCoroutine(DoStartBtnTwinkle());
		}

		for(int i = 0; i < 6; i++)
		{
			Transform t = bottleSlots[i].transform.FindChild("ActorProto");
			if( t )
			{
				t = t.Find("CardIcon");
				if( t )
				{
					// Own blood bars sit under ActorProto/CardIcon. Bars placed straight on the
					// slot are not reached here.
					t = t.Find("BloodBar");
					if( t )
					{
						t.gameObject.active = bProgressBarShow;
						t.gameObject.SetActiveRecursively(bProgressBarShow);
					}
				}
			}

			t = bottleSlots[i].transform.FindChild("BattleFrame");
			if( t )
			{
				t.gameObject.active = bSandboxFrameShow;
				t.gameObject.SetActiveRecursively(bSandboxFrameShow);

				if( bSandboxFrameShow )
				{
					bSandboxFrameTwinkle = true;
					UISprite us = t.GetComponent<UISprite>();
					// One DoFrameTwinkle runs per frame. All of them share the
					// bSandboxFrameTwinkle flag.
					StartCoroutine(DoFrameTwinkle(us.transform));
				}
				else
				{
					bSandboxFrameTwinkle = false;
				}
			}
			DragAndDrop dad = bottleSlots[i].GetComponentInChildren<DragAndDrop>();
			if (bSandboxFrameShow)
			{
				if (dad != null)
				{
					dad.enabled = true;
				}
			}
			else
			{
				if (dad != null)
				{
					dad.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Blinks the start button's background and text. Alpha starts at 1 and moves by scaled
	/// deltaTime each frame, reversing above 1 and at or below 0, which gives a cycle of about 2 s
	/// at normal speed. Example: on the first frame alpha rises just past 1 and the direction flips
	/// to fading out.
	/// </summary>
	IEnumerator DoStartBtnTwinkle()
	{
		Transform t = StartBattleBtn.transform.Find("Background");
		UISlicedSprite sp = t.GetComponent<UISlicedSprite>();
		t = StartBattleBtn.transform.Find("Text");
		UISlicedSprite sp1 = t.GetComponent<UISlicedSprite>();
		float alpha = 1.0f;
		bool bFlag = true;
		while( bStartBtnTwinkle )
		{
			if( bFlag )
			{
				alpha += Time.deltaTime;
			}
			else
			{
				alpha -= Time.deltaTime;
			}
			
			if( alpha > 1.0f)
			{
				bFlag = false;
			}
			else if( alpha <= 0.0f )
			{
				bFlag = true;
			}
			if( sp != null )
			{
				sp.alpha = alpha;
			}
			if( sp1 != null )
			{
				sp1.alpha = alpha;
			}
			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Same blink pattern as the start button, applied to one slot frame while bSandboxFrameTwinkle
	/// stays true.
	/// </summary>
	IEnumerator DoFrameTwinkle(Transform t)
	{
		UISprite sp = t.GetComponent<UISprite>();
		sp.alpha = 1.0f;
		float alpha = 1.0f;
		bool bFlag = true;
		while( bSandboxFrameTwinkle )
		{
			if( bFlag )
			{
				alpha += Time.deltaTime;
			}
			else
			{
				alpha -= Time.deltaTime;
			}
			
			if( alpha > 1.0f)
			{
				bFlag = false;
			}
			else if( alpha <= 0.0f )
			{
				bFlag = true;
			}
			
			sp.alpha = alpha;

			yield return 0;
		}
		yield return 0;
	}

	/// <summary>
	/// Hides every control while the background scrolls.
	/// </summary>
	public void BattleOnMoving()
	{
		AjustLayout(false, false, false);
	}

	/// <summary>
	/// Before a battle: start button and draggable frames on, HP bars off.
	/// </summary>
	public void PrepareBattle()
	{
		AjustLayout(true, false, true);
	}

	/// <summary>
	/// During a battle: HP bars on, button and frames off.
	/// </summary>
	public void StartBattle()
	{
		AjustLayout(false, true, false);
	}

	public void ActBattleStartSkill(StartSkillProto ss)
	{
		int slot = ss.actorId;
		Actor actor = null;
		// Slot ids 0–5 map to bottleSlots and 6–11 to topSlots[id - 6]. An empty slot has nothing
		// to play, so the message ends at once.
		if ( slot <= 5)
		{
			actor = bottleSlots[slot].GetComponentInChildren<Actor>();
		}
		else if (slot > 5 && slot < 12)
		{
			actor = topSlots[slot - 6].GetComponentInChildren<Actor>();
		}

		if (actor == null)
		{
			Globals.Instance.BattleManager.m_bSkillFinish = true;
			return ;
		}

		Utility.DebugLog("SkilliD:" + ss.skillId, this);

		// A skill already running on the actor gets the continue notice; otherwise a new skill is
		// started. The flag is true for the player's side (slots 0–5).
		SkillRunner runner = actor.FindRunningSkill(ss.skillId);
		if (runner != null)
		{
			//it is waiting for response to continue effect
			runner.NotifyStartSkill((slot <= 5) ? true : false);
		}
		else
		{
			//execute new skill
			actor.m_SkillSystem.SkillStart(ss.skillId, (slot <= 5) ? true : false);
		}
	}

	public void ActBeAttack(BeEffectProto info)
	{
		BeEffect(info, false);
	}

	public void ActBeCure(BeEffectProto info)
	{
		BeEffect(info, true);
	}

	/// <summary>
	/// Plays a hit or a heal. Both slot ids are mapped to their actors, the signed HP change is
	/// packed with the target's new HP, reward and hit point, and the caster's skill system plays
	/// the effect on the target.
	/// </summary>
	void BeEffect(BeEffectProto info, bool bCure)
	{
		int slot = info.actorId;
		int slotCaster = info.casterId;
		Actor actor = null;
		if ( slot <= 5)
		{
			actor = bottleSlots[slot].GetComponentInChildren<Actor>();
		}
		else if ( slot > 5 && slot < 12)
		{
			actor = topSlots[slot - 6].GetComponentInChildren<Actor>();
		}
		
		Actor actorCaster = null;
		if ( slotCaster <= 5)
		{
			actorCaster = bottleSlots[slotCaster].GetComponentInChildren<Actor>();
		}
		else if ( slotCaster > 5 && slotCaster < 12)
		{
			actorCaster = topSlots[slotCaster - 6].GetComponentInChildren<Actor>();
		}
		
		// The effect is played by the caster's skill system, so both the target and the caster
		// must exist; otherwise the message ends at once.
		if (actorCaster == null || actor == null)
		{
			Globals.Instance.BattleManager.m_bSkillFinish = true;
			return;
		}

		BattleArgs args = new BattleArgs();
		// Attacks arrive as a positive amount and are negated here, so a hit of 25 becomes -25 and
		// a cure of 25 stays +25.
		args.changeHp = bCure ? info.changeHp : -info.changeHp;
		args.type = info.type;
		args.slot = slot;
		args.hp = info.curHp;
		args.reward = info.reward;
		args.bCure = bCure;
		args.hitPoint = info.hitPoint;
		Utility.DebugLog("SkilliD:" + info.skillId, this);
		actorCaster.m_SkillSystem.SkillStart(info.skillId, actor, args);
	}

	/// <summary>
	/// Looks the server slot id up among the stored fighters. It returns false when none matches.
	/// </summary>
	bool IsBoss(int slot)
	{
		bool bRet = false;
		for(int i = 0, count = m_FighterInfoList.Count; i < count; i++ )
		{
			if( slot == m_FighterInfoList[i].id )
			{
				bRet = m_FighterInfoList[i].isBoss;
				break;
			}
		}

		return bRet;
	}

	/// <summary>
	/// Updates one slot's HP bar as hp / maxhp. Example: hp 30 of maxhp 120 gives 0.25. At 0 HP or
	/// less, an enemy starts its death fade and may drop a box. The box is gold when the card has 4
	/// or more stars and silver otherwise. An own card loses its icon and bar and shows the death
	/// sprites.
	/// </summary>
	public void SetBloodbar(int slot, int hp, RewardItemProto reward)
	{
		int maxhp = 0;
		bool goldBox = false;
		for(int i = 0, count = m_FighterInfoList.Count; i < count; i++ )
		{
			if( slot == m_FighterInfoList[i].id )
			{
				maxhp = m_FighterInfoList[i].maxhp;
				CardData cd = Globals.Instance.CardManager.GetCardData(m_FighterInfoList[i].cardID);
				if( cd != null )
				{
					goldBox = (cd.m_StarLevel >= 4) ? true : false;
				}
				break;
			}
		}

		GameObject go = null;
		if ( slot <= 5)
		{
			go = bottleSlots[slot];
		}
		else if ( slot > 5 && slot < 12)
		{
			go = topSlots[slot - 6];
		}
		// The first slider found anywhere under the slot is the one updated.
		UISlider us = go.GetComponentInChildren<UISlider>();
		if (us != null)
		{
			us.sliderValue = (float)hp / (float)maxhp;
		}
		
		if (hp <= 0)
		{
			if ( slot > 5 && slot < 12)
			{
				Transform t = go.transform.Find("ActorProto");
				if( t )
				{
					// Counts a death in progress. DoEnemyDie counts it off once its fade and box
					// placement finish.
					m_EnemyDieCount++;
					StartCoroutine(DoEnemyDie(t, reward, goldBox));
				}

				// Adds to the reward counter whenever a reward came with the death, even if the
				// slot had no ActorProto. The label is only refreshed in DoBattleOver.
				SetRewardItem(reward);
			}
			else if(slot <= 5)
			{
				Transform t = go.transform.Find("ActorProto");
				if( t )
				{
					Transform tt = t.Find("CardIcon");
					if( tt )
					{
						Object.Destroy(tt.gameObject);
					}
					StartCoroutine(DoOwnDie(t));
				}

				// This looks for a BloodBar placed directly on the slot. The bar under the icon is
				// already gone with the icon destroyed above.
				t = go.transform.Find("BloodBar");
				if( t )
				{
					Object.Destroy(t.gameObject);
				}
			}
		}
	}	

	/// <summary>
	/// Sets bHasOwnDie so the next ShowOwnSandbox rebuilds the own side. It then lays the death
	/// sprites on the slot's ActorProto; the two overlays fade and bounce in after 0.2 s and fade
	/// out again 1.5 s later.
	/// </summary>
	IEnumerator DoOwnDie(Transform t)
	{
		bHasOwnDie = true;
		UISprite sp = NGUITools.AddSprite(t.gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[ConstValue.Battle_Die].name);
		if( sp )
		{
			sp.name = "sprite0";
			sp.MakePixelPerfect();
			sp.transform.localPosition = new Vector3(0, 0, 0);
			sp.transform.localScale *= SCALE_FACTOR;
		}
		
		UISprite sp1 = NGUITools.AddSprite(t.gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[ConstValue.Battle_Die_Zhen].name);
		if( sp1 )
		{
			sp1.name = "sprite0";
			sp1.MakePixelPerfect();
			sp1.transform.localPosition = new Vector3(-24, 54, 0);
			sp1.alpha = 0;
		}
		
		UISprite sp2 = NGUITools.AddSprite(t.gameObject, BattleSceneAtlas, BattleSceneAtlas.spriteList[ConstValue.Battle_Die_Wang].name);
		if( sp2 )
		{
			sp2.name = "sprite0";
			sp2.MakePixelPerfect();
			sp2.transform.localPosition = new Vector3(33, 50, 0);
			sp2.alpha = 0;
			
		}
		
		yield return new WaitForSeconds(0.2f);
		
		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject, 4, true));
		iTween.ScaleFrom(sp1.gameObject, iTween.Hash(	"scale", new Vector3(144, 172, 1), 
		                              					"islocal", true,
		                             					"easetype", iTween.EaseType.bounce,
		                              					"time", 0.4f)  );
		
		StartCoroutine(DoSpriteFadeInOut(sp2.gameObject, 4, true));
		
		iTween.ScaleFrom(sp2.gameObject, iTween.Hash(	"scale", new Vector3(132, 120, 1), 
		                              					"islocal", true,
		                             					"easetype", iTween.EaseType.bounce,
		                              					"time", 0.4f)  );
		
		yield return new WaitForSeconds(1.5f);
		
		StartCoroutine(DoSpriteFadeInOut(sp1.gameObject, 1, false));
		StartCoroutine(DoSpriteFadeInOut(sp2.gameObject, 1, false));
		yield return 0;
	}

	/// <summary>
	/// Shows the current round out of the fixed limit of 30.
	/// </summary>
	public void SetRoundCound(int round)
	{
		m_RoundCount.text = round + "/30";
	}

	/// <summary>
	/// Counts one more reward item when an enemy drops one, without touching the label.
	/// </summary>
	void SetRewardItem(RewardItemProto proto)
	{
		if( proto == null )
		{
			return;
		}

		m_num1Val += 1;
	}

	/// <summary>
	/// Removes the enemy's shadow, fades its sprite and HP bar background together over about 1
	/// scaled second, and then adds a gold or silver box sprite named "BoxReward" if a reward was
	/// given. It decrements m_EnemyDieCount last, so DoBattleOver can count on the box sprites
	/// being present.
	/// </summary>
	IEnumerator DoEnemyDie(Transform t, RewardItemProto proto, bool goldBox)
	{
		if( t == null )
		{
			yield break;
		}
		Transform t1 = t.Find("CardIcon");
		if( t1 )
		{
			Transform t3 = t1.Find("CardShadow");
			if( t3 )
			{
				Object.Destroy(t3.gameObject);
			}
			
			t3 = t1.Find("BloodBar");
			UISprite bloodbakckground = null;
			if( t3 )
			{
				t3 = t3.Find("Background");
				if( t3 )
				{
					bloodbakckground = t3.GetComponent<UISlicedSprite>();
				}
			}
			
			t3 = t1.Find("Sprite");
			if( t3 )
			{
				UISprite sp = t3.GetComponent<UISprite>();
				if( sp != null)
				{
					float alpha = 1.0f;
					while( true )
					{
						alpha -= Time.deltaTime;
						if( alpha <= 0.0f )
						{
							sp.alpha = 0.0f;
							if(bloodbakckground)
							{
								bloodbakckground.alpha = 0.0f;
							}
							break;
						}
						else
						{
							sp.alpha = alpha;
							
							if(bloodbakckground)
							{
								bloodbakckground.alpha = alpha;
							}
						}
						
						yield return 0;
					}
				}
			}
		}
		
		if (proto != null && t != null)
		{
			//set reward item
			UISprite us = null;
			if (goldBox)
			{
				us = NGUITools.AddSprite(t.gameObject, BattleAtlas, BattleAtlas.spriteList[ConstValue.BATTLESCENE_BOXDROP_BATTLEATLASINDEX].name);
			}
			else
			{
				us = NGUITools.AddSprite(t.gameObject, BattleAtlas, BattleAtlas.spriteList[ConstValue.BATTLESCENE_SILVERBOXDROP].name);
			}

			if( us )
			{
				us.name = "BoxReward";
				us.MakePixelPerfect();
			}
		}

		m_EnemyDieCount--;

		yield return 0;
	}

	/// <summary>
	/// Winner 1 reports the result at once. Any other winner first runs the box collection
	/// animation.
	/// </summary>
	public void BattleOver(int winner)
	{
		if (winner == 1)
		{
			if( m_OnBattleOver != null )
			{
				m_OnBattleOver(true);
			}
		}
		else
		{
			StartCoroutine(DoBattleOver());
		}
	}

	IEnumerator DoBattleOver()
	{
		// Waits for every enemy death fade so their BoxReward sprites exist before the boxes are
		// counted and flown to the counter.
		while(m_EnemyDieCount > 0)
		{
			yield return 0;
		}

		// Each enemy slot's box flies to the reward counter and shrinks to nothing over 1.5 s. The
		// wait below is skipped when no boxes were found.
		int num = 0;
		for(int i = 0; i < 6; i++)
		{
			Transform t = topSlots[i].transform.Find("ActorProto");
			if( t )
			{
				t = t.Find("BoxReward");
				if( t )
				{
					num++;
					iTween.MoveTo(t.gameObject, m_num1.transform.position, 1.5f);
					iTween.ScaleTo(t.gameObject, new Vector3(0, 0, 0), 1.5f);
				}
			}
		}

		if( num > 0 )
		{
			yield return new WaitForSeconds(1.2f);
		}
		
		// The label finally shows the count built up by SetRewardItem during the battle.
		m_num1.text = m_num1Val.ToString();

		if( m_OnBattleOver != null )
		{
			m_OnBattleOver(true);
		}
	}

	/// <summary>
	/// Reads the own slots after any dragging. It collects the non-helper cards by slot index,
	/// along with the leader and helper positions. It sends the new layout to the server and
	/// returns true when a card's slot no longer matches the stored layout or when a helper slot is
	/// present. Example: moving card 501 from slot 1 to slot 3 makes slot 3's stored id differ, so
	/// a change command is sent.
	/// </summary>
	bool ProcessSandbox()
	{
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;

		bool bSandboxChanged = false;
		Dictionary<int, long> newslots = new Dictionary<int, long>();
		int leader = pm.m_SandboxInfo.leader;
		int friend = pm.m_SandboxInfo.friend;
		for(int i = 0; i < 6; i++)
		{
			BattleSandboxSlotInfo ssi = bottleSlots[i].GetComponentInChildren<BattleSandboxSlotInfo>();
			if( ssi != null)
			{
				if( ssi.bFriend == false && ssi.m_InstID != -1)	//it is not friend card
				{
					//check whether the sandbox is changed
					if( pm.m_SandboxInfo.slots.ContainsKey(i) == false
						|| (pm.m_SandboxInfo.slots.ContainsKey(i) == true 
						    && pm.m_SandboxInfo.slots[i] != ssi.m_InstID)
						)
					{
						bSandboxChanged = true;
					}
				}

				if (ssi.bFriend == true)
				{
					//if the helper is changed
					bSandboxChanged = true;
					// Any helper slot counts as a change, so a battle with a helper always resends
					// the layout.
					friend = i;
				}
				else
				{
					if( ssi.bLeader == true)
					{
						leader = i;
					}
					if (ssi.m_InstID != -1)
					{
						// Keys are the loop index, so Add never meets a duplicate.
						newslots.Add(i, ssi.m_InstID);
					}
				}
			}
		}
		
		if( bSandboxChanged == true )
		{
			NetSender.Instance.SendSandboxChangeCmd(newslots, leader, friend, false);
		}

		return bSandboxChanged;
	}

	public void OnStartBattleClick()
	{
		StartCoroutine(DoSendStartBattleCmd());
	}

	/// <summary>
	/// The result of ProcessSandbox is passed as the ignore flag of the start command, so a battle
	/// that follows a layout change is started with that flag set.
	/// </summary>
	IEnumerator DoSendStartBattleCmd()
	{
		bool bIgnore = false;
		if( ProcessSandbox() == true )
		{
			bIgnore = true;
		}
		
		NetSender.Instance.SendStartPveBattleCmd(bIgnore);

		yield return 0;
	}

	/// <summary>
	/// Cycles the speed setting 0 → 1 → 2 → 0. Example: 2 becomes 3 % 3 = 0, which is normal speed.
	/// OnSpeedupShow then updates the icon and sets the same time scale again.
	/// </summary>
	public void OnSpeedupBtnClick()
	{
		Actor mainPlayer = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = mainPlayer.m_property.m_mainPro;

		pm.m_Speedup = ++pm.m_Speedup % 3;
		Time.timeScale = pm.m_Speedup + 1;

		OnSpeedupShow();
	}

	/// <summary>
	/// Swaps the cards of two own slots by reparenting their ActorProto objects and centring them.
	/// Both slots must hold an ActorProto. MarkAsChanged makes NGUI redraw the moved sprites under
	/// their new parents.
	/// </summary>
	void CardChangeEachother(int srcSlot, int dstSlot)
	{
		Transform t0 = bottleSlots[srcSlot].transform.Find("ActorProto");
		Transform t1 = bottleSlots[dstSlot].transform.Find("ActorProto");
		t0.transform.parent = bottleSlots[dstSlot].transform;
		t1.transform.parent = bottleSlots[srcSlot].transform;
		
		t0.transform.localPosition = new Vector3(0, 0, 0);
		t1.transform.localPosition = new Vector3(0, 0, 0);

		Transform tt = t0.transform.Find("CardIcon");
		if( tt )
		{
			UISprite[] sps = tt.GetComponentsInChildren<UISprite>();
			for(int i = 0; i < sps.Length; i++)
			{
				sps[i].MarkAsChanged();
			}
		}
		
		tt = t1.transform.Find("CardIcon");
		if( tt )
		{
			UISprite sp = tt.GetComponentInChildren<UISprite>();
			sp.MarkAsChanged();
		}
	}

	/// <summary>
	/// The guide's scripted move swaps the cards in own slots 4 and 5.
	/// </summary>
	public void NewGuideSandboxChange()
	{
		//swap the sandbox
		CardChangeEachother(4, 5);
	}

	/// <summary>
	/// Puts the time scale back to normal so the battle speed-up does not carry over into other
	/// screens.
	/// </summary>
	public void OnDestroy()
	{
		Time.timeScale = 1;
	}
}
