/*
 * Holds one exchange-shop entry read from JSON: the offered item and its count, its price and
 * price kind, a display order and a recommend value. The start and end times are kept as the raw
 * strings.
 */
using System;

namespace BL.MD
{
	///<summary>交換所</summary>
	[Serializable]
	public class PointExchange
	{
		///<summary>ID</summary>
		public int id;
		///<summary>表示順</summary>
		public int sort;
		///<summary>おすすめ</summary>
		public int recommend;
		///<summary>アイテムタイプ</summary>
		public int type;
		///<summary>アイテムID</summary>
		public int item_id;
		///<summary>アイテム数</summary>
		public int count;
		///<summary>交換価格の種類</summary>
		public int price_type;
		///<summary>交換価格</summary>
		public int exchange_point;
		///<summary>説明文</summary>
		public string discription;
		///<summary>開始時間</summary>
		public string start_time;
		///<summary>終了時間</summary>
		public string end_time;


		public PointExchange(){}
		public PointExchange(JsonNode jn)
		{
			id = (int)jn ["id"].Get<long>();
			sort = (int)jn ["sort"].Get<long>();
			recommend = (int)jn ["recommend"].Get<long>();
			// type holds the JSON item_type, and count, below, holds item_count.
			type = (int)jn ["item_type"].Get<long>();
			item_id = (int)jn ["item_id"].Get<long>();
			count = (int)jn ["item_count"].Get<long>();
			// The JSON key price fills exchange_point. The spelling discription is used for both
			// the JSON key and the field.
			exchange_point = (int)jn ["price"].Get<long>();
			price_type = (int)jn ["price_type"].Get<long>();
			discription = jn["discription"].Get<string>();
			start_time = jn ["start_time"].Get<string>();
			end_time = jn ["end_time"].Get<string>();
		}
	}
}
