using System;
using UnityEngine;

// Plays an actor's card animations by moving its "CardIcon" child: "Move" bobs, "Hurt" shakes,
// "AttackUp"/"AttackDown" lunge toward the other side. Once plays a clip one time, Loop repeats it.
public class AnimController : MonoBehaviour
{
	private const float CLIP_LENGTH = 0.4f;
	private string m_Anim = string.Empty;
	private WrapMode m_Mode = WrapMode.Once;
	private float m_Time = 0f;

	public void PlayAnim(string anim, WrapMode mode)
	{
		m_Anim = anim;
		m_Mode = mode;
		m_Time = 0f;
	}

	public void Stop()
	{
		m_Anim = string.Empty;
		SetOffset(Vector3.zero);
	}

	void Update()
	{
		if (m_Anim == string.Empty)
		{
			return;
		}
		m_Time += Time.deltaTime;
		if (m_Mode != WrapMode.Loop && m_Time >= CLIP_LENGTH)
		{
			Stop();
			return;
		}
		float t = (m_Time % CLIP_LENGTH) / CLIP_LENGTH;
		Vector3 offset = Vector3.zero;
		if (m_Anim == "Move")
		{
			offset = new Vector3(0, (float)Math.Sin(t * 2f * (float)Math.PI) * 4f, 0);
		}
		else if (m_Anim == "Hurt")
		{
			offset = new Vector3((float)Math.Sin(t * 6f * (float)Math.PI) * 8f * (1 - t), 0, 0);
		}
		else if (m_Anim == "AttackUp")
		{
			offset = new Vector3(0, (float)Math.Sin(t * (float)Math.PI) * 20f, 0);
		}
		else if (m_Anim == "AttackDown")
		{
			offset = new Vector3(0, -(float)Math.Sin(t * (float)Math.PI) * 20f, 0);
		}
		SetOffset(offset);
	}

	void SetOffset(Vector3 offset)
	{
		Transform icon = transform.Find("CardIcon");
		if (icon != null)
		{
			icon.localPosition = new Vector3(offset.x, offset.y, icon.localPosition.z);
		}
	}
}
