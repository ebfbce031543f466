/*
 * Defines request, response and data messages that are serialized with protobuf-net, plus a
 * decoder for battle events. A battle result nests fighters and rounds; rounds hold actions, and
 * actions hold BattleMessageProto entries whose bytes carry a type-specific payload.
 * BattleMessageDeserializer reads each entry's type code and decodes its bytes into
 * StartSkillProto or BeEffectProto. Lists and maps are exposed through getters over collections
 * created with the object, so they are never null, and protobuf-net adds decoded items to them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace myth
{
	/// <summary>
	/// Base of every message: GetExtensionObject lets protobuf-net keep fields whose tags this code
	/// does not declare, so they survive a read and a rewrite instead of being dropped.
	/// Extensible.GetExtensionObject creates the holder only when createIfMissing is true.
	/// </summary>
	public class ExtensibleProto : IExtensible
	{
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}

	public enum BattleMessageTypeEnum
	{
		/// <summary>
		/// These numbers are compared as ints with BattleMessageProto.type in
		/// BattleMessageDeserializer, so renumbering one changes which class a message decodes to.
		/// </summary>
		START_SKILL = 1,
		BE_ATTACK = 2,
		CURE = 3,
	}

	public enum ENUM_NoteType
	{
		NoteType_BeAddFriend = 1,
	}

	/// <summary>
	/// ProtoMember numbers, not declaration order, identify each field on the wire, so changing a
	/// number makes the two sides disagree about that field.
	/// </summary>
	[ProtoContract]
	public class BattleResultProto : ExtensibleProto
	{
		private List<FighterProto> _fighters = new List<FighterProto>();
		private List<BattleRoundProto> _battleRounds = new List<BattleRoundProto>();
		private List<ChangeCardProto> _changeCards = new List<ChangeCardProto>();
		[ProtoMember(1)] public List<FighterProto> fighters { get { return _fighters; } }
		[ProtoMember(2)] public List<BattleRoundProto> battleRounds { get { return _battleRounds; } }
		[ProtoMember(3)] public List<ChangeCardProto> changeCards { get { return _changeCards; } }
		[ProtoMember(4)] public int winner;
	}

	/// <summary>
	/// Reading a whole battle means walking battleRounds, then each round's battleActions, then
	/// each action's battleMessages; protobuf-net keeps repeated items in the order they appear in
	/// the data.
	/// </summary>
	[ProtoContract]
	public class BattleRoundProto : ExtensibleProto
	{
		private List<BattleActionProto> _battleActions = new List<BattleActionProto>();
		[ProtoMember(1)] public List<BattleActionProto> battleActions { get { return _battleActions; } }
	}

	[ProtoContract]
	public class BattleActionProto : ExtensibleProto
	{
		private List<BattleMessageProto> _battleMessages = new List<BattleMessageProto>();
		[ProtoMember(1)] public List<BattleMessageProto> battleMessages { get { return _battleMessages; } }
	}

	[ProtoContract]
	public class BattleMessageProto : ExtensibleProto
	{
		/// <summary>
		/// type chooses the class that data decodes to; data stays raw bytes here and is null when
		/// the field is absent.
		/// </summary>
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public byte[] data;
	}

	/// <summary>
	/// Decoded from START_SKILL entries; its bytes form a separate serialized message held inside
	/// BattleMessageProto.data, not fields of the outer message.
	/// </summary>
	[ProtoContract]
	public class StartSkillProto : ExtensibleProto
	{
		[ProtoMember(1)] public int actorId;
		[ProtoMember(2)] public int skillId;
	}

	/// <summary>
	/// BattleMessageDeserializer decodes both BE_ATTACK and CURE payloads into this one class, so
	/// any change here affects both kinds of entry.
	/// </summary>
	[ProtoContract]
	public class BeEffectProto : ExtensibleProto
	{
		[ProtoMember(1)] public int actorId;
		[ProtoMember(2)] public int casterId;
		[ProtoMember(3)] public int skillId;
		[ProtoMember(4)] public int type;
		[ProtoMember(5)] public int changeHp;
		[ProtoMember(6)] public int curHp;
		[ProtoMember(7)] public int hitPoint;
		/// <summary>
		/// A nested message such as reward stays null when its tag is absent from the data.
		/// </summary>
		[ProtoMember(8)] public RewardItemProto reward;
	}

	[ProtoContract]
	public class FighterProto : ExtensibleProto
	{
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public int cardId;
		[ProtoMember(3)] public bool isBoss;
		[ProtoMember(4)] public int hp;
	}

	[ProtoContract]
	public class ChangeCardProto : ExtensibleProto
	{
		[ProtoMember(1)] public int slotId;
		[ProtoMember(2)] public int toCardId;
	}

	/// <summary>
	/// Every field is optional on the wire: absent numbers read as 0 and items stays an empty list.
	/// </summary>
	[ProtoContract]
	public class RewardProto : ExtensibleProto
	{
		private List<RewardItemProto> _items = new List<RewardItemProto>();
		[ProtoMember(1)] public List<RewardItemProto> items { get { return _items; } }
		[ProtoMember(2)] public int gold;
		[ProtoMember(3)] public int silver;
		[ProtoMember(4)] public int experience;
	}

	[ProtoContract]
	public class RewardItemProto : ExtensibleProto
	{
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public int id;
		[ProtoMember(3)] public int num;
	}

	[ProtoContract]
	public class MailProto : ExtensibleProto
	{
		/// <summary>
		/// mailId is a long, the same type used by the get-info, get-reward and remove requests and
		/// by MailResultResponse.
		/// </summary>
		[ProtoMember(1)] public long mailId;
		[ProtoMember(2)] public int status;
		[ProtoMember(3)] public MailContentProto content;
	}

	[ProtoContract]
	public class MailContentProto : ExtensibleProto
	{
		/// <summary>
		/// Strings start as string.Empty, so a message without the field leaves an empty string
		/// rather than null; the same holds for every string field here.
		/// </summary>
		[ProtoMember(1)] public string title = string.Empty;
		[ProtoMember(2)] public string description = string.Empty;
		[ProtoMember(3)] public RewardProto reward;
	}

	/// <summary>
	/// Carries BriefPlayerProto's fields under the same tags, plus inGame at tag 7, with id as a
	/// long.
	/// </summary>
	[ProtoContract]
	public class BriefPlayersInfo : ExtensibleProto
	{
		[ProtoMember(1)] public long id;
		[ProtoMember(2)] public string name = string.Empty;
		[ProtoMember(3)] public int level;
		[ProtoMember(4)] public int leaderCardID;
		[ProtoMember(5)] public int leaderCardLevel;
		[ProtoMember(6)] public bool isFriend;
		[ProtoMember(7)] public bool inGame;
	}

	[ProtoContract]
	public class BriefPlayerProto : ExtensibleProto
	{
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public string name = string.Empty;
		[ProtoMember(3)] public int level;
		[ProtoMember(4)] public int leaderCardId;
		[ProtoMember(5)] public int leaderCardLevel;
		[ProtoMember(6)] public bool isFriend;
	}

	[ProtoContract]
	public class CardDrawedProto : ExtensibleProto
	{
		private List<IdValueProto> _cards = new List<IdValueProto>();
		private List<int> _instIds = new List<int>();
		// card id and level of each drawn card, and its instance id at the same index
		[ProtoMember(1)] public List<IdValueProto> cards { get { return _cards; } }
		// the player's money after paying for the draw
		[ProtoMember(2)] public int silver;
		[ProtoMember(3)] public int gold;
		[ProtoMember(4)] public List<int> instIds { get { return _instIds; } }
	}

	[ProtoContract]
	public class IdValueProto : ExtensibleProto
	{
		[ProtoMember(1)] public int id;
		/// <summary>
		/// value is a long, so one pair type serves counts, levels and other numbers; what id and
		/// value mean depends on the list holding the pair.
		/// </summary>
		[ProtoMember(2)] public long value;
	}

	[ProtoContract]
	public class CardDrawActivitiesProto : ExtensibleProto
	{
		private List<CardDrawActivityProto> _activities = new List<CardDrawActivityProto>();
		[ProtoMember(1)] public List<CardDrawActivityProto> activities { get { return _activities; } }
	}

	// A card pack's activity from startTime to endTime: a price cut (discountId from 0) and extra cards (id card, value type).
	[ProtoContract]
	public class CardDrawActivityProto : ExtensibleProto
	{
		private List<IdValueProto> _cards = new List<IdValueProto>();
		[ProtoMember(1)] public int cardBagId;
		[ProtoMember(2)] public long startTime;
		[ProtoMember(3)] public long endTime;
		[ProtoMember(4)] public bool discount;
		[ProtoMember(5)] public int discountId;
		[ProtoMember(6)] public List<IdValueProto> cards { get { return _cards; } }
	}

	[ProtoContract]
	public class NormalActivitiesProto : ExtensibleProto
	{
		private List<NormalActivityProto> _activities = new List<NormalActivityProto>();
		[ProtoMember(1)] public List<NormalActivityProto> activities { get { return _activities; } }
	}

	// An activity is played on its activity stage (actstages).
	[ProtoContract]
	public class NormalActivityProto : ExtensibleProto
	{
		[ProtoMember(1)] public int stageId;
		[ProtoMember(2)] public string name = string.Empty;
	}

	// The battles of the activity on stageId, by index.
	[ProtoContract]
	public class NormalActivityItemsProto : ExtensibleProto
	{
		private List<string> _items = new List<string>();
		[ProtoMember(1)] public int stageId;
		[ProtoMember(2)] public List<string> items { get { return _items; } }
	}

	/// <summary>
	/// Has no fields, so it serializes to an empty payload; the same is true of the other
	/// field-less requests below.
	/// </summary>
	[ProtoContract]
	public class NormalActivityListRequest : ExtensibleProto
	{
	}

	[ProtoContract]
	public class StageStateProto : ExtensibleProto
	{
		private List<StageBattleEnemyProto> _currentBattleEnemies = new List<StageBattleEnemyProto>();
		[ProtoMember(1)] public int stageId;
		[ProtoMember(2)] public int stageType;
		[ProtoMember(3)] public int currentBattleId;
		[ProtoMember(4)] public bool needRevive;
		[ProtoMember(5)] public RewardProto box;
		/// <summary>
		/// helper is a nested BriefPlayerProto and stays null when the stage state carries no tag
		/// 6.
		/// </summary>
		[ProtoMember(6)] public BriefPlayerProto helper;
		[ProtoMember(7)] public List<StageBattleEnemyProto> currentBattleEnemies { get { return _currentBattleEnemies; } }
		// the player's level and energy after the stage
		[ProtoMember(8)] public int level;
		[ProtoMember(9)] public int energy;
	}

	[ProtoContract]
	public class StageBattleEnemyProto : ExtensibleProto
	{
		[ProtoMember(1)] public int slotId;
		[ProtoMember(2)] public int cardId;
		[ProtoMember(3)] public int level;
		[ProtoMember(4)] public bool isBoss;
	}

	/// <summary>
	/// Wraps an ordinary BattleResultProto with extra outcome fields; battleResult is null if tag 1
	/// is missing, so readers must check it before walking its rounds.
	/// </summary>
	[ProtoContract]
	public class HegemonyBattleResultProto : ExtensibleProto
	{
		[ProtoMember(1)] public BattleResultProto battleResult;
		[ProtoMember(2)] public bool stimulated;
		[ProtoMember(3)] public int silver;
		[ProtoMember(4)] public int rankExp;
		[ProtoMember(5)] public RewardProto box;
	}

	[ProtoContract]
	public class BaseResistanceBattleResultProto : ExtensibleProto
	{
		/// <summary>
		/// Uses the same first two tags as HegemonyBattleResultProto, so code reading tags 1 and 2
		/// fits both.
		/// </summary>
		[ProtoMember(1)] public BattleResultProto battleResult;
		[ProtoMember(2)] public bool stimulated;
	}

	[ProtoContract]
	public class TargetSandboxSlotInfo : ExtensibleProto
	{
		[ProtoMember(1)] public int slotId;
		[ProtoMember(2)] public int cardID;
		[ProtoMember(3)] public int cardLevel;
	}

	[ProtoContract]
	public class TargetSandboxInfo : ExtensibleProto
	{
		/// <summary>
		/// A public field rather than a getter-only list, so code may replace the list; a fresh
		/// instance still starts with an empty one.
		/// </summary>
		[ProtoMember(1)] public List<TargetSandboxSlotInfo> sandboxInfo = new List<TargetSandboxSlotInfo>();
	}

	/// <summary>
	/// Like BattleMessageProto, this pairs a type code with raw bytes; the reader has to decode
	/// data into the message class that type stands for.
	/// </summary>
	[ProtoContract]
	public class NoteProto : ExtensibleProto
	{
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public byte[] data;
	}

	[ProtoContract]
	public class BeAddFriendNoteProto : ExtensibleProto
	{
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public string name = string.Empty;
	}

	// Requests (NetSender) and their answers.
	[ProtoContract]
	public class CheckSessionIDRequest : ExtensibleProto
	{
		[ProtoMember(1)] public string sessionId = string.Empty;
	}

	[ProtoContract]
	public class CheckSessionIDResponse : ExtensibleProto
	{
		private List<MailProto> _mails = new List<MailProto>();
		private List<IdValueProto> _items = new List<IdValueProto>();
		private List<NoteProto> _notes = new List<NoteProto>();
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int id;
		[ProtoMember(3)] public string name = string.Empty;
		[ProtoMember(4)] public int level;
		[ProtoMember(5)] public int exp;
		[ProtoMember(6)] public int energy;
		[ProtoMember(7)] public int gold;
		[ProtoMember(8)] public int silver;
		[ProtoMember(9)] public int newGuideStep;
		[ProtoMember(10)] public List<MailProto> mails { get { return _mails; } }
		// item id -> count
		[ProtoMember(11)] public List<IdValueProto> items { get { return _items; } }
		[ProtoMember(12)] public List<NoteProto> notes { get { return _notes; } }
		[ProtoMember(13)] public int cumulateNum;
		[ProtoMember(14)] public int cumulateRewardNum;
		// the player's cards and battle team
		private List<CardProto> _cards = new List<CardProto>();
		/// <summary>
		/// Map fields such as slots go on the wire as repeated key/value entries, here int keys
		/// with long values; SandboxChangeRequest and SandboxChangeResponse use the same key and
		/// value types.
		/// </summary>
		private Dictionary<int, long> _slots = new Dictionary<int, long>();
		[ProtoMember(15)] public List<CardProto> cards { get { return _cards; } }
		[ProtoMember(16)] public Dictionary<int, long> slots { get { return _slots; } }
		[ProtoMember(17)] public int leader;
		[ProtoMember(18)] public int friend;
		// friends and helper candidates
		private List<BriefPlayersInfo> _players = new List<BriefPlayersInfo>();
		[ProtoMember(19)] public List<BriefPlayersInfo> players { get { return _players; } }
	}

	[ProtoContract]
	public class CardProto : ExtensibleProto
	{
		[ProtoMember(1)] public int instId;
		[ProtoMember(2)] public int cardId;
		[ProtoMember(3)] public int level;
	}

	[ProtoContract]
	public class MailGetInfoRequest : ExtensibleProto
	{
		[ProtoMember(1)] public long mailId;
	}

	[ProtoContract]
	public class MailGetRewardRequest : ExtensibleProto
	{
		[ProtoMember(1)] public long mailId;
	}

	[ProtoContract]
	public class MailRemoveRequest : ExtensibleProto
	{
		[ProtoMember(1)] public long mailId;
	}

	[ProtoContract]
	public class MailResultResponse : ExtensibleProto
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public long mailId;
	}

	[ProtoContract]
	public class AccumulateLoginRewardRequest : ExtensibleProto
	{
	}

	[ProtoContract]
	public class AccumulateLoginRewardResponse : ExtensibleProto
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public RewardProto reward;
	}

	[ProtoContract]
	public class StageContinueRequest : ExtensibleProto
	{
	}

	// Starts a stage (type 0 a stage, 1 a big stage, 2 an activity stage) with a helper.
	[ProtoContract]
	public class StageStartRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int stageId;
		[ProtoMember(2)] public int stageType;
		/// <summary>
		/// helperId is a long, matching BriefPlayersInfo.id rather than the int id of
		/// BriefPlayerProto.
		/// </summary>
		[ProtoMember(3)] public long helperId;
		// an activity stage's battle, in the activity's order
		[ProtoMember(4)] public int index;
	}

	[ProtoContract]
	public class HegemonyBattleRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int targetId;
		// where the target was chosen (PVPResult.ResultTag): a conquest won occupies the target
		[ProtoMember(2)] public int origin;
	}

	[ProtoContract]
	public class BeachHeadTargetsRequest : ExtensibleProto
	{
	}

	[ProtoContract]
	public class BeachHeadTargetsProto : ExtensibleProto
	{
		private List<BeachHeadTargetInfo> _targets = new List<BeachHeadTargetInfo>();
		[ProtoMember(1)] public List<BeachHeadTargetInfo> targets { get { return _targets; } }
	}

	// A card stationed in a beach-head building (type a BeachHeadBuildUI.BuildType) with the bonus it gives there.
	[ProtoContract]
	public class BeachHeadBuildCardProto : ExtensibleProto
	{
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public int instId;
		/// <summary>
		/// upVal is a float, written as a fixed 32-bit value, so the other side must read this tag
		/// as a float too.
		/// </summary>
		[ProtoMember(3)] public float upVal;
	}

	// The cards that staff the building of this type from now on.
	[ProtoContract]
	public class BeachHeadStationRequest : ExtensibleProto
	{
		private List<BeachHeadBuildCardProto> _cards = new List<BeachHeadBuildCardProto>();
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public List<BeachHeadBuildCardProto> cards { get { return _cards; } }
	}

	// All the player's stationed cards; type is the building just staffed.
	[ProtoContract]
	public class BeachHeadStationProto : ExtensibleProto
	{
		private List<BeachHeadBuildCardProto> _cards = new List<BeachHeadBuildCardProto>();
		[ProtoMember(1)] public int type;
		[ProtoMember(2)] public List<BeachHeadBuildCardProto> cards { get { return _cards; } }
	}

	[ProtoContract]
	public class BeachHeadOccupyRequest : ExtensibleProto
	{
	}

	// The players this one occupies, and the one occupying it (null when free).
	[ProtoContract]
	public class BeachHeadOccupyProto : ExtensibleProto
	{
		private List<BeachHeadTargetInfo> _occupies = new List<BeachHeadTargetInfo>();
		[ProtoMember(1)] public List<BeachHeadTargetInfo> occupies { get { return _occupies; } }
		[ProtoMember(2)] public BeachHeadTargetInfo occupier;
	}

	// The occupied player fights its occupier's team for its freedom.
	[ProtoContract]
	public class BaseResistanceBattleRequest : ExtensibleProto
	{
	}

	[ProtoContract]
	public class StartPveBattleRequest : ExtensibleProto
	{
		[ProtoMember(1)] public bool ignore;
	}

	[ProtoContract]
	public class SandboxChangeRequest : ExtensibleProto
	{
		private Dictionary<int, long> _slots = new Dictionary<int, long>();
		[ProtoMember(1)] public Dictionary<int, long> slots { get { return _slots; } }
		[ProtoMember(2)] public int leader;
		[ProtoMember(3)] public int friend;
		[ProtoMember(4)] public bool flag;
	}

	[ProtoContract]
	public class SandboxChangeResponse : ExtensibleProto
	{
		private Dictionary<int, long> _slots = new Dictionary<int, long>();
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public Dictionary<int, long> slots { get { return _slots; } }
		[ProtoMember(3)] public int leader;
		[ProtoMember(4)] public int friend;
	}

	[ProtoContract]
	public class SellCardRequest : ExtensibleProto
	{
		private List<int> _cards = new List<int>();
		[ProtoMember(1)] public List<int> cards { get { return _cards; } }
	}

	[ProtoContract]
	public class SellCardResponse : ExtensibleProto
	{
		private List<int> _cards = new List<int>();
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public List<int> cards { get { return _cards; } }
		[ProtoMember(3)] public int silver;
	}

	[ProtoContract]
	public class CardTransformRequest : ExtensibleProto
	{
		private List<int> _materials = new List<int>();
		[ProtoMember(1)] public int instId;
		[ProtoMember(2)] public List<int> materials { get { return _materials; } }
	}

	[ProtoContract]
	public class CardTransformResponse : ExtensibleProto
	{
		private List<int> _materials = new List<int>();
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int instId;
		// the card it became and the material cards used up
		[ProtoMember(3)] public int cardId;
		[ProtoMember(4)] public List<int> materials { get { return _materials; } }
	}

	[ProtoContract]
	public class CardLevelupRequest : ExtensibleProto
	{
		private List<int> _materials = new List<int>();
		[ProtoMember(1)] public int instId;
		[ProtoMember(2)] public List<int> materials { get { return _materials; } }
	}

	[ProtoContract]
	public class CardLevelupResponse : ExtensibleProto
	{
		private List<int> _materials = new List<int>();
		// 0 done, 1 no (or no usable) material, 2 too little silver
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int instId;
		// the card's new level, the silver it cost and the material cards used up
		[ProtoMember(3)] public int level;
		[ProtoMember(4)] public int silver;
		[ProtoMember(5)] public List<int> materials { get { return _materials; } }
	}

	[ProtoContract]
	public class NormalActGetItemRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int stageId;
		[ProtoMember(2)] public bool flag;
	}

	[ProtoContract]
	public class ItemComposeRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int itemId;
	}

	[ProtoContract]
	public class ItemComposeResponse : ExtensibleProto
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int itemId;
	}

	[ProtoContract]
	public class DrawCardRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int cardBagId;
		[ProtoMember(2)] public int drawType;
	}

	[ProtoContract]
	public class GuideNextRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int step;
	}

	[ProtoContract]
	public class GuideNextResponse : ExtensibleProto
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public int step;
	}

	[ProtoContract]
	public class CardDrawActivityListRequest : ExtensibleProto
	{
	}

	// Follows a player: a friend from now on, who gets a friend note.
	[ProtoContract]
	public class ConcernRequest : ExtensibleProto
	{
		[ProtoMember(1)] public long id;
	}

	[ProtoContract]
	public class ConcernResponse : ExtensibleProto
	{
		[ProtoMember(1)] public int result;
		[ProtoMember(2)] public long id;
	}

	// Removes the notes that a player (their id) left.
	[ProtoContract]
	public class NoteRemoveRequest : ExtensibleProto
	{
		[ProtoMember(1)] public int id;
	}

	/// <summary>
	/// Holds no state, so the single instance created when the class is first used serves every
	/// caller.
	/// </summary>
	public class BattleMessageDeserializer
	{
		private static BattleMessageDeserializer ms_instance = new BattleMessageDeserializer();

		public static BattleMessageDeserializer Instance
		{
			get { return ms_instance; }
		}

		/// <summary>
		/// Example: type 1 decodes to StartSkillProto and type 2 or 3 to BeEffectProto, while any
		/// other code such as 4 returns null without reading data. A caller also gets null when the
		/// bytes are not valid protobuf, so it must check for null and for the runtime type.
		/// </summary>
		public IExtensible Deserialize(BattleMessageProto msg)
		{
			Type type = null;
			if(msg.type == (int)BattleMessageTypeEnum.START_SKILL)
				type = typeof(StartSkillProto);
			else if(msg.type == (int)BattleMessageTypeEnum.BE_ATTACK || msg.type == (int)BattleMessageTypeEnum.CURE)
				type = typeof(BeEffectProto);
			if(type == null)
				return null;
			try
			{
				// A null payload is read as an empty buffer, because the MemoryStream constructor
				// throws on null; the stream is opened read-only.
				byte[] data = msg.data == null ? new byte[0] : msg.data;
				// Passing null as the value makes the model build a new instance of type; the as
				// cast succeeds for both possible classes, since they derive from ExtensibleProto.
				return RuntimeTypeModel.Default.Deserialize(new MemoryStream(data, false), null, type) as IExtensible;
			}
			catch(ProtoException)
			{
				// Only a ProtoException ends here as null; any other exception thrown while
				// reading passes up to the caller.
				return null;
			}
		}
	}

	// Stand-in for the precompiled protobuf-net serializer: hands on to the runtime model.
	public class MySerializer
	{
		/// <summary>
		/// Forwards to the default runtime model: a non-null value is the object the decoded fields
		/// are merged into, and the result is that object or a new instance of type.
		/// </summary>
		public object Deserialize(Stream source, object value, Type type)
		{
			return RuntimeTypeModel.Default.Deserialize(source, value, type);
		}
	}
}
