/*
 * Maps expedition JSON into plain records: a stage the user has access to, an expedition in
 * progress, and a finished expedition's result with its rewards. Progress can be read from two
 * JSON layouts, chosen by a flag. Area ids are not sent in the JSON and are looked up in master
 * data by stage id when needed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BL.MD;

namespace BL
{
	[Serializable]
	public class UserExpedition
	{
		public int area_id;
		public int id;

		public UserExpedition(JsonNode jn)
		{
			id = (int)jn["m_expedition_stage_id"].Get<long>();
		}

		public int GetAreaId()
		{
			// Returns 0 when master data has no stage with this id.
			var expeditionStage = Singleton<MasterData>.instance.GetExpeditionStageById(id);
			if (expeditionStage != null)
			{
				return expeditionStage.areaId;
			}
			else
			{
				return 0;
			}
		}
	}

	[Serializable]
	public class UserExpeditionProgress
	{
		public int id;
		public int m_expedition_stage_id;
		public int areaId;
		public int parnter_id1;
		public int card_serial1;
		public int parnter_id2;
		public int card_serial2;
		public int status;
		public int condition;
		public int sensitivity;
		public DateTime return_time;
		public DateTime regist_time;
		public int slot;

		public UserExpeditionProgress()
		{
		}

		/// <summary>
		/// isSet picks the layout. False reads a full progress record. True reads a response where
		/// both partners sit in a member array and the return time is under back_time.
		/// </summary>
		public UserExpeditionProgress(JsonNode jn, bool isSet = false)
		{
			// Only this branch fills the stage id, status, condition and sensitivity.
			if (!isSet)
			{
				id = (int)jn["id"].Get<long>();
				m_expedition_stage_id = (int)jn["m_expedition_stage_id"].Get<long>();
				parnter_id1 = (int)jn["m_partner_id1"].Get<long>();
				card_serial1 = (int)jn["u_partner_card_id1"].Get<long>();
				parnter_id2 = (int)jn["m_partner_id2"].Get<long>();
				card_serial2 = (int)jn["u_partner_card_id2"].Get<long>();
				status = (int)jn["status"].Get<long>();
				condition = (int)jn["condition"].Get<long>();
				sensitivity = (int)jn["sensitivity"].Get<long>();
				return_time = Utility.Time.GetDateTimeByString(jn["return_time"].Get<string>());
				slot = (int)jn["slot"].Get<long>();
			}
			else
			{
				id = (int)jn["u_expedition_id"].Get<long>();
				// The member array has to contain at least two entries, one for each partner slot.
				parnter_id1 = (int)jn["member"][0]["m_partner_id"].Get<long>();
				card_serial1 = (int)jn["member"][0]["u_partner_card_id"].Get<long>();
				parnter_id2 = (int)jn["member"][1]["m_partner_id"].Get<long>();
				card_serial2 = (int)jn["member"][1]["u_partner_card_id"].Get<long>();
				return_time = Utility.Time.GetDateTimeByString(jn["back_time"].Get<string>());
				slot = (int)jn["slot"].Get<long>();
			}
		}
	}

	[Serializable]
	public class UserExpeditionResult
	{
		public int result;
		public UserExpeditionResultReward reward;

		public UserExpeditionResult()
		{
		}

		/// <summary>
		/// The result code is read from its own node, and the reward fields are read from the
		/// second node.
		/// </summary>
		public UserExpeditionResult(JsonNode jnResult, JsonNode jn)
		{
			result = (int)jnResult.Get<long>();

			reward = new UserExpeditionResultReward();
			reward.coin = (int)jn["coin"].Get<long>();
			reward.sensitivity = (int)jn["sensitivity"].Get<long>();
			// The item list is always created, so reward.items is never null and stays empty when
			// items is absent or has no entries.
			reward.items = new List<UserExpeditionResultRewardItem>();
			if (jn["items"] != null && jn["items"].Count > 0)
			{
				foreach (JsonNode jn0 in jn["items"])
				{
					var r = new UserExpeditionResultRewardItem(jn0);
					reward.items.Add(r);
				}
			}
		}
	}

	public class UserExpeditionResultReward
	{
		public int coin;
		public int sensitivity;
		public List<UserExpeditionResultRewardItem> items;

		public UserExpeditionResultReward()
		{
		}
	}

	public class UserExpeditionResultRewardItem
	{
		public int item;
		public int count;
		public int type;

		public UserExpeditionResultRewardItem(JsonNode jn)
		{
			item = (int)jn["item_id"].Get<long>();
			count = (int)jn["item_count"].Get<long>();
			type = (int)jn["item_type"].Get<long>();
		}
	}
}
