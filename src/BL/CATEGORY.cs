namespace BL
{
	/// <summary>
	/// ガチャのタブ(0と-1は選択なし)
	/// </summary>
	public enum CATEGORY
	{
		RARE = 1,
		EVENT = 2,
		FREE = 3,
	}
}
