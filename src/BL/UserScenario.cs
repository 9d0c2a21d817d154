/*
 * Records how often the user has seen a scenario and resolves its area, partner or card through
 * master data. Each getter queries one master table by m_scenario_id and returns 0 when that table
 * has no such scenario. None of them checks type, so the caller has to choose the getter that
 * matches the scenario's kind. Two smaller records map per-area and per-card scenario counts.
 */
using UnityEngine;
using System;
using BL.MD;

namespace BL
{
	[Serializable]
	public class UserScenario
	{
		public int id;
		public int m_scenario_id;
		public Scenario.Type type;
		public int count;

		public UserScenario(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			m_scenario_id = (int)jn["m_scenario_id"].Get<long>();
			// The raw number is cast straight to Scenario.Type.
			type = (Scenario.Type)(int)jn["type"].Get<long>();
			count = (int)jn["count"].Get<long>();
		}

		public int GetStoryAreaId()
		{
			var scenario = Singleton<MasterData>.instance.GetStoryScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.areaId;
			}
		}

		public int GetSubAreaId()
		{
			var scenario = Singleton<MasterData>.instance.GetSubScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.areaId;
			}
		}

		public int GetBattleAreaId()
		{
			var scenario = Singleton<MasterData>.instance.GetBattleScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.areaId;
			}
		}

		public int GetEventAreaId()
		{
			var scenario = Singleton<MasterData>.instance.GetEventScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.areaId;
			}
		}

		/// <summary>
		/// GetPartnerId and GetCardId both read the card scenario table and return different fields
		/// of the same entry.
		/// </summary>
		public int GetPartnerId()
		{
			var scenario = Singleton<MasterData>.instance.GetCardScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.m_partner_id;
			}
		}

		public int GetCardId()
		{
			var scenario = Singleton<MasterData>.instance.GetCardScenarioById(m_scenario_id);
			if (scenario == null)
			{
				return 0;
			}
			else
			{
				return scenario.m_partner_card_id;
			}
		}
	}

	[Serializable]
	public class UserScenarioArea
	{
		public int scenario_id;
		public int area_id;
		public int stage_id;
		public int count;

		public UserScenarioArea(JsonNode jn)
		{
			scenario_id = (int)jn["m_scenario_id"].Get<long>();
			area_id = (int)jn["area_id"].Get<long>();
			stage_id = (int)jn["stage_id"].Get<long>();
			count = (int)jn["count"].Get<long>();
		}
	}

	[Serializable]
	public class UserScenarioCard
	{
		public int scenario_id;
		public int partner_id;
		public int card_id;
		public int count;
		public int type;

		public UserScenarioCard(JsonNode jn)
		{
			scenario_id = (int)jn["m_scenario_id"].Get<long>();
			partner_id = (int)jn["partner_id"].Get<long>();
			card_id = (int)jn["card_id"].Get<long>();
			count = (int)jn["count"].Get<long>();
			type = (int)jn["type"].Get<long>();
		}
	}
}
