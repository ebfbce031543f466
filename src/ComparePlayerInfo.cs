/*
 * Orders player summaries so that those with inGame true come before those without; two entries
 * with the same inGame value compare as equal.
 */
using System.Collections;
using System.Collections.Generic;
using myth;

public class ComparePlayerInfo : IComparer<BriefPlayersInfo>
{
	public int Compare(BriefPlayersInfo info1, BriefPlayersInfo info2)
	{
		if(info1.inGame == true && info2.inGame == false)
		{
			return -1;
		}
		else if(info1.inGame == false && info2.inGame == true)
		{
			return 1;
		}
		
		return 0;
	}
}
