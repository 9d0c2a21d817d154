/*
 * Holds one news item read from a JSON node. date comes from start_time. The integer type is cast
 * to NewsType with no range check, so values that are not enum members are kept as they are.
 */
using UnityEngine;
using LitJson;
using BL;

namespace BL
{
	[System.Serializable]
	public class OtherNews {
		public int id;
		public string title;
		public string date;
		public NewsType type;
		public string body;

		public OtherNews(){}
		public OtherNews(JsonNode jn){
			id = (int)jn["id"].Get<long>();
			title = (string)jn["title"].Get<string>();
			date = (string)jn["start_time"].Get<string>();
			type = (NewsType)(int)jn["type"].Get<long>();
			body = (string)jn["body"].Get<string>();
		}
	}
}
