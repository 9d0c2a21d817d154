/*
 * Holds a stack of one item the user owns, read from JSON, with its master definition looked up on
 * demand.
 */
using UnityEngine;
using System;
using BL.MD;

namespace BL
{
	[Serializable]
	public class UserItem
	{
		public int id;
		public int itemId;
		public int num;
		public int cost;

		public UserItem()
		{
		}

		public UserItem(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			itemId = (int)jn["m_item_id"].Get<long>();
			// cost is not read here and stays 0.
			num = (int)jn["count"].Get<long>();
		}

		public BL.MD.Item masterItem
		{
			get
			{
				return Singleton<MasterData>.instance.GetItemById(itemId);
			}
		}

		public object Clone()
		{
			// Shallow copy; every field is a value type.
			return MemberwiseClone();
		}
	}
}
