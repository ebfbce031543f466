using UnityEngine;

/// <summary>
/// Base for screens that report closing through m_OnCommonUIClose.
/// </summary>
public class CommonUI : MonoBehaviour {
    public delegate void OnCommonUIClose(bool bFinish);
    public OnCommonUIClose m_OnCommonUIClose = null;

    // Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// Reports a finished close; does nothing when no callback is set.
    /// </summary>
    public virtual void OnClose()
    {
        if (m_OnCommonUIClose != null)
        {
            m_OnCommonUIClose(true);
        }
    }
}
