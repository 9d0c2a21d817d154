/*
 * Holds one gacha entry parsed from a JsonNode. id, name, type, the costs, multiple_count,
 * multiple_bonus and image are read unconditionally. The other keys are optional and keep 0, null
 * or the zero enum value when absent.
 */
using System;

namespace BL
{
	[Serializable]
	public class GachaTest
	{
		public int id;

		public string name;

		public TESTGACHA type;
		
		public MULTIPLETYPE multipletype;

		public int single_cost;

		public int multiple_count;

		public int multiple_cost;

		public int multiplebonus;

		public int ticket_id;

		public int limit_count;

		public string image;

		public int sort;

		/// <summary>
		/// GachaMenu parses this string with DateTime.Parse for the free-draw countdown.
		/// </summary>
		public string next_time;

		public int single_play_count;
		public int multiple_play_count;
		public int bonus_fix_count;

		public int multiple_max_bonus;

		public GachaTest(JsonNode jn)
		{
			id = (int)jn["id"].Get<Int64>();
			name = jn["name"].Get<string>();
			type = (TESTGACHA)jn["type"].Get<Int64>();
			if(jn.ContainsKey("multiple_type")) multipletype = (MULTIPLETYPE)jn["multiple_type"].Get<Int64>();
			single_cost = (int)jn["single_cost"].Get<Int64>();
			multiple_count = (int)jn["multiple_count"].Get<Int64>();
			multiple_cost = (int)jn["multiple_cost"].Get<Int64>();
			// The JSON key is multiple_bonus.
			multiplebonus = (int)jn["multiple_bonus"].Get<Int64>();
			image = jn["image"].Get<string>();
			if (jn.ContainsKey("limit_count"))
			{
				limit_count = (int)jn["limit_count"].Get<Int64>();
			}
			if (jn.ContainsKey("next_time"))
			{
				next_time = jn["next_time"].Get<string>();
			}
			if (jn.ContainsKey("single_play_count"))
			{
			    single_play_count = (int)jn["single_play_count"].Get<Int64>();
			}
			if (jn.ContainsKey("multiple_play_count"))
			{
			    multiple_play_count = (int)jn["multiple_play_count"].Get<Int64>();
			}
			if (jn.ContainsKey("bonus_fix_count"))
			{
			    bonus_fix_count = (int)jn["bonus_fix_count"].Get<Int64>();
			}
			if(jn.ContainsKey("multiple_max_bonus"))
			{
				multiple_max_bonus = (int)jn["multiple_max_bonus"].Get<Int64>();
			}
		}
	}
}
