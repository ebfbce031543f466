using UnityEngine;
using System.Collections.Generic;

public class SocialUI : CommonUI
{
	public enum UIType
	{
		MyConcern,
		AddConcern,
	}

	public GameObject MyConcernWnd;
	public GameObject AddConcernWnd;
	public List<ImageButtonController> m_BtnGroup = new List<ImageButtonController>();

	public void Init(UIType type)
	{
		MyConcernWnd.SetActiveRecursively(type == UIType.MyConcern);
		AddConcernWnd.SetActiveRecursively(type == UIType.AddConcern);
		m_BtnGroup[0].isPressed = type == UIType.MyConcern;
		m_BtnGroup[1].isPressed = type == UIType.AddConcern;
	}
}
