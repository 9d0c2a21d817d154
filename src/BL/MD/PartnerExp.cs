/*
 * Holds one level-to-experience row, with both values read from a JSON node.
 */
using System;

namespace BL.MD
{
	///<summary>キャラクターのレベルデータ</summary>
	[Serializable]
	public class PartnerExp
	{
		///<summary>レベル</summary>
		public int level;

		///<summary>経験値</summary>
		public int exp;
		
		public PartnerExp(){}
		public PartnerExp(JsonNode jn)
		{
			// The level is read from the key lv.
			this.level = (int)jn["lv"].Get<long>();
			this.exp = (int)jn["exp"].Get<long>();
		}
	}
}
