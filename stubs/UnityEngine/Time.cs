// Stand-in for Unity's Time (UnityEngine engine): game time advanced by Player.Step, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal static float m_time;
		internal static float m_deltaTime;
		internal static int frameCount;
		static float m_timeScale = 1f;

		public static float time
		{
			get { return m_time; }
		}

		public static float deltaTime
		{
			// This stays the frame's delta inside FixedUpdate, unlike Unity, which gives
			// fixedDeltaTime there.
			get { return m_deltaTime; }
		}

		public static float timeScale
		{
			get { return m_timeScale; }
			set { m_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float realDelta)
		{
			frameCount++;
			m_deltaTime = realDelta * m_timeScale;
			m_time += m_deltaTime;
		}

		internal static void Reset()
		{
			m_time = 0f;
			m_deltaTime = 0f;
			frameCount = 0;
			m_timeScale = 1f;
		}
	}
}
