/*
 * Holds one key/value pair of shared configuration read from a JSON node, together with the TYPE
 * enum that lists the configuration kinds. The value is always kept as text, whatever its JSON
 * type, so readers must parse numbers, times or URLs themselves. Nothing in this class converts
 * key into a TYPE member. TYPE members have no explicit values, so they number from 0 in
 * declaration order: CARD_MIX_ITEM_MAGNIFICATION is 0, CARD_MIX_ITEM_SUCCESS_PROBABILITY is 1, and
 * so on. Inserting a member in the middle shifts every later value.
 */
using System;

namespace BL.MD
{
	///<summary>共通データ</summary>
	[Serializable]
	public class Config
	{
		/// <summary>
		/// This is the only constructor, so a Config can only be built from a JSON node. Neither
		/// the key nor the value access checks for a missing key, unlike the ContainsKey guard in
		/// HomeSchedule.
		/// </summary>
		public Config(JsonNode jn)
		{
			// key is read as a JSON string through Get<string>.
			this.key = jn["key"].Get<string>();
			// value is read through the node's text form instead, so numeric, boolean and string
			// values all land in the same string field.
			this.value = jn["value"].ToString(true);
			// Every double-quote character is removed. This strips the quotes around a string
			// value's text form, and also any quotes inside the value. For example, a text form of
			// "abc" becomes abc, while 1.5 stays 1.5.
			this.value = this.value.Replace("\"", String.Empty);
		}

		///<summary>Key</summary>
		public string key;

		///<summary>値</summary>
		public string value;

		///<summary>種類</summary>
		public enum TYPE
		{
			///<summary>カード合成での強化素材の加算熟練度掛け率</summary>
			CARD_MIX_ITEM_MAGNIFICATION,

			///<summary>カード合成での成功確率</summary>
			CARD_MIX_ITEM_SUCCESS_PROBABILITY,

			///<summary>戦闘で加算されるATK係数</summary>
			COEF_BATTLE_ATK,

			///<summary>戦闘で加算されるDEF係数</summary>
			COEF_BATTLE_DEF,

			///<summary>戦闘で加算されるEXP係数</summary>
			COEF_BATTLE_EXP,

			///<summary>戦闘で加算される獲得現金係数</summary>
			COEF_BATTLE_REWARD_CASH,

			///<summary>戦闘で加算される獲得コイン係数</summary>
			COEF_BATTLE_REWARD_COIN,

			///<summary>戦闘で加算される弱点属性によるATK係数</summary>
			COEF_BATTLE_WEAKPOINT,

			///<summary>合成の確率係数</summary>
			COEF_COMPOSITION_PROBABILITY,

			///<summary>探検の確率係数</summary>
			COEF_EXPEDITION_PROBABILITY,

			///<summary>デイリーミッションカウント</summary>
			DAILY_MISSION_COUNT,

			///<summary>1日の切り替わり時間</summary>
			DAY_SWITCH,

			///<summary>ダイヤモンド連続ガチャのボーナスレアリティ</summary>
			DIAMOND_MULTI_GACHA_BONUS_RARITY,

			///<summary>ダイヤモンド消滅期間</summary>
			INFO_DAYS_DIAMOND_EXPIRE,

			///<summary>初期値AP</summary>
			INIT_AP,

			///<summary>初期値最大AP</summary>
			INIT_AP_MAX,

			///<summary>初期値カード所持数</summary>
			INIT_CARD_COUNT,

			///<summary>初期値コイン</summary>
			INIT_COIN,

			///<summary>初期値イベントポイント</summary>
			INIT_EVENT_POINT,

			///<summary>初期値現金</summary>
			INIT_FREE_CASH,

			///<summary>初期値ランク</summary>
			INIT_RANK,

			///<summary>限界突破可能なランク</summary>
			LIMIT_BREAK_LEVEL,

			///<summary>レベルアップ時のAP加算値</summary>
			LVUP_AP_ADD,

			///<summary>レベルアップ時のBP加算値</summary>
			LVUP_BP_ADD,

			///<summary>スタミナ上限値</summary>
			MAX_AP,

			///<summary>ATKの最大値</summary>
			MAX_ATK,

			///<summary>現金の最大値</summary>
			MAX_CASH,

			///<summary>コインの最大値</summary>
			MAX_COIN,

			///<summary>編成の最大数</summary>
			MAX_DECK,

			///<summary>編成デッキの最大キャラ数</summary>
			MAX_DECK_MEMBER_COUNT,

			///<summary>DEFの最大値</summary>
			MAX_DEF,

			///<summary>イベントポイントの最大値</summary>
			MAX_EVENT_POINT,

			///<summary>最大経験値</summary>
			MAX_EXP,

			///<summary>キャラ最大レベル</summary>
			MAX_LV,

			///<summary>最大ニュース件数</summary>
			MAX_NEWS_COUNT,

			///<summary>熟練度レベルの最大値</summary>
			MAX_RANK,

			///<summary>熟練度経験値の最大値</summary>
			MAX_RANK_EXP,

			///<summary>1秒間に何AP回復するか</summary>
			RECOVERY_AP_SECOND,

			///<summary>覚醒突然変異のAP消費量</summary>
			RELEASE_MUTATION_AP,

			///<summary>リソースアクセス用のBasePath</summary>
			RESOURCE_BASE_PATH,

			///<summary>リソースアクセス用のドメイン</summary>
			RESOURCE_DOMAIN,

			///<summary>トークンの有効期限（秒）</summary>
			TOKEN_EXPIRE,

			///<summary>初期値交換ポイント</summary>
			INIT_EXCHANGE_POINT,

			///<summary>編成デッキに最低限必要なキャラ数</summary>
			MIN_DECK_MEMBER_COUNT,

			///<summary>初期値覚醒突然変異親</summary>
			INIT_MUTATION_PARTNER_ID,

			///<summary>相性経験値の最大値</summary>
			MAX_SENSITIVITY_EXP,

			///<summary>相性LVの最大値</summary>
			MAX_SENSITIVITY_LV,

			///<summary>探検の最大パック数</summary>
			MAX_EXPEDITION_COUNT,

			///<summary>ガチャバナーの最大件数</summary>
			MAX_BANNER_COUNT,

			///<summary>AP回復のCASHコスト</summary>
			AP_RECOVERY_CASH_COST,

			///<summary>合成の属性一致時の活性化確率ボーナスパーセント</summary>
			MIX_ITEM_ATTRIBUTE_MATCH_BONUS,

			///<summary>探検の大当たりボーナスパーセント</summary>
			EXPEDITION_GREAT_BONUS,

			///<summary>年齢区分の数</summary>
			AGE_TYPE_MEMBER_COUNT,

			///<summary>年齢区分0の文章</summary>
			AGE_TYPE_0_TEXT,

			///<summary>年齢区分1の文章</summary>
			AGE_TYPE_1_TEXT,

			///<summary>年齢区分2の文章</summary>
			AGE_TYPE_2_TEXT,

			///<summary>年齢区分3の文章</summary>
			AGE_TYPE_3_TEXT,

			///<summary>年齢区分0の最大支払額</summary>
			AGE_TYPE_0_MAX_AMOUNT,

			///<summary>年齢区分1の最大支払額</summary>
			AGE_TYPE_1_MAX_AMOUNT,

			///<summary>年齢区分2の最大支払額</summary>
			AGE_TYPE_2_MAX_AMOUNT,

			///<summary>年齢区分3の最大支払額</summary>
			AGE_TYPE_3_MAX_AMOUNT,

			///<summary>GoogleStoreのレビュー</summary>
			GOOGLE_STORE_REVIEW,

			///<summary>AppleStoreのレビュー</summary>
			APPLE_STORE_REVIEW,

			///<summary>サポート用メールアドレス</summary>
			MAILADDRESS_SUPPORT,

			///<summary>資金決済法に基づく表示のURL</summary>
			URL_FUND_SETTLEMENT_LAW,

			///<summary>特定商取引法に基づく表記のURL</summary>
			URL_SPECIFIED_COMMERCIAL_TRANSACTION_LAW,

			///<summary>年齢再確認までの秒数</summary>
			AGE_RECHECK_SECOND,

			///<summary>GoogleStoreのレビューURL</summary>
			URL_REVIEW_GOOGLE_STORE,

			///<summary>AppleStoreのレビューURL</summary>
			URL_REVIEW_APPLE_STORE,

			///<summary>個人情報保護法に関するURL</summary>
			URL_PERSONAL_INFORMATION_PROTECTION_LAW,

			///<summary>Google用 資金決済法に基づく表示のURL</summary>
			GOOGLE_URL_FUND_SETTLEMENT_LAW,

			///<summary>Apple用 資金決済法に基づく表示のURL</summary>
			APPLE_URL_FUND_SETTLEMENT_LAW,

			///<summary>Google用 特定商取引法に基づく表記のURL</summary>
			GOOGLE_URL_SPECIFIED_COMMERCIAL_TRANSACTION_LAW,

			///<summary>Apple用 特定商取引法に基づく表記のURL</summary>
			APPLE_URL_SPECIFIED_COMMERCIAL_TRANSACTION_LAW,

			///<summary>初期値BP</summary>
			INIT_BP,

			///<summary>初期値最大BP</summary>
			INIT_BP_MAX,

			///<summary>BP回復量</summary>
			RECOVERY_BP_SECOND,

			///<summary>BP回復CASHコスト</summary>
			BP_RECOVERY_CASH_COST,

			///<summary>ボスの回復秒数</summary>
			BOSS_RECOVERY_SECOND,

			///<summary>討伐の転生ボーナス</summary>
			SUBJUGATION_REBIRTH_BONUS,

			///<summary>ボス討伐の説明ID</summary>
			SUBJUGATION_HOWTO_ID,

			///<summary>討伐の突然変異確率</summary>
			SUBJUGATION_MUTATION_PERCENT,

			///<summary>討伐の突然変異パワーアップ</summary>
			SUBJUGATION_MUTATION_POWER_UP,

			///<summary>新規登録セールのURL</summary>
			SALE_NEW_REGISTRATION_URL,
		}
	}
}
