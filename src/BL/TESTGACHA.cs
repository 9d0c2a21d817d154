namespace BL
{
	/// <summary>
	/// ガチャの種類(サーバーのtype)。無料ガチャは通常ガチャのタブに入る。
	/// </summary>
	public enum TESTGACHA
	{
		STANDARD = 1,
		/// <summary>
		/// FREE equals STANDARD (1), so a switch cannot tell them apart.
		/// </summary>
		FREE = STANDARD,
		RARE = 2,
		EVENT = 3,
		STEPUP = 4,
		BUYONLY = 5,
	}
}
