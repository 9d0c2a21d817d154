/*
 * Plain serializable record tying a user entry id to a card id and a scenario number.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserCardCollection
	{
		public int id;
		public int cardId;
		public int releaceScenarioNum;
	}
}
