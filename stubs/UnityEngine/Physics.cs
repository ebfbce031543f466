// Stand-in for Unity's Physics, Ray, RaycastHit, LayerMask, Collider and BoxCollider (UnityEngine engine): the stand-in world has no physics, so rays hit nothing.
using System;

namespace UnityEngine
{
	public struct Ray
	{
	}

	public struct RaycastHit
	{
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask
	{
		// The layers of the game's project settings: Unity's built-in ones and the game's "GUI" layer.
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", string.Empty, string.Empty, string.Empty, "GUI" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(layers, layerName);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}
}
