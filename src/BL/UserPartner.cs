/*
 * Holds the level, sensitivity and lvup value of a pair of partners, read from JSON.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserPartner
	{
		public int id;
		public int characterId1;
		public int characterId2;
		public int lv;
		public int sensitivity;
		public int lvup;

		/// <summary>
		/// id is not read and stays 0.
		/// </summary>
		public UserPartner(JsonNode jn)
		{
			characterId1 = (int)jn["m_partner_id1"].Get<long>();
			characterId2 = (int)jn["m_partner_id2"].Get<long>();
			lv = (int)jn["lv"].Get<long>();
			sensitivity = (int)jn["sensitivity"].Get<long>();
			lvup = (int)jn["lvup"].Get<long>();
		}
	}
}
