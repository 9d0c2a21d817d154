/*
 * Plain container for a battle dialogue line between a character and a partner, with a talk type
 * and lower and upper bounds; it has no JSON constructor.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleTalk
	{
		public enum TalkType
		{
			OUT_X_1 = 1,
			OUT_X_2 = 2,
			IN_OUT_1 = 3,
			IN_OUT_2 = 4,
			IN_X_1 = 5,
			IN_X_2 = 6,
			ATK_1 = 7,
			ATK_2 = 8,
			DAMAGE_1 = 9,
			DAMAGE_2 = 10,
			BATTLE_START = 11,
			BATTLE_WIN = 12,
			BATTLE_LOSE = 13,
			GAYA = 14,
		}

		public int id;
		public int characterId;
		public int partnerId;
		public TalkType type;
		public int lower;
		public int upper;
		public string text;

		public BattleTalk()
		{
		}
	}
}
