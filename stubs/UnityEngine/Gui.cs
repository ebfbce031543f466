// Stand-in for Unity's immediate-mode GUI, GUIText and GUIStyle (UnityEngine engine): controls drawn in OnGUI are recorded for the host, which can press buttons by caption.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static List<string> Drawn = new List<string>();
		public static int depth;
		public static bool enabled = true;
		static readonly List<string> pressed = new List<string>();
		static readonly List<string> framePresses = new List<string>();

		// The host's click on a button caption; it counts in the next frame's GUI pass.
		public static void Press(string caption)
		{
			lock (pressed)
			{
				pressed.Add(caption);
			}
		}

		// Called by the player loop before each frame's OnGUI pass.
		public static void BeginFrame()
		{
			Drawn.Clear();
			framePresses.Clear();
			lock (pressed)
			{
				framePresses.AddRange(pressed);
				pressed.Clear();
			}
		}

		public static void Label(Rect position, string text)
		{
			Drawn.Add("label: " + text);
		}

		public static string TextArea(Rect position, string text)
		{
			Drawn.Add("textarea: " + text);
			return text;
		}

		public static bool Button(Rect position, string text)
		{
			Drawn.Add("button: " + text);
			return enabled && framePresses.Remove(text);
		}
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public class GUIStyle
	{
	}
}
