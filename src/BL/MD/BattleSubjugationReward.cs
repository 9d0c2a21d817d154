/*
 * Master-data row giving the item reward for a ranking place within a battle area, parsed from a
 * JsonNode with every number narrowed from long to int.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleSubjugationReward
	{
		public int id;
		public int m_battle_area_id;
		public int ranking;
		public int item_type;
		public int item_id;
		public int item_count;

		public BattleSubjugationReward(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			m_battle_area_id = (int)jn["m_battle_area_id"].Get<long>();

			ranking = (int)jn["ranking"].Get<long>();
			item_type = (int)jn["item_type"].Get<long>();
			item_id = (int)jn["item_id"].Get<long>();
			item_count = (int)jn["item_count"].Get<long>();
		}
	}
}
