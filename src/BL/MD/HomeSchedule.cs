/*
 * Holds one home-screen schedule entry read from JSON, with its start and end times kept as
 * strings.
 */
using System;

namespace BL.MD
{
	[Serializable]
	public class HomeSchedule
	{
		public int id;
		public int type ;
		public string start_time;
		public string end_time;
		public string bg;
		public string sound;
		public string whiteboard;

		public HomeSchedule()
		{
		}

		public HomeSchedule(JsonNode jn)
		{
			this.id = (int)jn ["id"].Get<long>();
			// type is a copy of id.
			this.type = this.id;
			this.start_time = jn ["start_time"].Get<string>();
			this.end_time = jn ["end_time"].Get<string>();
			this.bg = jn ["bg"].Get<string>();
			this.sound = jn ["sound"].Get<string>();
			// whiteboard is optional; if the key is absent, the field stays null.
			if (jn.ContainsKey ("whiteboard")) {
				this.whiteboard = jn ["whiteboard"].Get<string> ();
			}
		}
	}
}
