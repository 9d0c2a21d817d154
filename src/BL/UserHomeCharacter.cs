/*
 * Holds the placement and look of a partner shown on the home screen, read from JSON, plus voice
 * lines to pick from at random.
 */
using System.Collections.Generic;
using System;

namespace BL
{
	[Serializable]
	public class UserHomeCharacter
	{
		public int partner_id;
		public double pos_x;
		public double pos_y;
		public int z_index;
		public int zoom;
		public string color;
		public string image;
		public List<string> voiceList;

		public UserHomeCharacter(JsonNode jn)
		{
			partner_id = (int)jn["m_partner_id"].Get<long>();
			// The integer coordinates are widened to double.
			pos_x = jn["pos_x"].Get<long>();
			pos_y = jn["pos_y"].Get<long>();
			z_index = (int)jn["z_index"].Get<long>();
			zoom = (int)jn["zoom"].Get<long>();
			color = jn["color"].Get<string>();
			image = jn["image"].Get<string>();
		}

		/// <summary>
		/// voiceList is not set by the constructor and has to be filled with at least one entry
		/// before this is called. Each entry is equally likely.
		/// </summary>
		public string GetVoice()
		{
			var r = new System.Random();
			var randomNum = r.Next(0, voiceList.Count);

			return voiceList[randomNum];
		}
	}
}
