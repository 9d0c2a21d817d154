/*
 * Holds tuning constants and static formulas for quest battles: sprite path templates, critical
 * chance and power, mutation stat multipliers, and the random rolls for protection, mutation and
 * follow-up attacks. GetDamage is the only method that calls another: it takes its critical
 * multiplier from GetCriticalUpByAttribute and its bonus factor from the POWER table. The other
 * helpers are either attribute lookups or UnityEngine.Random rolls. BattleSupport is a plain data
 * holder with an on flag, a turn count and a parameter.
 */
using UnityEngine;

namespace BL
{
	public class BattleSupport
	{
		public bool isOn;
		public int turn;
		public int param;

		/// <summary>
		/// Starts switched off with a zero turn and parameter; the second constructor sets all
		/// three fields at once.
		/// </summary>
		public BattleSupport()
		{
			isOn = false;
			turn = 0;
			param = 0;
		}

		public BattleSupport( bool _isOn, int _turn, int _param )
		{
			isOn = _isOn;
			turn = _turn;
			param = _param;
		}
	}

	public class QuestBattleDefine
	{
		public const int MAX_SLOT = 2;
		public const int MAX_MAIN_NUM = 2;
		public const int MAX_SUB_NUM  = 3;
		public const int MAX_CARD_NUM = 5;
		public const float MAX_MUTATION = 10f;

		public const int MAX_RESULT_ITEM_VIEW_NUM = 10;

		/// <summary>
		/// Templates for string.Format: {0:D2} pads to two digits, so 3 becomes char_03, while the
		/// enemy template inserts its argument unpadded.
		/// </summary>
		public const string CHARACTER_BACK_SPRITE_PATH   = "Textures/Quest/Player/Back/char_{0:D2}";
		public const string CHARACTER_FRONT_SPRITE_PATH  = "Textures/Quest/Player/Front/cutin_{0:D2}";
		public const string CHARACTER_DAMAGE_SPRITE_PATH = "Textures/Quest/Player/Damage/damage_{0:D2}";
		public const string ENEMY_SPRITE_PATH = "Textures/Quest/Enemy/enemy_{0}";

		// プレイヤースキル
		public const int FIRST_PLAYER_SKILL_NUM  = 1;

		// 掛け合いの初期座標
		public const float FIRST_TALK_WINDOW_POS_X = 500f;
		public const float FIRST_TALK_WINDOW_POS_Y = 0f;
		// 掛け合い座標移動時間
		public const float TALK_WINDOW_ANIM_TIME = 0.8f;

		// クリティカル発生率
		public const float CRITICAL_RATE_TYPE_BASE_PLAYER = 16f;
		public const float CRITICAL_RATE_TYPE_BASE_ENEMY  =  8f;
		public const float CRITICAL_RATE_TYPE1 = 16f;	// 攻撃
		public const float CRITICAL_RATE_TYPE2 = 27f;	// バランス
		public const float CRITICAL_RATE_TYPE3 = 20f;	// 防御
		public const float CRITICAL_RATE_TYPE4 = 40f;	// ヘルス

		// クリティカル威力 
		public const float CRITICAL_UP_TYPE_BASE = 1.3f;
		public const float CRITICAL_UP_TYPE1 = 2.25f;	// 攻撃
		public const float CRITICAL_UP_TYPE2 = 1.74f;	// バランス
		public const float CRITICAL_UP_TYPE3 = 2.0f;	// 防御
		public const float CRITICAL_UP_TYPE4 = 1.50f;	// ヘルス

		// 変異後攻撃力UP
		public const float MUTATION_ATK_UP_TYPE1 = 1.75f;	// 攻撃
		public const float MUTATION_ATK_UP_TYPE2 = 1.20f;	// バランス
		public const float MUTATION_ATK_UP_TYPE3 = 1.50f;	// 防御
		public const float MUTATION_ATK_UP_TYPE4 = 1.20f;	// ヘルス
		// 変異後防御力UP
		public const float MUTATION_DEF_UP_TYPE1 = 1.00f;	// 攻撃
		public const float MUTATION_DEF_UP_TYPE2 = 1.35f;	// バランス
		public const float MUTATION_DEF_UP_TYPE3 = 1.25f;	// 防御
		public const float MUTATION_DEF_UP_TYPE4 = 1.20f;	// ヘルス
		// 変異後体力回復
		public const float MUTATION_HP_HEAL_TYPE1 = 0.00f;	// 攻撃
		public const float MUTATION_HP_HEAL_TYPE2 = 0.20f;	// バランス
		public const float MUTATION_HP_HEAL_TYPE3 = 0.00f;	// 防御
		public const float MUTATION_HP_HEAL_TYPE4 = 0.35f;	// ヘルス

		#region クリティカル計算
		/// <summary>
		/// Without mutation every attribute gets the base 1.3 multiplier; mutated attributes get
		/// their own value, and unlisted ones also fall back to the base.
		/// </summary>
		public static float GetCriticalUpByAttribute(BL.MD.Attribute Attribute, bool isMutation)
		{
			if (isMutation == false)
			{
				return QuestBattleDefine.CRITICAL_UP_TYPE_BASE;
			}

			switch (Attribute)
			{
				case MD.Attribute.ATTACK:	return QuestBattleDefine.CRITICAL_UP_TYPE1;
				case MD.Attribute.BALANCE:	return QuestBattleDefine.CRITICAL_UP_TYPE2;
				case MD.Attribute.DEFENSE:	return QuestBattleDefine.CRITICAL_UP_TYPE3;
				case MD.Attribute.HP:		return QuestBattleDefine.CRITICAL_UP_TYPE4;

				default:
					return QuestBattleDefine.CRITICAL_UP_TYPE_BASE;
			}
		}

		/// <summary>
		/// The unmutated rate depends only on side (16 for the player, 8 for the enemy); once
		/// mutated the attribute decides, and an unlisted attribute falls back to the attack value
		/// 16, not the base.
		/// </summary>
		public static float GetCriticalRateByAttribute(BL.MD.Attribute Attribute, bool isMutation, bool isPlayer)
		{
			if( isMutation == false )
			{
				return (isPlayer ? QuestBattleDefine.CRITICAL_RATE_TYPE_BASE_PLAYER : QuestBattleDefine.CRITICAL_RATE_TYPE_BASE_ENEMY);
			}

			switch( Attribute )
			{
				case MD.Attribute.ATTACK:	return QuestBattleDefine.CRITICAL_RATE_TYPE1;
				case MD.Attribute.BALANCE:	return QuestBattleDefine.CRITICAL_RATE_TYPE2;
				case MD.Attribute.DEFENSE:	return QuestBattleDefine.CRITICAL_RATE_TYPE3;
				case MD.Attribute.HP:		return QuestBattleDefine.CRITICAL_RATE_TYPE4;

				default:
					return QuestBattleDefine.CRITICAL_RATE_TYPE1;
			}
		}
		#endregion

		#region 変異状態
		/// <summary>
		/// Each of the three mutation lookups falls back to its attack entry for an unlisted
		/// attribute; a heal of 0 means the attack and defense types regain nothing.
		/// </summary>
		public static float GetMutationAtkUpByAttribute(BL.MD.Attribute Attribute)
		{
			switch( Attribute )
			{
				case MD.Attribute.ATTACK:	return QuestBattleDefine.MUTATION_ATK_UP_TYPE1;
				case MD.Attribute.BALANCE:	return QuestBattleDefine.MUTATION_ATK_UP_TYPE2;
				case MD.Attribute.DEFENSE:	return QuestBattleDefine.MUTATION_ATK_UP_TYPE3;
				case MD.Attribute.HP:		return QuestBattleDefine.MUTATION_ATK_UP_TYPE4;

				default:
					return QuestBattleDefine.MUTATION_ATK_UP_TYPE1;
			}
		}

		public static float GetMutationDefUpByAttribute(BL.MD.Attribute Attribute)
		{
			switch( Attribute )
			{
				case MD.Attribute.ATTACK:	return QuestBattleDefine.MUTATION_DEF_UP_TYPE1;
				case MD.Attribute.BALANCE:	return QuestBattleDefine.MUTATION_DEF_UP_TYPE2;
				case MD.Attribute.DEFENSE:	return QuestBattleDefine.MUTATION_DEF_UP_TYPE3;
				case MD.Attribute.HP:		return QuestBattleDefine.MUTATION_DEF_UP_TYPE4;

				default:
					return QuestBattleDefine.MUTATION_DEF_UP_TYPE1;
			}
		}

		public static float GetMutationHpHealByAttribute(BL.MD.Attribute Attribute)
		{
			switch( Attribute )
			{
				case MD.Attribute.ATTACK:	return QuestBattleDefine.MUTATION_HP_HEAL_TYPE1;
				case MD.Attribute.BALANCE:	return QuestBattleDefine.MUTATION_HP_HEAL_TYPE2;
				case MD.Attribute.DEFENSE:	return QuestBattleDefine.MUTATION_HP_HEAL_TYPE3;
				case MD.Attribute.HP:		return QuestBattleDefine.MUTATION_HP_HEAL_TYPE4;

				default:
					return QuestBattleDefine.MUTATION_HP_HEAL_TYPE1;
			}
		}
		#endregion

		// 特効力
		public static float[,] POWER = {
			//データ形式は[player][enemy]と利用してください.
			//player	/	enemy
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
			{1, 1, 1, 1, 1, 1, 1},
		};

		#region ダメージ計算
		// ダメージ計算
		public static float GetDamage( float atk, float def, BL.MD.Attribute selfAttr, BL.MD.Attribute oppAttr, bool isCritical, bool isMutation )
		{
			// The multiplier is 1 when the hit is not critical. Example: atk 200, def 80 gives
			// 200/2 - 80/4 = 80; a critical from a mutated attack type gives 100*2.25 - 20 = 205.
			float criticalRate = ( isCritical ) ? GetCriticalUpByAttribute(selfAttr, isMutation) : 1;

			float damage = atk / 2.0f * criticalRate - def / 4f;
			// The logged value is taken before the POWER factor and the lower clamp.
			Debug.Log( string.Format( "damage:{0}  atk:{1}  def:{2}  criticalRate:{3}", damage, atk, def, criticalRate ) );

			// The attributes are cast to row and column indices of the 7x7 table, so each must lie
			// in 0..6 or the access throws; every entry is currently 1, leaving damage unchanged.
			damage *= POWER[(int)selfAttr, (int)oppAttr];		// 特効

			// The clamp keeps every hit at 1 or more, even when defense outweighs attack.
			if (damage < 1)
				damage = 1;

			return damage;
		}
		#endregion

		#region かばう計算
		// かばう計算
		public static bool IsProtect(float damageCharaHp, float protectCharaHp, int partnerLevel, float protectUp)
		{
			// 庇われる側が瀕死で無いならfalse
			if (damageCharaHp > 0.5f)
				return false;

			// 庇う側が瀕死ならfalse
			if (protectCharaHp < 0.5f)
				return false;

			// The cast truncates the scaled level. Integer Random.Range excludes 400, so the roll
			// is 0..399; level 40 with protectUp 1.5 gives 60 and succeeds on 61 of 400 rolls, and
			// even 0 succeeds on a roll of 0.
			int pTirth = (int)(partnerLevel * protectUp);
			int colTirth = Random.Range(0, 400);

			return (pTirth >= colTirth);
		}
		#endregion

		#region 変異状態計算
		// 変異状態計算
		public static bool IsChangeMutation(float hpNow, float hpMax)
		{
			// Percentage of HP lost: 30 left out of 100 gives 70.
			float damagePercent = (1 - hpNow / hpMax) * 100;

			if (damagePercent < 50)
				return false;
			// HP at or below zero gives 100 or more, so no mutation is rolled then.
			if (damagePercent >= 100)
				return false;

			Debug.Log( "damagePercent:" + damagePercent );
			// The roll is 0..99; with 70 lost, rolls up to 70 pass, a 71 in 100 chance, and the
			// truncating cast drops any fraction.
			int table = UnityEngine.Random.Range(0, 100);

			return ((int)damagePercent >= table);
		}
		#endregion

		#region ランダム追撃計算
		public static bool IsAddAttack(int partnerLevel)
		{
			// The roll is 0..499, so level 50 succeeds on 51 of 500 rolls, and level 499 or higher
			// always succeeds.
			int table = UnityEngine.Random.Range(0, 500);
			return (partnerLevel >= table);
		}

		public static int GetAddAttackDamage(int totalAtk, int totalDef, int randomAddDamage)
		{
			// Integer division truncates def/4: atk 100, def 30, bonus 5 gives 100 - 7 + 5 = 98; a
			// result of zero or less becomes 1.
			int damage = totalAtk - (totalDef / 4) + randomAddDamage;
			return (damage > 0) ? damage : 1;
		}
		#endregion
	}
}
