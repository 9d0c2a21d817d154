namespace BL
{
	/// <summary>
	/// お知らせの種類(サーバーのtype)
	/// </summary>
	public enum NewsType
	{
		EVENT = 1,
		MAINTENANCE = 2,
		TROUBLE = 3,
		OTHER = 4,
	}
}
