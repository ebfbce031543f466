/*
 * Three seconds after Start, launches one particle effect from source toward target and moves it
 * every frame. Update advances each projectile's normalised time t by deltaTime / time and places
 * the effect at t along a three-point path. Once t passes 1, it plays particleEnd on the target,
 * zeroes the effect's timer and drops the projectile. Projectiles whose target or effect has gone
 * are also dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillRunner_Linear : MonoBehaviour {
	public GameObject source;
	public GameObject target;
	public GameObject particleObject;
	public GameObject particleEnd;

	private class ProjectileInfo {
		public EffectSystem.ParticleEffect m_effect;
		public GameObject m_target;
		public float m_velocity;
		public Vector3 bias;
		public Vector3 start;
		public Vector3 end;
		public Vector3[] path;
		public float time;
		public float t;
	}
	
	private List<ProjectileInfo> m_projectile = new List<ProjectileInfo>(); 
	
	void Start () {
		StartCoroutine(DoStart());
	}
	
	IEnumerator DoStart() {
		yield return new WaitForSeconds(3);
		ProjectileInfo pi = new ProjectileInfo();		
		// Launches only when source has an Actor. Both path ends are offset by -10 on z, matching
		// the effect's offset.
		if (source.GetComponent<Actor>()) {
			pi.m_effect = source.GetComponent<Actor>().m_effectSystem.PlayParticleEffect_Test(particleObject, new Vector3(0, 0, -10), Quaternion.identity);
			pi.m_target = target;	
			pi.start = source.transform.position + new Vector3(0, 0, -10);
			pi.end = pi.m_target.transform.position + new Vector3(0, 0, -10);
			// bias is never set here, so it stays zero and the middle point lies exactly halfway,
			// giving a straight path.
			pi.path = new Vector3[] {
					pi.start,
					(pi.start + pi.end)/2 + pi.bias,
					pi.end,
				};
			// With time 1, t rises by deltaTime each frame, so the flight lasts about one second.
			pi.time = 1;
			m_projectile.Add(pi);			
		}			
	}
	
	// Update is called once per frame
	void Update () {
		// Removals are gathered separately because removing from m_projectile inside its foreach
		// would throw.
		List<ProjectileInfo> projectileToRemove = new List<ProjectileInfo>();
		
		//移动投射物
		foreach (ProjectileInfo i in m_projectile) {
		
			if (i.m_target == null || i.m_effect == null || i.m_effect.m_particleObject == null) {
				projectileToRemove.Add(i);	
				continue;
			}  
		
			Transform transform = i.m_effect.m_particleObject.transform;
			i.m_velocity = 1000;
			Vector3 nextPos = i.m_target.transform.position;
			i.t += Time.deltaTime / i.time;

			
			if (i.t > 1) {
				if (particleEnd != null) {
						i.m_target.GetComponent<Actor>().m_effectSystem.PlayParticleEffect_Test(particleEnd, new Vector3(0, 0, -10), Quaternion.identity, true);
				} 					
				i.m_effect.m_timer = 0;
				projectileToRemove.Add(i);						
			}			
					
			iTween.PutOnPath(i.m_effect.m_particleObject.transform.gameObject, i.path, i.t);
			
		}
		
		foreach (ProjectileInfo i in projectileToRemove) {
			m_projectile.Remove(i);	
		}				
	}
}
