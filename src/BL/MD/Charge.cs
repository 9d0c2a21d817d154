/*
 * Holds one purchasable charge entry built from a JSON node. A flag chooses whether quantities and
 * order come from the store key set or the regular key set. A copy constructor duplicates an
 * entry, and GetJson writes some of the fields back out as a JSON object string.
 */
using UnityEngine;
using System.Collections.Generic;
using BL;
using GarviNo;


namespace BL.MD {
	[System.Serializable]
	public class Charge {
		public int id;
		public int recommend;
		public string item_name;
		public int price;
		public int buy_quantity;
		public int bonus_quantity;
		public int repeat;

		public string image;
		public string icon;
		public string description;
		public int order;
		public string notice_message;
		public int period;
		public string limit_time;

		public string productId;
		public string store_displayName;
		public string store_description;
		public string store_price;
		public string adjust_token;
		
		public List<Reward> reward;
		
		public Charge(){}
		/// <summary>
		/// Required keys are read directly and narrowed from long to int. notice_message, period
		/// and limit_time are read only when present and otherwise keep their defaults (null or 0).
		/// Each shop_bonus element becomes one Reward; when there are none, reward is an empty list
		/// rather than null.
		/// </summary>
		public Charge(JsonNode jn, bool isStore = false){
			id = (int)jn["id"].Get<long>();
			item_name = (string)jn["item_name"].Get<string>();
			price = (int)jn["price"].Get<long>();
			description = (string)jn["description"].Get<string>();
			recommend = (int)jn["recommend"].Get<long>();
			repeat = (int)jn["repeat"].Get<long>();
			image = (string)jn["image"].Get<string>();
			icon = (string)jn["icon"].Get<string>();


			if(jn.ContainsKey("notice_message"))
			{
				notice_message = (string)jn["notice_message"].Get<string>();
			}

			reward = new List<Reward> ();
			if(jn["shop_bonus"] != null && jn["shop_bonus"].Count > 0)
			{
				foreach(JsonNode shop_bonus in jn["shop_bonus"]){
					Reward elem = new Reward (shop_bonus);
					reward.Add(elem);
				}
			}
			if(jn.ContainsKey("period"))
			{
				period = (int)jn["period"].Get<long>();
			}
			
			if(jn.ContainsKey("limit_time"))
			{
				limit_time = (string)jn["limit_time"].Get<string>();
			}
			//Store情報
			if(isStore){
				productId = (string)jn["product_id"].Get<string>();
				buy_quantity = (int)jn["item_count"].Get<long>();
				bonus_quantity = (int)jn["free_item_count"].Get<long>();
				order = (int)jn["disp_no"].Get<long>();
				
				if(jn.ContainsKey ("adjust_token")) {
					adjust_token = (string)jn["adjust_token"].Get<string>();	
				}
			}else{
				order = (int)jn["sort"].Get<long>();
				buy_quantity = (int)jn["buy_quantity"].Get<long>();
				bonus_quantity = (int)jn["bonus_quantity"].Get<long>();
			}
		}
		
		public Charge(Charge charge)
		{
			id = charge.id;
			item_name = charge.item_name;
			
			price = charge.price;
			description = charge.description;
			recommend = charge.recommend;
			repeat = charge.repeat;
			image = charge.image;
			icon = charge.icon;
			order = charge.order;
			notice_message = charge.notice_message;
			buy_quantity = charge.buy_quantity;
			bonus_quantity = charge.bonus_quantity;
			productId = charge.productId;
			adjust_token = charge.adjust_token;
			period = charge.period;
			limit_time = charge.limit_time;
			reward = new List<Reward> ();
			// After this line the copy refers to the same reward list as the source, so adding or
			// removing rewards through one shows in the other.
			reward = charge.reward;
		}
		
		public string GetJson(){
			string jsonStr = string.Empty;
			// Writes order under the key sort, the key the non-store constructor reads it from, so
			// the output has that input's shape for these eleven fields.
			jsonStr = "{" + string.Format("\"id\":{0},\"recommend\":{1},\"item_name\":\"{2}\",\"price\":{3},\"buy_quantity\":{4},\"bonus_quantity\":{5},\"repeat\":{6},\"image\":\"{7}\",\"icon\":\"{8}\",\"description\":\"{9}\",\"sort\":{10}",new object[]{id,recommend,item_name,price,buy_quantity,bonus_quantity,repeat,image,icon,description, order}) + "}";
			
			return jsonStr;
		}
		
		public enum AgeType{
			NONE,
			TYPE1,
			TYPE2,
			TYPE3
		}
	}
}
