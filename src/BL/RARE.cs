namespace BL
{
	/// <summary>
	/// レアリティ(カードのrarity)
	/// </summary>
	public enum RARE
	{
		R1 = 1,
		R2 = 2,
		R3 = 3,
		R4 = 4,
	}
}
