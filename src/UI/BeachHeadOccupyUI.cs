using UnityEngine;

public class BeachHeadOccupyUI : CommonUI
{
	public GameObject MyOccupyWnd;
	public GameObject OtherOccupyWnd;

	public void Init(bool bOccupyOthers)
	{
		MyOccupyWnd.SetActiveRecursively(!bOccupyOthers);
		OtherOccupyWnd.SetActiveRecursively(bOccupyOthers);
	}
}
