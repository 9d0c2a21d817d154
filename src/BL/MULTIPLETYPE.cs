namespace BL
{
	/// <summary>
	/// 購入ボタン(サーバーのmultiple_type)
	/// </summary>
	public enum MULTIPLETYPE
	{
		NONE = 0,
		SINGLE = 1,
		MULTIPLE = 2,
	}
}
