namespace BL
{
	/// <summary>
	/// 画面名
	/// ScreenManager.setup shows the header from Home (20200) up and the global menu above it,
	/// so the title screens stay below 20200. Master data and missions give these numbers.
	/// </summary>
	public enum ScreenName
	{
		None = 0,

		// デバッグ
		Example = 10000,
		ScenarioTest = 10001,

		// タイトル
		TitleSplash = 20000,
		TitleWaring = 20001,
		Title = 20002,
		TitleResourceLoad = 20003,
		TitleTutorial = 20004,
		LoginBonus = 20100,

		// ホーム
		Home = 20200,
		HomeNewsList = 20201,
		HomePresent = 20202,
		HomeScenarioMainChapterSelect = 20203,
		HomeScenarioOtherSelect = 20204,
		HomeScenarioEventSelect = 20205,
		HomeScenarioCharacterSelect = 20206,
		HomeScenarioCharacterStorySelect = 20207,
		HomePointExchange = 20208,
		HomeMissoin = 20209,

		// クエスト
		QuestDeckSelect = 20300,
		QuestBattleSelect = 20301,
		QuestEventBattleSelect = 20302,
		QuestTimeBattleSelect = 20303,
		QuestBattleMain = 20304,
		QuestBattleResult = 20305,
		QuestRaidDeckSelect = 20306,
		QuestRaidBattleSelect = 20307,
		QuestRaidBattle = 20308,
		QuestExpeditionAreaSelect = 20309,
		QuestExpeditionPossessionCharaList = 20310,

		// キャラ
		Chara = 20400,
		CardList = 20401,
		CharaDeckSelect = 20402,
		CharaDeckEditList = 20403,
		CharaDeckAllEditList = 20404,
		CharaGrowCharaSelect = 20405,
		CharaGrowChara = 20406,
		CharaGrowTree = 20407,
		CharaList = 20408,
		CharaCardCollection = 20409,
		CharaPartnerList = 20410,
		CharaMemories = 20411,
		CharaTalkList = 20412,
		CharaMix = 20413,

		// ガチャ
		Gacha = 20500,
		GachaResult = 20501,
		GachaDetail = 20502,

		// ショップ
		Shop = 20600,
		ShopBuyStone = 20601,
		ShopBuyItem = 20602,
		ShopTop = 20603,

		// メニュー
		SubMenu = 20700,
		SubMenuUserInfo = 20701,
		SubMenuVoiceOption = 20702,
		SubMenuOption = 20703,
		SubMenuItemList = 20704,
		SubMenuSerialCodeInput = 20705,
		SubMenuPlayerDescription = 20706,
		SubMenuMovie = 20707,
		SubMenuScreenSize = 20708,
		SubMenuCartoon = 20709,
		SubMenuOther = 20710,
		SubMenuPushNotification = 20711,
	}
}
