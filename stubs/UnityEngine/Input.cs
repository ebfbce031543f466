// Stand-in for Unity's Input (UnityEngine engine): keys and axes set by the host through Player for one frame; the mouse stays at (0, 0, 0) and the device orientation stays Unknown.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		BackQuote = 96
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		FaceUp = 5
	}

	public static class Input
	{
		internal static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly List<KeyCode> held = new List<KeyCode>();
		static readonly List<KeyCode> down = new List<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, float> frameAxes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return frameAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static DeviceOrientation deviceOrientation
		{
			get { return DeviceOrientation.Unknown; }
		}

		// A pressed key is down and held for one frame; axis values set by the host last one frame.
		internal static void BeginFrame()
		{
			held.Clear();
			down.Clear();
			down.AddRange(queued);
			held.AddRange(queued);
			queued.Clear();
			frameAxes.Clear();
			foreach (KeyValuePair<string, float> pair in axes)
			{
				frameAxes[pair.Key] = pair.Value;
			}
			axes.Clear();
		}

		internal static void Reset()
		{
			queued.Clear();
			held.Clear();
			down.Clear();
			axes.Clear();
			frameAxes.Clear();
		}
	}
}
