namespace BL
{
	/// <summary>
	/// ガチャの消費(GachaMenu.CONSUMETYPEの順)
	/// </summary>
	public enum ITEMUSETYPE
	{
		NOITEMUNUSE = 0,
		ITEMUSE = 1,
	}
}
