/*
 * Copies one JSON trophy reward into fields. The item_type, item_id and item_count keys land in
 * type, item_id and count, each narrowed from Int64.
 */
using System;
using UnityEngine;

namespace BL.MD
{
	[Serializable]
	public class TrophyReward
	{
		public int id;
		public int type;
		public int item_id;
		public int count;
		public TrophyReward () { }
		public TrophyReward (JsonNode jn)
		{
			id = (int)jn ["id"].Get<Int64> ();
			type = (int)jn ["item_type"].Get<Int64> ();
			item_id = (int)jn ["item_id"].Get<Int64> ();
			count = (int)jn ["item_count"].Get<Int64> ();

		}
	}
}
