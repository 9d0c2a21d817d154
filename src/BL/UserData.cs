/*
 * Holds the player's client-side state in one shared instance. This covers server-provided
 * counters and currencies, owned cards, decks, items, partners, missions, scenarios, raid data,
 * and selections passed between screens. Stamina and bp are derived from recovery timestamps
 * compared with Utility.ServerTime, using recovery periods taken from MasterData. Card and deck
 * queries filter and sort userCards through MasterData lookups. Stage progress is read from one
 * JsonNode tree per area type, keyed area id → block id → list of stage entries, and those trees
 * must be assigned before any view, new or trophy query runs. Only userInfoData is persisted:
 * LitJson serializes it into a per-environment file under Application.persistentDataPath, and
 * LoadUserData reads it back.
 */
using UnityEngine;
using System.Collections.Generic;
using BL.MD;
using System;
using System.IO;
using LitJson;
using System.Linq;

namespace BL
{
	/// <summary>
	/// Several methods read fields through Singleton&lt;UserData&gt;.instance instead of this, so
	/// their results match the instance's own fields only when called on that shared instance.
	/// </summary>
	public class UserData : Singleton<UserData> {
		public int level;
		public int exp;
		public int stamina;
		public int maxStamina;
		public int bp;
		public int maxBp;
		public string dmm_id;
		public string token;
		public string session_key;
		public int app_id;
		public string app_ver;
		public string open_unique_id;
		public string viewer_id;
		public int age_type;
		public int player_type;
		public int uid;
		public bool isDataExist;
		public string link_id;
		public int link_status;
		public int lock_status;
		public string limit_time;
		public string m_battle_area_name;
		public string m_battle_block_name;
		public int responce_status;
		public int maxSerialLogin;//連続ログイン
		public int countLogin;//ログインカウント
		public int gold;
		public int free_cash;
		public int buy_cash;
		public int chip;
		public int eventp;
		public int raidRanking;
		public int maxCard;
		public int tutorialStep;
		public int data_ver = 1;
		public BattleWave battleWave;
		public string contact_code = string.Empty;
		/// <summary>
		/// DateTime.MinValue marks the recovery timer as not started; staminaUpdate treats it
		/// specially and starts one full period from now instead of granting a point.
		/// </summary>
		public DateTime nextRecovery = DateTime.MinValue;
		/// <summary>
		/// Moment stamina is expected to be full. GetStamina, GetHeardrStamina and
		/// getStaminaTimeString2 count backward from it in whole recovery periods.
		/// </summary>
		public DateTime apRecoveryTime = DateTime.Now;
		/// <summary>
		/// Moment bp is expected to be full, used the same way by GetBp, getBpButton and
		/// getBpTimeString.
		/// </summary>
		public DateTime BpRecoveryTime = DateTime.Now;
		public float bgmVolume;
		public float seVolume;
		public float voiceVolume;
		/// <summary>
		/// A stored PlayerPrefs value of 0, which is also the default when the key is absent, means
		/// on; any other stored value means off. The same rule holds for battleTalkOn.
		/// </summary>
		public bool battleCutinOn = PlayerPrefs.GetInt (Define.PLAYERPREFS_BATTLE_CUTIN, 0) == 0 ? true : false;
		public bool battleTalkOn = PlayerPrefs.GetInt (Define.PLAYERPREFS_BATTLE_TALK, 0) == 0 ? true : false;
		public int selectdeck;
		/// <summary>
		/// Working deck edited by SetDeckById; it must be assigned before that call.
		/// </summary>
		public UserDeck tempUserDeck;
		public UserDeck RetentionDeck;
		public UserFriend selectBattleFriend;
        public int mainDeckId;
		/// <summary>
		/// Tree of area id → block id → array of stage entries for normal areas, selected by
		/// GetJsonNodeUserStageListByType; the three fields below hold the same shape for the other
		/// area types.
		/// </summary>
		public JsonNode jsonNodeUserStageListNormal;
		public JsonNode jsonNodeUserStageListEvent;
		public JsonNode jsonNodeUserStageListEventGacha;
		public JsonNode jsonNodeUserStageListTime;
		public int selectAreaId;
		public int selectBlockId;
		public int selectStageId;
		public int selectEventAreaId;
		public int resultEventAreaId;
		public int selectTimeBlockId;
		public int selectScheduleGroupId;
		public int battleMain1Id;
		public int battleMain2Id = 1;
		public int battleId;
		public int scenarioCharacterId;
		public int scenarioCardUniqueId;
		public int missionDaily;
		public int missionPanel;
		public int missionEvent;
		public int selectpartnerId;
		public int partnerBaseCharacterId;
		public int partnerSelectCharacterId;
		public int memoriesSelectCharacterId;
		public int selectExpeditionAreaId;
		public int selectExpeditionStageId;
		public int serialExpedition1;
		public int serialExpedition2;
		public UserInfoData userInfoData = new UserInfoData();
		public ExpeditionStage selectExpeditionStage;
		public UserExpeditionResult userExpeditionResult;
		public int serialExpeditionSlot;
		public List<UserCard> userCards = new List<UserCard>();
		public List<UserCard> tempuserCards = new List<UserCard>();
		public List<UserDeck> userDecks = new List<UserDeck>();
		public List<UserItem> userItems = new List<UserItem>();
		public List<UserPresent> userPresents = new List<UserPresent>();
		public List<UserFriend> userFriends = new List<UserFriend>();
		public List<UserCardCollection> userCardCollections = new List<UserCardCollection>();
		public List<UserPartner> userPatners = new List<UserPartner>();
		public List<UserExpedition> userExpeditions = new List<UserExpedition>();
		public List<UserMemories> userMemories = new List<UserMemories>();
		public List<Square> loginbonusDailys = new List<Square>();
		public List<Square> loginbonusEvents = new List<Square>();
		public List<Square> loginbonustotals = new List<Square>();
		public List<UserMission> userDailyMissions = new List<UserMission>();
		public List<UserMission> userPanelMissions = new List<UserMission>();
		public List<UserMission> userEventMissions = new List<UserMission>();
		public MissionPanelInfo missionPanelInfo = new MissionPanelInfo();
		public MissionPanelInfo missionEventInfo = new MissionPanelInfo();

		public List<UserScenario> userScenarioUnread = new List<UserScenario>();
		public List<UserScenario> userScenarioMain = new List<UserScenario>();
		public List<UserScenario> userScenarioSub = new List<UserScenario>();
		public List<UserScenario> userScenarioBattle = new List<UserScenario>();
		public List<UserScenario> userScenarioEvent = new List<UserScenario>();
		public List<UserScenario> userScenarioPartner = new List<UserScenario>();

		public int selectExpeditionNumber = 1;
		public List<UserExpeditionProgress> userExpeditionProgresses = new List<UserExpeditionProgress>();
		/// <summary>
		/// Character ids checked by IsCharacterRelease with a plain Contains, so duplicates have no
		/// effect.
		/// </summary>
		public List<int> releaseCharacter = new List<int> ();
		public bool IsDialog;
		public int selectTrainingCardId;
		public int selectTrainingPage;
		public int mixResultSuccess;
		public List<UserPresent> presentReceiveList;
		public List<UserHomeCharacter> userHomeCharacter = new List<UserHomeCharacter>();
		public List<RaidSubjugationList> raidSubjugationList = new List<RaidSubjugationList>();
		public List<RaidMonster> raidMonsters = new List<RaidMonster>();
		public int eventAccumurationPoint;
		public int raidAccumurationPoint;

		public List<EventGetReward> eventGetReward = new List<EventGetReward> ();
		public DateTime nextUpdateHomeCharacterTime = default(DateTime);
		public HomeSchedule userHomeSchedule = new HomeSchedule();
		public int homePartnerDisplayId;

		public UserLogin userLogin = new UserLogin();

		public UserCashLimit cashLimit = new UserCashLimit();
		public List<ChargeIncomplete> listChargeIncomplete = new List<ChargeIncomplete>();
		public string shop_charge_callback;
		public string shop_charge_finish;

		public BattleResult battleResult = new BattleResult();

		public int bannerScreenId;

		public List<TreeUserInfo> treeuserInfo = new List<TreeUserInfo> ();
		public int memberListSelectId = 1;

		public int selectOtherScenarioAreaId;
		public int selectEventScenarioAreaId;

		public DateTime age_type_update_time;

		public int total_price;

		public int raidTotalDamage;
		public int raidResultEnemyHp;
		public int raidResultChracterID1;
		public int raidResultChracterID2;
        private int tokko_rising_value = 5;
        private int raid_area_id = 19;

		public bool isHomeNewsPopup;

		/// <summary>
		/// Extra cards merged into SortUserCard's input only while the CardList screen is current;
		/// DeleteStock empties it.
		/// </summary>
		public List<UserCard> mliststock = new List<UserCard> ();

		// フリー石＋有償石
		public int stone {
			get { return free_cash + buy_cash; }
			set {
				SaveUserData ();
			}
		}

		/// <summary>
		/// The test is strictly greater, so a value equal to Define.MAX_DISPLAY_MONEY still counts
		/// as within the limit. The three checks below follow the same rule with their own
		/// maximums.
		/// </summary>
		public bool isLimitOver_Money(int value) {
			return value > Define.MAX_DISPLAY_MONEY;
		}

		public bool isLimitOver_Medal(int value) {
			return value > Define.MAX_DISPLAY_MEDAL;
		}

		public bool isLimitOver_Ruby(int value) {
			return value > Define.MAX_DISPLAY_RUBY;
		}

		public bool isLimitOver_Item(int value) {
			return value > Define.MAX_DISPLAY_ITEM;
		}

		/// <summary>
		/// Returns the plain number when within the limit; otherwise returns the maximum followed
		/// by "+" inside a rich-text color tag, whose color code comes from
		/// ColorCodeExt.ObtainStatus(type). The Medal, Ruby and Item variants below differ only in
		/// which limit they use.
		/// </summary>
		public string UpperLimit_Money(int value, ColorType type = ColorType.YELLOW) {
			return isLimitOver_Money (value)
				? string.Format ("<color=#{1}>{0}+</color>", Define.MAX_DISPLAY_MONEY, ColorCodeExt.ObtainStatus (type))
					: value.ToString ();
		}

		public string UpperLimit_Medal(int value, ColorType type = ColorType.YELLOW) {
			return isLimitOver_Medal (value)
				? string.Format ("<color=#{1}>{0}+</color>", Define.MAX_DISPLAY_MEDAL, ColorCodeExt.ObtainStatus (type))
					: value.ToString ();
		}

		public string UpperLimit_Ruby(int value, ColorType type = ColorType.YELLOW) {
			return isLimitOver_Ruby (value)
				? string.Format ("<color=#{1}>{0}+</color>", Define.MAX_DISPLAY_RUBY, ColorCodeExt.ObtainStatus (type))
					: value.ToString ();
		}

		public string UpperLimit_Item(int value, ColorType type = ColorType.YELLOW) {
			return isLimitOver_Item (value)
				? string.Format ("<color=#{1}>{0}+</color>", Define.MAX_DISPLAY_ITEM, ColorCodeExt.ObtainStatus (type))
					: value.ToString ();
		}

		/// <summary>
		/// LoadUserData returns null when the save file cannot be opened, so a fresh UserInfoData
		/// is used then; any other outcome, including a partly failed read, is taken as is.
		/// </summary>
		public void setDummyData(){
			UserInfoData tmp = LoadUserData ();
			if (tmp == null) {
				userInfoData = new UserInfoData ();
			} else {
				userInfoData = tmp;
			}
		}

		/// <summary>
		/// Full stamina shows "0:00". Otherwise the remaining time gets one extra second and is
		/// then capped at one recovery period. With a 300 s period, 299.5 s becomes 300.5 s, which
		/// is below 301 and prints "5:00"; 124 s becomes 125 s and prints "2:05". Minutes is
		/// TimeSpan.Minutes, so any whole hours are dropped.
		/// </summary>
		public string getStaminaTimeString() {
			if (stamina == maxStamina) return "0:00";
			var time = staminaUpdate ();
			time += new TimeSpan (0, 0, 1);
			if (time >= new TimeSpan (0, 0, Singleton<MasterData>.instance.StaminaRecoveryTime + 1)) // １秒多く計算しているため計算
				time = new TimeSpan (0, 0, Singleton<MasterData>.instance.StaminaRecoveryTime);
			return time.Minutes + ":" + string.Format ("{0:D2}", time.Seconds);
		}

		/// <summary>
		/// Advances the timer by at most one recovery period per call, adding one stamina capped at
		/// maxStamina, unless the timer was unset. If several periods have passed, the remaining
		/// time is negative until later calls catch up. The method returns the time left before the
		/// next point.
		/// </summary>
		public TimeSpan staminaUpdate() {
			var now = Utility.ServerTime.Now;
			if (nextRecovery <= now) {
				if (nextRecovery == DateTime.MinValue) {
					nextRecovery = now;
					nextRecovery += new TimeSpan (0, 0, Singleton<MasterData>.instance.StaminaRecoveryTime);
				}
				else {
					nextRecovery += new TimeSpan (0, 0, Singleton<MasterData>.instance.StaminaRecoveryTime);
					stamina = Math.Min (stamina + 1, maxStamina);
				}
			}
			return nextRecovery - now;
		}


		/// <summary>
		/// Formats the time until apRecoveryTime as minutes and seconds. With 125 s left, the
		/// minutes part is 125/60 = 2 and the seconds part is (125 % StaminaRecoveryTime) % 60 = 5,
		/// giving "02:05". The method returns "0:00" once GetStamina reports full.
		/// </summary>
		public string getStaminaTimeString2() {
			if (GetStamina () == maxStamina) return "0:00";
				
			var now = Utility.ServerTime.Now;
			var outtime  = apRecoveryTime - now;
			var totalSec = outtime.TotalSeconds ;
			var ss = (int)totalSec % Singleton<MasterData>.instance.StaminaRecoveryTime;
			var str = string.Format( "{0:D2}:{1:D2}" , ( int )totalSec / 60 , ss % 60 ) ;
			return str;
		}

		/// <summary>
		/// Counts whole recovery periods still needed before apRecoveryTime and subtracts them,
		/// plus one for the period in progress, from maxStamina. With maxStamina 10, a 300 s period
		/// and 950 s left: 10 − 950/300 − 1 = 10 − 3 − 1 = 6. Results below 0 are raised to 0, and
		/// a stored stamina already at or above the maximum is returned unchanged.
		/// </summary>
		public int GetStamina() {
			if (Singleton<UserData>.instance.stamina >= Singleton<UserData>.instance.maxStamina) {
				return Singleton<UserData>.instance.stamina;
			}
			
			var now = Utility.ServerTime.Now ;
			var outtime = apRecoveryTime - now ;
			var totalSec = outtime.TotalSeconds ;
			int stamina = Singleton<UserData>.instance.maxStamina - (int)totalSec / Singleton<MasterData>.instance.StaminaRecoveryTime - 1;
			if (stamina < 0) {
				stamina = 0;
			}
			return stamina;
		}

		/// <summary>
		/// Subtracts the in-progress point only while time remains, so at or after apRecoveryTime
		/// it reports maxStamina. With maxStamina 10, a 300 s period and 950 s left: 10 − 3 = 7,
		/// minus 1 gives 6. At −700 s, (int)(−700)/300 = −2 gives 12, which is capped to 10.
		/// </summary>
		public int GetHeardrStamina() {
			var now = Utility.ServerTime.Now ;
			var outtime = apRecoveryTime - now ;
			var totalSec = outtime.TotalSeconds ;
			int minute = int.Parse (Singleton<MasterData>.instance.GetConfigByType (Config.TYPE.RECOVERY_AP_SECOND));
			int stamina = maxStamina - (int)totalSec / Singleton<MasterData>.instance.StaminaRecoveryTime;
			int heard = 0 < totalSec ? stamina - 1 : stamina;
			if (heard > maxStamina) {
				heard = maxStamina;
			}
			return heard;
		}

		/// <summary>
		/// Same period arithmetic as GetStamina, but based on BpRecoveryTime and
		/// MasterData.BpRecoveryTime. Results above maxBp are capped, and a negative result is also
		/// reported as maxBp.
		/// </summary>
		public int GetBp() {
			if (Singleton<UserData>.instance.bp >= Singleton<UserData>.instance.maxBp) {
				return Singleton<UserData>.instance.bp;
			}
			
			var now = Utility.ServerTime.Now ;
			var outtime = BpRecoveryTime - now ;
			var totalSec = outtime.TotalSeconds ;
			int bp = maxBp - (int)totalSec / Singleton<MasterData>.instance.BpRecoveryTime;
			int heard = 0 < totalSec ? bp - 1 : bp;
			if (heard > maxBp) {
				heard = maxBp;
			} else if (heard < 0) {
				heard = maxBp;
			}
			return heard;
		}


		/// <summary>
		/// GetBp decides whether the bar is full; the digits are computed like
		/// getStaminaTimeString2. With 125 s left and any period over 125 s, the result is "02:05".
		/// </summary>
		public string getBpTimeString() {
			// MAXの場合は0
			if (GetBp () == maxBp)
				return "0:00";

			var now = Utility.ServerTime.Now ;
			var outtime  = BpRecoveryTime - now ;
			var totalSec = outtime.TotalSeconds ;
			var ss = (int)totalSec % Singleton<MasterData>.instance.BpRecoveryTime ;
			var str = string.Format( "{0:D2}:{1:D2}" , ( int )totalSec / 60 , ss % 60 ) ;
			return str;
		}

		/// <summary>
		/// Same calculation as GetBp, but the stored bp is not checked first and negative results
		/// are returned as they are; only values above maxBp are capped.
		/// </summary>
		public int getBpButton() {
			var now = Utility.ServerTime.Now ;
			var outtime = BpRecoveryTime - now ;
			var totalSec = outtime.TotalSeconds ;
			int bp = maxBp - (int)totalSec / Singleton<MasterData>.instance.BpRecoveryTime;
			int heard = 0 < totalSec ? bp - 1 : bp;
			if (heard > maxBp) {
				heard = maxBp;
			}
			return heard;
		}

		/// <summary>
		/// Each lookup of this kind returns the first match in list order, or null when nothing
		/// matches.
		/// </summary>
		public RaidSubjugationList GetSubjugationListByStageId(int stageId) {
			return raidSubjugationList.FirstOrDefault (elem => elem.stage_id == stageId);
		}

		public List<UserFriend> GetFriendsByType(UserFriend.FriendType friendType) {
			List<UserFriend> ret = userFriends.Where (elem => elem.type == friendType)
				.ToList ();
			return ret;
		}

		public UserDeck GetDeckById(int id) {
			return userDecks.FirstOrDefault (elem => elem.id == id);
		}

		public UserExpedition GetExpeditionById(int id) {
			return userExpeditions.FirstOrDefault (elem => elem.id == id);
		}

		/// <summary>
		/// Reflects only the last run of UnreadScenarioSet; the list is not rebuilt here.
		/// </summary>
		public bool UnreadScenario() {
			if (userScenarioUnread.Count > 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the unread list from scratch each call, in the order main, sub, partner,
		/// battle, event. A scenario counts as unread when its count is 0 or less and
		/// MasterData.AllScenarioByScenarioId accepts its id. Entries whose id is rejected are
		/// skipped entirely.
		/// </summary>
		public void UnreadScenarioSet() {
			userScenarioUnread = new List<UserScenario> ();
			foreach (var item in userScenarioMain) {
				if (!Singleton<MasterData>.instance.AllScenarioByScenarioId (item.m_scenario_id)) {
					continue;
				}
				if (item.count <= 0) {
					userScenarioUnread.Add (item);
				}
			}
			foreach (var item in userScenarioSub) {
				if (!Singleton<MasterData>.instance.AllScenarioByScenarioId (item.m_scenario_id)) {
					continue;
				}
				if (item.count <= 0) {
					userScenarioUnread.Add (item);
				}
			}
			foreach (var item in userScenarioPartner) {
				if (!Singleton<MasterData>.instance.AllScenarioByScenarioId (item.m_scenario_id)) {
					continue;
				}
				if (item.count <= 0) {
					userScenarioUnread.Add (item);
				}
			}
			foreach (var item in userScenarioBattle) {
				if (!Singleton<MasterData>.instance.AllScenarioByScenarioId (item.m_scenario_id)) {
					continue;
				}
				if (item.count <= 0) {
					userScenarioUnread.Add (item);
				}
			}
			foreach (var item in userScenarioEvent) {
				if (!Singleton<MasterData>.instance.AllScenarioByScenarioId (item.m_scenario_id)) {
					continue;
				}
				if (item.count <= 0) {
					userScenarioUnread.Add (item);
				}
			}
		}

		/// <summary>
		/// Matches on uniqueId, which identifies one owned copy, while the next method matches
		/// cardId, shared by every copy of the same card.
		/// </summary>
		public UserCard GetCardkById(int id) {
			return userCards.FirstOrDefault (elem => elem.uniqueId == id);
		}


		public UserCard GetCardkByCardId(int cardId) {
			return userCards.FirstOrDefault (elem => elem.cardId == cardId);
		}

		public List<UserCard> GetCardsByCardId(int cardId) {
			return userCards.Where (elem => elem.cardId == cardId)
				.ToList ();
		}

		public int GetCountCardByCardId(int cardId) {
			return userCards.Count(elem => elem.cardId == cardId);
		}


		public int GetCountCardByCardIdAndEvolution(int cardId, EVOLUTION evolution) {
			return userCards.Count(elem => elem.cardId == cardId && elem.evolution == evolution);
		}


		/// <summary>
		/// Counts copies whose evolution enum value is above 0, so copies at the enum's zero value
		/// are excluded.
		/// </summary>
		public int GetCountEvolutionCardByCardId(int cardId) {
			return userCards.Count(elem => elem.cardId == cardId && (int)elem.evolution > 0);
		}

		/// <summary>
		/// Creates the player's list on first use. An unknown character gets a new entry with voice
		/// turned on, which is added and written to disk immediately, so repeated lookups return
		/// that same object.
		/// </summary>
		public UserCharacter GetCharacterByCharacterId (int characterId)
		{
			if (userInfoData.listUserCharacter == null) {
				userInfoData.listUserCharacter = new List<UserCharacter> ();
			}
			UserCharacter userCharacter = userInfoData.listUserCharacter.FirstOrDefault (elem => elem.characterId == characterId);
			if (userCharacter == null) {
				// データがないので新規に作る
				userCharacter = new UserCharacter ();
				userCharacter.characterId = characterId;
				userCharacter.voice = true;
				userInfoData.listUserCharacter.Add (userCharacter);
				SaveUserData ();
			}
			return userCharacter;
		}

		/// <summary>
		/// On the CardList screen the input is a copy of userCards with mliststock appended;
		/// elsewhere it starts as userCards itself. Every filter and sort ends in ToList, which
		/// builds a new list, so userCards is not reordered. Filters run first, using rarity,
		/// attribute and GetUkeSeme against the given lists, where null or empty lists mean no
		/// filter. A single sort follows, and the partner filter runs last; Where keeps the sorted
		/// order.
		/// </summary>
		public List<UserCard> SortUserCard(string sort, List<int> rareList, List<int> attributeList, List<int> evolutionList, int partnerId = 0, bool isAscending = true) {
			List<UserCard> ret = new List<UserCard>();
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CardList) {
				List<UserCard> temp_uc = new List<UserCard>(userCards);
				temp_uc.AddRange(mliststock);
				ret = temp_uc;
			} else {
				ret = userCards;
			}
			// レアリティ　フィルター
			if (rareList != null && rareList.Count > 0) {
				ret = ret.Where (elem => rareList.Contains (Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity))
					.ToList ();
			}
			// 属性　フィルター
			if (attributeList != null && attributeList.Count > 0) {
				ret = ret.Where (elem => attributeList.Contains ((int)Singleton<MasterData>.instance.GetCardById (elem.cardId).attribute))
					.ToList ();
			}
			// 進化　フィルター
			if (evolutionList != null && evolutionList.Count > 0) {
				ret = ret.Where (elem => evolutionList.Contains (elem.GetUkeSeme()))
					.ToList ();
			}
			// LINQ OrderBy is stable, so cards with equal keys keep their prior order. "character"
			// and "type" break ties by rarity in descending order in both directions. Unknown sort
			// names fall back to uniqueId order, the same as "orderget".
			switch (sort) {
			case "rare":
				ret = isAscending ? ret.OrderBy (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList () : ret.OrderByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList ();
				break;
			case "level":
				ret = isAscending ? ret.OrderBy (elem => elem.GetLevel ()).ToList () : ret.OrderByDescending (elem => elem.GetLevel ()).ToList ();
				break;
			case "atk":
				ret = isAscending ? ret.OrderBy (elem => elem.GetAtk ()).ToList () : ret.OrderByDescending (elem => elem.GetAtk ()).ToList ();
				break;
			case "def":
				ret = isAscending ? ret.OrderBy (elem => elem.GetDef ()).ToList () : ret.OrderByDescending (elem => elem.GetDef ()).ToList ();
				break;
			case "hp":
				ret = isAscending ? ret.OrderBy (elem => elem.GetHp ()).ToList () : ret.OrderByDescending (elem => elem.GetHp ()).ToList ();
				break;
			case "orderget":
				ret = isAscending ? ret.OrderBy (elem => elem.uniqueId).ToList () : ret.OrderByDescending (elem => elem.uniqueId).ToList ();
				break;
			case "character":
				ret = isAscending ? ret.OrderBy (elem => Singleton<MasterData>.instance.GetCharacterById (elem.partnerId).sort).ThenByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList () : ret.OrderByDescending (elem => Singleton<MasterData>.instance.GetCharacterById (elem.partnerId).sort).ThenByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList ();
				break;
			case "type":
				ret = isAscending ? ret.OrderBy (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).attribute).ThenBy (elem => Singleton<MasterData>.instance.GetCharacterById (elem.partnerId).sort).ThenByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList () : ret.OrderByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).attribute).ThenBy (elem => Singleton<MasterData>.instance.GetCharacterById (elem.partnerId).sort).ThenByDescending (elem => Singleton<MasterData>.instance.GetCardById (elem.cardId).rarity).ToList ();
				break;
			default:
				Debug.Log ("default");
				ret = isAscending ? ret.OrderBy (elem => elem.uniqueId).ToList () : ret.OrderByDescending (elem => elem.uniqueId).ToList ();
				break;
			}
			// パートナー　フィルター
			if (partnerId != 0) {
				ret = ret.Where (elem => elem.partnerId == partnerId)
					.ToList ();
			}
			return ret;
		}

        public void DeleteStock(bool isStockDelete = true) {
			mliststock.Clear ();
		}



		/// <summary>
		/// attributeList must not be null, because its Count is read directly. Cards are filtered
		/// by attribute, and then every sort except "orderget" puts the highest value first;
		/// "balance" uses atk + def + hp. The deck with deckId must exist, because its cards list
		/// is replaced.
		/// </summary>
		public List<UserDeck> SortFilterUserDeck(int deckId, string sort, List<int> attributeList) {
			List<UserCard> ret = userCards;
			// 属性　フィルター
			if (attributeList.Count > 0) {
				ret = ret.Where (elem => attributeList.Contains ((int)Singleton<MasterData>.instance.GetCardById (elem.cardId).attribute))
					.ToList ();
			}
			switch (sort) {
			case "balance":
				ret = ret.OrderByDescending (elem => elem.GetAtk() + elem.GetDef() + elem.GetHp()).ToList ();
				break;
			case "atk":
				ret = ret.OrderByDescending (elem => elem.GetAtk ()).ToList ();
				break;
			case "def":
				ret = ret.OrderByDescending (elem => elem.GetDef ()).ToList ();
				break;
			case "hp":
				ret = ret.OrderByDescending (elem => elem.GetHp ()).ToList ();
				break;
			case "orderget":
				ret = ret.OrderBy (elem => elem.uniqueId).ToList ();
				break;
			default:
				Debug.Log ("default");
				ret = ret.OrderByDescending (elem => elem.uniqueId).ToList ();
				break;
			}
			// Walks the sorted cards and keeps at most Define.MAX_DECK_CARD uniqueIds, taking only
			// the first card for each GetCharaTypeId, so the best card per character wins. Unused
			// slots are padded with 0. For example, if the maximum were 5 and three characters
			// qualified, the deck would become [u1, u2, u3, 0, 0].
			if (1 <= ret.Count) {
				List<int> tempList = new List<int> ();
				List<int> tempCharacterList = new List<int> ();
				// 上記で得られたリストを１枚ずつ取り出し
				for (int i = 0; i < ret.Count; i++) {
					// カード枚数を超えないこと
					if (tempList.Count < Define.MAX_DECK_CARD) {
						// 取り出した値がリストに保持されていたカードIDに一致しないこと
						// かつ同じキャラクターのカードでないこと
						if (!tempList.Contains (ret [i].cardId)
						    && !tempCharacterList.Contains(ret [i].GetCharaTypeId())) {
							// 戻り値用のデッキに取り出し値を入れていく
							tempList.Add (ret [i].uniqueId);
							// 同じキャラクターのカードチェック回避用のリストに取り出し
							// キャラクターIDを入れていく
							tempCharacterList.Add (ret [i].GetCharaTypeId());
						}
					}
				}
				if (tempList.Count < Define.MAX_DECK_CARD) {
					for (int i = tempList.Count; i < Define.MAX_DECK_CARD; i++) {
						tempList.Add (0);
					}
				}
				GetDeckById (deckId).cards = tempList;
			} else {
                // With no matching cards the deck is left unchanged and a dialog is shown instead.
                // The method still returns userDecks either way.
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("失敗", "指定された条件に当てはまるレポートがありませんでした。", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
			}
			return userDecks;
		}

		/// <summary>
		/// Writes only into tempUserDeck; deckId does not select the deck.
		/// </summary>
		public void SetDeckById(int deckId, int number, int cardId) {
			tempUserDeck.SetCard (number, cardId);

		}

		public void SetDeckMainDeck(int deckId) {
			mainDeckId = deckId;
		}

		/// <summary>
		/// Returns null when no deck has mainDeckId, for example before SetDeckMainDeck assigns an
		/// existing id.
		/// </summary>
		public UserDeck GetMainDeck() {
			return userDecks.FirstOrDefault (elem => elem.id == mainDeckId);
		}

		public UserItem GetItemkByItemId(int itemId) {
			return userItems.FirstOrDefault (elem => elem.itemId == itemId);
		}

		/// <summary>
		/// A missing item reads as 0 rather than null, so callers can compare counts directly.
		/// </summary>
		public int GetCountByItemId(int itemId) {
			UserItem userItem = userItems.FirstOrDefault (elem => elem.itemId == itemId);
			if (userItem != null) {
				return userItem.num;
			}
			return 0;
		}

		/// <summary>
		/// Returns the itemId of the first owned item of that type with a positive count, in
		/// userItems order, or −1 when none is found. Each item's master record must exist, because
		/// its type is read without a null check.
		/// </summary>
		public int checkHaveItem(Item.Type type) {
			foreach (var item in userItems) {
				if (Singleton<MasterData>.instance.GetItemById(item.itemId).type == type && item.num > 0) {
					return item.itemId;
				}
			}
			return -1;
		}

		/// <summary>
		/// Items without a master record are dropped before the type filter, so only items with
		/// known master data are returned.
		/// </summary>
		public List<UserItem> GetItemByType(Item.Type type) {
			List<UserItem> ret = new List<UserItem> ();
			foreach (UserItem item in userItems) {
				if (item.masterItem != null) {
					ret.Add (item);
				}
			}
			ret = ret.Where (elem => elem.masterItem.type == type)
				.ToList ();
			return ret;
		}

		//　Max値チェック仕様
		public void checkMaxStamina() {
			if (stamina >= maxStamina) {
				stamina = maxStamina;
			}
		}

		public UserCardCollection GetUserCardCollectionsByCardId(int cardId) {
			return userCardCollections.FirstOrDefault (elem => elem.cardId == cardId);
		}

		public void SetE(int deckId, int number) {
			
		}

		public void SetExpeditionById(int deckId, int number, int cardId) {
			
		}

		public void ExpeditionClear()
		{
			
		}
			

        /// <summary>
        /// Uses a separate save file for each server environment, so data saved against one server
        /// is never loaded against another. The flags are checked in order, and the first true flag
        /// decides the name; if none is set, the master file is used.
        /// </summary>
        private string GetFileName() {
			if (SingletonMonoBehaviour<APIManager>.instance.isPlannerURL)
				return "SaveUserData_Planner";
			else if (SingletonMonoBehaviour<APIManager>.instance.isClientURL)
				return "SaveUserData_Client";
			else if (SingletonMonoBehaviour<APIManager>.instance.isDevelopURL)
				return "SaveUserData_Develop";
			else if (SingletonMonoBehaviour<APIManager>.instance.isStagingURL)
				return "SaveUserData_Staging";
			else
				return "SaveUserData_Master";
		}


		/// <summary>
		/// FileMode.Create truncates any existing file. BinaryWriter.Write(string) writes a
		/// length-prefixed string, which BinaryReader.ReadString in LoadUserData expects, so both
		/// sides must keep this format.
		/// </summary>
		public void SaveUserData () {
			string json = JsonMapper.ToJson (userInfoData);
			string path = GetFilePath();
			var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			var writer = new BinaryWriter(fs);
			writer.Write(json);
			writer.Close();
		}

		/// <summary>
		/// Returns null only when opening the file throws, for example when no save exists yet. If
		/// the open succeeds but reading or parsing throws, the exception is logged and the empty
		/// UserInfoData created after opening is returned.
		/// </summary>
		public UserInfoData LoadUserData() {
			UserInfoData ret = null;
			string path = GetFilePath();
			try{
				var fileStream  = new FileStream(path, FileMode.Open, FileAccess.Read);
				var reader = new BinaryReader(fileStream);
				ret = new UserInfoData ();
				if (reader != null) {
					var json = reader.ReadString();
					ret = JsonMapper.ToObject<UserInfoData> (json);
					reader.Close ();
				}
			}catch(System.Exception ex){
				Debug.LogError("Exception:" + ex.ToString());
			}

			return ret;
		}

		private string GetFilePath(){
			return Application.persistentDataPath + "/" + GetFileName();
		}

		/// <summary>
		/// Replaces userInfoData with the bundled resource "UserData/UserInfoData" and refreshes
		/// both headers. Nothing is written to disk here.
		/// </summary>
		public void defaultUserData() {
			TextAsset contentsText = Resources.Load ("UserData/UserInfoData") as TextAsset;
			userInfoData = JsonMapper.ToObject<UserInfoData> (contentsText.text);
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu ().refreshHeader ();
			SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderHome ().refreshHeader ();
		}

		/// <summary>
		/// Returns the partner level for the pair in either order, or 1 when the pair has no
		/// record. Ids at or above Define.CHARACTER_ID_BASE are shifted down by CHARACTER_ID_BASE −
		/// 2; if the base were 100, id 105 would become 7.
		/// </summary>
		public int GetUserPartnerValue(int _characterId1, int _characterId2) {
			if (_characterId1 >= Define.CHARACTER_ID_BASE) {
				_characterId1 -= (Define.CHARACTER_ID_BASE - 2);
			}
			if (_characterId2 >= Define.CHARACTER_ID_BASE) {
				_characterId2 -= (Define.CHARACTER_ID_BASE - 2);
			}
			UserPartner userPartner = GetUserPartner (_characterId1, _characterId2);
			if (userPartner != null) {
				return userPartner.lv;
			}
			return 1;
		}



		/// <summary>
		/// The pair is stored once, so it is searched as (id1, id2) first and then swapped; the
		/// lookup works whichever order the caller passes.
		/// </summary>
		public UserPartner GetUserPartner(int _characterId1, int _characterId2) {
			if (_characterId1 >= Define.CHARACTER_ID_BASE) {
				_characterId1 -= (Define.CHARACTER_ID_BASE - 2);
			}
			if (_characterId2 >= Define.CHARACTER_ID_BASE) {
				_characterId2 -= (Define.CHARACTER_ID_BASE - 2);
			}
			UserPartner userPartner = userPatners.FirstOrDefault (elem => elem.characterId1 == _characterId1
				&& elem.characterId2 == _characterId2);
			if (userPartner != null) {
				return userPartner;
			}
			userPartner = userPatners.FirstOrDefault (elem => elem.characterId2 == _characterId1
				&& elem.characterId1 == _characterId2);
			if (userPartner != null) {
				return userPartner;
			}
			return null;
		}

		/// <summary>
		/// Area types other than these four give null, and callers then dereference the result, so
		/// only these types may be passed. The matching tree must be assigned first.
		/// </summary>
		private JsonNode GetJsonNodeUserStageListByType(AreaType type){
			switch (type)
			{
			case AreaType.NORMAL:
				return jsonNodeUserStageListNormal;
			case AreaType.EVENT:
				return jsonNodeUserStageListEvent;
			case AreaType.EVENT_GACHA:
				return jsonNodeUserStageListEventGacha;
			case AreaType.TIME:
				return jsonNodeUserStageListTime;
			}
			return null;
		}

		public bool IsAreaView(int areaId, AreaType type){
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			if (jsonNodeUserStageList.ContainsKey(areaId.ToString())) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// For normal areas, any block of the area not yet visible makes the whole result false at
		/// once. Otherwise the area counts as new when any stage entry in any of its blocks has a
		/// false status. Event, event-gacha and time areas index every master block directly, so
		/// their blocks must all be present.
		/// </summary>
		public bool IsAreaNew(int areaId, AreaType type){
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			JsonNode jsonNodeNodes = null;
			List<BattleBlock> battleBlocks = Singleton<MasterData>.instance.GetBattleBlocksByAreaId (areaId);
			foreach (BattleBlock battleBlock in battleBlocks)
			{
				switch (type)
				{
				case AreaType.NORMAL:
					if (!IsBlockView (areaId, battleBlock.id, AreaType.NORMAL)) {
						return false;
					}
					 jsonNodeNodes = jsonNodeUserStageList [areaId.ToString ()] [battleBlock.id.ToString ()];
					break;
				case AreaType.EVENT:
				case AreaType.EVENT_GACHA:
				case AreaType.TIME:
					jsonNodeNodes = jsonNodeUserStageList [areaId.ToString ()] [battleBlock.id.ToString ()];
					break;
				}

				foreach (JsonNode jsonNode in jsonNodeNodes) {
					UserStageList userStageList = new UserStageList (jsonNode);
					if (!userStageList.status) {
						return true;
					}
				}
			}
			return false;
		}

		public bool IsBlockView(int areaId, int blockId, AreaType type) {
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			if (jsonNodeUserStageList.ContainsKey (areaId.ToString ()) 
				&& jsonNodeUserStageList[areaId.ToString()].ContainsKey(blockId.ToString())) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Normal areas also require the block key to exist. Other types index the block directly,
		/// so a missing block there is not turned into false.
		/// </summary>
		public bool IsStageView(int areaId, int blockId, int stageId, AreaType type) {
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			if (!jsonNodeUserStageList.ContainsKey (areaId.ToString ())) {
				return false;
			}
			if (type == AreaType.NORMAL) {
				if (!jsonNodeUserStageList [areaId.ToString ()].ContainsKey (blockId.ToString ())) {
					return false;
				}
			}
			JsonNode jsonNodeNodes = jsonNodeUserStageList [areaId.ToString ()] [blockId.ToString ()];
			List<UserStageList> userStageLists = new List<UserStageList> ();
			foreach (JsonNode jsonNode in jsonNodeNodes) {
				UserStageList userStageList = new UserStageList (jsonNode);
				userStageLists.Add (userStageList);
			}
			if (userStageLists.Any (elem => elem.stageId == stageId)) {
				return true;
			}
			return false;
		}



		/// <summary>
		/// IsStageView runs first, so the area, block and stage are already known to exist when the
		/// entries are rebuilt and searched.
		/// </summary>
		public UserStageList GetUserStageListByStageId(int areaId, int blockId, int stageId, AreaType type) {
			if (!IsStageView (areaId, blockId, stageId, type)) {
				return null;
			}
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			JsonNode jsonNodeNodes = jsonNodeUserStageList [areaId.ToString ()] [blockId.ToString ()];
			List<UserStageList> userStageLists = new List<UserStageList> ();
			foreach (JsonNode jsonNode in jsonNodeNodes) {
				UserStageList userStageList = new UserStageList (jsonNode);
				userStageLists.Add (userStageList);
			}
			return userStageLists.FirstOrDefault (elem => elem.stageId == stageId);
		}

		/// <summary>
		/// Earned trophies are those with status above 0; available trophies are those the master
		/// stage defines with a type above −1. The ratio is truncated to a whole percent: 4 earned
		/// of 6 gives 66. With nothing earned it returns 0 without dividing.
		/// </summary>
		public int GetTrophyPercentByBlockId(int areaId, int blockId, AreaType type) {
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			int getTrophyCount = 0;
			int allGetTrophyCount = 0;
			if (jsonNodeUserStageList.ContainsKey (areaId.ToString ())
				&& jsonNodeUserStageList[areaId.ToString()].ContainsKey(blockId.ToString())) {
				foreach (JsonNode jsonNode in jsonNodeUserStageList[areaId.ToString()] [blockId.ToString ()]) {
					UserStageList userStageList = new UserStageList (jsonNode);
					getTrophyCount += userStageList.trophy1_status > 0 ? 1 : 0;
					getTrophyCount += userStageList.trophy2_status > 0 ? 1 : 0;
					getTrophyCount += userStageList.trophy3_status > 0 ? 1 : 0;
				}
			}
			List<BattleStage> battleStages = Singleton<MasterData>.instance.GetBattleStagesByBlockId (blockId);
			foreach (BattleStage battleStage in battleStages) {
				allGetTrophyCount += battleStage.trophyType1 > -1 ? 1 : 0;
				allGetTrophyCount += battleStage.trophyType2 > -1 ? 1 : 0;
				allGetTrophyCount += battleStage.trophyType3 > -1 ? 1 : 0;
			}
			int ret = 0;
			if (getTrophyCount > 0) {
				ret = (int)(((float)getTrophyCount / (float)allGetTrophyCount) * 100);
			}
			return ret;
		}

		/// <summary>
		/// The block counts as new when any of its stage entries has a false status; a missing area
		/// or block is not new.
		/// </summary>
		public bool IsBlockNew(int areaId, int blockId, AreaType type) {
			JsonNode jsonNodeUserStageList = null;
			jsonNodeUserStageList =  GetJsonNodeUserStageListByType(type);
			if (jsonNodeUserStageList.ContainsKey (areaId.ToString ()) 
				&& jsonNodeUserStageList[areaId.ToString()].ContainsKey(blockId.ToString())) {
				foreach (JsonNode jsonNode in jsonNodeUserStageList[areaId.ToString()] [blockId.ToString ()]) {
					UserStageList userStageList = new UserStageList (jsonNode);
					if (!userStageList.status) {
						return true;
					}
				}
			}
			return false;
		}

		public bool IsCharacterRelease(int characterId) {
			return releaseCharacter.Contains (characterId);
		}

		/// <summary>
		/// age_type 1 to 3 selects that group's spending limit from config, and any other value
		/// refuses payment. A limit of −1 means no cap. Otherwise the new price plus total_price
		/// must not exceed the limit; with a limit of 5000 and 4000 spent, 1000 passes and 1001
		/// fails.
		/// </summary>
		public bool CanPayment(int price)
		{
			int age_type_max = 0;
			switch (age_type)
			{
			case 1:
				age_type_max = Singleton<MasterData>.instance.GetConfigByTypeInt (Config.TYPE.AGE_TYPE_1_MAX_AMOUNT);
				break;
			case 2:
				age_type_max = Singleton<MasterData>.instance.GetConfigByTypeInt (Config.TYPE.AGE_TYPE_2_MAX_AMOUNT);
				break;
			case 3:
				age_type_max = Singleton<MasterData>.instance.GetConfigByTypeInt (Config.TYPE.AGE_TYPE_3_MAX_AMOUNT);
				break;
			default:
				return false;
			}
			if (age_type_max == -1)
			{
				return true;
			}
			if (total_price + price <= age_type_max)
			{
				return true;
			}
			return false;
		}

		public bool IsViewInduction()
		{
			return false;
		}

		// パワーの合計値計算
		public int GetTotalPower() {
			int ret = 0;
			foreach (UserCard item in Singleton<UserData>.instance.userCards) {
				ret += (item.GetHp () + item.GetAtk () + item.GetDef ());
			}
			return ret;
		}

		// 特効の合計値計算
		public int GetTotalTokkou(int raid_area_id) {
			int ret = 0;
			foreach (UserCard item in Singleton<UserData>.instance.userCards) {
				BL.MD.Card def_card = Singleton<MasterData>.instance.GetCardById (item.cardId);
                if (def_card.tokkou_event_id == raid_area_id) {
					ret += def_card.tokkou_percent + (GetTokkouRisingValue () * item.rebirthCount);
                } else if (def_card.tokkou_event_id2 == raid_area_id){
					ret += def_card.tokkou_percent2 + (GetTokkouRisingValue () * item.rebirthCount);
				}
			}
			return ret;
		}

		/// <summary>
		/// Scales total power by the tokkou sum read as a percentage, so 10000 power with 30 gives
		/// 3000. With no matching cards the result is 0.
		/// </summary>
		public int GetTotalPowerByAreaId(int areaId) {
			float power = GetTotalPower ();
            float tokusei = GetTotalTokkou(areaId);
			power *= tokusei / 100;
			return (int)power;
		}

		/// <summary>
		/// Reads the rise from config on every call instead of the tokko_rising_value field.
		/// </summary>
		public int GetTokkouRisingValue() {
			return Singleton<MasterData>.instance.GetConfigByTypeInt (Config.TYPE.SUBJUGATION_REBIRTH_BONUS);
		}

        // 選択しているステージIDをキーにエリアIDをとってくる
		public int GetRaidAreaID() {
			BattleStage battleStage = Singleton<MasterData>.instance.GetBattleStageById (selectStageId);
			if (battleStage == null) {
				return -1;
			}
			return battleStage.areaId;
		}

	}
}
