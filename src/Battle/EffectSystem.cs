/*
 * Spawns particle prefabs as children of this object at a local offset and rotation, and tracks
 * each one in a list with a countdown. Every entry starts at float.MaxValue, which does not run
 * out in practice. The public methods shorten the countdown to the ParticleData duration or to one
 * second. Update counts every timer down each frame and destroys the effect object when its timer
 * reaches zero; an entry whose object was destroyed elsewhere is simply dropped.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays particle effect prefabs on its actor and removes each when its timer runs out; an owner
// ends an effect early by setting its timer to zero.
public class EffectSystem : MonoBehaviour
{
	public class ParticleEffect
	{
		public GameObject m_particleObject;
		public ParticleSystem m_particleSystem;
		public float m_timer;
	}

	private const float DEFAULT_LIFETIME = 1.0f;
	private List<ParticleEffect> m_effects = new List<ParticleEffect>();

	public ParticleEffect PlayParticleEffect(ParticleData data, Vector3 offset, Quaternion rotation)
	{
		if (data == null)
		{
			return null;
		}
		ParticleEffect effect = Play(data.particle, offset, rotation);
		// A duration of 0 or less keeps the effect alive until its owner sets the timer to zero.
		if (effect != null && data.duration > 0)
		{
			effect.m_timer = data.duration;
		}
		return effect;
	}

	public ParticleEffect PlayParticleEffect_Test(GameObject prefab, Vector3 offset, Quaternion rotation)
	{
		return Play(prefab, offset, rotation);
	}

	public ParticleEffect PlayParticleEffect_Test(GameObject prefab, Vector3 offset, Quaternion rotation, bool bAutoEnd)
	{
		ParticleEffect effect = Play(prefab, offset, rotation);
		if (effect != null && bAutoEnd)
		{
			effect.m_timer = DEFAULT_LIFETIME;
		}
		return effect;
	}

	ParticleEffect Play(GameObject prefab, Vector3 offset, Quaternion rotation)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go == null)
		{
			return null;
		}
		go.transform.parent = transform;
		go.transform.localPosition = offset;
		go.transform.localRotation = rotation;

		ParticleEffect effect = new ParticleEffect();
		effect.m_particleObject = go;
		// Null when the prefab has no ParticleSystem; the effect is still tracked.
		effect.m_particleSystem = go.GetComponentInChildren<ParticleSystem>();
		effect.m_timer = float.MaxValue;
		m_effects.Add(effect);
		return effect;
	}

	void Update()
	{
		// Iterates backwards so RemoveAt does not skip the next entry.
		for (int i = m_effects.Count - 1; i >= 0; i--)
		{
			ParticleEffect effect = m_effects[i];
			effect.m_timer -= Time.deltaTime;
			if (effect.m_particleObject == null)
			{
				m_effects.RemoveAt(i);
			}
			else if (effect.m_timer <= 0)
			{
				Object.Destroy(effect.m_particleObject);
				// Cleared so a caller that still holds the effect can see it has ended.
				effect.m_particleObject = null;
				m_effects.RemoveAt(i);
			}
		}
	}
}
