/*
 * Master-data schedule row that ties an area and a block to a type, group, open_second, order and
 * a start and end time, all parsed from a JsonNode.
 */
using System;
using LitJson;
using UnityEngine;

namespace BL.MD
{
	[System.Serializable]
	public class BattleSchedule
	{
		public int id;
		public int m_battle_area_id;
		public int m_battle_block_id;
		public AreaType areaType;

		public int group_id;     
		public int open_second;  
		public int order;        

		public DateTime startTime;
		public DateTime endTime;

		public BattleSchedule()
		{
		}

		public BattleSchedule(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//プレイヤーエリア
			l = jn["m_battle_area_id"].Get<long>();
			m_battle_area_id = (int)l;

			//モンスターエリア
			l = jn["m_battle_block_id"].Get<long>();
			m_battle_block_id = (int)l;

			//タイプ
			l = jn["type"].Get<long>();
			// type is cast directly to AreaType, so 99 maps to TYPE_NO and any unlisted number
			// becomes an undefined enum value.
			areaType = (AreaType)l;

			// group_id, open_second and order are copied as they are; no grouping or ordering
			// happens here.
			l = jn["group_id"].Get<long>();
			group_id = (int)l;

			l = jn["open_second"].Get<long>();
			open_second = (int)l;

			l = jn["order"].Get<long>();
			order = (int)l;

			//スタート・エンド時間
			startTime = Utility.Time.GetDateTimeByString(jn["start_time"].Get<string>());
			endTime = Utility.Time.GetDateTimeByString(jn["end_time"].Get<string>());
		}
	}
}
