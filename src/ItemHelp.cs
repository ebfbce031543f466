/*
 * Shows one help topic's title and head icon. A click records a help read in analytics and passes
 * the topic id to m_OnItemClick.
 */
using UnityEngine;

public class ItemHelp : MonoBehaviour
{
    public GameObject IconSlot;
    public UILabel    NameLabel;

    public  delegate void  OnItemClick(int index);
    public OnItemClick m_OnItemClick;

    /// <summary>
    /// Stays -1 until SetData runs. Until then, or while no listener is set, clicks are ignored and
    /// no read is recorded.
    /// </summary>
    int  m_Index = -1;

    // Use this for initialization
    void Start ()
    {
	
    }
	
    // Update is called once per frame
    void Update ()
    {
	
    }

    public void SetData(HelpData data)
    {
        NameLabel.text = data.m_title;
        GameObject go = Globals.Instance.IconManager.GetHeadIcon(data.m_icon);
        if (go != null)
        {
            go.transform.parent = IconSlot.transform;
            go.transform.localPosition = new Vector3(0f, 0f, -1f);
        }

        m_Index = data.m_id;
    }

    public void OnClick()
    {
        if(m_OnItemClick != null && m_Index != -1)
        {
            Globals.Instance.DataAnalysisManager.CollectReadHelpTimes();
            m_OnItemClick(m_Index);
        }
    }
}
