using UnityEngine;
using myth;

// One fighter of the battle being shown: its slot id, card, maximum health and boss flag.
public class FighterInfo
{
	public int id;
	public int cardID;
	public int maxhp;
	public bool isBoss;

	public void SetData(FighterProto proto)
	{
		id = proto.id;
		cardID = proto.cardId;
		maxhp = proto.hp;
		isBoss = proto.isBoss;
	}
}
