// Stand-in for Unity's ParticleSystem (UnityEngine engine): marks an effect object; the stand-in renderer draws no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
	}
}
