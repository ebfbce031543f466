// Stand-in for Unity's Camera (UnityEngine engine): settings; Render draws nothing but clears its target to blank pixels; a frame's render keeps where the camera rendered from.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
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

		// The stand-in world has no physics, so the ray carries nothing.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray();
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
