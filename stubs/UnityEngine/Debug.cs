// Stand-in for Unity's Debug (UnityEngine engine): log lines go to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
#if DEBUG
			get { return true; }
#else
			get { return false; }
#endif
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
