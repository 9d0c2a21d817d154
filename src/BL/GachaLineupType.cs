/*
 * Lineup data types; value 4 is the Card member of LineUpType.
 */
namespace BL
{
	/// <summary>
	/// ラインナップのdata_type(Utility.ItemTypeの番号)
	/// </summary>
	public enum GachaLineupType
	{
		Manny = 1,
		Ruby = 2,
		Item = 3,
		Episode = 5,
		MEDAL = 6,
	}
}
