// Stand-in for NGUI's widgets (UIWidget, UISprite, UISlicedSprite, UIFilledSprite, UILabel, UIFont, UIAtlas, UISpriteAnimation): they keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widgets here only keep their fields and draw nothing, unlike NGUI, where widgets are rendered
/// through panels.
/// </summary>
public abstract class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}

	// Nothing is drawn, so there is nothing to redraw.
	public void MarkAsChanged()
	{
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3((float)Math.Round(pos.x), (float)Math.Round(pos.y), pos.z);
	}
}

public class UIFont : MonoBehaviour
{
	public int size = 20;
}

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = string.Empty;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();
	public Material spriteMaterial = new Material();

	public Sprite GetSprite(string name)
	{
		for (int i = 0; i < spriteList.Count; i++)
		{
			if (spriteList[i].name == name)
			{
				return spriteList[i];
			}
		}
		return null;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = string.Empty;

	public Material material
	{
		get { return (atlas != null) ? atlas.spriteMaterial : null; }
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sp = (atlas != null) ? atlas.GetSprite(spriteName) : null;
		if (sp != null)
		{
			Vector3 scale = transform.localScale;
			transform.localScale = new Vector3((float)Math.Round(sp.outer.width), (float)Math.Round(sp.outer.height), scale.z);
		}
	}
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Outline,
	}

	public UIFont font;
	public Effect effectStyle = Effect.None;
	string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set
		{
			mText = (value == null) ? string.Empty : value;
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (font != null)
		{
			transform.localScale = new Vector3(font.size, font.size, 1f);
		}
	}
}

public class UISpriteAnimation : MonoBehaviour
{
	/// <summary>
	/// The frame rate is fixed at 30 and looping is off, unlike NGUI, where both can be set and
	/// looping is on by default; Start also plays every sprite in the atlas, since there is no name
	/// prefix to filter them.
	/// </summary>
	int mFPS = 30;
	bool mLoop = false;
	bool mActive = true;
	float mDelta = 0f;
	int mIndex = 0;
	UISprite mSprite;
	List<string> mNames = new List<string>();

	public bool isPlaying
	{
		get { return mActive; }
	}

	void Start()
	{
		mSprite = GetComponent<UISprite>();
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UIAtlas.Sprite> list = mSprite.atlas.spriteList;
			for (int i = 0; i < list.Count; i++)
			{
				mNames.Add(list[i].name);
			}
			mNames.Sort(string.CompareOrdinal);
		}
		if (mNames.Count == 0)
		{
			mActive = false;
		}
		else
		{
			mSprite.spriteName = mNames[0];
		}
	}

	void Update()
	{
		if (!mActive || mNames.Count == 0)
		{
			return;
		}
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (mIndex + 1 >= mNames.Count)
			{
				if (!mLoop)
				{
					mActive = false;
					break;
				}
				mIndex = 0;
			}
			else
			{
				mIndex++;
			}
			mSprite.spriteName = mNames[mIndex];
			mSprite.MarkAsChanged();
		}
	}
}
