/*
 * Holds one player rank-to-experience row read from JSON.
 */
using System;

namespace BL.MD
{
	///<summary>プレイヤーのレベルデータ</summary>
	[Serializable]
	public class PlayerExp
	{
		///<summary>レベル</summary>
		public int level;

		///<summary>経験値</summary>
		public int exp;
		
		public PlayerExp(){}
		public PlayerExp(JsonNode jn)
		{
			// The JSON key rank is stored into level.
			this.level = (int)jn["rank"].Get<long>();
			this.exp = (int)jn["exp"].Get<long>();
		}
	}
}
