/*
 * Singleton holding one linked user's level, buy_cash, registration time, battle area and block
 * names, open_unique_id and a card list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace BL
{
	public class LinkUserData : Singleton<LinkUserData>
	{
		public int level;
		public int buy_cash;
		public DateTime registTime;
		public string m_battle_area_name;
		public string m_battle_block_name;
		public string open_unique_id;
		public List<UserCard> linkUserCards = new List<UserCard>();
	}
}
