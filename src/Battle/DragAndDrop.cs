/*
 * Swaps cards between slots by drag. A press lifts the card toward the camera and records its
 * local position, drags move it in x and y, and the release runs Drop. Each card's parent is its
 * slot and all slots share one parent, so the cards in the sibling slots are the drop candidates.
 * After a swap, m_OnDragDrop reports the two slot numbers.
 */
using UnityEngine;

// Lets a sandbox card be dragged onto another sandbox slot: on release the card swaps places with
// the card of the nearest slot (or goes back home when its own slot is nearest).
public class DragAndDrop : MonoBehaviour
{
	public delegate void OnDragDrop(int srcSlot, int dstSlot);
	public OnDragDrop m_OnDragDrop;
	/// <summary>
	/// Stays -1 until the owner assigns the slot number that is passed to the callback.
	/// </summary>
	public int m_Slot = -1;

	private bool m_bDragging = false;
	private Vector3 m_StartLocal;

	void OnPress(bool isPressed)
	{
		if (!enabled)
		{
			return;
		}
		if (isPressed)
		{
			m_bDragging = true;
			m_StartLocal = transform.localPosition;
			// Moves the card 5 units toward negative z so it sits in front of the other cards
			// while dragged.
			transform.localPosition = m_StartLocal + new Vector3(0, 0, -5);
		}
		else if (m_bDragging)
		{
			m_bDragging = false;
			Drop();
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled || !m_bDragging)
		{
			return;
		}
		transform.localPosition += new Vector3(delta.x, delta.y, 0);
	}

	void Drop()
	{
		Transform home = transform.parent;
		DragAndDrop target = null;
		if (home != null && home.parent != null)
		{
			// Starts at the distance to the card's own slot, so another slot wins only when it is
			// strictly closer.
			float best = Distance2D(home.position);
			DragAndDrop[] all = home.parent.GetComponentsInChildren<DragAndDrop>();
			for (int i = 0; i < all.Length; i++)
			{
				// Skips this card, any card without a parent, and any card already in this slot.
				if (all[i] == this || all[i].transform.parent == null || all[i].transform.parent == home)
				{
					continue;
				}
				float d = Distance2D(all[i].transform.parent.position);
				if (d < best)
				{
					best = d;
					target = all[i];
				}
			}
		}

		if (target == null)
		{
			transform.localPosition = m_StartLocal;
			return;
		}

		Transform other = target.transform.parent;
		Vector3 otherLocal = target.transform.localPosition;
		transform.parent = other;
		transform.localPosition = otherLocal;
		target.transform.parent = home;
		// The other card takes m_StartLocal, the position this card had before it was lifted.
		target.transform.localPosition = m_StartLocal;

		if (m_OnDragDrop != null)
		{
			m_OnDragDrop(m_Slot, target.m_Slot);
		}
	}

	float Distance2D(Vector3 pos)
	{
		Vector3 p = transform.position;
		float dx = p.x - pos.x;
		float dy = p.y - pos.y;
		return (float)System.Math.Sqrt(dx * dx + dy * dy);
	}
}
