/*
 * Card master record parsed from a JsonNode, holding starting and maximum stats, skills, tree,
 * voices, an image set for each evolution stage, and bonus rates tied to battle areas. The third
 * evolution and the second bonus are read only when their keys exist; otherwise they stay null or
 * 0. Name and flavor come lazily from OtherData's localized card table. The helper methods format
 * rarity and limit-break text.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class Card
	{
		public int id;
		public int characterId;

		private string _name;
		private string _flavor;

		public int rarity;
		public Attribute attribute;

		public int defaultHp;
		public int defaultAtk;
		public int defaultDef;

		public int maxHp;
		public int maxAtk;
		public int maxDef;

		public int skillId;
		public int skillId2;
		public int leaderSkillId;

		public int treeId;
		public int sellMoney;
		public int sellChip;

		/// <summary>
		/// cardType, sellMoney, sellChip and maxLevel are not read by the JSON constructor and keep
		/// their defaults after it.
		/// </summary>
		public Utility.CardType cardType;

		public string voice;
		public string voice_evo1;
		public string voice_evo2;
		public string voice_evo3;

		public string l_normal;
		public string t_normal;
		public string s_normal;
		public string m_normal;

		public string l_evo1;
		public string t_evo1;
		public string s_evo1;
		public string m_evo1;

		public string l_evo2;
		public string t_evo2;
		public string s_evo2;
		public string m_evo2;

		public string l_evo3;
		public string t_evo3;
		public string s_evo3;
		public string m_evo3;

		public int maxLevel;

		//特攻率
		public int tokkou_percent;
		public int tokkou_event_id;
		public int tokkou_percent2;
		public int tokkou_event_id2;

		public Card()
		{
		}

		public Card(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//キャラID
			l = jn["m_partner_id"].Get<long>();
			characterId = (int)l;

			//カード情報
			l = jn["rarity"].Get<long>();
			rarity = (int)l;
			l = jn["attribute"].Get<long>();
			attribute = (Attribute)l;

			//最初のステータス
			l = jn["default_hp"].Get<long>();
			defaultHp = (int)l;
			l = jn["default_atk"].Get<long>();
			defaultAtk = (int)l;
			l = jn["default_def"].Get<long>();
			defaultDef = (int)l;

			//最大値ステータス
			l = jn["max_hp"].Get<long>();
			maxHp = (int)l;
			l = jn["max_atk"].Get<long>();
			maxAtk = (int)l;
			l = jn["max_def"].Get<long>();
			maxDef = (int)l;

			//スキル
			l = jn["m_skill_id1"].Get<long>();
			skillId = (int)l;
			l = jn["m_skill_id2"].Get<long>();
			skillId2 = (int)l;
			l = jn["m_leader_skill_id"].Get<long>();
			leaderSkillId = (int)l;

			//ツリー
			l = jn["m_partner_tree_group_id"].Get<long>();
			treeId = (int)l;

			//ボイス
			voice = jn["voice"].Get<string>();
			voice_evo1 = jn["voice_a"].Get<string>();
			voice_evo2 = jn["voice_b"].Get<string>();

			//立ち絵
			l_normal = jn["image"].Get<string>();
			t_normal = jn["image_t"].Get<string>();
			s_normal = jn["image_s"].Get<string>();
			m_normal = jn["image_m"].Get<string>();

			l_evo1 = jn["image_a"].Get<string>();
			t_evo1 = jn["image_a_t"].Get<string>();
			s_evo1 = jn["image_a_s"].Get<string>();
			m_evo1 = jn["image_a_m"].Get<string>();

			l_evo2 = jn["image_b"].Get<string>();
			t_evo2 = jn["image_b_t"].Get<string>();
			s_evo2 = jn["image_b_s"].Get<string>();
			m_evo2 = jn["image_b_m"].Get<string>();

			// Only image_c is checked, yet voice_c and the three other image_c keys are read under
			// it as well; without image_c, all five evo3 strings stay null.
			if (jn.ContainsKey("image_c"))
			{
				voice_evo3 = jn["voice_c"].Get<string>();

				l_evo3 = jn["image_c"].Get<string>();
				t_evo3 = jn["image_c_t"].Get<string>();
				s_evo3 = jn["image_c_s"].Get<string>();
				m_evo3 = jn["image_c_m"].Get<string>();
			}

			//特攻率
			tokkou_percent = (int)jn["up_percent"].Get<long>();
			tokkou_event_id = (int)jn["m_battle_area_id"].Get<long>();

			if (jn.ContainsKey("m_battle_area_id2"))
			{
				tokkou_percent2 = (int)jn["up_percent2"].Get<long>();
				tokkou_event_id2 = (int)jn["m_battle_area_id2"].Get<long>();
			}
		}

		/// <summary>
		/// カード名
		/// </summary>
		public string name
		{
			get
			{
				// _name is never set in this class, so each read queries OtherData; an absent
				// entry logs an error and returns an empty string.
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}

				BL.Localize.L_Card card = Singleton<OtherData>.instance.GetLocalizeCardById(id);
				if (card != null)
				{
					return card.name;
				}

				UnityEngine.Debug.LogError("Error:Card name");
				return string.Empty;
			}
		}

		/// <summary>
		/// カードフレーバー
		/// </summary>
		public string flavor
		{
			get
			{
				// Uses the same localized card entry as name, but logs a Card info error when that
				// entry is missing.
				if (!string.IsNullOrEmpty(_flavor))
				{
					return _flavor;
				}

				BL.Localize.L_Card card = Singleton<OtherData>.instance.GetLocalizeCardById(id);
				if (card != null)
				{
					return card.flavor;
				}

				UnityEngine.Debug.LogError("Error:Card info");
				return string.Empty;
			}
		}

		#region Method
		/// <summary>
		/// Adds one star per rarity point, so 3 gives three stars and 0 or a negative value gives
		/// an empty string.
		/// </summary>
		public string GetRarityString(int _rarity)
		{
			string rarityStr = string.Empty;

			for (int i = 0; i < _rarity; i++)
			{
				rarityStr += "★";
			}
			return rarityStr;
		}

		public string GetLimitBreakString(int _rarity, int _limitBreak)
		{
			// Returns _limitBreak as decimal text, so 2 gives "2".
			string str = string.Format("{0}", _limitBreak);
			return str;
		}

		public int GetCharaTypeId()
		{
			return characterId;
		}

	#endregion
	}
}
