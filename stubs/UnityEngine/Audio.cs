// Stand-in for Unity's AudioClip and AudioSource (UnityEngine engine): no sound is made and no clip has a length, so a source is playing only while it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length;

		public float length
		{
			get { return m_Length; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool playing;
		float startTime;

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null)
				{
					return false;
				}
				return loop || Time.time - startTime < clip.length;
			}
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
