/*
 * Pairs a rarity id with a Type whose letters C to SS have the values 1 to 5.
 */
using System;

namespace BL.MD
{
	///<summary>レアリティのデータ</summary>
	[Serializable]
	public class Rarity
	{
		public int id;
		public Rarity.Type type;

		///<summary>レアリティの種類</summary>
		public enum Type
		{
			///<summary>ブロンズ</summary>
			C = 1,

			///<summary>シルバー</summary>
			B = 2,

			///<summary>ゴールド</summary>
			A = 3,

			///<summary>プラチナ</summary>
			S = 4,

			///<summary>プレミア</summary>
			SS = 5,
		}

		public string GetString()
		{
			// Returns the enum name: Type.SS gives "SS", while an undefined number such as 7 gives
			// "7".
			string result = this.type.ToString();
			return result;
		}
	}
}
