using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using ProtoBuf;
using myth;

// The recorded battles of the new-player guide (Data/tutorialbattle), played without the server.
public class TutorialBattleResult
{
	// id is the leader party the player chose; its card leads fighter 0 in every battle.
	public List<BattleResultProto> Set(int id)
	{
		JsonData file = GameDataFile.Load("tutorialbattle");
		JsonData leaders = file["leaders"];
		List<BattleResultProto> results = new List<BattleResultProto>();
		foreach(JsonData battle in file["battles"])
		{
			BattleResultProto br = new BattleResultProto();
			br.winner = (int)battle["winner"];
			foreach(JsonData f in battle["fighters"])
			{
				FighterProto fighter = GameDataFile.Row<FighterProto>(f);
				if(fighter.id == 0 && id >= 0 && id < leaders.Count)
				{
					fighter.cardId = (int)leaders[id];
				}
				br.fighters.Add(fighter);
			}
			foreach(JsonData r in battle["rounds"])
			{
				BattleRoundProto round = new BattleRoundProto();
				foreach(JsonData a in r)
				{
					BattleActionProto action = new BattleActionProto();
					foreach(JsonData m in a)
					{
						action.battleMessages.Add(Message(m));
					}
					round.battleActions.Add(action);
				}
				br.battleRounds.Add(round);
			}
			results.Add(br);
		}
		return results;
	}

	// "msg" is the message type; the other columns are the body's fields.
	private BattleMessageProto Message(JsonData m)
	{
		BattleMessageProto msg = new BattleMessageProto();
		msg.type = (int)m["msg"];
		Type type = msg.type == (int)BattleMessageTypeEnum.START_SKILL ? typeof(StartSkillProto) : typeof(BeEffectProto);
		object body = JsonMapper.ToObject(m.ToJson(), type);
		MemoryStream stream = new MemoryStream();
		Serializer.NonGeneric.Serialize(stream, body);
		msg.data = stream.ToArray();
		return msg;
	}
}
