/*
 * Holds one shop item row read from a JSON node in which every key is required.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using BL;
using GarviNo;

namespace BL.MD {
	[System.Serializable]
	public class ShopItemList {
		//get_shop_item_list.data$

		public int id;
		public int recommend;
		public int type;
		public int item_id;
		public int count;
		public int price_type;
		public int cash;
		public string discription;
		public string start_time;
		public string end_time;
		public int sort;
		

		public ShopItemList(){}
		/// <summary>
		/// Some fields take keys with other names: type comes from item_type, count from item_count
		/// and cash from price. Numbers are read as long and narrowed to int, and the times stay as
		/// strings.
		/// </summary>
		public ShopItemList(JsonNode jn)
		{

			id = (int)jn["id"].Get<long>();
			recommend = (int)jn["recommend"].Get<long>();
			type = (int)jn["item_type"].Get<long>();
			item_id = (int)jn["item_id"].Get<long>();
			count = (int)jn["item_count"].Get<long>();
			price_type = (int)jn["price_type"].Get<long>();
			cash = (int)jn["price"].Get<long>();
			discription = (string)jn["discription"].Get<string>();
			start_time =  (string)jn["start_time"].Get<string>();
			end_time =  (string)jn["end_time"].Get<string>();
			sort = (int)jn["sort"].Get<long>();
		}
	}

}//BL
