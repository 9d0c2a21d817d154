/*
 * Holds one boss subjugation record read from JSON: area and stage ids, damage dealt, a status
 * number, and two timestamps converted to DateTime.
 */
using System;

namespace BL.MD
{
	///<summary>ボス討伐履歴</summary>
	[Serializable]
	public class RaidSubjugationList
	{
		///<summary>ID</summary>
		public int id;
		///<summary>エリアID</summary>
		public int area_id;
		///<summary>ステージID</summary>
		public int stage_id;
		///<summary>ダメージ</summary>
		public int damage;
		///<summary>ステータス</summary>
		public int status;
		///<summary>更新日時</summary>
		public DateTime update_time;
		///<summary>登録日時</summary>
		public DateTime regist_time;


		public RaidSubjugationList(JsonNode jn)
		{
			this.id = (int)jn["id"].Get<long>();
			this.area_id = (int)jn["m_battle_area_id"].Get<long>();
			this.stage_id = (int)jn["m_battle_stage_id"].Get<long>();
			this.damage = (int)jn["damage"].Get<long>();
			this.status = (int)jn["status"].Get<long>();
			// Both timestamps go through Utility.Time.GetDateTimeByString, so the accepted string
			// format is whatever that helper parses.
			this.update_time = Utility.Time.GetDateTimeByString(jn["update_time"].Get<string>());
			this.regist_time = Utility.Time.GetDateTimeByString(jn["regist_time"].Get<string>());
		}
	}
}
