// Stand-in for Unity's Resources and TextAsset (UnityEngine engine): reads the files shipped in a Resources/ folder next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data); }
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml" };
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// Text files load as TextAsset, .png as Texture2D and .prefab as an inactive GameObject asset, built once.
		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject prefab;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string full = Path.Combine(root, path);
			if (!prefabs.TryGetValue(path, out prefab) && File.Exists(full + ".prefab"))
			{
				prefab = Prefab.Build(File.ReadAllLines(full + ".prefab"));
				prefabs[path] = prefab;
			}
			if (prefab != null)
			{
				return systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
			}
			Object asset = null;
			foreach (string ext in textExtensions)
			{
				if (File.Exists(full + ext))
				{
					asset = new TextAsset(File.ReadAllBytes(full + ext));
					break;
				}
			}
			if (asset == null && File.Exists(full + ".png"))
			{
				asset = Texture2D.Decode(File.ReadAllBytes(full + ".png"));
			}
			if (asset == null || !systemTypeInstance.IsInstanceOfType(asset))
			{
				return null;
			}
			asset.name = Path.GetFileName(path);
			return asset;
		}
	}
}
