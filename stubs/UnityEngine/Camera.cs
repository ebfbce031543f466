// Stand-in for Unity's Camera (UnityEngine engine): settings and view maths; Render draws nothing but clears its target to blank pixels; a frame's render keeps where the camera rendered from.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float NearClip = 0.3f;
		static readonly List<Camera> cameras = new List<Camera>();

		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic = false;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		Vector3 m_RenderedFrom;
		Vector3 m_RenderedAngles;

		public Camera()
		{
			lock (cameras)
			{
				cameras.Add(this);
			}
		}

		// The enabled cameras on active objects, in the order they were made; destroyed ones are dropped.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				lock (cameras)
				{
					cameras.RemoveAll(delegate(Camera c) { return c == null; });
					foreach (Camera c in cameras)
					{
						if (c.enabled && c.gameObject.activeInHierarchy)
						{
							list.Add(c);
						}
					}
				}
				return list.ToArray();
			}
		}

		public void Render()
		{
			if (targetTexture != null)
			{
				targetTexture.Clear(new Color(0f, 0f, 0f, 1f));
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			float nx = 2f * position.x / w - 1f;
			float ny = 2f * position.y / h - 1f;
			Quaternion rot = transform.rotation;
			Vector3 pos = transform.position;
			if (orthographic)
			{
				Vector3 offset = new Vector3(nx * orthographicSize * w / h, ny * orthographicSize, NearClip);
				return new Ray(pos + rot * offset, rot * Vector3.forward);
			}
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			Vector3 local = new Vector3(nx * tan * w / h, ny * tan, 1f);
			return new Ray(pos + rot * (local * NearClip), rot * local);
		}

		// The stand-in's own, for the host: where the camera stood, and how it was turned, when it last rendered.
		public Vector3 renderedFrom
		{
			get { return m_RenderedFrom; }
		}

		public Vector3 renderedAngles
		{
			get { return m_RenderedAngles; }
		}

		internal void RecordRender()
		{
			m_RenderedFrom = transform.position;
			m_RenderedAngles = transform.rotation.eulerAngles;
		}
	}
}
