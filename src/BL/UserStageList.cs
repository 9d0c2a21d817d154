/*
 * Maps a battle stage's clear state and three trophy values from JSON.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserStageList
	{
		public int stageId;
		public int type;
		public bool status;
		public int trophy1_status;
		public int trophy2_status;
		public int trophy3_status;

		public UserStageList()
		{
		}

		public UserStageList(JsonNode jn)
		{
			stageId = (int)jn["m_battle_stage_id"].Get<long>();
			type = (int)jn["type"].Get<long>();
			// Any non-zero status counts as true.
			status = (int)jn["status"].Get<long>() != 0;
			// The trophy fields hold the values of the m_battle_trophy_id keys as received.
			trophy1_status = (int)jn["m_battle_trophy_id1"].Get<long>();
			trophy2_status = (int)jn["m_battle_trophy_id2"].Get<long>();
			trophy3_status = (int)jn["m_battle_trophy_id3"].Get<long>();
		}
	}
}
