/*
 * Holds a raid boss's battle stage id and HP, read from JSON.
 */
using System;

namespace BL.MD
{
	///<summary>レイドボスのデータ</summary>
	[Serializable]
	public class RaidMonster
	{
		///<summary>ID</summary>
		public int stage_id;
		///<summary>HP</summary>
		public int Hp;

		public RaidMonster(JsonNode jn)
		{
			this.stage_id = (int)jn["m_battle_stage_id"].Get<long>();
			this.Hp = (int)jn["hp"].Get<long>();
		}
	}
}
