/*
 * Master-data record for an event stage, parsed from a JsonNode, with its own name, info and
 * banner strings and a start and end time.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleEventStage
	{
		public int id;
		public int areaId;

		public int m_gacha_id;

		public string name;

		public string info;

		public string banner;

		public DateTime startTime;
		public DateTime endTime;

		public BattleEventStage()
		{
		}

		public BattleEventStage(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//プレイヤーエリア
			l = jn["m_battle_area_id"].Get<long>();
			areaId = (int)l;

			m_gacha_id = (int)jn["m_gacha_id"].Get<long>();

			name = jn["name"].Get<string>();
			info = jn["info"].Get<string>();
			banner = jn["banner"].Get<string>();

			//スタート・エンド時間
			startTime = Utility.Time.GetDateTimeByString(jn["start_time"].Get<string>());
			endTime = Utility.Time.GetDateTimeByString(jn["end_time"].Get<string>());
		}
	}
}
