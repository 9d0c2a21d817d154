/*
 * Represents one card a user owns, filled from a JSON node, and derives its values from that data
 * plus master data looked up by cardId. The plain stat getters add the tree bonuses to the stored
 * stats. The exp-based overloads instead interpolate between the master card's default and max
 * stats, up to the level cap reached after the most rebirths. Several getters read master data,
 * user data or the current screen from singletons, which must be ready first.
 */
using System;
using BL.MD;

namespace BL{
	[System.Serializable]
	public class UserCard{
		public int uniqueId;
		public int cardId;
		public int exp;
		public int level;
		public int hp;
		public int atk;
		public int def;
		public int skillLevel;
		public int rebirthCount;
		public int partnerId;
		public EVOLUTION evolution;
		public int addTreeHp;
		public int addTreeAtk;
		public int addTreeDef;
		public int tree_open;
		public int rarity;
		public int[] releaseTreeIds;

		public UserCard(){
		}
		/// <summary>
		/// tree_open is read only when present and otherwise stays 0. releaseTreeIds is always set
		/// to an array holding just 1.
		/// </summary>
		public UserCard(JsonNode jn){
			uniqueId = (int)jn["id"].Get<long>();
			cardId = (int)jn["m_partner_card_id"].Get<long>();
			partnerId = (int)jn["m_partner_id"].Get<long>();
			rarity = (int)jn["rarity"].Get<long>();

			level = (int)jn["lv"].Get<long>();
			exp = (int)jn["exp"].Get<long>();
			hp = (int)jn["hp"].Get<long>();
			atk = (int)jn["atk"].Get<long>();
			def = (int)jn["def"].Get<long>();
			skillLevel = (int)jn["skill_lv"].Get<long>();
			rebirthCount = (int)jn["rebirth"].Get<long>();
			evolution = (EVOLUTION)(int)jn["evolution"].Get<long>();
			addTreeHp = (int)jn["tree_hp"].Get<long>();
			addTreeAtk = (int)jn["tree_atk"].Get<long>();
			addTreeDef = (int)jn["tree_def"].Get<long>();
			if (jn.ContainsKey("tree_open"))
			{
				tree_open = (int)jn["tree_open"].Get<long>();
			}


			releaseTreeIds = new[] { 1 };
			
		}

		#region Getter Setter
		
		/// <summary>
		/// These overloads return the stored stat plus the matching tree bonus, without a master
		/// data lookup.
		/// </summary>
		public int GetAtk(){
			return atk + addTreeAtk;
		}
		public int GetDef(){
			return def + addTreeDef;
		}
		public int GetHp(){
			return hp + addTreeHp;
		}

		/// <summary>
		/// Steps attack up from defaultAtk at level 1 by (maxAtk - defaultAtk) / M per level, where
		/// M is GetMaxLimitbreakMaxLevel, and returns maxAtk exactly at level M. The tree bonus is
		/// added in both cases, and the float is truncated before the addition. Example: defaultAtk
		/// 100, maxAtk 500, M 80 and level 41 give a step of 5 and plusValue 200, so the result is
		/// 300 plus addTreeAtk.
		/// </summary>
		public int GetAtk(int _exp)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			int level = GetLevel (_exp);
			if(level == GetMaxLimitbreakMaxLevel())
			{
				return card.maxAtk + addTreeAtk;
			}
			int diff = card.maxAtk - card.defaultAtk;
			float per = (float)diff/(float)GetMaxLimitbreakMaxLevel();
			float plusValue = per * (float)(level-1);
			return (int)plusValue + card.defaultAtk + addTreeAtk;
		}

		/// <summary>
		/// Uses the same interpolation as the attack overload, with defaultDef and maxDef.
		/// </summary>
		public int GetDef(int _exp)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			int level = GetLevel (_exp);
			if(level == GetMaxLimitbreakMaxLevel())
			{
				return card.maxDef + addTreeDef;
			}
			int diff = card.maxDef - card.defaultDef;
			float per = (float)diff/(float)GetMaxLimitbreakMaxLevel();
			float plusValue = per * (float)(level-1);
			return (int)plusValue + card.defaultDef + addTreeDef;
		}

		/// <summary>
		/// Uses the same interpolation, with defaultHp and maxHp.
		/// </summary>
		public int GetHp(int _exp)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			int level = GetLevel (_exp);
			if(level == GetMaxLimitbreakMaxLevel())
			{
				return card.maxHp + addTreeHp;
			}
			int diff = card.maxHp - card.defaultHp;
			float per = (float)diff/(float)GetMaxLimitbreakMaxLevel();
			float plusValue = per * (float)(level-1);
			return (int)plusValue + card.defaultHp + addTreeHp;
		}

		public MD.Attribute GetAttribute()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			return card.attribute;
		}

		public MD.LeaderSkill GetLeaderSkill()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			MD.LeaderSkill leaderSkill = Singleton<MasterData>.instance.GetLeaderSkillById (card.leaderSkillId);
			return leaderSkill;
		}

		public int GetLevel()
		{
			return level;
		}

		/// <summary>
		/// Master data works out the level for an exp value, and it also takes rarity and
		/// rebirthCount into account.
		/// </summary>
		public int GetLevel(int _exp)
		{
			return Singleton<MasterData>.instance.GetCardLevelByExp (_exp, rarity, rebirthCount);
		}

		/// <summary>
		/// Base caps are 20, 30, 40 and 50 for rarities 1 to 4, and each rebirth raises the cap by
		/// REBIRTH_UP_LEVEL. Any other rarity gets 20 with no rebirth increase. Example: rarity 2
		/// with 2 rebirths gives 30 + 2 × REBIRTH_UP_LEVEL.
		/// </summary>
		public int GetMaxLevel()
		{
			int maxLevel = 20;
			switch (rarity)
			{
			case 1:
				maxLevel = 20 + (rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 2:
				maxLevel = 30 + (rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 3:
				maxLevel = 40 + (rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 4:
				maxLevel = 50 + (rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			default:
				break;
			}
			return maxLevel;
		}

		/// <summary>
		/// リバース時のレベルマックス値を求める
		/// </summary>
		public int GetMaxLevelByRebirthCount(int _rebirthCount)
		{
			// Uses the same table as GetMaxLevel, with the passed count in place of rebirthCount.
			int maxLevel = 20;
			switch (rarity)
			{
			case 1:
				maxLevel = 20 + (_rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 2:
				maxLevel = 30 + (_rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 3:
				maxLevel = 40 + (_rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			case 4:
				maxLevel = 50 + (_rebirthCount * Define.REBIRTH_UP_LEVEL);
				break;
			default:
				break;
			}
			return maxLevel;
		}

		/// <summary>
		/// Uses Define.MAX_REBIRTH in place of the rebirth count, which gives the highest cap the
		/// rarity can reach. The exp-based stat overloads divide by this value.
		/// </summary>
		public int GetMaxLimitbreakMaxLevel()
		{
			int maxLevel = 20;
			switch (rarity)
			{
			case 1:
				maxLevel = 20 + (Define.MAX_REBIRTH * Define.REBIRTH_UP_LEVEL);
				break;
			case 2:
				maxLevel = 30 + (Define.MAX_REBIRTH * Define.REBIRTH_UP_LEVEL);
				break;
			case 3:
				maxLevel = 40 + (Define.MAX_REBIRTH * Define.REBIRTH_UP_LEVEL);
				break;
			case 4:
				maxLevel = 50 + (Define.MAX_REBIRTH * Define.REBIRTH_UP_LEVEL);
				break;
			default:
				break;
			}
			return maxLevel;
		}

		public int GetRarity()
		{
			return rarity;
		}

		public int GetCharaTypeId()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			return card.GetCharaTypeId ();
		}

		public string GetName()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			return card.name;
		}

		public int GetTreeId()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			return card.treeId;
		}

		/// <summary>
		/// Divides tree_open by the tree's maximum from master data and clamps the result to 0..1.
		/// A maximum of 0 gives infinity for a positive tree_open, which clamps to 1, while 0/0
		/// gives NaN, which fails both checks and is returned.
		/// </summary>
		public float GetTreeProgress()
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			float result = ((float)tree_open/ (float)Singleton<MasterData>.instance.GetTreeMaxByTreeId(card.treeId));
			if(result < 0.0f)
			{
				result = 0.0f;
			}
			else if(result > 1.0f)
			{
				result = 1.0f;
			}
			return result;
		}

		/// <summary>
		/// Returns a value from 0 to 3. Rarity 1 or 4 and above returns 0 at once on the
		/// HomePresent and GachaResult screens. Otherwise FRIEND gives 3, SEME_BEFORE or SEME gives
		/// 2, and UKE_BEFORE or UKE gives 1. For any other evolution, rarity 1 or 4 and above gives
		/// 0; else the master card's treeId decides: 7 gives 3, 3 or 5 give 2, 2 or 4 give 1, and
		/// anything else gives 0.
		/// </summary>
		public int GetUkeSeme()
		{
			if(rarity == 1 || rarity >= 4)
			{
				if(SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
				{
					return 0;
				}
				else if(SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
				{
					return 0;
				}
			}

			switch(evolution)
			{
			case EVOLUTION.FRIEND:
				return 3;
			case EVOLUTION.SEME_BEFORE:
			case EVOLUTION.SEME:
				return 2;
			case EVOLUTION.UKE_BEFORE:
			case EVOLUTION.UKE:
				return 1;
			}

			if(rarity == 1 || rarity >= 4)
			{
				return 0;
			}
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			switch(card.treeId)
			{
			case 7:
				return 3;
			case 3:
			case 5:
				return 2;
			case 2:
			case 4:
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// The first event id is checked before the second, so when both equal areaId the first
		/// percent is used, and no match returns 0. Each rebirth adds the user's rising value.
		/// Example: tokkou_percent 20, rising value 5 and rebirthCount 3 give 35.
		/// </summary>
		public int GetRaidTokkou(int areaId)
		{
			int n = 0;
			MD.Card card = Singleton<MasterData>.instance.GetCardById (cardId);
			if (areaId == card.tokkou_event_id)
			{
				n = card.tokkou_percent + (Singleton<UserData>.instance.GetTokkouRisingValue ()*rebirthCount);
			}
			else if (areaId == card.tokkou_event_id2)
			{
				UnityEngine.Debug.Log ("NewTokkouPower");
				n = card.tokkou_percent2 + (Singleton<UserData>.instance.GetTokkouRisingValue ()*rebirthCount);
			}
			return n;
		}

		#endregion

		/// <summary>
		/// Makes a shallow copy: the value fields are independent, but both objects share the same
		/// releaseTreeIds array.
		/// </summary>
		public object Clone() {
			return this.MemberwiseClone ();
		}

		public void Log()
		{
			UnityEngine.Debug.Log("uniqueId:"+uniqueId);
			UnityEngine.Debug.Log("cardId:"+cardId);
			UnityEngine.Debug.Log("exp:"+exp);
			UnityEngine.Debug.Log("level:"+level);
			UnityEngine.Debug.Log("hp:"+hp);
			UnityEngine.Debug.Log("atk:"+atk);
			UnityEngine.Debug.Log("def:"+def);
			UnityEngine.Debug.Log("skillLevel:"+skillLevel);
			UnityEngine.Debug.Log("rebirthCount:"+rebirthCount);
			UnityEngine.Debug.Log("partnerId:"+partnerId);
		}
	}
}//BL
