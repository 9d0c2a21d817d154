// Stand-in for the game server's quest answers: the account's stage list (0300: the stages of the stage master
// that are open, i.e. need no earlier stage or follow a cleared one, with their cleared flag and badges; the
// data file's cleared stages are where a new account starts), the battle start (3100: takes the stage's AP,
// answers a battle id and the waves, data/IXVEBEX3100.stage<id>.json where a stage has its own) and the
// battle result (3101: for the battle id sent; a win marks the stage cleared and opens the next one, keeps the
// badges earned (1: no one fell, 2: given, 3: the party skill used), gives the stage's coin and the enemies'
// drops, adds the stage's card exp to the deck's cards (their level from the card exp table) and AP spent as
// player exp; a loss changes nothing). Bookkeeping only: who wins is the client's battle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        /// <summary>A started battle: who fights, on which stage, with which deck, against what.</summary>
        class QuestBattle { public Account Account; public int Stage; public int Deck; public JsonArray Waves; }

        readonly Dictionary<int, QuestBattle> questBattles = new Dictionary<int, QuestBattle>();
        /// <summary>Per account: cleared stage id → badges [1, 2, 3] (1 earned, 0 not, -1 none on the stage).</summary>
        readonly Dictionary<Account, Dictionary<int, int[]>> clearedStages = new Dictionary<Account, Dictionary<int, int[]>>();

        static readonly string[] StageListKeys = { "stage_normal", "stage_point", "stage_gacha", "stage_time" };

        Dictionary<int, int[]> Cleared(Account a)
        {
            Dictionary<int, int[]> cleared;
            if (clearedStages.TryGetValue(a, out cleared)) return cleared;
            cleared = clearedStages[a] = new Dictionary<int, int[]>();
            JsonObject start = File("IXVEBEX0300").AsObject();
            foreach (string key in StageListKeys)
                if (start[key] is JsonObject areas)
                    foreach (var area in areas)
                        foreach (var block in area.Value.AsObject())
                            foreach (JsonObject s in block.Value.AsArray().OfType<JsonObject>().Where(s => (int)s["status"] != 0))
                                cleared[(int)s["m_battle_stage_id"]] = new[] { (int)s["m_battle_trophy_id1"], (int)s["m_battle_trophy_id2"], (int)s["m_battle_trophy_id3"] };
            return cleared;
        }

        JsonObject StageList(Account a)
        {
            var d = new JsonObject();
            foreach (string key in StageListKeys) d[key] = new JsonObject();
            Dictionary<int, int[]> cleared = Cleared(a);
            foreach (JsonObject s in List("IXVEBEX1520", "stage").OfType<JsonObject>())
            {
                int type = (int)s["type"], need = (int)s["need_clear_stage"];
                if (type >= StageListKeys.Length || (need != 0 && !cleared.ContainsKey(need))) continue;
                var areas = d[StageListKeys[type]].AsObject();
                string area = s["m_battle_area_id"].ToJsonString(), block = s["m_battle_block_id"].ToJsonString();
                if (areas[area] == null) areas[area] = new JsonObject();
                if (areas[area][block] == null) areas[area][block] = new JsonArray();
                int[] badges;
                cleared.TryGetValue((int)s["id"], out badges);
                areas[area][block].AsArray().Add(new JsonObject
                {
                    ["m_battle_stage_id"] = (int)s["id"], ["type"] = type, ["status"] = badges == null ? 0 : 1,
                    ["m_battle_trophy_id1"] = badges == null ? 0 : badges[0], ["m_battle_trophy_id2"] = badges == null ? 0 : badges[1], ["m_battle_trophy_id3"] = badges == null ? 0 : badges[2],
                });
            }
            return d;
        }

        void BattleResult(Account a, JsonObject d, JsonObject p)
        {
            d["card"] = a.CardList();
            d["item_list"] = a.ItemList();
            QuestBattle battle;
            if (!questBattles.TryGetValue(Int(p, "battle_id"), out battle) || battle.Account != a || Int(p, "battle_result") != 1) return;
            questBattles.Remove(Int(p, "battle_id"));
            JsonObject stage = Find("IXVEBEX1520", "stage", battle.Stage);
            if (stage == null) return;
            Dictionary<int, int[]> cleared = Cleared(a);
            bool first = !cleared.ContainsKey(battle.Stage);
            int[] had;
            if (!cleared.TryGetValue(battle.Stage, out had)) had = new int[3];
            var badges = new int[3];
            int[] earned = { Int(p, "dead") == 0 ? 1 : 0, 1, Int(p, "skill") > 0 ? 1 : 0 };
            for (int i = 0; i < 3; i++) badges[i] = (int)stage["m_battle_trophy_id" + (i + 1)] == -1 ? -1 : Math.Max(had[i], earned[i]);
            cleared[battle.Stage] = badges;
            d["get_trophy"] = new JsonObject { ["1"] = badges[0] > had[0] ? 1 : 0, ["2"] = badges[1] > had[1] ? 1 : 0, ["3"] = badges[2] > had[2] ? 1 : 0 };

            JsonObject next = List("IXVEBEX1520", "stage").OfType<JsonObject>().FirstOrDefault(s => (int)s["need_clear_stage"] == battle.Stage);
            d["first_clear"] = first && next != null
                ? new JsonObject { ["m_battle_area_id"] = (int)next["m_battle_area_id"], ["m_battle_block_id"] = (int)next["m_battle_block_id"], ["m_battle_stage_id"] = (int)next["id"] }
                : new JsonObject();
            if (!first) d["stage_bonus"] = new JsonArray();
            foreach (JsonObject bonus in d["stage_bonus"].AsArray().OfType<JsonObject>()) Give(a, (int)bonus["item_type"], (int)bonus["item_id"], (int)bonus["item_count"]);

            a.Add("coin", (int)stage["reward_coin"]);
            a.Add("exp", (int)stage["need_ap"]);
            var drops = new JsonArray();
            foreach (JsonObject enemy in battle.Waves.SelectMany(w => w.AsArray()).OfType<JsonObject>().Where(e => (int)e["m_item_id"] > 0 && (int)e["item_count"] > 0))
            {
                a.AddItem((int)enemy["m_item_id"], (int)enemy["item_count"]);
                drops.Add(new JsonObject { ["m_item_id"] = (int)enemy["m_item_id"], ["item_count"] = (int)enemy["item_count"] });
            }
            d["drops"] = drops;
            // Event points are kept where 0301 reads them (Api.Raid.cs), raised by the up_percent of each of the deck's
            // bonus cards for the stage's area, as the event's bonus card dialog shows it; a raid stage's are kept there.
            int[] deck;
            a.Decks.TryGetValue(battle.Deck, out deck);
            int tokkou = (deck ?? new int[0]).Where(x => x != 0).Distinct().Select(a.Card).Where(c => c != null)
                .Select(c => Find("IXVEBEX1310", "partner_card", (int)c["m_partner_card_id"]))
                .Where(m => (int)m["m_battle_area_id"] == (int)stage["m_battle_area_id"]).Sum(m => (int)m["up_percent"]);
            int points = (int)stage["reward_event_point"] * (100 + tokkou) / 100;
            if (RaidStage(battle.Stage) == null) EventPoints[a.Uid] = Points(EventPoints, a) + points;
            d["event_point"] = points;
            d["event_accumulation_point"] = Points(EventPoints, a);

            foreach (int serial in (deck ?? new int[0]).Where(x => x != 0).Distinct())
            {
                JsonObject card = a.Card(serial);
                if (card == null) continue;
                card["exp"] = (int)card["exp"] + (int)stage["reward_card_exp"];
                card["lv"] = Math.Max((int)card["lv"], List("IXVEBEX1330", "card_exp").OfType<JsonObject>()
                    .Where(l => (int)l["rarity"] == (int)card["rarity"] && (int)l["exp"] <= (int)card["exp"]).Select(l => (int)l["lv"]).DefaultIfEmpty(1).Max());
            }
            d["card"] = a.CardList();
            d["item_list"] = a.ItemList();
        }

        static readonly bool questHandlers =
            Handles("IXVEBEX0300", (api, a, d, p, now) =>
            {
                foreach (var kv in api.StageList(a).ToList()) d[kv.Key] = kv.Value.DeepClone();
            })
            && Handles("IXVEBEX3100", (api, a, d, p, now) =>
            {
                int stage = Int(p, "stage_id");
                JsonObject s = api.Find("IXVEBEX1520", "stage", stage);
                if (s != null) a.Add("ap", -Math.Min(a.Get("ap"), (int)s["need_ap"]));
                JsonNode own = api.File("IXVEBEX3100.stage" + stage);
                if (own != null) d["monster_wave"] = own["monster_wave"].DeepClone();
                d["battle_id"] = ++api.battleCount;
                d["stage_id"] = stage;
                api.questBattles[(int)d["battle_id"]] = new QuestBattle { Account = a, Stage = stage, Deck = Int(p, "deck_id", 1), Waves = d["monster_wave"].AsArray() };
            })
            && Handles("IXVEBEX3101", (api, a, d, p, now) => api.BattleResult(a, d, p));
    }
}
