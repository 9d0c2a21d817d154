namespace BL
{
	/// <summary>
	/// ラインナップのレアリティ(カードのrarity)
	/// </summary>
	public enum RarelityType
	{
		N = 1,
		R = 2,
		SR = 3,
		SSR = 4,
	}
}
