// Stand-in for Unity's AssetBundle (UnityEngine engine): a bundle read through WWW holds no assets here.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public Object[] LoadAll()
		{
			return new Object[0];
		}

		public Object Load(string name, Type type)
		{
			return null;
		}

		// The bundle is gone after Unload (it then compares equal to null); it holds no loaded objects to free.
		public void Unload(bool unloadAllLoadedObjects)
		{
			DestroyImmediate(this);
		}
	}
}
