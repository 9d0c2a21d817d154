/*
 * Keeps shared client data in one singleton: news, missions, how-to-play entries, debug scenarios,
 * login bonus boards, gacha results, payment state and localized text. The collections start
 * empty, so callers can add to them at once. localize, gachaticket, checkCashCharge and
 * serialCodeItems start null. Each lookup method scans one list in order and returns the first
 * match, or the element type's default when nothing matches. The localize lookups throw
 * NullReferenceException until localize is assigned.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using BL.MD;

namespace BL
{
	public class OtherData : Singleton<OtherData> {
//データ関連の管理
		public Localize localize;

		public List<OtherNews> otherNews = new List<OtherNews>();

		public List<Mission> Missions = new List<Mission>();

		public List<HowToPlay> howtoplays = new List<HowToPlay>();

		public List<DebugScenario> debugScenarios = new List<DebugScenario>();

		public LoginBonusBoard LoginNormal = new LoginBonusBoard();
		public LoginBonusBoard LoginEvent = new LoginBonusBoard();

		public UserItem gachaticket;


		public enum LocalizeCountry{
			JP,
			EN,
			CS,
			CT,
		}
		public enum LocalizeType {
			BATTLE_AREA,
			BATTLE_BLOCK,
			BATTLE_STAGE,
			BATTLE_TROPHY,
			CHARACTER,
			CARD,
			SKILL,
			LEADERSKILL,
			ITEM,
			EXPEDITION,
			STORY_SCENARIO,
			SIDE_SCENARIO,
			EVENT_SCENARIO,
			CARD_SCENARIO,
		}

		public List<List<GachaTest>> listgacha = new List<List<GachaTest>>();
		public List<MD.GachaResult> gacharesults = new List<MD.GachaResult>();
		public List<MD.GachaResult> gacharebirth = new List<MD.GachaResult>();
		public List<MD.GachaResult> gachalimitbreak = new List<MD.GachaResult>();
		public List<int> gachastock = new List<int>();
		public List<MD.GachaResult> gachanewcards = new List<MD.GachaResult>();
		public List<LimitBreakItemData> limitbreakitem = new List<LimitBreakItemData>();
		public List<MaxRebirthData> maxribirth = new List<MaxRebirthData>();
		public List<LimitBreakItemCard> limitBreakItemCard = new List<LimitBreakItemCard>();
		public List<GachaLineup> lineups = new List<GachaLineup>();
		public List<ExchangeLineup> exchangelineup = new List<ExchangeLineup>();
		public List<GetPoolCard> poolcards = new List<GetPoolCard>();

		//支払い系
		public PayMoney paymentmoney;
		public CheckCashCharge checkCashCharge;
		//コードくれ系
		public List<Reward> serialCodeItems;
		
		public bool isResultend = false;
		public bool isTokkouView = false;

		public OtherData() {
		}

		/// <summary>
		/// Replaces debugScenarios with the list mapped from the OtherData/DebugScenario text asset
		/// under Resources. If that asset is absent, the as-cast yields null and reading json.text
		/// throws.
		/// </summary>
		public void setDummyData()
		{
			TextAsset json = Resources.Load("OtherData/DebugScenario") as TextAsset;
			debugScenarios = JsonMapper.ToObject<List<DebugScenario> >(json.text);
		}

		/// <summary>
		/// Scans howtoplays in order, so when ids are duplicated the earliest entry wins.
		/// </summary>
		public HowToPlay GetHowToPlayById(int id)
		{
			return howtoplays.FirstOrDefault (delegate(HowToPlay elem) {
				return elem.id == id;
			});
		}

		/// <summary>
		/// Returns a new list of every scenario with the given type, empty when none match;
		/// changing that list leaves debugScenarios unchanged.
		/// </summary>
		public List<DebugScenario> GetDebugScenarioByType(int type)
		{
			List<DebugScenario> debugScenario = debugScenarios.Where (delegate(DebugScenario elem) {
				return elem.type == type;
			}).ToList ();
			return debugScenario;
		}

		/// <summary>
		/// This and the following localize lookups differ only in the list they scan; each returns
		/// the first element whose id equals the argument.
		/// </summary>
		public Localize.L_BattleArea GetLocalizeBattleAreaById(int id)
		{
			return localize.l_BattleArea.FirstOrDefault (delegate(Localize.L_BattleArea elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_BattleBlock GetLocalizeBattleBlockById(int id)
		{
			return localize.l_BattleBlock.FirstOrDefault (delegate(Localize.L_BattleBlock elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_BattleStage GetLocalizeBattleStageById(int id)
		{
			return localize.l_BattleStage.FirstOrDefault (delegate(Localize.L_BattleStage elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_BattleTrophy GetLocalizeBattleTrophyById(int id)
		{
			return localize.l_BattleTrophy.FirstOrDefault (delegate(Localize.L_BattleTrophy elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_Character GetLocalizeCharacterById(int id)
		{
			return localize.l_Character.FirstOrDefault (delegate(Localize.L_Character elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_Card GetLocalizeCardById(int id)
		{
			return localize.l_Card.FirstOrDefault (delegate(Localize.L_Card elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_Skill GetLocalizeSkillById(int id)
		{
			return localize.l_Skill.FirstOrDefault (delegate(Localize.L_Skill elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_LeaderSkill GetLocalizeLeaderSkillById(int id)
		{
			return localize.l_LeaderSkill.FirstOrDefault (delegate(Localize.L_LeaderSkill elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_Item GetLocalizeItemById(int id)
		{
			return localize.l_Item.FirstOrDefault (delegate(Localize.L_Item elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_ExpeditionArea GetLocalizeExpeditionAreaById(int id)
		{
			return localize.l_ExpeditionArea.FirstOrDefault (delegate(Localize.L_ExpeditionArea elem) {
				return elem.id == id;
			});
		}
		
		public Localize.L_ExpeditionStage GetLocalizeExpeditionStageById(int id)
		{
			return localize.l_ExpeditionStage.FirstOrDefault (
				delegate(Localize.L_ExpeditionStage elem) {
					return elem.id == id; }
			);
		}
		
		/// <summary>
		/// The scenario lookups match on m_scenario_scenario_id instead of id, so the argument must
		/// be a scenario id.
		/// </summary>
		public Localize.L_StoryScenario GetLocalizeStoryScenarioById(int id)
		{
			return localize.l_StoryScenario.FirstOrDefault (delegate(Localize.L_StoryScenario elem) {
				return elem.m_scenario_scenario_id == id;
			});
		}
		
		public Localize.L_SubScenario GetLocalizeSubScenarioById(int id)
		{
			return localize.l_SubScenario.FirstOrDefault (
				delegate(Localize.L_SubScenario elem) {
					return elem.m_scenario_scenario_id == id; }
			);
		}
		
		public Localize.L_BattleScenario GetLocalizeBattleScenarioById(int id)
		{
			return localize.l_BattleScenario.FirstOrDefault (
				delegate(Localize.L_BattleScenario elem) {
					return elem.m_scenario_scenario_id == id; }
			);
		}
		
		public Localize.L_CardScenario GetLocalizeCardScenarioById(int id)
		{
			return localize.l_CardScenario.FirstOrDefault (delegate(Localize.L_CardScenario elem) {
				return elem.m_scenario_scenario_id == id;
			});
		}
		
		public Localize.L_EventScenario GetLocalizeEventScenarioById(int id)
		{
			return localize.l_EventScenario.FirstOrDefault (delegate(Localize.L_EventScenario elem) {
				return elem.m_scenario_scenario_id == id;
			});
		}


	}

}//BL
