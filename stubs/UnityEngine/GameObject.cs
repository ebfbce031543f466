// Stand-in for Unity's GameObject (UnityEngine engine): components, active state, tags, messages and lookup by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform m_transform;
		internal bool m_activeSelf;
		/// <summary>
		/// Any string is stored as the tag in this stub, while Unity rejects a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public bool isStatic;

		public GameObject() : this("New Game Object", true)
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool active)
		{
			this.name = name;
			m_activeSelf = active;
			m_transform = new Transform();
			Attach(m_transform);
			Player.Register(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		internal bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform p = m_transform.parent;
				return m_activeSelf && !m_destroyed && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf != value)
			{
				m_activeSelf = value;
				RefreshState();
			}
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(state);
			RefreshState();
		}

		void SetFlagRecursively(bool state)
		{
			m_activeSelf = state;
			for (int i = 0; i < m_transform.GetChildCount(); i++)
			{
				m_transform.GetChild(i).gameObject.SetFlagRecursively(state);
			}
		}

		// A prefab built by Resources leaves the scene: it is neither found nor updated.
		internal void MakeAsset()
		{
			Player.Unregister(this);
			foreach (Component c in components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Player.Unregister(mb);
				}
			}
			for (int i = 0; i < m_transform.GetChildCount(); i++)
			{
				m_transform.GetChild(i).gameObject.MakeAsset();
			}
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			components.Add(c);
		}

		// Runs Awake/OnEnable/OnDisable for this object and its children after their active state may have changed.
		internal void RefreshState()
		{
			if (m_destroyed || Player.deferActivation)
			{
				return;
			}
			bool act = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				if (!IsAlive(c) || c.m_gameObject != this)
				{
					continue;
				}
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					b.Refresh(act);
				}
			}
			if (!act)
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						mb.StopAllCoroutines();
					}
				}
			}
			for (int i = 0; i < m_transform.GetChildCount(); i++)
			{
				m_transform.GetChild(i).gameObject.RefreshState();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Behaviour b = c as Behaviour;
			if (b != null && !Player.deferActivation)
			{
				b.Refresh(activeInHierarchy);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (IsAlive(c) && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(typeof(T), false, true, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(typeof(T), true, false, list);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(typeof(T), true, false, list);
			return list.ToArray();
		}

		void Collect<T>(Type type, bool children, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (IsAlive(c) && type.IsInstanceOfType(c))
				{
					list.Add((T)(object)c);
				}
			}
			if (children)
			{
				for (int i = 0; i < m_transform.GetChildCount(); i++)
				{
					m_transform.GetChild(i).gameObject.Collect(type, true, includeInactive, list);
				}
			}
		}

		// Calls every method of that name (private ones too) on the object's MonoBehaviours; a coroutine method is started.
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!IsAlive(mb))
					{
						continue;
					}
					MethodInfo m = Player.FindMessage(mb.GetType(), methodName, value);
					if (m == null)
					{
						continue;
					}
					received = true;
					object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
					object r = Player.Call(mb, m, args);
					IEnumerator routine = r as IEnumerator;
					if (routine != null)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Player.AllObjects())
				{
					if (go.name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = path.Substring(0, slash);
			string rest = path.Substring(slash + 1);
			foreach (GameObject go in Player.AllObjects())
			{
				if (go.name != first || (rooted && go.transform.parent != null))
				{
					continue;
				}
				Transform t = go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Player.AllObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && IsAlive(b))
				{
					b.Refresh(false);
				}
			}
			foreach (Component c in components.ToArray())
			{
				if (!(c is Transform))
				{
					c.DestroyNow();
				}
			}
			for (int i = m_transform.GetChildCount() - 1; i >= 0; i--)
			{
				m_transform.GetChild(i).gameObject.DestroyNow();
			}
			m_transform.SetParentRaw(null);
			m_transform.m_destroyed = true;
			m_destroyed = true;
			Player.Unregister(this);
		}
	}
}
