using UnityEngine;

public class SelectRoleUI : MonoBehaviour
{
	public enum UIType
	{
		SelectCard,
	}

	public GameObject SelectCardWnd;

	public void Init(UIType type)
	{
		SelectCardWnd.SetActiveRecursively(type == UIType.SelectCard);
	}
}
