// Stand-in for Unity's Random (UnityEngine engine): one shared pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random source = new System.Random();

		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			lock (source)
			{
				return source.Next(min, max);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				lock (source)
				{
					while (true)
					{
						Vector3 p = new Vector3((float)(source.NextDouble() * 2.0 - 1.0), (float)(source.NextDouble() * 2.0 - 1.0), (float)(source.NextDouble() * 2.0 - 1.0));
						if (p.x * p.x + p.y * p.y + p.z * p.z <= 1f)
						{
							return p;
						}
					}
				}
			}
		}
	}
}
