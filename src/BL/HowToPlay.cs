/*
 * Parses help pages and localized text from JSON nodes. HowToPlay holds one page with an id, a
 * title, optional text and a list of MiddleInfo subsections, each with its own title and text.
 * Localize walks sixteen keyed arrays of one node. It turns every element into a small nested
 * record of an id or scenario id plus a name, info text or title, one list per array. The records
 * only hold values and keep the order of their source arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL
{
	[System.Serializable]
	public class HowToPlay
	{
		public int id;
		public string title;
		public string text;
		public List<MiddleInfo> middleinfo;

		/// <summary>
		/// id and title are read unconditionally, while text and middleinfo are optional.
		/// </summary>
		public HowToPlay(JsonNode jn)
		{
			id = (int)jn["id"].Get<long>();
			title = jn["title"].Get<string>();
			// text is read only when the key exists; otherwise it stays null.
			if (jn.ContainsKey ("text")) {
				text = jn ["text"].Get<string> ();
			}
			middleinfo = new List<MiddleInfo>();
			// An absent or empty middleinfo leaves an empty list, so callers can iterate it
			// without a null check.
			if ((jn ["middleinfo"] != null)&& (jn ["middleinfo"].Count>0)) {

				foreach (JsonNode behaviour in jn["middleinfo"]) {

					MiddleInfo behaviour1 = new MiddleInfo (behaviour);

					middleinfo.Add (behaviour1);

				}

			}
		}
	}

	[System.Serializable]
	public class MiddleInfo
	{
		public string mtitle;
		public string mtext;

		/// <summary>
		/// Reads the subsection heading from mtitle and its body from mtext.
		/// </summary>
		public MiddleInfo(JsonNode jn)
		{
			mtitle = jn["mtitle"].Get<string>();
			mtext = jn["mtext"].Get<string>();
		}

	}

	[System.Serializable]
	public class Localize{
		
		public List<L_BattleArea> l_BattleArea;
		public List<L_BattleBlock> l_BattleBlock;
		public List<L_BattleStage> l_BattleStage;
		public List<L_BattleTrophy> l_BattleTrophy;
		public List<L_Character> l_Character;
		public List<L_Card> l_Card;
		public List<L_Skill> l_Skill;
		public List<L_LeaderSkill> l_LeaderSkill;
		public List<L_Item> l_Item;
		public List<L_ExpeditionArea> l_ExpeditionArea;
		public List<L_ExpeditionStage> l_ExpeditionStage;
		public List<L_StoryScenario>     l_StoryScenario   ;
		public List<L_SubScenario>       l_SubScenario     ;
		public List<L_BattleScenario>    l_BattleScenario  ;
		public List<L_EventScenario>     l_EventScenario   ;
		public List<L_CardScenario>      l_CardScenario    ;

		/// <summary>
		/// Each list is filled in array order, so an index into a list matches the element's
		/// position in its source array.
		/// </summary>
		public Localize(JsonNode jn){
			
			l_BattleArea = new List<L_BattleArea> ();
			foreach (JsonNode data in jn ["battle_area"]) {
				L_BattleArea newData = new L_BattleArea (data);
				l_BattleArea.Add (newData);
			}
			l_BattleBlock = new List<L_BattleBlock> ();
			foreach (JsonNode data in jn ["battle_block"]) {
				L_BattleBlock newData = new L_BattleBlock (data);
				l_BattleBlock.Add (newData);
			}
			l_BattleStage = new List<L_BattleStage> ();
			foreach (JsonNode data in jn ["battle_stage"]) {
				L_BattleStage newData = new L_BattleStage (data);
				l_BattleStage.Add (newData);
			}
			l_BattleTrophy = new List<L_BattleTrophy> ();
			foreach (JsonNode data in jn ["battle_trophy"]) {
				L_BattleTrophy newData = new L_BattleTrophy (data);
				l_BattleTrophy.Add (newData);
			}
			// Character profiles come from the partner array and card text from partner_card, so
			// list names differ from the JSON keys.
			l_Character = new List<L_Character> ();
			foreach (JsonNode data in jn ["partner"]) {
				L_Character newData = new L_Character (data);
				l_Character.Add (newData);
			}
			l_Card = new List<L_Card> ();
			foreach (JsonNode data in jn ["partner_card"]) {
				L_Card newData = new L_Card (data);
				l_Card.Add (newData);
			}
			l_Skill = new List<L_Skill> ();
			foreach (JsonNode data in jn ["skill"]) {
				L_Skill newData = new L_Skill (data);
				l_Skill.Add (newData);
			}
			l_LeaderSkill = new List<L_LeaderSkill> ();
			foreach (JsonNode data in jn ["leader_skill"]) {
				L_LeaderSkill newData = new L_LeaderSkill (data);
				l_LeaderSkill.Add (newData);
			}
			l_Item = new List<L_Item> ();
			foreach (JsonNode data in jn ["item"]) {
				L_Item newData = new L_Item (data);
				l_Item.Add (newData);
			}
			l_ExpeditionArea = new List<L_ExpeditionArea> ();
			foreach (JsonNode data in jn ["expedition_area"]) {
				L_ExpeditionArea newData = new L_ExpeditionArea (data);
				l_ExpeditionArea.Add (newData);
			}
			l_ExpeditionStage = new List<L_ExpeditionStage> ();
			foreach (JsonNode data in jn ["expedition_stage"]) {
				L_ExpeditionStage newData = new L_ExpeditionStage (data);
				l_ExpeditionStage.Add (newData);
			}

            // Scenario titles map scenario_main to story, scenario_sub_quest to sub,
            // scenario_battle_mission to battle, scenario_partner to card, and scenario_event to
            // the event list.
            l_StoryScenario = new List<L_StoryScenario>();
            foreach (JsonNode data in jn["scenario_main"]) {
                L_StoryScenario newData = new L_StoryScenario(data);
                l_StoryScenario.Add(newData);
            }
            l_SubScenario = new List<L_SubScenario>();
            foreach (JsonNode data in jn["scenario_sub_quest"]) {
                L_SubScenario newData = new L_SubScenario(data);
                l_SubScenario.Add(newData);
            }
            l_BattleScenario = new List<L_BattleScenario>();
            foreach (JsonNode data in jn["scenario_battle_mission"]) {
                L_BattleScenario newData = new L_BattleScenario(data);
                l_BattleScenario.Add(newData);
            }
            l_CardScenario = new List<L_CardScenario>();
            foreach (JsonNode data in jn["scenario_partner"]) {
                L_CardScenario newData = new L_CardScenario(data);
                l_CardScenario.Add(newData);
            }

            l_EventScenario = new List<L_EventScenario>();
            foreach (JsonNode data in jn["scenario_event"]) {
                L_EventScenario newData = new L_EventScenario(data);
                l_EventScenario.Add(newData);
            }

        }

		/// <summary>
		/// The area, block, stage and trophy records share one shape: an id with name and info
		/// text.
		/// </summary>
		public class L_BattleArea {

			public int id;
			public string name;
			public string info;

			public L_BattleArea(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
				info = jn["info"].Get<string>();
			}
		}

		public class L_BattleBlock {

			public int id;
			public string name;
			public string info;

			public L_BattleBlock(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
				info = jn["info"].Get<string>();
			}
		}

		public class L_BattleStage {

			public int id;
			public string name;
			public string info;

			public L_BattleStage(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
				info = jn["info"].Get<string>();
			}
		}

		public class L_BattleTrophy {

			public int id;
			public string name;
			public string info;

			public L_BattleTrophy(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
				info = jn["info"].Get<string>();
			}
		}

		/// <summary>
		/// This is a profile record whose flavor field is taken from the info key. Birthday, blood
		/// type and height are all kept as strings.
		/// </summary>
		public class L_Character {

			public int id;
			public string familyName;
			public string firstName;
			public string familyNameRuby;
			public string firstNameRuby;
			public string birthday;
			public string bloodType;
			public string height;
			public string flavor;

			public L_Character(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
				familyName = jn["family_name"].Get<string>();
				firstName = jn["first_name"].Get<string>();
				familyNameRuby = jn["family_name_ruby"].Get<string>();
				firstNameRuby = jn["first_name_ruby"].Get<string>();
				birthday = jn["birthday"].Get<string>();
                bloodType = jn["bloodtype"].Get<string>();
                height = jn["height"].GetString();
                flavor = jn["info"].Get<string>();
			}
		}

		/// <summary>
		/// The card, skill, leader skill and item records keep the info text in a field named
		/// flavor.
		/// </summary>
		public class L_Card {

			public int id;
			public string name;
			public string flavor;

			public L_Card(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
				name = jn["name"].Get<string>();
				flavor = jn["info"].Get<string>();
			}
		}

		public class L_Skill {

			public int id;
			public string name;
			public string flavor;

			public L_Skill(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
				name = jn["name"].Get<string>();
				flavor = jn["info"].Get<string>();
			}
		}

		public class L_LeaderSkill {

			public int id;
			public string name;
			public string flavor;

			public L_LeaderSkill(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
				name = jn["name"].Get<string>();
				flavor = jn["info"].Get<string>();
			}
		}

		public class L_Item {

			public int id;
			public string name;
			public string flavor;

			public L_Item(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
				name = jn["name"].Get<string>();
				flavor = jn["info"].Get<string>();
			}
		}

		/// <summary>
		/// Stores an expedition area with its name and info text.
		/// </summary>
		public class L_ExpeditionArea {

			public int id;
			public string name;
			public string info;

			public L_ExpeditionArea(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
				info = jn["info"].Get<string>();
			}
		}

		/// <summary>
		/// Expedition stage records carry only an id and a name, with no info text.
		/// </summary>
		public class L_ExpeditionStage {

			public int id;
			public string name;

			public L_ExpeditionStage(JsonNode jn)
			{
				id = (int)jn["id"].Get<long>();
                name = jn["name"].Get<string>();
			}
		}

        /// <summary>
        /// The five scenario record classes share this shape, keyed by m_scenario_scenario_id
        /// rather than id.
        /// </summary>
        public class L_StoryScenario {
            public int m_scenario_scenario_id;
            public string title;
            public L_StoryScenario(JsonNode jn) {
                m_scenario_scenario_id = (int)jn["m_scenario_scenario_id"].Get<long>();
                title = jn["title"].Get<string>();
            }
        }

        public class L_SubScenario {
            public int m_scenario_scenario_id;
            public string title;
            public L_SubScenario(JsonNode jn) {
                m_scenario_scenario_id = (int)jn["m_scenario_scenario_id"].Get<long>();
                title = jn["title"].Get<string>();
            }
        }

        public class L_BattleScenario {
            public int m_scenario_scenario_id;
            public string title;
            public L_BattleScenario(JsonNode jn) {
                m_scenario_scenario_id = (int)jn["m_scenario_scenario_id"].Get<long>();
                title = jn["title"].Get<string>();
            }
        }

        public class L_EventScenario {
            public int m_scenario_scenario_id;
            public string title;
            public L_EventScenario(JsonNode jn) {
                m_scenario_scenario_id = (int)jn["m_scenario_scenario_id"].Get<long>();
                title = jn["title"].Get<string>();
            }
        }

        public class L_CardScenario {
            public int m_scenario_scenario_id;
            public string title;
            public L_CardScenario(JsonNode jn) {
                m_scenario_scenario_id = (int)jn["m_scenario_scenario_id"].Get<long>();
                title = jn["title"].Get<string>();
            }
        }
			
	}
}
