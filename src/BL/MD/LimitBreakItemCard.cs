/*
 * Parses, for each card, the items listed in its exchange array from a JsonNode; each entry holds
 * an item id, type and count.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class LimitBreakItemCard
	{
		public int card_id;
		public List<LimitBreakItemData> limitBreakItemData;

		public LimitBreakItemCard(JsonNode jn)
		{
			card_id = (int)jn["m_partner_card_id"].Get<long>();

			limitBreakItemData = new List<LimitBreakItemData>();
			// A missing or empty exchange array yields an empty list, not null.
			if (jn["exchange"] != null && jn["exchange"].Count > 0)
			{
				foreach (JsonNode exchangeJn in jn["exchange"])
				{
					LimitBreakItemData exchangeData = new LimitBreakItemData(exchangeJn);
					limitBreakItemData.Add(exchangeData);
				}
			}
		}
	}

	[System.Serializable]
	public class LimitBreakItemData
	{
		public int item_id;
		public int type;
		public int count;

		public LimitBreakItemData()
		{
		}

		public LimitBreakItemData(JsonNode jn)
		{
			item_id = (int)jn["item_id"].Get<long>();
			type = (int)jn["item_type"].Get<long>();
			count = (int)jn["item_count"].Get<long>();
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, and since every field is an int the copy is fully
		/// independent; callers must cast the returned object.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
