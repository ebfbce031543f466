using UnityEngine;
using myth;

// What one hit or cure passes from the battle message to the skill runner that plays it.
public class BattleArgs
{
	public int changeHp;
	public int type;
	public int slot;
	public int hp;
	public RewardItemProto reward;
	public bool bCure;
	public int hitPoint;
	public SkillDataBase skillDataArg;
}
