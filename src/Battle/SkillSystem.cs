using UnityEngine;

// Starts an actor's skills: a cast (START_SKILL) or one hit/cure on a target (BE_ATTACK, CURE),
// each played by a SkillRunner added to the actor; projectile skills get SkillRunner_LinearProjectile.
public class SkillSystem : MonoBehaviour
{
	public void SkillStart(int skillId, bool bOwn)
	{
		StartRunner(skillId, null, null, bOwn);
	}

	public void SkillStart(int skillId, Actor target, BattleArgs args)
	{
		bool bOwn = false;
		if (args != null)
		{
			bOwn = args.bCure ? args.slot <= 5 : args.slot > 5;
		}
		StartRunner(skillId, target, args, bOwn);
	}

	public SkillRunner FindRunningSkill(int skillId)
	{
		SkillRunner[] runners = gameObject.GetComponents<SkillRunner>();
		for (int i = 0; i < runners.Length; i++)
		{
			if (runners[i].m_skillId == skillId && runners[i].IsRunningCast)
			{
				return runners[i];
			}
		}
		return null;
	}

	// Every projectile needs an effect object and a launch time after the start, or it would never fly.
	bool CanFly(SkillDataBase_LinearProjectile data)
	{
		if (data == null || data.m_projectileParticle == null || data.m_projectileParticle.Length == 0)
		{
			return false;
		}
		for (int i = 0; i < data.m_projectileParticle.Length; i++)
		{
			ParticleData p = data.m_projectileParticle[i];
			if (p == null || !p.particle || p.time <= 0)
			{
				return false;
			}
		}
		return true;
	}

	void StartRunner(int skillId, Actor target, BattleArgs args, bool bOwn)
	{
		SkillDataBase data = null;
		if (Globals.Instance != null && Globals.Instance.SkillDataManager != null)
		{
			data = Globals.Instance.SkillDataManager.GetSkillData(skillId);
		}
		if (args != null && args.skillDataArg == null)
		{
			args.skillDataArg = data;
		}

		SkillRunner runner = null;
		if (target != null && CanFly(data as SkillDataBase_LinearProjectile))
		{
			runner = gameObject.AddComponent<SkillRunner_LinearProjectile>();
		}
		else
		{
			runner = gameObject.AddComponent<SkillRunner>();
		}
		runner.Setup(skillId, data, GetComponent<Actor>(), target, args, bOwn);
	}
}
