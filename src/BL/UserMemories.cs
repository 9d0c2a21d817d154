/*
 * Maps one unlocked memory entry from JSON into a flat record of its scenario, group, rating,
 * display data and holder counts.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserMemories
	{
		public int id;
		public int m_scenario_id;
		public int group_id;
		public int card_id;
		public int rating;
		public string title;
		public string image;
		public int count;
		public int still_holder;
		public int scenario_holder;

		public UserMemories()
		{
		}

		public UserMemories(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			m_scenario_id = (int)jn["m_scenario_id"].Get<long>();
			group_id = (int)jn["group_id"].Get<long>();
			// card_id is taken from the detail_group_id key, not from a card key.
			card_id = (int)jn["detail_group_id"].Get<long>();
			rating = (int)jn["rating"].Get<long>();
			title = jn["title"].Get<string>();
			image = jn["image"].Get<string>();
			count = (int)jn["count"].Get<long>();
			still_holder = (int)jn["still_holder"].Get<long>();
			scenario_holder = (int)jn["scenario_holder"].Get<long>();
		}
	}
}
