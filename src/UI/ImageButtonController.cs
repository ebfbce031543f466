/*
 * Keeps a pressed flag for a button and shows the pressed or normal sprite name on its target
 * sprite to match.
 */
using UnityEngine;

public class ImageButtonController : MonoBehaviour
{
	public UISprite target;
	public string normalSprite = string.Empty;
	public string pressedSprite = string.Empty;

	private bool m_IsPressed = false;

	public bool isPressed
	{
		get
		{
			return m_IsPressed;
		}
		set
		{
			m_IsPressed = value;
			if(target != null)
			{
				target.spriteName = value ? pressedSprite : normalSprite;
			}
		}
	}
}
