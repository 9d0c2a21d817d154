/*
 * Turns a battle-end server response into one serializable snapshot. The JSON constructor pairs
 * the player's pre-battle exp, gold, level and max AP, read from the UserData singleton, with the
 * post-battle values in the player info node. It then parses each reward, scenario and mission
 * array of the result node into the small typed records defined below. Absent or empty arrays
 * become empty lists, and mission counts are written back into UserData as a side effect.
 * GetGetExp and GetGetGold report the non-negative gains between the paired values.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Linq;

namespace BL
{
	[System.Serializable]
	public class BattleResult
	{
		public List<BattleResultDropItem> dropItem;
		public int oldExp;
		public int newExp;
		public int oldGold;
		public int newGold;
		public int oldLevel;
		public int newLevel;
        public int oldMaxAp;
        public int newMaxAp;
		public List<MD.Reward> battleResultBlockBonus;
        public List<MD.Reward> battleResultStageBonus;
		public int event_accumulation_point;
		public int event_point;
		public List<int> trophyBonus;
		public List<BattleResultScenario> main_scenario;
		public List<BattleResultScenario> side_scenario;
		public List<BattleResultScenario> event_scenario;
		public List<BattleResultScenario> sub_quest_scenario;
		public bool newStageOpen;
		public int nextAreaId;
		public int nextBlockId;
		public int nextStageId;
		public List<int> listMutation;
		public List<UserCard> listUserCard;
		public int expedition;
		public int ap_battle;
		public int ap_mutation;
		public List<BattleResultEventReward> event_reward;
		public List<BattleResultMissionDaily> listBattleResultMissionDaily;
		public List<BattleResultMissionPanel> listBattleResultMissionPanel;
        public BattleResultAreaBonus battleResultAreaBonus;

		/// <summary>
		/// Leaves every list and the area bonus null; only the JSON constructor gives non-null
		/// lists.
		/// </summary>
		public BattleResult()
		{
			
		}
		/// <summary>
		/// jnResult supplies the battle arrays and counters, and jnPlayerInfo supplies the player's
		/// state after the battle. The mutationCardSerials list is stored by reference as
		/// listMutation, and the card ids in ud select which owned cards go into listUserCard.
		/// </summary>
		public BattleResult(JsonNode jnResult, JsonNode jnPlayerInfo, List<int> mutationCardSerials, UserDeck ud)
		{
			//jnResultを見て戦闘の結果を、jnPlayerInfoを見てプレイヤーの状態を表すクラスを作成します

			//戦闘結果

			oldExp = Singleton<UserData>.instance.exp;
			// Numbers are read as long and narrowed to int; level comes from the rank key and gold
			// from coin.
			newExp = (int)jnPlayerInfo["exp"].Get<long>();
			oldGold = Singleton<UserData>.instance.gold;
			newGold = (int)jnPlayerInfo["coin"].Get<long>();
			oldLevel = Singleton<UserData>.instance.level;
			newLevel = (int)jnPlayerInfo["rank"].Get<long>();
            oldMaxAp = Singleton<UserData>.instance.maxStamina;
            newMaxAp = (int)jnPlayerInfo["max_ap"].Get<long>();
			event_accumulation_point = (int)jnResult["event_accumulation_point"].Get<long>();
			event_point = (int)jnResult["event_point"].Get<long>();
			listMutation = new List<int>();

			//mutationCardSerials から残すぶん処理

			listMutation = mutationCardSerials;

			listUserCard = new List<UserCard>();

			// Zero entries in the deck are skipped, and the order of the rest is kept. For
			// example, deck cards {12, 0, 7} yield two UserCard entries, looked up by ids 12 and
			// 7.
			foreach (int num in ud.cards) {
				if (num != 0) {
					listUserCard.Add (Singleton<UserData>.instance.GetCardkById (num));
				}
			}

			// A non-empty first_clear sets newStageOpen and carries the next area, block and stage
			// ids; otherwise those three ids keep their default 0.
			if (jnResult ["first_clear"].Count > 0) {

				newStageOpen = true;
				nextAreaId = (int)jnResult ["first_clear"] ["m_battle_area_id"].Get<long> ();
				nextBlockId = (int)jnResult ["first_clear"] ["m_battle_block_id"].Get<long> ();
				nextStageId = (int)jnResult ["first_clear"] ["m_battle_stage_id"].Get<long> ();

			} else {

				newStageOpen = false;

            }

            // Always holds an object, empty by default. When area_bonus has elements, only its
            // first element is read.
            battleResultAreaBonus = new BattleResultAreaBonus();

            if (jnResult["area_bonus"].Count > 0) {

                battleResultAreaBonus = new BattleResultAreaBonus(jnResult["area_bonus"][0]);

            }

            battleResultBlockBonus = new List<BL.MD.Reward> ();

            // Block and stage bonuses each become one MD.Reward per element, in array order; a
            // null or empty array leaves its list empty.
            if ((jnResult ["block_bonus"] != null) && (jnResult ["block_bonus"].Count > 0)) {

                foreach (JsonNode jnBlockBonus in jnResult["block_bonus"]) {

                    BL.MD.Reward reward = new BL.MD.Reward (jnBlockBonus);

                    battleResultBlockBonus.Add (reward);

                }

            }

            battleResultStageBonus = new List<BL.MD.Reward> ();

            if ((jnResult ["stage_bonus"] != null) && (jnResult ["stage_bonus"].Count > 0)) {

                foreach (JsonNode jnStageBonus in jnResult ["stage_bonus"]) {

                    BL.MD.Reward reward = new BL.MD.Reward (jnStageBonus);

                    battleResultStageBonus.Add (reward);

                }

            }

            trophyBonus = new List<int>();

            // A non-empty get_trophy always yields exactly three entries, for keys 1, 2 and 3 in
            // that order, and a JSON null under a key becomes -2. For example,
            // {"1":3,"2":null,"3":1} gives [3, -2, 1]. An empty get_trophy leaves the list empty.
            if(jnResult["get_trophy"].Count > 0){

                int trophy1 = 0; //獲得判定(喜)★の数  //dropitem idが返らない
                if (jnResult ["get_trophy"] ["1"].ToString(false) != "null") {
                    // Logs trophy 1 both as raw JSON text and as the parsed number.
                    Debug.Log ("get_trophy1:" + jnResult ["get_trophy"] ["1"].ToString(false));
                    Debug.Log("get_trophy1:" + (int)jnResult["get_trophy"]["1"].Get<long>());
                    trophy1 = (int)jnResult ["get_trophy"] ["1"].Get<long>();
                } else {
                    trophy1 = -2;
                }
                int trophy2 = 0; //獲得判定(怒)★の数  //dropitem idが返らない
                if (jnResult ["get_trophy"] ["2"].ToString(false) != "null") {
                    trophy2 = (int)jnResult ["get_trophy"] ["2"].Get<long> ();
                } else {
                    trophy2 = -2;
                }
                int trophy3 = 0; //獲得判定(哀)★の数　//dropitem idが返らない
                if (jnResult ["get_trophy"] ["3"].ToString(false) != "null") {
                    trophy3 = (int)jnResult ["get_trophy"] ["3"].Get<long> ();
                } else {
                    trophy3 = -2;
                }

                trophyBonus.Add(trophy1);
                trophyBonus.Add(trophy2);
                trophyBonus.Add(trophy3);
            }

			//ドロップの取得
            dropItem = new List<BattleResultDropItem>();

            // Each element becomes one drop record with item id and count; absent or empty drops
            // leave dropItem empty rather than null.
            if((jnResult["drops"] != null) && (jnResult["drops"].Count > 0)){

                foreach (JsonNode jnDrops in jnResult["drops"]) {

                    BattleResultDropItem dropItems = new BattleResultDropItem (jnDrops);

                    dropItem.Add (dropItems);

                }

            }

			//メインシナリオ
			main_scenario = new List<BattleResultScenario>();

            // The main, side, sub quest and event scenario arrays are parsed the same way. Each
            // element yields a BattleResultScenario holding only its scenario id.
            if ((jnResult ["scenario_main"] != null) && (jnResult ["scenario_main"].Count > 0)) {

                foreach (JsonNode jnMainScenario in jnResult["scenario_main"]) {

                    BattleResultScenario mainScenario = new BattleResultScenario (jnMainScenario);

                    main_scenario.Add (mainScenario);
                }

            }

			//サイドシナリオ
			side_scenario = new List<BattleResultScenario>();

            if ((jnResult ["scenario_side"] != null) && (jnResult ["scenario_side"].Count > 0)) {

                foreach (JsonNode jnSideScenario in jnResult["scenario_side"]) {

                    BattleResultScenario sideScenario = new BattleResultScenario (jnSideScenario);

                    side_scenario.Add (sideScenario);

                }

            }

            //サブクエストシナリオ
            sub_quest_scenario = new List<BattleResultScenario>();

            if ((jnResult ["scenario_sub_quest"] != null) && (jnResult ["scenario_sub_quest"].Count > 0)) {

                foreach (JsonNode jnScenarioSubQuest in jnResult["scenario_sub_quest"]) {

                    BattleResultScenario scenarioSubQuest = new BattleResultScenario (jnScenarioSubQuest);

                    sub_quest_scenario.Add (scenarioSubQuest);
                }

            }

			//イベントシナリオ
			event_scenario = new List<BattleResultScenario>();

            if ((jnResult ["scenario_event"] != null) && (jnResult ["scenario_event"].Count > 0)) {

                foreach (JsonNode jnEventScenario in jnResult["scenario_event"]) {

                    BattleResultScenario eventScenario = new BattleResultScenario (jnEventScenario);

                    event_scenario.Add (eventScenario);

                }

            }
			// These three counters are read with no presence check, unlike the arrays around them.
			expedition = (int)jnResult ["expedition"].Get<long> ();
			ap_battle = (int)jnResult ["ap_battle"].Get<long> ();
			ap_mutation = (int)jnResult ["ap_mutation"].Get<long> ();
			event_reward = new List<BattleResultEventReward> ();

			if ((jnResult ["event_reward"] != null) && (jnResult ["event_reward"].Count > 0)) {

				foreach (JsonNode jnEventReward in jnResult["event_reward"]) {

					BattleResultEventReward eventReward = new BattleResultEventReward (jnEventReward);

					event_reward.Add (eventReward);

				}

			}
			listBattleResultMissionDaily = new List<BattleResultMissionDaily> ();

			if ((jnResult ["mission_daily"] != null) && (jnResult ["mission_daily"].Count > 0)) {

				foreach (JsonNode jnMissionDaily in jnResult ["mission_daily"]) {

					BattleResultMissionDaily missionDaily = new BattleResultMissionDaily (jnMissionDaily);

					listBattleResultMissionDaily.Add (missionDaily);

				}

			}

			// The daily mission count in UserData is replaced by this result's count, not added to
			// it.
			Singleton<UserData>.instance.missionDaily = listBattleResultMissionDaily.Count;
			listBattleResultMissionPanel = new List<BattleResultMissionPanel> ();

			if ((jnResult ["mission_panel"] != null) && (jnResult ["mission_panel"].Count > 0)) {

				foreach (JsonNode jnMissionPanel in jnResult["mission_panel"]) {

					BattleResultMissionPanel missionPanel = new BattleResultMissionPanel (jnMissionPanel);

					listBattleResultMissionPanel.Add (missionPanel);

				}

			}

			// Panel missions are split by type: type 0 feeds missionPanel and type 1 feeds
			// missionEvent. For types [0, 0, 1, 2] the counts are 2 and 1, and the type 2 entry
			// falls in neither.
			Singleton<UserData>.instance.missionPanel = listBattleResultMissionPanel.Count(elem => elem.type == 0);
			Singleton<UserData>.instance.missionEvent = listBattleResultMissionPanel.Count(elem => elem.type == 1);
		}

		/// <summary>
		/// Returns newExp minus oldExp, clamped at zero. Old 500 and new 620 give 120, while a new
		/// value of 400 gives 0.
		/// </summary>
		public int GetGetExp()
		{
			int x = newExp - oldExp;

			return x >= 0 ? x : 0;
		}

		/// <summary>
		/// Uses the same clamped difference for gold: old 1000 and new 1350 give 350, and any drop
		/// gives 0.
		/// </summary>
		public int GetGetGold()
		{
			int x = newGold - oldGold;

			return x >= 0 ? x : 0;
		}
	}

	/// <summary>
	/// Holds one entry of a result scenario array; its id is taken from the scenario_id key.
	/// </summary>
	public class BattleResultScenario
	{
		public int id;

		public BattleResultScenario()
		{
		}
		public BattleResultScenario(JsonNode jn){
			id = (int)jn ["scenario_id"].Get<long> ();
		}
	}

	/// <summary>
	/// Holds one event_reward element, with each field read from the key of the same name.
	/// </summary>
	public class BattleResultEventReward
	{
		public int item_type;
		public int item_id;
		public int item_count;
		public int point_group;

		public BattleResultEventReward()
		{
		}
		public BattleResultEventReward(JsonNode jn){
			item_type = (int)jn ["item_type"].Get<long> ();
			item_id = (int)jn ["item_id"].Get<long> ();
			item_count = (int)jn ["item_count"].Get<long> ();
			point_group = (int)jn ["point_group"].Get<long> ();
		}
    }

    public class BattleResultDropItem
    {

        public int m_item_id;
        public int item_count;

        public BattleResultDropItem()
        {
        }

        public BattleResultDropItem(JsonNode jn)
        {

            m_item_id = (int)jn["m_item_id"].Get<long>();
            item_count = (int)jn["item_count"].Get<long>();

        }

    }

	/// <summary>
	/// Its type decides which UserData mission counter the entry feeds in the BattleResult
	/// constructor.
	/// </summary>
	public class BattleResultMissionPanel
	{
		public int m_mission_panel_id;
		public int m_mission_panel_square_id;
		public int type;

		public BattleResultMissionPanel()
		{
		}
		public BattleResultMissionPanel(JsonNode jn){
			m_mission_panel_id = (int)jn ["m_mission_panel_id"].Get<long> ();
			m_mission_panel_square_id = (int)jn ["m_mission_panel_square_id"].Get<long> ();
			type = (int)jn ["type"].Get<long> ();
		}
	}

	/// <summary>
	/// Only the number of these entries reaches UserData, through missionDaily.
	/// </summary>
	public class BattleResultMissionDaily
	{
		public int m_mission_daily_id;

		public BattleResultMissionDaily()
		{
		}
		public BattleResultMissionDaily(JsonNode jn){
			m_mission_daily_id = (int)jn ["m_mission_daily_id"].Get<long> ();
		}
	}

    /// <summary>
    /// The parameterless constructor gives the empty object kept when area_bonus has no elements.
    /// </summary>
    public class BattleResultAreaBonus
    {

        public int item_type;
        public int item_id;
        public int item_count;

        public BattleResultAreaBonus()
        {
        }

        public BattleResultAreaBonus(JsonNode jn)
        {
            item_type = (int)jn["item_type"].Get<long>();
            item_id = (int)jn["item_id"].Get<long>();
            item_count = (int)jn["item_count"].Get<long>();
        }
    }
}
