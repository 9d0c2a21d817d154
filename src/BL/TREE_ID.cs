namespace BL
{
	/// <summary>
	/// ツリーID(m_partner_tree_group_id)
	/// </summary>
	public enum TREE_ID
	{
		/// <summary>
		/// Values are m_partner_tree_group_id values, so they must not be renumbered.
		/// </summary>
		EVOLUTION1_UKE = 2,
		EVOLUTION1_SEME = 3,
		EVOLUTION2_UKE = 4,
		EVOLUTION2_SEME = 5,
		FRIEND = 7,
	}
}
