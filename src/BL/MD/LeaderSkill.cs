/*
 * Holds a leader skill's master data read from JSON: its effect kind, the group it targets, a
 * parameter and a turn count. The name and description come from the localized leader-skill table,
 * looked up by id, with the same error log and empty-string fallback as the other master classes.
 */
using System;

namespace BL.MD
{
	///<summary>リーダースキルのデータ</summary>
	[Serializable]
	public class LeaderSkill
	{
		public int id;
		///<summary>スキル名</summary>
		private string _name;
		///<summary>スキル情報</summary>
		private string _flavor;
		public LeaderSkill.Type type;
		public LeaderSkill.Range target;
		public int param;
		public int turn;
		/// <summary>
		/// Stays 100 for instances made with the parameterless constructor; the JSON constructor
		/// overwrites it with 0.
		/// </summary>
		public int rate = 100;

		///<summary>スキル対象</summary>
		public enum Range
		{
			/// <summary>
			/// These members have no explicit values, so they number from 0: ALL 0, ATTACK 1,
			/// BALANCE 2, DEFENSE 3, HP 4. The JSON range number is cast onto them.
			/// </summary>
			ALL,

			///<summary>パワー</summary>
			ATTACK,

			///<summary>バランス</summary>
			BALANCE	,

			///<summary>ディフェンス</summary>
			DEFENSE,

			///<summary>ヘルス</summary>
			HP,
		}

		///<summary>スキルの種類</summary>
		public enum Type
		{
			///<summary>攻撃力上昇</summary>
			ATK_UP = 1,

			///<summary>防御力アップ</summary>
			DEF_UP = 2,

			///<summary>被ダメージダウン</summary>
			PROTECT_UP = 3,

			///<summary>状態異常回復</summary>
			ABNORMAL_RECOVERY = 4,

			///<summary>ランダム回復</summary>
			RANDOM_HEAL = 5,

			///<summary>会心ダメージアップ</summary>
			CRITICAL_UP = 6,

			///<summary>HP上昇</summary>
			MAXHP_UP = 7,

			///<summary>スキルダメージアップ</summary>
			SKILL_UP = 8,
		}

		public LeaderSkill(){}
		public LeaderSkill(JsonNode jn)
		{
			this.id = (int)jn["id"].Get<long>();
			this.type = (MD.LeaderSkill.Type)(int)jn["type"].Get<long>();
			// The JSON key is range, but it fills the field target, which is typed as the Range
			// enum.
			this.target = (MD.LeaderSkill.Range)(int)jn["range"].Get<long>();
			// param comes from the JSON key value.
			this.param = (int)jn["value"].Get<long>();
			this.turn = (int)jn["turn"].Get<long>();
			this.rate = 0;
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

				BL.Localize.L_LeaderSkill l = Singleton<OtherData>.instance.GetLocalizeLeaderSkillById(this.id);
			 	if(l != null)
				{
					return l.name;
				}

				UnityEngine.Debug.LogError("Error:LeaderSkill name");
				return String.Empty;
			}
		}

		//スキル情報
		public string flavor
		{
			get
			{
				if(!String.IsNullOrEmpty(this._flavor))
				{
					return this._flavor;
				}

				BL.Localize.L_LeaderSkill l = Singleton<OtherData>.instance.GetLocalizeLeaderSkillById(this.id);
			 	if(l != null)
				{
					return l.flavor;
				}

				UnityEngine.Debug.LogError("Error:LeaderSkill info");
				return String.Empty;
			}
		}
	}
}
