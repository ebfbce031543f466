using UnityEngine;

public class ShowFPS : MonoBehaviour {
	
	private float m_timer;
	private int m_frameCounter;
	private float m_updateInterval = 0.2F;
	private string fps = string.Empty;
		
	// Use this for initialization
	void Start () {
		m_timer = 0.0f;
		m_frameCounter = 0;
		
		DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		// Dividing by timeScale keeps the rate in real frames per second while the game is slowed
		// or sped up; while it is paused (timeScale zero) no time is added.
		if(Time.timeScale > 0)
			m_timer += Time.deltaTime / Time.timeScale;
		m_frameCounter++;
		
		if(m_timer > m_updateInterval)
		{
			fps = (m_frameCounter / m_timer).ToString() ;
			m_frameCounter = 0;
			m_timer = 0.0f;
		}
	}
	
	void OnGUI()
	{
		GUI.TextArea(new Rect(0.0f, 0.0f, 50.0f, 20f), fps);
	}
}
