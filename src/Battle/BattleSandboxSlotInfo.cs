using UnityEngine;

// Marks a card in a battle sandbox slot: the card instance, its arm type and leader/helper flags.
public class BattleSandboxSlotInfo : MonoBehaviour
{
	public int m_InstID = -1;
	public int m_armID = -1;
	public bool bLeader = false;
	public bool bFriend = false;
}
