// Stand-in for Unity's Transform (UnityEngine engine): hierarchy and local/world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform m_parent;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				for (Transform t = value; t != null; t = t.m_parent)
				{
					if (t == this)
					{
						Debug.LogError("Can't parent '" + name + "' to itself or its child.");
						return;
					}
				}
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				gameObject.RefreshState();
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		internal void SetParentRaw(Transform value)
		{
			if (m_parent != null)
			{
				m_parent.children.Remove(this);
			}
			m_parent = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		/// <summary>
		/// This is internal here, though Unity's lossyScale is public. TransformPoint and
		/// InverseTransformPoint below are likewise private, where Unity's are public.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 q = m_parent == null ? w : m_parent.InverseTransformPoint(w);
			Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(Div(r.x, localScale.x), Div(r.y, localScale.y), Div(r.z, localScale.z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Finds a child by name, or by a path of names separated by '/'; inactive children count too.
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children)
				{
					if (c.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				cur = next;
			}
			return cur;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}
	}
}
