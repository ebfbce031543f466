/*
 * One looping AudioSource, made in Awake, carries the background music, so Awake must run before
 * any other call. Each effect clip gets its own added AudioSource, which Update destroys once it
 * has stopped playing.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays the background music of the main pages or of battle, and one-shot effect clips.
public class SoundManager : MonoBehaviour
{
	public enum SoundType
	{
		MainPageSound,
		BattleSound,
	}

	public AudioClip MainPageMusic;
	public AudioClip BattleMusic;

	private AudioSource m_MusicSource = null;
	private List<AudioSource> m_EffectSources = new List<AudioSource>();

	void Awake()
	{
		m_MusicSource = gameObject.AddComponent<AudioSource>();
		m_MusicSource.loop = true;
	}

	void Update()
	{
		for (int i = m_EffectSources.Count - 1; i >= 0; i--)
		{
			if (m_EffectSources[i] == null)
			{
				m_EffectSources.RemoveAt(i);
			}
			else if (!m_EffectSources[i].isPlaying)
			{
				Destroy(m_EffectSources[i]);
				m_EffectSources.RemoveAt(i);
			}
		}
	}

	public void NotifySoundSwitch(SoundType type)
	{
		AudioClip clip = type == SoundType.BattleSound ? BattleMusic : MainPageMusic;
		// Asking again for the music already playing returns here, so it does not restart from the
		// beginning; a null clip stops the music and leaves it silent.
		if (m_MusicSource.clip == clip && m_MusicSource.isPlaying)
		{
			return;
		}
		m_MusicSource.Stop();
		m_MusicSource.clip = clip;
		if (clip != null)
		{
			m_MusicSource.Play();
		}
	}

	public void StopBattleMusic()
	{
		if (m_MusicSource.clip == BattleMusic)
		{
			m_MusicSource.Stop();
		}
	}

	public void StopAllMusic()
	{
		m_MusicSource.Stop();
		ClearEffectAudio();
	}

	public void ClearEffectAudio()
	{
		// Stops and destroys every effect source at once; null entries left by sources destroyed
		// elsewhere are skipped, and the list is cleared afterwards.
		for (int i = 0; i < m_EffectSources.Count; i++)
		{
			if (m_EffectSources[i] != null)
			{
				m_EffectSources[i].Stop();
				Destroy(m_EffectSources[i]);
			}
		}
		m_EffectSources.Clear();
	}

	public void PlayAudioClip(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.Play();
		m_EffectSources.Add(source);
	}
}
