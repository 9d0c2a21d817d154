/*
 * Maps one tutorial step from JSON: its flow, title, required step id, target screen, and path and
 * sheet strings.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserTutorial
	{
		public int id;
		public int flow;
		public string title;
		public int need_id;
		public int screen_id;
		public string path;
		public string sheet;

		public UserTutorial()
		{
		}

		public UserTutorial(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			flow = (int)jn["flow"].Get<long>();
			title = jn["title"].Get<string>();
			need_id = (int)jn["need_id"].Get<long>();
			screen_id = (int)jn["screen_id"].Get<long>();
			path = jn["path"].Get<string>();
			sheet = jn["sheet"].Get<string>();
		}
	}
}
