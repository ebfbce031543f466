// Where a PvP target was chosen from, passed on as the origin of OnPvpUIShow.
public class PVPResult
{
	public class ResultTag
	{
		public const int Conquer = 1;
	}
}
