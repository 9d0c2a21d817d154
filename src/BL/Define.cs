/*
 * Holds the game's shared constants plus one mutable platform flag, which IsStore reads. The
 * save-file paths are properties, rebuilt from Unity's persistent data directory on each read.
 * Other groups cover end-of-service text, tween easing and scenario layout numbers, character id
 * bases, limits, costs, and the string keys used with PlayerPrefs.
 */
using DG.Tweening;
using UnityEngine;

namespace BL
{
	/// <summary>
	/// 定数定義
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// true: ストア版(Google Play)、false: DMM版。起動側が書き換える。
		/// </summary>
		public static bool isStore = true;

		public static bool IsStore()
		{
			return isStore;
		}

		// 端末種別(共通ヘッダーのdeviceと同じ)
		public const string DEVICE_TYPE = "1";

		// セーブデータ
		public static string FILE_SAVEDATA_1 { get { return Application.persistentDataPath + "/savedata1.dat"; } }
		/// <summary>
		/// These are properties rather than constants because persistentDataPath is only known at
		/// run time, so each read concatenates the path again.
		/// </summary>
		public static string FILE_SAVEDATA_2 { get { return Application.persistentDataPath + "/savedata2.dat"; } }

		// サービス終了のご案内
		public const string CLOSE_MESSAGE = "本サービスは終了いたしました。\n長らくのご利用、誠にありがとうございました。";
		public const string CLOSE_MESSAGE_R18 = "本サービスは終了いたしました。\n長らくのご利用、誠にありがとうございました。";
		public const string CLOSE_MESSAGE_STORE = "本アプリのサービスは終了いたしました。\n長らくのご利用、誠にありがとうございました。";

		// 演出
		public const Ease EASE_IN = Ease.InQuad;
		/// <summary>
		/// DOTween easing curves; const works here because Ease is an enum.
		/// </summary>
		public const Ease EASE_OUT = Ease.OutQuad;
		public const float SCENARIO_FADE = 0.5f;
		public const float MAX_SCENARIO_PAGE_THICKNESS = 40f;
		public const int MAX_SCENARIO_AREA_NUM = 10;

		// キャラクターID
		public const int CHARACTER_ID_BASE = 13101001;
		/// <summary>
		/// CONVERTION_CHAR_ID sits one below the base, so subtracting it gives a one-based number.
		/// The battle back sprite path uses it this way: 13101001 gives 1, and 13101020 gives 20.
		/// </summary>
		public const int CONVERTION_CHAR_ID = 13101000;
		public const int CHARACTER_COUNT_MAX = 20;

		// 上限
		public const int MAX_DECK = 5;
		public const int MAX_DECK_CARD = 5;
		public const int MAX_PARTNER_LEVEL = 50;
		public const int MAX_REBIRTH = 4;
		public const int REBIRTH_UP_LEVEL = 5;
		/// <summary>
		/// These are display caps for counters; nothing in this class clamps the underlying
		/// amounts.
		/// </summary>
		public const int MAX_DISPLAY_MONEY = 9999999;
		public const int MAX_DISPLAY_MEDAL = 99999;
		public const int MAX_DISPLAY_RUBY = 99999;
		public const int MAX_DISPLAY_ITEM = 9999;

		// 消費ルビー
		public const int USE_TREE_STONE_NUM = 5;
		public const int USE_CONTINUE_STONE_NUM = 5;

		// 誘導
		public const int LOGIN_INDUCTION = 5;
		public const int PAYMENT_RECOMMEND_BEGINER = 1;

		// R18ワード
		public static readonly string[] RATING_WORDS = { "R18", "r18" };

		// PlayerPrefs
		public const string PLAYERPREFS_GACHA_CATEGORY = "GACHA_CATEGORY";
		/// <summary>
		/// PlayerPrefs key strings must stay unique and unchanged, since renaming one leaves
		/// previously saved values under the old key unread.
		/// </summary>
		public const string PLAYERPREFS_GACHA_CATEGORY_ID = "GACHA_CATEGORY_ID";
		public const string PLAYERPREFS_GACHA_PLAY_COUNT = "GACHA_PLAY_COUNT";
		public const string PLAYERPREFS_GACHA_TICKET_USED = "GACHA_TICKET_USED";
		public const string PLAYERPREFS_DECK_SELECT_ID = "DECK_SELECT_ID";
		public const string PLAYERPREFS_DECK_SELECT_NUMBER = "DECK_SELECT_NUMBER";
		public const string PLAYERPREFS_DECK_SELECT_CARD_ID = "DECK_SELECT_CARD_ID";
		public const string PLAYERPREFS_TREE_SELECT_CARD_ID = "TREE_SELECT_CARD_ID";
		public const string PLAYERPREFS_CARD_DETAIL_ID = "CARD_DETAIL_ID";
		public const string PLAYERPREFS_CHARA_DETAIL_ID = "CHARA_DETAIL_ID";
		public const string PLAYERPREFS_SORT_CARDLIST = "SORT_CARDLIST";
		public const string PLAYERPREFS_SORT_ORDER = "SORT_ORDER";
		public const string SORT_CARD_RARE_LIST = "SORT_CARD_RARE_LIST";
		public const string SORT_CARD_ATTRIBUTE_LIST = "SORT_CARD_ATTRIBUTE_LIST";
		public const string SORT_CARD_EVOLUTION_LIST = "SORT_CARD_EVOLUTION_LIST";
		public const string PLAYERPREFS_PUSH_NOTIFICATION = "PUSH_NOTIFICATION";
		public const string PLAYERPREFS_BATTLE_SPEED = "BATTLE_SPEED";
		public const string PLAYERPREFS_BATTLE_CUTIN = "BATTLE_CUTIN";
		public const string PLAYERPREFS_BATTLE_TALK = "BATTLE_TALK";
		public const string PLAYERPREFS_NEWS_MAX_ID = "NEWS_MAX_ID";
		public const string PLAYERPREFS_HOME_NEWS_POPUP_HIDE_ID = "HOME_NEWS_POPUP_HIDE_ID";
		public const string PLAYERPREFS_INDUCTION_TUTORIAL = "INDUCTION_TUTORIAL";
		public const string PLAYERPREFS_INDUCTION_GACHA = "INDUCTION_GACHA";
		public const string PLAYERPREFS_INDUCTION_SCENARIO = "INDUCTION_SCENARIO";
		public const string PLAYERPREFS_INDUCTION_RANK = "INDUCTION_RANK";
		public const string PLAYERPREFS_INDUCTION_LOGIN = "INDUCTION_LOGIN";

		/// <summary>
		/// ガチャ結果カード
		/// </summary>
		public class ResultCard
		{
			// ResultCard.CARDSTATUSの順
			public enum INFOCOLOR
			{
				/// <summary>
				/// The numeric order is tied to another enum's order, so reordering these members
				/// changes which colour each status gets.
				/// </summary>
				WHITE,
				RED,
				BLUE,
			}
		}
	}
}
