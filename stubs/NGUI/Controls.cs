// Stand-in for NGUI's controls (UIButton, UIImageButton, UIButtonMessage, UIInput, UICheckbox, UISlider, UIScrollBar, UIPanel, UIDraggablePanel, UIDragPanelContents, UIGrid): they keep their state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor = new Color(1f, 1f, 1f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	bool mEnabled = true;

	public bool isEnabled
	{
		// Without a collider this stub gives the last value set, unlike NGUI, which then gives
		// false; setting it also leaves the button's colour as it is, where NGUI tints it with
		// disabledColor.
		get
		{
			Collider col = GetComponent<Collider>();
			return (col != null) ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
		}
	}
}

// Marks a button that swaps its sprites when hovered or pressed; nothing calls its members.
public class UIImageButton : MonoBehaviour
{
}

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		Collider col = GetComponent<Collider>();
		if (!enabled || string.IsNullOrEmpty(functionName) || (col != null && !col.enabled))
		{
			return;
		}
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject);
	}
}

public class UIInput : MonoBehaviour
{
	public string text = string.Empty;
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Math.Max(0f, Math.Min(1f, value)); }
	}
}

public class UIScrollBar : MonoBehaviour
{
	float mValue = 0f;

	public float scrollValue
	{
		get { return mValue; }
		set { mValue = Math.Max(0f, Math.Min(1f, value)); }
	}
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public bool restrictWithinPanel = true;
	public Vector3 Momentum = Vector3.zero;

	// The host's drag gesture: moves the contents by delta (the clip area keeps its place on screen), then the drag ends.
	public void Drag(Vector3 delta)
	{
		// Here the drag ends at once and restrictWithinPanel is not applied, unlike NGUI, where
		// onDragFinished fires when the drag is released and the contents spring back inside the
		// clip area.
		if (!enabled)
		{
			return;
		}
		transform.localPosition = transform.localPosition + delta;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			panel.clipRange = new Vector4(cr.x - delta.x, cr.y - delta.y, cr.z, cr.w);
		}
		Momentum = delta;
		if (onDragFinished != null)
		{
			onDragFinished();
		}
	}
}

// Marks an item whose drag moves the UIDraggablePanel above it; the drag itself is UIDraggablePanel.Drag.
public class UIDragPanelContents : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.GetChildCount(); i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.active)
			{
				list.Add(t);
			}
		}
		if (sorted)
		{
			list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
		}
		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			float z = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
			{
				t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			}
			else
			{
				t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);
			}
			x++;
			if (maxPerLine > 0 && x >= maxPerLine)
			{
				x = 0;
				y++;
			}
		}
	}
}
