/*
 * Parses event reward master rows, and records of rewards already obtained keyed by area and
 * reward id, from JsonNode objects, narrowing each numeric field from long to int.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleEventPointReward
	{
		public int id;
		public int point;
		public int limit_second;
		public int item_type;
		public int item_id;
		public int item_count;

		public BattleEventPointReward()
		{
		}

		public BattleEventPointReward(JsonNode jn)
		{
			long l;

			l = jn["id"].Get<long>();
			id = (int)l;

			// The JSON key is point_group, stored in the field point.
			l = jn["point_group"].Get<long>();
			point = (int)l;

			// Kept as a raw count of seconds; nothing here turns it into a time.
			l = jn["limit_second"].Get<long>();
			limit_second = (int)l;

			l = jn["item_type"].Get<long>();
			item_type = (int)l;

			l = jn["item_id"].Get<long>();
			item_id = (int)l;

			l = jn["item_count"].Get<long>();
			item_count = (int)l;
		}
	}

	//獲得済み報酬
	public class EventGetReward
	{
		public int m_battle_area_id;
		public int m_battle_area_reward_id;

		public EventGetReward()
		{
		}

		public EventGetReward(JsonNode jn)
		{
			long l;

			l = jn["m_battle_area_id"].Get<long>();
			m_battle_area_id = (int)l;

			l = jn["m_battle_area_reward_id"].Get<long>();
			m_battle_area_reward_id = (int)l;
		}
	}
}
