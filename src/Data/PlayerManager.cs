using UnityEngine;

// Child of Globals named "PlayerManager"; holds the main player's Actor.
public class PlayerManager : MonoBehaviour
{
	private Actor m_MainPlayer = null;

	public Actor GetMainPlayer()
	{
		if(m_MainPlayer == null)
		{
			GameObject go = new GameObject("MainPlayer");
			go.transform.parent = transform;
			m_MainPlayer = go.AddComponent<Actor>();
		}
		return m_MainPlayer;
	}
}
