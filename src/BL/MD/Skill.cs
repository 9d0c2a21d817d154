/*
 * Holds an active skill's master data read from JSON: its charge turns and a list of Condition
 * entries. Each Condition describes one effect: its type, scope, side, parameters and duration.
 * The name and description come from the localized skill table, looked up by id. GetFilterType
 * sorts the skill into a filter group using only the effect type of its first condition.
 */
using System;
using System.Collections.Generic;

namespace BL.MD
{
	///<summary>スキルのデータ</summary>
	[Serializable]
	public class Skill
	{
		public int id;
		///<summary>スキル名</summary>
		private string _name;
		///<summary>スキルのよみがな</summary>
		public string nameRuby;
		///<summary>スキルの説明(説明で様々情報が入るので文章のみ使用)</summary>
		private string _flavor;
		///<summary>ターン数(必要溜めターン数)</summary>
		public int needTurn;
		///<summary>発生条件</summary>
		public List<MD.Condition> condition;

		///<summary>スキルの対象</summary>
		public enum Range
		{
			NONE   = 0,
			ONE    = 1,
			ALL    = 2,
			MAIN   = 3,
			RED    = 4,
			BLUE   = 5,
			GREEN  = 6,
			YELLOW = 7,
			PURPLE = 8,
			UKE    = 9,
			SEME   = 10,
		}

		///<summary>スキルの種類</summary>
		public enum Type
		{
			NONE   = 0,
			HEAL   = 1,
			ATK    = 2,
			DAMAGE = 3,
			DEF    = 4,
			SEALED = 5,
			DAMAGE_PERCENT = 6,
		}

		///<summary>スキルターゲットの種類</summary>
		public enum Target
		{
			NONE = 0,
			OPP  = 1,
			SELF = 2,
		}

		///<summary>スキルの種類</summary>
		public enum FilterType
		{
			/// <summary>
			/// The members after NONE follow on in order: DAMAGE 1, HEAL 2, ABNORMAL 3, SUPPORT 4.
			/// </summary>
			NONE = 0,
			//与ダメージ
			DAMAGE,
			//回復
			HEAL,
			//状態異常
			ABNORMAL,
			//補助
			SUPPORT,
		}

		public Skill(){}
		public Skill(JsonNode jn)
		{
			this.id = (int)jn["id"].Get<long>();
			// needTurn is read from the JSON key turn.
			this.needTurn = (int)jn["turn"].Get<long>();
			//Conditionを取得する
			this.condition = new List<MD.Condition>();
			// The condition array is iterated with no null check, unlike the guarded arrays in the
			// expedition classes. An empty array gives an empty list.
			foreach(JsonNode setJn in jn["condition"])
			{
				var c = new MD.Condition(setJn);
				this.condition.Add(c);
			}
		}

		//スキル名
		public string name
		{
			get
			{
				if(!String.IsNullOrEmpty(this._name))
				{
					return this._name;
				}

				BL.Localize.L_Skill l = Singleton<OtherData>.instance.GetLocalizeSkillById(this.id);
			 	if(l != null)
				{
					return l.name;
				}

				UnityEngine.Debug.LogError("Error:Skill name");
				return String.Empty;
			}
		}

		//スキルの説明(説明で様々情報が入るので文章のみ使用)
		public string flavor
		{
			get
			{
				if(!String.IsNullOrEmpty(this._flavor))
				{
					return this._flavor;
				}

				BL.Localize.L_Skill l = Singleton<OtherData>.instance.GetLocalizeSkillById(this.id);
			 	if(l != null)
				{
					return l.flavor;
				}

				UnityEngine.Debug.LogError("Error:Skill info");
				return String.Empty;
			}
		}


		///<summary>フィルタータイプを取得する</summary>
		public Skill.FilterType GetFilterType()
		{
			// NONE is the result for a skill with no conditions, and for any effect type value
			// outside the listed cases.
			var ft = Skill.FilterType.NONE;

			if(this.condition.Count > 0)
			{
				// Only the first condition counts. A skill whose first condition is HEAL and whose
				// second is DAMAGE is filtered as HEAL.
				switch(this.condition[0].effectType)
				{
					case Skill.Type.NONE:
						ft = Skill.FilterType.NONE;
					break;

					case Skill.Type.HEAL:
						ft = Skill.FilterType.HEAL;
					break;

					// ATK and DEF both map to SUPPORT. DAMAGE and DAMAGE_PERCENT both map to
					// DAMAGE, and SEALED maps to ABNORMAL.
					case Skill.Type.ATK:
						ft = Skill.FilterType.SUPPORT;
					break;

					case Skill.Type.DAMAGE:
						ft = Skill.FilterType.DAMAGE;
					break;

					case Skill.Type.DEF:
						ft = Skill.FilterType.SUPPORT;
					break;

					case Skill.Type.SEALED:
						ft = Skill.FilterType.ABNORMAL;
					break;

					case Skill.Type.DAMAGE_PERCENT:
						ft = Skill.FilterType.DAMAGE;
					break;

					default:
					break;
				}
			}

			return ft;
		}
	}

	///<summary>条件によるスキル発動のデータ</summary>
	public class Condition
	{
		///<summary>効果の種類</summary>
		public Skill.Type effectType;
		///<summary>発動対象</summary>
		public Skill.Range scope;
		///<summary>発動対象の味方か敵か</summary>
		public Skill.Target target;
		///<summary>基礎パラメータ修正値(%)</summary>
		public int modParameter;
		///<summary>追加補正値</summary>
		public int addParameter;
		///<summary>効果の継続するターン数</summary>
		public int turnCount;

		public Condition(){}
		public Condition(JsonNode jn)
		{
			// Each enum is cast from its JSON number without a range check; for example,
			// effect_type 6 becomes DAMAGE_PERCENT.
			this.effectType = (MD.Skill.Type)(int)jn["effect_type"].Get<long>();
			this.scope = (MD.Skill.Range)(int)jn["scope"].Get<long>();
			this.target = (MD.Skill.Target)(int)jn["target"].Get<long>();
			this.modParameter = (int)jn["mod_parameter"].Get<long>();
			this.addParameter = (int)jn["add_parameter"].Get<long>();
			this.turnCount = (int)jn["turn_count"].Get<long>();
		}
	}
}
