/*
 * Gacha tab numbers, pinned to explicit integer values zero to two.
 */
namespace BL
{
	/// <summary>
	/// 引いたガチャのタブ(OtherData.listgachaの番号)
	/// </summary>
	public enum ARGUMENTCATEGORY
	{
		PERSONAL = 0,
		TICKET = 1,
		CONVERTIBLE = 2,
	}
}
