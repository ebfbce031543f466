/*
 * Fires projectiles from the acting actor at m_target, launching each one at the time set in the
 * skill data, and resolves each hit when it lands. Each Update saves m_timer, lets base.Update
 * advance it, then launches every particle whose time falls in that step. A launched projectile
 * follows a three-point path bent by its bias, with flight time equal to path length divided by
 * m_initVelocity. On landing it plays sounds and effects, the Hurt animation, a popup number and
 * the blood bar update. SkillEnd holds only once every particle has launched and landed and the
 * base runner agrees.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillRunner_LinearProjectile : SkillRunner {
	/// <summary>
	/// Counts launched projectiles; SkillEnd compares it with the number of projectile particles in
	/// the data.
	/// </summary>
	private int m_projectileCount;
	
	private class ProjectileInfo {
		public EffectSystem.ParticleEffect m_effect;
		public Actor m_target;
		public float m_velocity;
		public Vector3 bias;
		public Vector3 start;
		public Vector3 end;
		public Vector3[] path;
		public float time;
		public float t;
	}
	
	private List<ProjectileInfo> m_projectile = new List<ProjectileInfo>(); 
	
	protected override void Start () {
		base.Start();
		m_projectileCount = 0;
	}
	
	protected override void Update () {	
		SkillDataBase_LinearProjectile data = m_data as SkillDataBase_LinearProjectile;
		// Without a target, base.Update is skipped too, so m_timer does not advance.
		if (m_target == null) return;		
		// Saved before base.Update so the launch window below spans exactly this frame's step.
		float lastTimer = m_timer;  
		base.Update();
		
		List<ProjectileInfo> projectileToRemove = new List<ProjectileInfo>();
		
		//移动投射物
		foreach (ProjectileInfo i in m_projectile) {
		
			if (i.m_target == null || i.m_effect == null || i.m_effect.m_particleObject == null) {
				projectileToRemove.Add(i);	
				if (i.m_effect != null) i.m_effect.m_timer = 0;
				continue;
			}  
		
			Transform transform = i.m_effect.m_particleObject.transform;
			i.m_velocity = data.CalcVelocity(i.m_velocity);
			// For example, with time 0.5 s at 60 fps, t grows by about 0.033 per frame and passes
			// 1 after about 30 frames.
			i.t += Time.deltaTime / i.time;
			if (i.t > 1) {
				if(data.m_ProjectileHitClip!=null)
					Globals.Instance.SoundManager.PlayAudioClip(data.m_ProjectileHitClip);
				//播放打击特效
				EffectSystem.ParticleEffect particleEffect = null;
				if (data.m_projectileHit != null) {
					particleEffect = i.m_target.m_effectSystem.PlayParticleEffect(data.m_projectileHit, new Vector3(0, 0, -10), Quaternion.identity);
				}
				i.m_target.m_animController.PlayAnim("Hurt", WrapMode.Once);
				// Type 2 shows a miss popup; any other type shows changeHp, with the flag true
				// only for type 1. Type 3 also plays the linked skill's first hit particle.
				if (m_BattleArgs.type == 2) {
					Globals.Instance.PopupNumberManager.NotifyMissing(i.m_target.gameObject);
				} else {
					Globals.Instance.PopupNumberManager.AddElement(i.m_target.gameObject, m_BattleArgs.changeHp, m_BattleArgs.type == 1 ? true : false);
				}
				if (m_BattleArgs.type == 3) {// 反震
					SkillDataBase skillData = m_BattleArgs.skillDataArg;// 跟随技能的粒子效果
					if (skillData != null && skillData.m_HitParticle.Length > 0)
						i.m_target.m_effectSystem.PlayParticleEffect(skillData.m_HitParticle[0], new Vector3(0, 0, -10), Quaternion.identity);
				}
				Globals.Instance.GUIListener.battleSceneUI.SetBloodbar(m_BattleArgs.slot, m_BattleArgs.hp, m_BattleArgs.reward);
				// When the hit effect has a particle system, the finish is deferred by the hit's
				// duration through DoSkillFinish; otherwise BattleManager is told at once that the
				// skill has finished.
				if (particleEffect != null && particleEffect.m_particleSystem != null) {
					StartCoroutine(DoSkillFinish(data.m_projectileHit.duration));		
				} else {
					Globals.Instance.BattleManager.m_bSkillFinish = true;	
				}		
				i.m_effect.m_timer = 0;
				projectileToRemove.Add(i);						
			}	
			// Placement and facing still run on the landing frame, after the projectile has been
			// queued for removal.
			iTween.PutOnPath(i.m_effect.m_particleObject.transform.gameObject, i.path, i.t);
            // Aims at the point 0.01 further along the path, so the effect faces its direction of
            // travel.
            Vector3 nextPos = iTween.PointOnPath(i.path, i.t+0.01f);
            iTween.LookUpdate(transform.gameObject, nextPos, 0.1f);
		}
		
		foreach (ProjectileInfo i in projectileToRemove) {
			m_projectile.Remove(i);	
		}		
		
		
		//发射投射体
		foreach (ParticleData i in data.m_projectileParticle) {
			// Each time falls in exactly one frame's window, from the old timer up to the new one.
			if (i.particle && i.time >= lastTimer && i.time < m_timer) {
				ProjectileInfo p = new ProjectileInfo();		
				p.m_effect = m_actor.m_effectSystem.PlayParticleEffect(i, new Vector3(0, 0, -10), Quaternion.identity);
				p.m_target = m_target;
				p.bias = i.bias;				
				p.start = p.m_effect.m_particleObject.transform.position;
				p.end = p.m_target.transform.position;
				p.path = new Vector3[] {
					p.start,
					(p.start + p.end)/2 + p.bias,
					p.end,
				};
				Utility.DebugLog("!!!!!!!!!!Length:" + iTween.PathLength(p.path), this);
				// For example, a path 500 units long with m_initVelocity 1000 gives a flight time
				// of 0.5 s.
				p.time = iTween.PathLength(p.path) / data.m_initVelocity;
				m_projectile.Add(p);
				m_projectileCount++;
				if (data.m_ProjectileClip != null)
					Globals.Instance.SoundManager.PlayAudioClip(data.m_ProjectileClip);
			}
		} 
	}
	
	protected override bool SkillEnd { 
		get {			
			SkillDataBase_LinearProjectile data = m_data as SkillDataBase_LinearProjectile;
			// Requiring m_projectile to be empty keeps the skill running until every projectile in
			// flight has landed or been dropped.
			return m_projectileCount >= data.m_projectileParticle.Length && m_projectile.Count == 0 && base.SkillEnd; 
		}
	}
	
}
