/*
 * Holds the game's master data tables as public list fields on a singleton and answers lookups
 * against them. Only the battle talk table (through Start and LoadData) and the manga table
 * (through LoadManga) are loaded from JSON text assets here; every other table is a public field
 * that lookups read as is. Most single lookups are linear FirstOrDefault scans that return null
 * when nothing matches, and list lookups return a new filtered list that is empty on no match.
 * Level and experience helpers walk cumulative tables in row order, and schedule helpers compare
 * start and end times with ServerTime.Now to decide which event areas are open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using static BL.Utility;

namespace BL
{
	public class MasterData : Singleton<MasterData>
	{
		void Start()
		{
			// Only the battle talk table is loaded at start; the manga table stays an empty list
			// until LoadManga is called.
			LoadData ();
		}

		public void LoadData ()
		{
			// The asset must exist under a Resources folder at this path, since a failed load
			// leaves file null and file.text throws.
			TextAsset file = (TextAsset)Resources.Load ("MasterData/MasterBattleTalk");
			// LitJson maps the JSON array onto a new list that replaces the whole battleTalk
			// table.
			battleTalk = JsonMapper.ToObject<List<MD.BattleTalk> > (file.text);
		}

		public void LoadManga ()
		{
			TextAsset file = (TextAsset)Resources.Load ("MasterData/MangaMaster");
			// Replaces the empty list that Mangas starts with, so GetMangaById returns null rather
			// than throwing before this runs.
			Mangas = JsonMapper.ToObject<List<MD.Manga>> (file.text);
		}

		public int GetTreeMaxByTreeId (int id)
		{
			// A tree id with no row yields 1, so callers always get a positive maximum.
			MD.TreeMax treeMax = this.treeMax.FirstOrDefault(elem => elem.tree_id == id);
			if (treeMax != null) {
				return this.treeMax.FirstOrDefault (elem => elem.tree_id == id).max;
			} else {
				return 1;
			}
		}

		public MD.Card GetCardById (int id)
		{
			return cards.FirstOrDefault (elem => elem.id == id);
		}

		public EVOLUTION GetEvolutionById (int id)
		{
			// The card must exist, because card.treeId is read without a null check.
			MD.Card card = cards.FirstOrDefault (elem => elem.id == id);
			// Both evolution trees of a branch map to the same result, and any tree id not listed
			// falls through to NORMAL.
			switch (card.treeId) {
			case (int)TREE_ID.FRIEND:
				return EVOLUTION.FRIEND;
			case (int)TREE_ID.EVOLUTION1_SEME:
			case (int)TREE_ID.EVOLUTION2_SEME:
				return EVOLUTION.SEME;
			case (int)TREE_ID.EVOLUTION1_UKE:
			case (int)TREE_ID.EVOLUTION2_UKE:
				return EVOLUTION.UKE;
			default:
				break;
			}
			return EVOLUTION.NORMAL;
		}

		public MD.Character GetCharacterById (int id)
		{
			return characters.FirstOrDefault(elem => elem.id == id);
		}

		public MD.Character GetCharacterByResourceId (int resourceId)
		{
			return characters.FirstOrDefault(elem => elem.resourceId == resourceId);
		}

		public MD.Character GetCharacterBySort (int sort)
		{
			return characters.FirstOrDefault(elem => elem.sort == sort);
		}

		public MD.Item GetItemById (int id)
		{
			return items.FirstOrDefault(elem => elem.id == id);
		}

		public List<MD.Item> GetItemsByType (MD.Item.Type type)
		{
			List<MD.Item> list = items.Where(elem => elem.type == type).ToList();
			return list;
		}

		public MD.Rarity GetRarityById (int id)
		{
			return rarities.FirstOrDefault(elem => elem.id == id);
		}

		public MD.LeaderSkill GetLeaderSkillById (int id)
		{
			return leaderSkills.FirstOrDefault(elem => elem.id == id);
		}

		public MD.Recipe GetRecipeById (int id)
		{
			return recipes.FirstOrDefault(elem => elem.id == id);
		}

		public MD.Skill GetSkillById (int id)
		{
			return skills.FirstOrDefault(elem => elem.id == id);
		}

		public MD.BattleArea GetMainAreaById (int id)
		{
			return battleArea.FirstOrDefault(elem => elem.id == id);
		}

		public MD.BattleSchedule GetBattleScheduleById (int id)
		{
			return battleSchedule.FirstOrDefault(elem => elem.id == id);
		}
		public MD.Manga GetMangaById (int id)
		{
			return Mangas.FirstOrDefault(elem => elem.id == id);
		}
		public MD.StoryScenario GetStoryScenarioById (int id)
		{
			return storyScenarios.FirstOrDefault(elem => elem.id == id);
		}

		public MD.StoryScenario GetSubScenarioById (int id)
		{
			return subScenarios.FirstOrDefault(elem => elem.id == id);
		}

		public MD.StoryScenario GetBattleScenarioById (int id)
		{
			return battleScenarios.FirstOrDefault(elem => elem.id == id);
		}

		public MD.StoryScenario GetEventScenarioById (int id)
		{
			return eventScenarios.FirstOrDefault(elem => elem.id == id);
		}

		public MD.StoryScenario GetCardScenarioById (int id)
		{
			return cardScenarios.FirstOrDefault(elem => elem.id == id);
		}

		public MD.StoryScenario GetAllScenarioByScenarioId (int scenarioId)
		{
			MD.StoryScenario scenario = storyScenarios.FirstOrDefault(elem => elem.scenario_id == scenarioId);
			if (scenario != null)
				return scenario;
			scenario = subScenarios.FirstOrDefault(elem => elem.scenario_id == scenarioId);
			if (scenario != null)
				return scenario;
			scenario = battleScenarios.FirstOrDefault(elem => elem.scenario_id == scenarioId);
			if (scenario != null)
				return scenario;
			scenario = eventScenarios.FirstOrDefault(elem => elem.scenario_id == scenarioId);
			if (scenario != null)
				return scenario;
			scenario = cardScenarios.FirstOrDefault(elem => elem.scenario_id == scenarioId);
			if (scenario != null)
				return scenario;
			return null;
		}

		public bool AllScenarioByScenarioId (int scenarioId)
		{
			MD.StoryScenario scenario = storyScenarios.FirstOrDefault(elem => elem.id == scenarioId);
			if (scenario != null)
				return true;
			scenario = subScenarios.FirstOrDefault(elem => elem.id == scenarioId);
			if (scenario != null)
				return true;
			scenario = battleScenarios.FirstOrDefault (elem => elem.id == scenarioId);
			if (scenario != null)
				return true;
			scenario = eventScenarios.FirstOrDefault(elem => elem.id == scenarioId);
			if (scenario != null)
				return true;
			scenario = cardScenarios.FirstOrDefault(elem => elem.id == scenarioId);
			if (scenario != null)
				return true;
			return false;
		}

		public MD.Event GetEventById (int id)
		{
			return events.FirstOrDefault(elem => elem.id == id);
		}

		public MD.BattleArea GetBattleAreaById (int id)
		{
			return battleArea.FirstOrDefault (elem => elem.id == id);			
		}

		public MD.BattleBlock GetBattleBlockById (int id)
		{
			return battleBlock.FirstOrDefault (elem => elem.id == id);			
		}

		public MD.BattleStage GetBattleStageById (int id)
		{
			return battleStage.FirstOrDefault (elem => elem.id == id);			
		}

		public MD.TrophyReward GetTrophyRewardId (int id)
		{
			return trophyreward.FirstOrDefault(elem => elem.id == id);			
		}

		public List<MD.BattleBlock> GetBattleBlocksByAreaId (int areaId)
		{
			List<MD.BattleBlock> list = battleBlock.Where(elem => elem.areaId == areaId).ToList();
			return list;
		}

		public List<MD.BattleStage> GetBattleStagesByBlockId (int blockId)
		{
			List<MD.BattleStage> list = battleStage.Where(elem => elem.blockId == blockId).ToList();
			return list;
		}

		public List<MD.Card> GetCardsByCharaTypeId (int charaTypeId)
		{
			// Matches on the card's characterId; FindAll returns a new list, empty when no card
			// matches.
			return cards.FindAll (delegate(MD.Card elem) {
				return elem.characterId == charaTypeId;
			});
		}

		public MD.BattleSubjugationReward GetSubjugationRewardsByMyRank (int rank)
		{
			// Exact ranking row first; when none matches, falls back to the row whose ranking
			// NearestOrLess picks from the ranking column.
			MD.BattleSubjugationReward list = battleSubjugationReward.FirstOrDefault(elem => elem.ranking == (int)rank);
			if (list == null) {
				Func<MD.BattleSubjugationReward,int> idFunc = (sr)=> sr.ranking;
				int lowRank = battleSubjugationReward.NearestOrLess(rank, idFunc);
				list = battleSubjugationReward.FirstOrDefault(elem => elem.ranking == (int)lowRank);
			}
			return list;
		}

		public List<MD.BattleSubjugationReward> GetSubjugationRewardsByRanking (int rank)
		{
			List<MD.BattleSubjugationReward> list = new List<MD.BattleSubjugationReward>();
			// Where followed by ToList yields an empty list rather than null when no row has this
			// ranking.
			list = battleSubjugationReward.Where(elem => elem.ranking == (int)rank).ToList();
			if (list == null) {
				Func<MD.BattleSubjugationReward,int> idFunc = (sr)=> sr.ranking;
				int lowRank = battleSubjugationReward.NearestOrMore(rank, idFunc);
				list = battleSubjugationReward.Where(elem => elem.ranking == (int)lowRank).ToList();
			}
			return list;
		}

		public int GetNextRewardRankingByRanking ( int rank)
		{
			// Looks from the ranking just after the given one, so passing the current ranking
			// returns the next reward threshold picked by NearestOrMore.
			int target = rank + 1;
			Func<MD.BattleSubjugationReward,int> idFunc = (sr)=> sr.ranking;
			int nextRank = battleSubjugationReward.NearestOrMore(target, idFunc);
			return nextRank;
		}

		public int GetRankingMax ()
		{
			// The reward table must hold at least one row for MaxBy to return a row whose ranking
			// can be read.
			return battleSubjugationReward.MaxBy(sr => sr.ranking).ranking;
		}

		public int GetCardLevelByExp (int exp, int rarity, int rebirthCount)
		{
			// Rows for one rarity are walked in table order, so the code relies on them being
			// sorted by ascending level and cumulative exp.
			var elem = levelCards.Where(obj => obj.rarity == rarity).ToList();
			foreach (MD.LevelCard e in elem) {
				// Example with rows level 1 exp 0 lock 0, level 2 exp 100 lock 0, level 3 exp 250
				// lock 1: exp 300 with rebirth 0 passes levels 1 and 2, then at level 3 the count
				// drops to -1 and the result is 2.
				if (exp < e.exp) {
					return e.level - 1;
				} else {
					// Each row reached consumes its lockRevirth from the remaining rebirth count,
					// so a level needing more rebirths than the card has stops the climb below it.
					rebirthCount -= e.lockRevirth;
					if (rebirthCount < 0) {
						return e.level - 1;
					}
				}
			}
			// Passing every row returns the row count, which equals the top level when levels run
			// 1 to n.
			return elem.Count;
		}

		public int GetCardMaxLevelByRebirthCount (int rarity, int rebirthCount)
		{
			var elem = levelCards.Where(obj => obj.rarity == rarity).ToList();
			foreach (MD.LevelCard e in elem) {
				// Same rebirth bookkeeping as GetCardLevelByExp, but returns the row's own level:
				// with locks 0, 0, 1 and rebirth 0 the result is 3.
				rebirthCount -= e.lockRevirth;
				if (rebirthCount < 0) {
					return e.level;
				}
			}
			return elem.Count;
		}

		public int GetCardMaxLevel (int rarity)
		{
			var elem = levelCards.Where(obj => obj.rarity == rarity).ToList();
			// The maximum level is the number of rows for the rarity, not the largest level value.
			return elem.Count;
		}

		public MixCard GetMixCardByExp (int exp)
		{
			var mix = new MixCard ();

			// prev starts as a freshly constructed row whose exp serves as the lower bound until a
			// row is passed.
			var prev = new MD.LevelCard ();

			// Walks every level row regardless of rarity and stops at the first row whose
			// cumulative exp exceeds the given exp.
			foreach (var elem in levelCards) {
				if (exp < elem.exp) {
					mix.nextExp = elem.exp - exp;
					// Example with rows at exp 0, 100 and 250 and exp 130: prev is the 100 row,
					// nextExp is 120, percent is 30 divided by 150 which is 0.2, and endExp is
					// 150.
					mix.percent = (float)(exp - prev.exp) / (float)(elem.exp - prev.exp);
					mix.endExp = elem.exp - prev.exp;
					break;
				} else {
					prev = elem;
				}
			}

			// If exp reaches or exceeds every row, the loop never breaks and mix keeps its
			// constructed values.
			return mix;
		}

		/// <summary>
		/// Each of these area helpers filters one scenario table by areaId and returns a new list.
		/// </summary>
		public List<MD.StoryScenario> GetStoryScenariosByArea (int area)
		{
			var elem = storyScenarios.Where(obj => obj.areaId == area).ToList();
			return elem;
		}

		public List<MD.StoryScenario> GetSideStoryScenariosByArea (int area)
		{
			var elem = subScenarios.Where(obj => obj.areaId == area).ToList();
			return elem;
		}

		public List<MD.StoryScenario> GetBattleStoryScenariosByArea (int area)
		{
			var elem = battleScenarios.Where(obj => obj.areaId == area).ToList();
			return elem;
		}

		public List<MD.StoryScenario> GetEventScenariosByArea (int area)
		{
			var elem = eventScenarios.Where(obj => obj.areaId == area).ToList();
			return elem;
		}

		public bool GetEventScenarios ()
		{
			// Reports whether the event scenario table has any rows at all, with no filter.
			return eventScenarios.Count > 0;
		}

		public List<MD.StoryScenario> GetCardScenariosByCardId (int cardId)
		{
			// Matches the partner card id field of each scenario, while
			// GetCardScenariosByPartnerId matches the partner id field.
			var elem = cardScenarios.Where(obj => obj.m_partner_card_id == cardId).ToList();
			return elem;
		}

		public List<MD.StoryScenario> GetCardScenariosByPartnerId (int partner)
		{
			var elem = cardScenarios.Where(obj => obj.m_partner_id == partner).ToList();
			return elem;
		}

		public MD.ENEMY.EnemyDefine GetEnemyDefine (int id)
		{

			return enemyDefines.FirstOrDefault(elem => elem.id == id);
		}

		public MD.ExpeditionArea GetExpeditionAreaById (int areaId)
		{
			return expeditionAreas.FirstOrDefault(elem => elem.id == areaId);
		}

		public MD.ExpeditionStage GetExpeditionStageById (int stageId)
		{
			// Stages live inside their areas, so each area's stage list is searched in turn and
			// the first match wins.
			foreach (MD.ExpeditionArea elem in expeditionAreas) {
				MD.ExpeditionStage stage = elem.stage.FirstOrDefault(st => st.id == stageId);
				if (stage != null) {
					return stage;
				}
			}
			// A missing stage yields a new empty stage rather than null, so callers can read
			// fields without a null check.
			return new MD.ExpeditionStage ();
		}

		public MD.Memories GetMemoriesById (int id)
		{
			return memories.FirstOrDefault(obj => obj.id == id);
		}
		public List<string> GetNormalTalk (int _characterId1,int _characterId2, QuestBattleMain.TalkType type, int partner)
		{
			// Lines for the first speaker must be marked FIRST and those for the second speaker
			// AFTER, both of the given talk type.
			var list = battleTalkNormal.Where(elem => elem.characterId == _characterId1 && elem.type == type && elem.turn == MD.BattleTalkNormal.TURN.FIRST).ToList();

			var list2 = battleTalkNormal.Where(elem => elem.characterId == _characterId2 && elem.type == type && elem.turn == MD.BattleTalkNormal.TURN.AFTER).ToList();

			var ownList = new List<string>();
			foreach (MD.BattleTalkNormal n in list) {
				ownList.Add(n.text);
			}
			var oppList = new List<string>();
			foreach (MD.BattleTalkNormal n in list2) {
				oppList.Add(n.text);
			}
			var pairList = new List<List<string>>();

			// Every first line is paired with every second line; example: 2 own lines and 3
			// opponent lines give 6 pairs.
			foreach (string own in  ownList) {
				foreach (string opp in oppList) {
					pairList.Add(new List<string>(){own, opp});
				}
			}
			if (pairList.Count > 0) {
				// Random.Range with int bounds excludes the upper bound, so r falls in 0 to
				// pairList.Count minus 1.
				int r = UnityEngine.Random.Range(0, pairList.Count);
				return pairList[r];
			}
			// Null when either speaker has no matching lines, since then no pair can be formed.
			return null;
		}

		public List<string> GetChangeTalk (int _characterId1,int _characterId2,MD.BattleTalkChange.CHANGE_TYPE changeType1, MD.BattleTalkChange.CHANGE_TYPE changeType2)
		{
			// Both speakers need a row of the requested change type, because .text is read
			// straight off each FirstOrDefault result.
			return new List<string>(){ battleTalkChange.FirstOrDefault( elem => elem.characterId == _characterId1 && elem.type == changeType1).text, battleTalkChange.FirstOrDefault( elem => elem.characterId == _characterId2 && elem.type == changeType2).text };
		}
		
		/// <summary>
		/// ガーヤ台詞用.
		/// 変えが戦闘終了時の台詞を流す.
		/// </summary>
		/// <returns>The gaya talk by character identifier and type.</returns>
		/// <param name="characterId">Character identifier.</param>
		/// <param name="type">Type.</param>
		public string GetGayaTalkByCharacterIdAndType(int characterId, MD.BattleTalkChange.CHANGE_TYPE type)
		{
			List<MD.BattleTalk> list = new List<MD.BattleTalk>();
			// Picks from this character's GAYA rows at random; with none, the fixed error string
			// below is returned instead of null.
			list = battleTalk.Where(elem => elem.characterId == characterId && elem.type == MD.BattleTalk.TalkType.GAYA).ToList();
			if(list.Count > 0)
			{
				int r = UnityEngine.Random.Range(0, list.Count);
				return list[r].text;
			}
			return "Error:NoDeta";
		}

		/// <summary>
		/// 成歩ボイス用.
		/// ランダムで返す
		/// </summary>
		/// <returns>The player gaya talk.</returns>
		/// <param name="type">Type.</param>
		/// <param name="partner">Partner.</param>
		public string GetPlayerGaya( MD.BattleTalk.TalkType type ,int partner)
		{
			List<MD.BattleTalk> list = new List<MD.BattleTalk>();
			// Fixed to character id 1, and a row matches only when partner lies within its lower
			// and upper bounds, both inclusive.
			list = battleTalk.Where(elem => elem.characterId == 1 && elem.type == type && elem.lower <= partner && elem.upper >= partner ).ToList();
			if(list.Count > 0)
			{
				int r = UnityEngine.Random.Range(0, list.Count);
				return list[r].text;
			}
			return "Error:NoDeta";
		}

		/// <summary>
		/// Gets the battle talk.
		/// </summary>
		/// <returns>The battle talk.</returns>
		/// <param name="_charaId1">Character identifier.</param>
		/// <param name="_charaId2">Partner identifier.</param>
		/// <param name="type">Talk type.</param>
		/// <param name="partner">Partner.</param>
		/// <param name="isFirst">If the Talk is enemy and 1st Turn, this value is True. If not, this value is False. </param>
		public List<MD.BattleTalk> GetBattleTalk(int _charaId1, int _charaId2, MD.BattleTalk.TalkType type, int partner, bool isFirst)
		{
			var list = new List<MD.BattleTalk>();
			if(isFirst){
				// On the first turn, rows with partnerId 0 also match and act as lines for any
				// partner.
				list = battleTalk.Where(elem => elem.characterId == _charaId1 && (elem.partnerId == _charaId2 || elem.partnerId == 0) && elem.type == type && elem.lower <= partner && elem.upper >= partner).ToList();
			}else {
				// Other turns require the exact partner id, with the same inclusive lower and
				// upper range check on partner.
				list = battleTalk.Where(elem => elem.characterId == _charaId1 && elem.partnerId == _charaId2 && elem.type == type && elem.lower <= partner && elem.upper >= partner).ToList();
			}
			if (list.Count > 0) {
				return list;
			}
			// Returns null instead of an empty list when nothing matches, so callers must check
			// for null.
			return null;
		}

		public MD.BattleArea GetBattleAreaByAreaType (MD.AreaType areaType)
		{
			return battleArea.FirstOrDefault (elem => elem.areaType == areaType);
		}
		public List<MD.BattleArea> GetBattleAreaListByAreaType (MD.AreaType areaType)
		{
			List<BL.MD.BattleArea> areaList = battleArea.Where(elem => elem.areaType == areaType).ToList();
			return areaList;
		}
		public List<MD.BattleArea> GetBattleAreaListByAreaType (MD.AreaType areaType1, MD.AreaType areaType2)
		{
			// Returns areas of either type in table order, not grouped by type.
			List<BL.MD.BattleArea> areaList = battleArea.Where(elem => elem.areaType == areaType1 || elem.areaType == areaType2).ToList();
			return areaList;
		}
		public List<MD.BattleArea> GetBattleAreaListByArea3Type (MD.AreaType areaType1, MD.AreaType areaType2, MD.AreaType areaType3)
		{
			List<BL.MD.BattleArea> areaList = battleArea.Where(elem => elem.areaType == areaType1 || elem.areaType == areaType2 || elem.areaType == areaType3).ToList();
			return areaList;
		}
		/// <summary>
		/// バトルナビゲーションの情報を作る時に使われる
		/// </summary>
		/// <returns>The battle stage by area identifier.</returns>
		/// <param name="areaId">Area identifier.</param>
		public List<MD.BattleStage> GetBattleStageByAreaId (int areaId)
		{
			List<MD.BattleStage> battleStages = battleStage.Where(elem => elem.areaId == areaId).ToList();
			return battleStages;
		}

		public int GetBattleStageCountByBlockId (int blockId){
			// Counts matching stages without building a list.
			return battleStage.Count(elem => elem.blockId == blockId);
		}

		public MD.BattleStage GetBattleStageByNeedClearStage ( int need_clear_stage )
		{
			// Finds the stage unlocked by clearing the given stage; when no stage names it as its
			// requirement, falls back to the stage whose id is that number.
			MD.BattleStage result = battleStage.FirstOrDefault( elem => elem.need_clear_stage == need_clear_stage );
			if(result == null)
			{
				return GetBattleStageById( need_clear_stage );
			}
			return result;
		}

		public int GetRequirePlayerExpByLevel (int level)
		{
			// Levels at or above the configured MAX_RANK and non-positive levels need no exp and
			// return 0.
			if (level >= GetConfigByTypeInt (MD.Config.TYPE.MAX_RANK)) {
				return 0;
			}
			if (level <= 0) {
				return 0;
			}
			// The player exp table holds cumulative totals and must contain rows for level and
			// level plus 1; example: totals 100 and 250 give 150.
			int curLevelExp = playerExp.FirstOrDefault(elem => elem.level == level).exp;
			int nexLevelExp = playerExp.FirstOrDefault(elem => elem.level == level + 1).exp;
			int requireExp = nexLevelExp - curLevelExp;
			return requireExp;
		}

		public int GetPlayerExpByLevel (int level)
		{
			// Unlike GetRequirePlayerExpByLevel, the max rank itself still returns its cumulative
			// exp because the check is strictly greater.
			if (level > GetConfigByTypeInt (MD.Config.TYPE.MAX_RANK)) {
				return 0;
			}
			if (level <= 0) {
				return 0;
			}
			int curLevelExp = playerExp.FirstOrDefault(elem => elem.level == level).exp;
			return curLevelExp;
		}

		public int GetRequirePartnerExpByLevel (int level)
		{
			// Same rule as the player version, but bounded by Define.MAX_PARTNER_LEVEL instead of
			// a config value.
			if (level >= Define.MAX_PARTNER_LEVEL ) {
				return 0;
			}
			if (level <= 0) {
				return 0;
			}
			int curLevelExp = partnerExp.FirstOrDefault(elem => elem.level == level).exp;
			int nexLevelExp = partnerExp.FirstOrDefault(elem => elem.level == level + 1).exp;
			int requireExp = nexLevelExp - curLevelExp;
			return requireExp;
		}

		public int GetPartnerExpByLevel (int level)
		{
			if (level > Define.MAX_PARTNER_LEVEL) {
				return 0;
			}
			if (level <= 0) {
				return 0;
			}
			int curLevelExp = partnerExp.FirstOrDefault(elem => elem.level == level).exp;
			return curLevelExp;
		}

		public int GetPartnerLevelByExp (int exp)
		{
			// Rows must be in ascending level order; example with totals 0, 100, 250 for levels 1
			// to 3: exp 120 stops at level 3 and returns 2.
			foreach (MD.PartnerExp elem in partnerExp) {
				if (exp < elem.exp) {
					return elem.level - 1;
				}
			}
			// Exp at or above every row returns the row count, the top level when levels run 1 to
			// n.
			return partnerExp.Count;
		}

		public int GetCardExpByLevel (int level, int rarity)
		{
			// Max level is the row count for this rarity, as computed by GetCardMaxLevel.
			int maxLevel = GetCardMaxLevel (rarity);

			if (level > maxLevel) {
				return 0;
			}
			if (level <= 0) {
				return 0;
			}
			// Needs a row for this exact level and rarity, since .exp is read off the
			// FirstOrDefault result.
			int curLevelExp = levelCards.FirstOrDefault(elem => elem.level == level && elem.rarity == rarity).exp;
			return curLevelExp;
		}
		/// <summary>
		/// コンフィグデータを型名から取り出す.
		/// </summary>
		/// <returns>The config by type name.</returns>
		/// <param name="type">Config type.</param>
		public string GetConfigByType(MD.Config.TYPE type)
		{
			// Config rows are keyed by the enum member's name, so renaming a TYPE member breaks
			// the lookup for its row.
			string strType = Enum.GetName(typeof(MD.Config.TYPE), type);
			MD.Config get = configs.FirstOrDefault(elem => elem.key == strType);
			if(get == null)
			{
				return string.Empty;
			}
			return get.value;
		}
		public int GetConfigByTypeInt(MD.Config.TYPE type)
		{
			string strType = Enum.GetName(typeof(MD.Config.TYPE), type);
			MD.Config get = configs.FirstOrDefault(elem => elem.key == strType);
			if(get == null)
			{
				return 0;
			}
			// A missing key returns 0, but a present value that is not an integer makes int.Parse
			// throw.
			return int.Parse(get.value);
		}
		public float GetConfigByTypeFloat(MD.Config.TYPE type)
		{
			string strType = Enum.GetName(typeof(MD.Config.TYPE), type);
			MD.Config get = configs.FirstOrDefault(elem => elem.key == strType);
			if(get == null)
			{
				return 0;
			}
			// float.Parse reads the value with the current culture's number format and throws on
			// text it cannot parse.
			return float.Parse(get.value);
		}

		/// <summary>
		/// アイテムIDからドロップテーブルを引く.
		/// </summary>
		/// <returns>The drop item by item name.</returns>
		/// <param name="itemId">Item identifier.</param>
		public List<MD.DropItem> GetDropItemListByItemId(int itemId)
		{
			List<MD.DropItem> dropItems = new List<MD.DropItem>();
			// Returns every drop row for the item, empty when the item drops nowhere.
			dropItems = this.dropItems.Where(elem => elem.m_item_id == itemId).ToList();
			return dropItems;
		}

		/// <summary>
		/// ステージIDからドロップテーブルを引く.
		/// </summary>
		/// <returns>The drop item list by stage identifier.</returns>
		/// <param name="stageId">Stage identifier.</param>
		public List<MD.DropItem> GetDropItemListByStageId(int stageId)
		{
			List<MD.DropItem> dropItems = new List<MD.DropItem>();
			dropItems = this.dropItems.Where(elem => elem.m_battle_stage_id == stageId).ToList();
			return dropItems;
		}
		/// <summary>
		/// イベントIDを取得する.(デバッグ用)
		/// </summary>
		/// <returns>The event identifier.</returns>
		public MD.BattleArea GetEventAreaId(MD.AreaType areaType)
		{
			// A schedule is live when startTime is at or before now and endTime is strictly after
			// now; only the first live schedule of the type is used.
			MD.BattleSchedule schedule = battleSchedule.FirstOrDefault(elem => elem.areaType == areaType && elem.startTime <= ServerTime.Now && elem.endTime > ServerTime.Now);
			if(schedule == null)
			{
				return null;
			}
			MD.BattleArea area = Singleton<MasterData>.instance.GetBattleAreaById(schedule.m_battle_area_id);
			return area;
		}

		public MD.BattleArea GetRaidAreaId(MD.AreaType areaType)
		{
			// Unlike GetEventAreaId, no time window is checked, so the first schedule of the type
			// is used even if it is not running.
			MD.BattleSchedule schedule = battleSchedule.FirstOrDefault(elem => elem.areaType == areaType);
			if(schedule == null)
			{
				return null;
			}
			MD.BattleArea area = Singleton<MasterData>.instance.GetBattleAreaById(schedule.m_battle_area_id);
			return area;
		}

		public List<MD.BattleArea> GetAllEventArea()
		{
			List<MD.BattleSchedule> schedule = new List<MD.BattleSchedule>();
			// Collects all live EVENT and EVENT_GACHA schedules, using the same half-open window
			// as GetEventAreaId.
			schedule = battleSchedule.Where(elem => (elem.areaType == MD.AreaType.EVENT || elem.areaType == MD.AreaType.EVENT_GACHA) && elem.startTime <= ServerTime.Now && elem.endTime > ServerTime.Now).ToList();
			if(schedule == null)
			{
				return null;
			}
			var list = new List<MD.BattleArea>();
			foreach (var elem in schedule) {
				// One entry per live schedule, so two schedules for one area add it twice, and an
				// unmatched area id adds null.
				list.Add(Singleton<MasterData>.instance.GetBattleAreaById(elem.m_battle_area_id));
			}
			return list;
		}

		public bool IsEventsByType()
		{
			// True as soon as one EVENT or EVENT_GACHA schedule is live now.
			MD.BattleSchedule schedule = battleSchedule.FirstOrDefault(elem => (elem.areaType == MD.AreaType.EVENT || elem.areaType == MD.AreaType.EVENT_GACHA) && elem.startTime <= ServerTime.Now && elem.endTime > ServerTime.Now);
			if(schedule == null)
			{
				return false;
			}
			return true;
		}

		public List<MD.BattleSchedule> GetOpenEventIds()
		{
			List<MD.BattleSchedule> schedule = new List<MD.BattleSchedule>();
			// Unlike IsEventsByType, RAID schedules count as open here too.
			schedule = battleSchedule.Where(elem => (elem.areaType == MD.AreaType.EVENT || elem.areaType == MD.AreaType.EVENT_GACHA || elem.areaType == MD.AreaType.RAID) && elem.startTime <= ServerTime.Now && elem.endTime > ServerTime.Now).ToList();
			return schedule;
		}

		/// <summary>
		/// 開けるクエストエリアかどうかを判定する。
		/// 常時オープンの場合:true
		/// イベント等のオープン条件が満たされている場合:true
		/// </summary>
		/// <returns><c>true</c>, if open area was ised, <c>false</c> otherwise.</returns>
		/// <param name="areaId">Area identifier.</param>
		public bool IsOpenAreaByAreaId(int areaId)
		{
			// The area must exist, because its areaType is read without a null check.
			MD.BattleArea area = Singleton<MasterData>.instance.GetBattleAreaById(areaId);
			if(area.areaType == MD.AreaType.NORMAL || area.areaType == MD.AreaType.TIME)
			{
				return true;
			}
			List<MD.BattleSchedule> schedule = GetOpenEventIds();
			if(schedule.Count <= 0)
			{
				return false;
			}
			// Example: an EVENT area opens only if one of the live EVENT, EVENT_GACHA or RAID
			// schedules names its id.
			return schedule.Any( elem => elem.m_battle_area_id == areaId );
		}

		public bool IsOpenAreaByStageId(int stageId)
		{
			// The stage must exist, since its areaId is read without a null check.
			MD.BattleStage stage = Singleton<MasterData>.instance.GetBattleStageById(stageId);
			return IsOpenAreaByAreaId(stage.areaId);
		}

		public MD.BattleSchedule GetEventStageInThePast (MD.AreaType areaType)
		{
			// Takes the first schedule of the type in table order, with no check against the
			// current time.
			MD.BattleSchedule schedule = battleSchedule.FirstOrDefault(elem => elem.areaType == areaType);			
			return schedule;
		}

		public MD.BattleSchedule GetBattleScheduleByAreaId (int areaId)
		{
		  MD.BattleSchedule schedule = battleSchedule.FirstOrDefault(elem => elem.m_battle_area_id == areaId);
			return schedule;
		}

		public List<MD.BattleSchedule> GetBattleScheduleListByAreaType( MD.AreaType areaType)
		{
			List<MD.BattleSchedule> schedule = battleSchedule.Where(elem => elem.areaType == areaType).ToList();
			return schedule;
		}

		public List<MD.BattleSchedule> GetBattleScheduleListByGroupId( int group_id)
		{
			// Returns every schedule sharing the group id, whatever its area type or time window.
			List<MD.BattleSchedule> schedule = battleSchedule.Where(elem => elem.group_id == group_id).ToList();
			return schedule;
		}
		public List<MD.Charge> shopdiamondlist = new List<MD.Charge>();
		public List<MD.ShopItemList> shopitemlist = new List<MD.ShopItemList>();
		public MD.Charge GetChargeByProductId (string _productId)
		{
			// Matches the product id string exactly, case included, and returns null when no
			// charge has it.
			return shopdiamondlist.FirstOrDefault(elem => elem.productId == _productId);		
		}
		public MD.Charge GetChargeByRecommend (int _recommendId)
		{
			return shopdiamondlist.FirstOrDefault(elem => elem.recommend == _recommendId);		
		}

		// 報酬タイプ
		public enum ItemType
		{
			/// <summary>
			/// Each member has an explicit value, so reordering members does not change the
			/// numbers.
			/// </summary>
			COIN = 1,
			STONE = 2,
			ITEM = 3,
			CARD = 4,
			CARD_SCENARIO = 5,
		}

		public int StaminaRecoveryTime = 60;
		public int BpRecoveryTime;
		public int BossRecoverySeconds;
		public int DefaultStaminaMax;
		public int DefaultCardMax;
		public int LevelMax = 100;
		public int GMMax = 9999999;
		public int RMMax = 9999999;

		/// <summary>
		/// Table fields without an initializer stay null until assigned, and any lookup on a null
		/// table throws.
		/// </summary>
		public List<MD.TreeMapTable> treeMaps2 = new List<MD.TreeMapTable>();
		public List<MD.TreeTypeTable> treeTypes2 = new List<MD.TreeTypeTable>();
		public List<MD.Card> cards;
		public List<MD.Character> characters;
		public List<MD.Item> items;
		public List<MD.Rarity> rarities;
		public List<MD.LeaderSkill> leaderSkills;
		public List<MD.Recipe> recipes;
		public List<MD.Skill> skills;
		public List<MD.StoryScenario> storyScenarios;
		public List<MD.StoryScenario> subScenarios;
		public List<MD.StoryScenario> battleScenarios;
		public List<MD.StoryScenario> eventScenarios;
		public List<MD.StoryScenario> cardScenarios;
		public List<MD.Event> events;
		public List<MD.BattleSchedule> battleSchedule = new List<MD.BattleSchedule>();
		public List<MD.LevelCard> levelCards;
		public MD.TreeType treeTypes;
		public List<MD.TreeMax> treeMax;
		public List<MD.TreeData> treeData;
		public List<MD.BattleArea> battleArea;
		public List<MD.BattleBlock> battleBlock;
		public List<MD.BattleStage> battleStage;
		public List<MD.Manga> Mangas = new List<MD.Manga>();
		public List<MD.ENEMY.EnemyDefine> enemyDefines;

		public List<MD.BattleTalkNormal> battleTalkNormal;
		public List<MD.BattleTalkChange> battleTalkChange;
		public List<MD.BattleTalk> battleTalk;

		public List<MD.ExpeditionArea> expeditionAreas;
		public List<MD.Memories> memories;
		public List<MD.Banner> banners;
		public List<MD.PlayerExp> playerExp;
		public List<MD.PartnerExp> partnerExp;
		public List<MD.HomeSchedule> homeSchedule;
		public List<MD.Config> configs;
		public List<MD.DropItem> dropItems;
		public List<MD.TutorialCard> tutorialCards;
		public List<MD.HowtoImage> HowtoImages;

		/// <summary>
		/// Holds point exchange rows as a list of lists, starting empty.
		/// </summary>
		public List<List<MD.PointExchange>> pointexchangelist = new List<System.Collections.Generic.List<MD.PointExchange>>();
		//ストーリーイベント//
		public MD.BattleEventStage battleEventStage;
	
		public List<MD.BattleEventPointReward> battleEventPointReward;

		//終焉の追撃者報酬
		public List<MD.BattleSubjugationReward> battleSubjugationReward;

		//トロフィー報酬
		public List<MD.TrophyReward> trophyreward = new List<MD.TrophyReward>();
		//累計ログインボーナス
		public List<Square> totalLoginBonus = new List<Square>();
		//ホームポップアップ
		public List<MD.Banner> homePopup = new List<MD.Banner>();
	}

}
