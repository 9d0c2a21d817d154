namespace BL
{
	/// <summary>
	/// 文字色(ColorCodeExtの順)
	/// </summary>
	public enum ColorType
	{
		YELLOW,
		BULE,
		RED,
	}
}
