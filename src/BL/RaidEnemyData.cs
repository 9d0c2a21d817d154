using UnityEngine;

namespace BL
{
	/// <summary>
	/// hp is the HP remaining before this battle's damage; maxHp is the wave HP.
	/// </summary>
	[System.Serializable]
	/// <summary>
	/// 敵のデータ.
	/// </summary>
	public class RaidEnemyData
	{
		/// <summary>
		/// HP
		/// </summary>
		public int hp;
		/// <summary>
		/// 最大Hp.
		/// </summary>
		public int maxHp;
	}
}
