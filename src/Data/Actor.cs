using System.Collections.Generic;
using UnityEngine;

// A player (the main player holds m_property) or a card on the battlefield (animation, effects and
// skills). Screens register to be refreshed when the player's data changes.
public class Actor : MonoBehaviour, IObservable
{
	public PlayerProperty m_property = new PlayerProperty();
	public SkillSystem m_SkillSystem;
	public AnimController m_animController;
	public EffectSystem m_effectSystem;

	private List<IObserver> m_Observers = new List<IObserver>();

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		m_animController = Need<AnimController>();
		m_effectSystem = Need<EffectSystem>();
		m_SkillSystem = Need<SkillSystem>();
	}

	private T Need<T>() where T : Component
	{
		T component = GetComponent<T>();
		if(component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	public SkillRunner FindRunningSkill(int skillId)
	{
		return m_SkillSystem == null ? null : m_SkillSystem.FindRunningSkill(skillId);
	}

	public void Register(IObserver obj)
	{
		if(!m_Observers.Contains(obj))
		{
			m_Observers.Add(obj);
		}
	}

	public void Unregister(IObserver obj)
	{
		m_Observers.Remove(obj);
	}

	// Called when the player's data has changed: refreshes the registered screens of that type.
	public void Notify(ObserverType type, int id)
	{
		foreach(IObserver obj in m_Observers.ToArray())
		{
			if(obj.GetType() == type)
			{
				obj.Refresh(this, id);
			}
		}
	}
}
