/*
 * Defines AreaType, the stage category shared by the battle master records, and BattleStage, a
 * stage row parsed from a JsonNode. The constructor fills AP and BP cost, trophies, event point,
 * coin and card exp rewards, sort order, the stage needed to unlock it, and the background image.
 * The stage name is looked up lazily from OtherData's localized stage table unless _name holds
 * text.
 */
using System;
using LitJson;

namespace BL.MD
{
	/// <summary>
	/// The values equal the JSON type numbers, because every reader casts the long without any
	/// mapping.
	/// </summary>
	public enum AreaType
	{
		NORMAL = 0,         //ストーリー
		EVENT = 1,          //イベント
		EVENT_GACHA = 2,    //ガチャイベント
		TIME = 3,           //期間限定
		RAID = 4,           //大討伐戦

		//----------------
		TYPE_NO = 99,         //なし
	}

	[System.Serializable]
	public class BattleStage
	{
		public int id;

		/// <summary>
		/// Public here, so callers can set an override that the name getter returns before any
		/// lookup.
		/// </summary>
		public string _name;

		public AreaType type;
		public int icon;

		public int areaId;
		public int blockId;

		public int stamina;
		public int bp;

		public int maxWave;

		public int depend;
		public int once;

		public int reward_event_point;
		public int reward_coin;
		public int reward_card_exp;

		/// <summary>
		/// These four fields, like icon, maxWave, depend and once, are not read by the JSON
		/// constructor and stay 0 after it.
		/// </summary>
		public int rewardItemId;
		public int rewardItemCount;

		public int rewardStone;
		public int firstRewardStone;

		public int trophyType1;
		public int trophyType2;
		public int trophyType3;

		public int sort;
		public int need_clear_stage;

		public string battle_bg;

		public BattleStage()
		{
		}

		public BattleStage(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//プレイヤーエリア
			l = jn["m_battle_area_id"].Get<long>();
			areaId = (int)l;

			//モンスターエリア
			l = jn["m_battle_block_id"].Get<long>();
			blockId = (int)l;

			//必要AP
			l = jn["need_ap"].Get<long>();
			stamina = (int)l;

			//必要BP
			if (jn.ContainsKey("need_bp"))
			{
				l = jn["need_bp"].Get<long>();
				bp = (int)l;
			}

			//種類
			l = jn["type"].Get<long>();
			type = (AreaType)l;

			//トロフィー
			l = jn["m_battle_trophy_id1"].Get<long>();
			trophyType1 = (int)l;
			l = jn["m_battle_trophy_id2"].Get<long>();
			trophyType2 = (int)l;
			l = jn["m_battle_trophy_id3"].Get<long>();
			trophyType3 = (int)l;

			//獲得イベントポイント
			l = jn["reward_event_point"].Get<long>();
			reward_event_point = (int)l;

			//獲得コイン
			l = jn["reward_coin"].Get<long>();
			reward_coin = (int)l;

			//獲得カード経験値
			l = jn["reward_card_exp"].Get<long>();
			reward_card_exp = (int)l;

			//ソート
			l = jn["sort"].Get<long>();
			sort = (int)l;

			//解放条件
			l = jn["need_clear_stage"].Get<long>();
			need_clear_stage = (int)l;

			// The JSON key image1 becomes battle_bg.
			battle_bg = jn["image1"].Get<string>();
		}

		/// <summary>
		/// ステージ名
		/// </summary>
		public string name
		{
			get
			{
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}

				BL.Localize.L_BattleStage monster = Singleton<OtherData>.instance.GetLocalizeBattleStageById(id);
				if (monster != null)
				{
					return monster.name;
				}

				UnityEngine.Debug.LogError("Error:BattleStage name");
				return string.Empty;
			}
		}
	}
}
