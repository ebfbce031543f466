/*
 * Shows short-lived NGUI text labels. Each public call builds a label with CreateLabel, places it,
 * then hands it to Track, which stores its starting local position and a zero timer in m_Elements.
 * Update then lifts every tracked label by m_RiseHeight over m_LifeTime seconds while fading it,
 * and destroys it at the end. The position must be final before Track is called, because m_Start
 * is taken from it and Update overwrites the position every frame.
 */
using UnityEngine;
using System.Collections.Generic;

// One floating label shown by PopupNumberManager, and where such a label may be placed.
public class ElementProperty
{
	public enum ElePos
	{
		EP_Middle,
	}

	public UILabel m_Label;
	public Vector3 m_Start;
	public float m_Time;
}

// Shows floating labels (damage and cure numbers over a card, misses, short messages in the middle
// of the screen) that rise, fade out and are destroyed.
public class PopupNumberManager : MonoBehaviour
{
	public UIFont m_Font;
	public float m_LifeTime = 1.0f;
	public float m_RiseHeight = 60f;

	private List<ElementProperty> m_Elements = new List<ElementProperty>();

	public void AddElement(ElementProperty.ElePos pos, string text)
	{
		UILabel label = CreateLabel(text, new Color(1f, 1f, 1f));
		if (pos == ElementProperty.ElePos.EP_Middle)
		{
			label.transform.localPosition = new Vector3(0, 0, -10);
		}
		Track(label);
	}

	public void AddElement(GameObject target, int value, bool bCritical)
	{
		// Example: 25 gives "+25" in green, 0 gives "0" in green, and -12 gives "-12" in red,
		// since a negative number already carries its sign.
		string text = value > 0 ? "+" + value : value.ToString();
		UILabel label = CreateLabel(text, value >= 0 ? new Color(0f, 1f, 0f) : new Color(1f, 0f, 0f));
		PlaceOver(label, target);
		if (bCritical)
		{
			label.transform.localScale *= 1.5f;
		}
		Track(label);
	}

	public void NotifyMissing(GameObject target)
	{
		UILabel label = CreateLabel("Miss", new Color(1f, 0.92f, 0.016f));
		PlaceOver(label, target);
		Track(label);
	}

	UILabel CreateLabel(string text, Color color)
	{
		UILabel label = NGUITools.AddWidget<UILabel>(gameObject);
		label.name = "PopupNumber";
		if (m_Font != null)
		{
			label.font = m_Font;
		}
		label.text = text;
		label.color = color;
		label.depth = 100;
		label.MakePixelPerfect();
		return label;
	}

	void PlaceOver(UILabel label, GameObject target)
	{
		if (target != null)
		{
			// Copies the target's world position, then resets only the local z, so x and y follow
			// the target while depth stays -10; a null target leaves the label where AddWidget put
			// it.
			label.transform.position = target.transform.position;
			Vector3 local = label.transform.localPosition;
			label.transform.localPosition = new Vector3(local.x, local.y, -10);
		}
	}

	void Track(UILabel label)
	{
		ElementProperty element = new ElementProperty();
		element.m_Label = label;
		element.m_Start = label.transform.localPosition;
		element.m_Time = 0f;
		m_Elements.Add(element);
	}

	void Update()
	{
		// Runs backward so RemoveAt never shifts an entry not yet visited; a label destroyed
		// elsewhere is simply dropped.
		for (int i = m_Elements.Count - 1; i >= 0; i--)
		{
			ElementProperty element = m_Elements[i];
			if (element.m_Label == null)
			{
				m_Elements.RemoveAt(i);
				continue;
			}
			element.m_Time += Time.deltaTime;
			// Example with m_LifeTime 1 and m_RiseHeight 60: after 0.5 s, t is 0.5, so the label
			// is 30 units above m_Start at half alpha; the clamp stops it at 60 units and alpha 0.
			float t = Mathf.Clamp01(element.m_Time / m_LifeTime);
			element.m_Label.transform.localPosition = element.m_Start + new Vector3(0, m_RiseHeight * t, 0);
			element.m_Label.alpha = 1f - t;
			if (t >= 1f)
			{
				Object.Destroy(element.m_Label.gameObject);
				m_Elements.RemoveAt(i);
			}
		}
	}
}
