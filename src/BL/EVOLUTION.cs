/*
 * Evolution states, each pinned to an explicit integer from zero to five.
 */
namespace BL
{
	/// <summary>
	/// 進化状態(evo1:攻、evo2:受、evo3:友情)
	/// </summary>
	public enum EVOLUTION
	{
		NORMAL = 0,
		SEME = 1,
		UKE = 2,
		FRIEND = 3,
		SEME_BEFORE = 4,
		UKE_BEFORE = 5,
	}
}
