/*
 * Enum of mass skill targets: none, whole own team, whole enemy side, and MassSkill_Middle.
 */
using UnityEngine;

public enum MassSkillType{

	MassSkill_None,

	MassSkill_Mate,	// 对列全体

	MassSkill_Enemy,// 敌方全体

	MassSkill_Middle


};
