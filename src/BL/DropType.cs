/*
 * Enemy drop kinds; zero means no extra item drop at all.
 */
namespace BL
{
	/// <summary>
	/// 敵のドロップ
	/// </summary>
	public enum DropType
	{
		DROPTYPE_NONE = 0,
		DROPTYPE_GOLD = 1,
		DROPTYPE_SILVER = 2,
		DROPTYPE_GOLDEN = 3,
		DROPTYPE_RAINBOW = 4,
	}
}
