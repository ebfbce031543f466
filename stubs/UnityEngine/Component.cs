// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine engine): script messages and coroutines driven by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public bool active
		{
			get { return m_gameObject.active; }
			set { m_gameObject.active = value; }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			Behaviour b = this as Behaviour;
			if (b != null)
			{
				b.Refresh(false);
			}
			OnDestroyed();
			m_destroyed = true;
			m_gameObject.components.Remove(this);
		}

		internal virtual void OnDestroyed()
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_live;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					if (!Player.deferActivation && IsAlive(this))
					{
						Refresh(m_gameObject.activeInHierarchy);
					}
				}
			}
		}

		// Awake once the object is first active, then OnEnable/OnDisable as the enabled-and-active state changes.
		internal void Refresh(bool objectActive)
		{
			if (objectActive && !m_awoken)
			{
				m_awoken = true;
				Message("Awake");
				if (!IsAlive(this))
				{
					return;
				}
			}
			bool want = objectActive && m_enabled;
			if (want != m_live)
			{
				m_live = want;
				Message(want ? "OnEnable" : "OnDisable");
			}
		}

		internal virtual void Message(string method)
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		public MonoBehaviour()
		{
			Player.Register(this);
		}

		internal override void Message(string method)
		{
			Player.Send(this, method);
		}

		internal override void OnDestroyed()
		{
			StopAllCoroutines();
			if (m_awoken)
			{
				Player.Send(this, "OnDestroy");
			}
			Player.Unregister(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Player.FindMessage(GetType(), methodName, null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartRoutine((IEnumerator)m.Invoke(this, null), methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (!IsAlive(this) || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			routines.Add(c);
			Player.AddRoutine(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.methodName == methodName)
				{
					c.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in routines.ToArray())
			{
				c.Stop();
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
