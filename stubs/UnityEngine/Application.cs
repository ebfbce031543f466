// Stand-in for Unity's Application (UnityEngine engine): platform, paths, level loading through Player's scene builders, quit and screenshots.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static RuntimePlatform m_platform = RuntimePlatform.LinuxPlayer;
		internal static string m_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
		public static bool runInBackground;
		public static int targetFrameRate = -1;

		public static RuntimePlatform platform
		{
			get { return m_platform; }
		}

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(m_persistentDataPath);
				return m_persistentDataPath;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Player.LoadSceneAsync(levelName);
		}

		public static void Quit()
		{
			Player.Quit();
		}

		// The PNG is written at the end of the frame; a relative name lands in persistentDataPath, as on devices.
		public static void CaptureScreenshot(string filename)
		{
			Player.screenshots.Add(Path.Combine(persistentDataPath, filename));
		}
	}
}
