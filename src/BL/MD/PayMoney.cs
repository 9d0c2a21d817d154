/*
 * Holds the data of one purchase on a component, filled from a JSON node and copied through Clone.
 */
using UnityEngine;
using LitJson;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class PayMoney : MonoBehaviour {
// PayMoneyデータ(購入した時のデータを保持している)
		public int request_id;
		public int shop_id;
		public string item_name;
		public int price;
		public int quantity;
		public int buy_quantity;
		public int bonus_quantity;
		public string dmm_payment_id;
		public string callback;

		public PayMoney(){
		}
		
		/// <summary>
		/// quantity and dmm_payment_id are not read here and keep their defaults, and callback
		/// stays null unless the node has that key.
		/// </summary>
		public PayMoney(JsonNode jn){
			request_id = (int)jn["request_id"].Get<long>();
			shop_id = (int)jn["shop_id"].Get<long>();
			item_name = (string)jn["item_name"].Get<string>();
			price = (int)jn["price"].Get<long>();
			buy_quantity = (int)jn["buy_quantity"].Get<long>();
			bonus_quantity = (int)jn["bonus_quantity"].Get<long>();
			//お金ガチャを購入したときにコールバックが帰ってくる
			if(jn.ContainsKey("callback")){
				callback = (string)jn["callback"].Get<string>();
			}
			
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the declared int and string fields can be
		/// reassigned on the copy without touching the source.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
