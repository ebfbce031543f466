// Stand-in for Unity's Screen, ScreenOrientation and SystemInfo (UnityEngine engine): the host sets the screen size; the device id is derived from the machine name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}
