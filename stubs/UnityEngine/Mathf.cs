// Stand-in for Unity's Mathf (UnityEngine engine): float maths helpers.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float PI = (float)Math.PI;

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
			{
				return 0f;
			}
			if (value > 1f)
			{
				return 1f;
			}
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}
	}
}
