/*
 * Holds one how-to image entry read from JSON.
 */
using System;

namespace BL.MD
{
	[Serializable]
	public class HowtoImage
	{
		public int id;
		public string title;
		public string url;
		public int sort;
		
		public HowtoImage(){}
		public HowtoImage(JsonNode jn)
		{
			this.id = (int)jn ["id"].Get<long>();
			this.title = jn ["title"].Get<string>();
			// The JSON key image is stored into url.
			this.url = jn ["image"].Get<string>();
			this.sort = (int)jn ["sort"].Get<long>();
		}
	}
}
