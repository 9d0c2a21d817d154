/*
 * Maps mission data from JSON: a single mission with its reward and progress, the mission panel
 * that groups missions, and each reward of a panel. Mission fields come from a mission sub-object,
 * and progress comes from a separate progress sub-object.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BL.MD;

namespace BL
{
	[Serializable]
	public class UserMission
	{
		public int id;
		public int order;
		public string name;
		public string info;
		public string message;
		public string from;
		public int conditionCount;
		public string image;
		public int screenType;
		public int screenId;
		public int type;
		public int item_id;
		public int count;
		public int status;
		public int counter;

		public UserMission()
		{
		}

		/// <summary>
		/// Daily and panel missions share one layout and differ only in the key that holds their
		/// id, selected by isDaily.
		/// </summary>
		public UserMission(JsonNode jn, bool isDaily)
		{
			order = (int)jn["mission"]["order"].Get<long>();
			name = jn["mission"]["name"].Get<string>();
			info = jn["mission"]["info"].Get<string>();
			message = jn["mission"]["message"].Get<string>();
			image = jn["mission"]["image"].Get<string>();
			from = jn["mission"]["from"].Get<string>();
			screenType = (int)jn["mission"]["screen_type"].Get<long>();
			screenId = (int)jn["mission"]["screen_id"].Get<long>();
			conditionCount = (int)jn["mission"]["condition_count"].Get<long>();
			type = (int)jn["mission"]["item_type"].Get<long>();
			item_id = (int)jn["mission"]["item_id"].Get<long>();
			count = (int)jn["mission"]["item_count"].Get<long>();
			// status and counter come from the user's progress rather than from the mission
			// definition; counter can be set against conditionCount.
			status = (int)jn["progress"]["status"].Get<long>();
			counter = (int)jn["progress"]["count"].Get<long>();
			if (isDaily)
			{
				id = (int)jn["mission"]["m_mission_daily_id"].Get<long>();
			}
			else
			{
				id = (int)jn["mission"]["m_mission_panel_id"].Get<long>();
			}
		}
	}

	[Serializable]
	public class MissionPanelInfo
	{
		public int id;
		public int type;
		public string name;
		public string info;
		public string startTime;
		public string endTime;
		public int status;
		public List<MissionPanelReward> panelReward;

		public MissionPanelInfo()
		{
		}

		/// <summary>
		/// Panel fields and rewards arrive as separate nodes. status is not read and stays 0.
		/// </summary>
		public MissionPanelInfo(JsonNode jn, JsonNode jnReward)
		{
			id = (int)jn["id"].Get<long>();
			type = (int)jn["type"].Get<long>();
			name = jn["name"].Get<string>();
			info = jn["info"].Get<string>();
			// Start and end times are kept as raw strings and are not parsed.
			startTime = jn["start_time"].Get<string>();
			endTime = jn["end_time"].Get<string>();
			// The list is always created, so it is never null and stays empty when jnReward is
			// null or has no entries.
			panelReward = new List<MissionPanelReward>();
			if (jnReward != null && jnReward.Count > 0)
			{
				foreach (JsonNode jn0 in jnReward)
				{
					var r = new MissionPanelReward(jn0);
					panelReward.Add(r);
				}
			}
		}
	}

	[Serializable]
	public class MissionPanelReward
	{
		public int type;
		public int itemId;
		public int count;

		public MissionPanelReward(JsonNode jn)
		{
			type = (int)jn["item_type"].Get<long>();
			itemId = (int)jn["item_id"].Get<long>();
			count = (int)jn["item_count"].Get<long>();
		}
	}
}
