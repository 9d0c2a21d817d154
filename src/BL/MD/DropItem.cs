/*
 * Holds one drop-table row that ties an item id to the monster and battle stage it drops from,
 * read from JSON.
 */
using System;

namespace BL.MD
{
	///<summary>ドロップアイテム</summary>
	[Serializable]
	public class DropItem
	{
		///<summary>ドロップアイテムId</summary>
		public int m_item_id;

		///<summary>モンスターId</summary>
		public int m_monster_id;

		///<summary>戦闘ステージId</summary>
		public int m_battle_stage_id;

		/// <summary>
		/// Each id arrives as a long and is cast to int.
		/// </summary>
		public DropItem (JsonNode jn)
		{
			this.m_item_id = (int)jn["m_item_id"].Get<long>();
			this.m_monster_id = (int)jn["m_monster_id"].Get<long>();
			this.m_battle_stage_id = (int)jn["m_battle_stage_id"].Get<long>();
		}
	}
}
