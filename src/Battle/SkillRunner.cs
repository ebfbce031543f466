/*
 * Setup fills in the runner and adds it to a static list of live runners. Start, or
 * NotifyStartSkill when a runner is reused, plays the caster's attack animation. Update advances
 * the timer until SkillEnd is true, then waits for any finish coroutines started through
 * DoSkillFinish. Finish then destroys the component, and it sets the battle manager's flag only
 * when no runner left in the list is busy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Plays one skill on its caster. Without a target it is the cast: the action particles play on
// the caster as the skill timer passes each one's time. With a target it is one hit or cure: the
// base runner plays it at once (hit particle, hurt animation, number, blood bar); subclasses such
// as SkillRunner_LinearProjectile fly projectiles first. When the last busy runner ends, the battle
// manager is told that the message's animation is over.
public class SkillRunner : MonoBehaviour
{
	public int m_skillId;
	protected SkillDataBase m_data;
	protected Actor m_actor;
	protected Actor m_target;
	protected BattleArgs m_BattleArgs;
	protected float m_timer;
	protected bool m_bOwn;

	/// <summary>
	/// Shared by every runner; Finish scans it to decide whether this runner is the last busy one.
	/// </summary>
	private static List<SkillRunner> ms_runners = new List<SkillRunner>();
	private bool m_bCast;
	private bool m_bHit;
	private bool m_bEnded;
	private int m_pendingFinish;
	private float m_duration;

	public void Setup(int skillId, SkillDataBase data, Actor actor, Actor target, BattleArgs args, bool bOwn)
	{
		m_skillId = skillId;
		m_data = data;
		m_actor = actor;
		m_target = target;
		m_BattleArgs = args;
		m_bOwn = bOwn;
		m_bCast = target == null;
		m_duration = 0f;
		ParticleData[] particles = null;
		if (data != null)
		{
			particles = m_bCast ? data.m_ActionParticle : data.m_HitParticle;
		}
		if (particles != null)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				if (particles[i] != null)
				{
					// The runner lasts until its last particle ends: particles at 0.2 s lasting
					// 0.5 s and at 0.4 s lasting 0.1 s give 0.7 s.
					m_duration = System.Math.Max(m_duration, particles[i].time + particles[i].duration);
				}
			}
		}
		if (!ms_runners.Contains(this))
		{
			ms_runners.Add(this);
		}
	}

	public bool IsRunningCast
	{
		get { return m_bCast && !m_bEnded; }
	}

	protected virtual void Start()
	{
		m_timer = 0f;
		if (m_bCast && m_actor != null && m_actor.m_animController != null)
		{
			m_actor.m_animController.PlayAnim(m_bOwn ? "AttackUp" : "AttackDown", WrapMode.Once);
		}
	}

	protected virtual void Update()
	{
		if (m_bEnded)
		{
			// Holds off Finish while DoSkillFinish coroutines are still counting down.
			if (m_pendingFinish == 0)
			{
				Finish();
			}
			return;
		}
		float lastTimer = m_timer;
		m_timer += Time.deltaTime;

		if (m_bCast)
		{
			if (m_data != null && m_data.m_ActionParticle != null && m_actor != null)
			{
				foreach (ParticleData p in m_data.m_ActionParticle)
				{
					// A particle plays in the frame whose time window contains its time. The
					// window includes lastTimer, so a particle at 0 plays in the first frame, and
					// no particle plays twice.
					if (p != null && p.particle && p.time >= lastTimer && p.time < m_timer)
					{
						m_actor.m_effectSystem.PlayParticleEffect(p, new Vector3(0, 0, -10), Quaternion.identity);
					}
				}
			}
		}
		else if (!m_bHit && GetType() == typeof(SkillRunner))
		{
			// The exact type test keeps subclasses from playing the hit at once.
			m_bHit = true;
			PlayHit();
		}

		if (SkillEnd)
		{
			m_bEnded = true;
		}
	}

	protected virtual bool SkillEnd
	{
		get { return m_timer >= m_duration; }
	}

	public void NotifyStartSkill(bool bOwn)
	{
		m_bOwn = bOwn;
		// Rewinds the timer and the ended flag so the same runner can play again.
		m_timer = 0f;
		m_bEnded = false;
		if (m_bCast && m_actor != null && m_actor.m_animController != null)
		{
			m_actor.m_animController.PlayAnim(m_bOwn ? "AttackUp" : "AttackDown", WrapMode.Once);
		}
	}

	protected IEnumerator DoSkillFinish(float duration)
	{
		m_pendingFinish++;
		yield return new WaitForSeconds(duration);
		// Sets the flag whether or not other runners are still busy.
		m_pendingFinish--;
		Globals.Instance.BattleManager.m_bSkillFinish = true;
	}

	void PlayHit()
	{
		if (m_target == null || m_BattleArgs == null)
		{
			return;
		}
		if (m_data != null && m_data.m_HitParticle != null && m_data.m_HitParticle.Length > 0)
		{
			m_target.m_effectSystem.PlayParticleEffect(m_data.m_HitParticle[0], new Vector3(0, 0, -10), Quaternion.identity);
		}
		if (!m_BattleArgs.bCure && m_target.m_animController != null)
		{
			m_target.m_animController.PlayAnim("Hurt", WrapMode.Once);
		}
		if (m_BattleArgs.type == 2)
		{
			Globals.Instance.PopupNumberManager.NotifyMissing(m_target.gameObject);
		}
		else
		{
			Globals.Instance.PopupNumberManager.AddElement(m_target.gameObject, m_BattleArgs.changeHp, m_BattleArgs.type == 1);
		}
		Globals.Instance.GUIListener.battleSceneUI.SetBloodbar(m_BattleArgs.slot, m_BattleArgs.hp, m_BattleArgs.reward);
	}

	bool IsBusy()
	{
		// A runner with neither a cast nor a target never holds up the finish.
		return (!m_bEnded || m_pendingFinish > 0) && (m_bCast || m_target != null);
	}

	void Finish()
	{
		ms_runners.Remove(this);
		// Unity's Destroy takes effect later, so the scan below still runs; OnDestroy then removes
		// the entry, which is already gone.
		Destroy(this);
		for (int i = ms_runners.Count - 1; i >= 0; i--)
		{
			// Destroyed components compare equal to null and are dropped here.
			if (ms_runners[i] == null)
			{
				ms_runners.RemoveAt(i);
			}
			else if (ms_runners[i].IsBusy())
			{
				return;
			}
		}
		if (Globals.Instance != null && Globals.Instance.BattleManager != null)
		{
			Globals.Instance.BattleManager.m_bSkillFinish = true;
		}
	}

	void OnDestroy()
	{
		ms_runners.Remove(this);
	}
}
