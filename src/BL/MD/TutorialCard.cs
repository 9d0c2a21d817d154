/*
 * Reads one tutorial card's item type and id from JSON, narrowing each from Int64 to int.
 */
using System;
using UnityEngine;

namespace BL.MD
{
	[Serializable]
	public class TutorialCard
	{
		public int item_type;
		public int item_id;

		public TutorialCard (JsonNode jn)
		{
			item_type = (int)jn ["item_type"].Get<Int64> ();
			item_id = (int)jn ["item_id"].Get<Int64> ();
			 
		} 
	}
}
