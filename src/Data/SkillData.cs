using UnityEngine;

public enum EffectSkillType
{
	att_Single,
	att_All
}

// One particle of a skill: the effect object, when it starts in the skill's timeline, how long it
// lasts, the offset of a projectile's flight curve and whether it hits one or all targets.
public class ParticleData
{
	public GameObject particle;
	public float time;
	public float duration;
	public Vector3 bias;
	public EffectSkillType skillType;
}

// The effect data of one skill, kept on a prefab (Resources/SkillData/Skill<id>).
public class SkillDataBase : MonoBehaviour
{
	public ParticleData[] m_ActionParticle = new ParticleData[0];
	public ParticleData[] m_HitParticle = new ParticleData[0];
}

// A skill that throws projectiles at its target at a steady speed.
public class SkillDataBase_LinearProjectile : SkillDataBase
{
	public ParticleData[] m_projectileParticle = new ParticleData[0];
	public ParticleData m_projectileHit;
	public float m_initVelocity;
	public AudioClip m_ProjectileClip;
	public AudioClip m_ProjectileHitClip;

	// A projectile starts at the initial velocity and keeps it.
	public float CalcVelocity(float velocity)
	{
		return velocity > 0 ? velocity : m_initVelocity;
	}
}
