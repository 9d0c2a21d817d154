/*
 * Maps one entry of the user's present box from JSON: the item it grants, its message, and its
 * state and times.
 */
using UnityEngine;
using System;
using BL.MD;
using static BL.Utility;

namespace BL
{
	[Serializable]
	public class UserPresent
	{
		public int id;
		public ItemType itemType;
		public bool received;
		public string message;
		public int itemId;
		public int item_count;
		public string date;
		public string receivedTime;
		public string limitTime;

		public UserPresent()
		{
		}

		public UserPresent(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			// Any non-zero value counts as received.
			received = (int)jn["received"].Get<long>() != 0;
			message = jn["message"].Get<string>();
			// The numeric item type is cast straight to ItemType, so an unknown number still
			// produces an enum value.
			itemType = (ItemType)(int)jn["item_type"].Get<long>();
			itemId = (int)jn["item_id"].Get<long>();
			item_count = (int)jn["item_count"].Get<long>();
			receivedTime = jn["received_time"].Get<string>();
			// date is not read, and the times stay unparsed strings.
			limitTime = jn["limit_time"].Get<string>();
		}
	}
}
