/*
 * Partner tree group ids, pinned to explicit, non-contiguous integer values.
 */
namespace BL
{
	/// <summary>
	/// キャラのツリー(m_partner_tree_group_id)
	/// </summary>
	public enum CharaTree
	{
		UKE_1 = 2,
		SEME_1 = 3,
		UKE_2 = 4,
		SEME_2 = 5,
		YUJO = 7,
	}
}
