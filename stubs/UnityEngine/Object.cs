// Stand-in for Unity's Object (UnityEngine engine): null-equal once destroyed, deferred Destroy, Instantiate by cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name = string.Empty;
		internal bool m_destroyed;
		internal bool m_dontDestroyOnLoad;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool la = IsAlive(a);
			bool lb = IsAlive(b);
			if (!la || !lb)
			{
				return !la && !lb;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj))
			{
				Player.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj))
			{
				obj.DestroyNow();
			}
		}

		/// <summary>
		/// Any live object is flagged here, even one that is not a root, while Unity warns and
		/// ignores the call for a GameObject that is not a root.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsAlive(target))
			{
				target.m_dontDestroyOnLoad = true;
			}
		}

		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Component comp = original as Component;
			GameObject go = original as GameObject;
			if (comp != null)
			{
				go = comp.gameObject;
			}
			if (go == null)
			{
				Dictionary<Object, Object> none = new Dictionary<Object, Object>();
				Object copy = (Object)CloneValue(original, none, 0, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			clone.transform.localPosition = go.transform.position;
			clone.transform.localRotation = go.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			clone.RefreshState();
			if (comp != null)
			{
				return map[comp];
			}
			return clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, src.activeSelf);
			map[src] = dst;
			dst.tag = src.tag;
						dst.isStatic = src.isStatic;
			Transform st = src.transform;
			Transform dt = dst.transform;
			map[st] = dt;
			dt.SetParentRaw(parent);
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || !IsAlive(c))
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(n);
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					((Behaviour)n).m_enabled = b.m_enabled;
				}
				map[c] = n;
			}
			for (int i = 0; i < st.GetChildCount(); i++)
			{
				CloneTree(st.GetChild(i).gameObject, dt, map);
			}
			return dst;
		}

		// Unity copies public and [SerializeField] fields; stand-in components of this assembly keep all their state.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool all = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f, all))
					{
						f.SetValue(dst, CloneValue(f.GetValue(src), map, 0, false));
					}
				}
			}
		}

		static bool Serialized(FieldInfo f, bool all)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			if (all)
			{
				return true;
			}
			if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
			{
				return false;
			}
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return SerializableType(t.GetGenericArguments()[0]);
			}
			if (t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType;
		}

		static readonly MethodInfo Memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth, bool force)
		{
			// A null field stays null in the clone, while Unity's serializer fills a null field of
			// a [Serializable] class type with a new instance.
			if (v == null)
			{
				return null;
			}
			Object o = v as Object;
			if (o != null && !force)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 7)
			{
				return v;
			}
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					copy.SetValue(CloneValue(arr.GetValue(i), map, depth + 1, false), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					list.Add(CloneValue(item, map, depth + 1, false));
				}
				return list;
			}
			if (t.IsValueType && !force)
			{
				return v;
			}
			object clone = Memberwise.Invoke(v, null);
			bool all = force || t.Assembly == typeof(Object).Assembly;
			for (Type bt = t; bt != null && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (Serialized(f, all))
					{
						f.SetValue(clone, CloneValue(f.GetValue(v), map, depth + 1, false));
					}
				}
			}
			return clone;
		}
	}
}
