// Stand-in for NGUI's NGUITools: adds real widget children and finds the camera that draws a layer.
using System;
using UnityEngine;

/// <summary>
/// Adds widget children and finds the camera for a layer; unlike NGUI, which puts a new child on
/// its parent's layer, the child made here stays on the default layer.
/// </summary>
public static class NGUITools
{
	public static T AddWidget<T>(GameObject parent) where T : UIWidget
	{
		int depth = 0;
		UIWidget[] widgets = parent.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; i++)
		{
			depth = Math.Max(depth, widgets[i].depth + 1);
		}
		GameObject go = new GameObject(typeof(T).Name);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = new Vector3(100f, 100f, 1f);
		T widget = go.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(parent);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; i++)
		{
			if ((cameras[i].cullingMask & mask) != 0)
			{
				return cameras[i];
			}
		}
		return null;
	}
}
