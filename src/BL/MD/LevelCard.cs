/*
 * Holds one row of the card level table: level, required experience, rarity and lock count, read
 * from JSON.
 */
using System;

namespace BL.MD
{
	///<summary>キャラクターのレベルデータ</summary>
	[Serializable]
	public class LevelCard
	{
		public int id;

		///<summary>レベル</summary>
		public int level;

		///<summary>経験値</summary>
		public int exp;

		///<summary>レア度</summary>
		public int rarity;

		///<summary>突然変異に必要なロック数</summary>
		public int lockRevirth;
		
		public LevelCard(){}
		/// <summary>
		/// id is not read here, so it stays 0 for rows built from JSON.
		/// </summary>
		public LevelCard(JsonNode jn)
		{
			this.level = (int)jn["lv"].Get<long>();
			this.exp = (int)jn["exp"].Get<long>();
			this.rarity = (int)jn["rarity"].Get<long>();
			this.lockRevirth = (int)jn["lock"].Get<long>();
		}
	}
}
