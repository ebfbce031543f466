// Stand-in for Unity's Material (UnityEngine engine): keeps its texture offset.
namespace UnityEngine
{
	public class Material : Object
	{
		public Vector2 mainTextureOffset;
	}
}
