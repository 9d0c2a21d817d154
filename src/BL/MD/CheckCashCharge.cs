/*
 * Holds one purchase-check record read from a JSON node. All seven keys are required, and each
 * numeric value is read as long and narrowed to int.
 */
using UnityEngine;
using LitJson;
using BL;

namespace BL.MD {
	public class CheckCashCharge{
//		アイテム購入情報の確認APIデータ(アイテムガチャはこれを元にWebViewを開く)
		public int request_id;
		public int status;
		public int shop_id;
		public string item_name;
		public int price;
		public int buy_quantity;
		public int bonus_quantity;
		
		
		
		public CheckCashCharge(JsonNode jn){
			request_id = (int)jn["request_id"].Get<long>();
			status = (int)jn["status"].Get<long>();
			shop_id = (int)jn["shop_id"].Get<long>();
			item_name = (string)jn["item_name"].Get<string>();
			price = (int)jn["price"].Get<long>();
			buy_quantity = (int)jn["buy_quantity"].Get<long>();
			bonus_quantity = (int)jn["bonus_quantity"].Get<long>();
		}
	}
}
