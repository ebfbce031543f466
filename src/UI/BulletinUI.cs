/*
 * Shows the bulletin window for a type (one window per array index) and destroys the whole object
 * when closed.
 */
using UnityEngine;

public class BulletinUI : MonoBehaviour
{
	public enum BulletinType
	{
		Notice,
	}

	// one window per BulletinType
	public GameObject[] BulletinWnds;

	public void Init(BulletinType type)
	{
		for(int i = 0; i < BulletinWnds.Length; i++)
		{
			BulletinWnds[i].SetActiveRecursively(i == (int)type);
		}
	}

	public void OnCloseBtnClick()
	{
		Destroy(gameObject);
	}
}
