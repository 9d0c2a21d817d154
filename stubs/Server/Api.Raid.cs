// Stand-in for the game server's raid ("大討伐") and expedition calls. Raid: the point and ranking rewards
// (1521, 1523), the account's points of the area sent (0301: event and raid points kept apart), raid points
// and rank (0302), each boss's damage (0303), and the raid battle: 3100 on a raid stage takes the stage's BP
// and answers the boss (its full HP) with the damage it has already taken; 3101 of that battle adds the damage
// sent, answers the HP left (0: beaten, and the boss starts again at full HP) and the stage's raid points. A
// boss left alone for BOSS_RECOVERY_SECOND after its first hit escapes at full HP. Expedition: destinations
// (4100), the account's expeditions (4101), sending two cards to a stage in a free slot (4102) and bringing
// them back (4103; before the return time: no reward).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        const int RaidConsistency = 11, RaidAlready = 21;

        /// <summary>A raid boss one account is fighting: the damage it has taken and when it was first hit.</summary>
        public class Boss { public int Damage; public DateTime FirstHit; }

        /// <summary>Per account uid and raid stage id: the boss that has taken damage.</summary>
        public readonly Dictionary<(int Uid, int Stage), Boss> Bosses = new Dictionary<(int, int), Boss>();
        /// <summary>Per account uid: the raid points earned.</summary>
        public readonly Dictionary<int, int> RaidPoints = new Dictionary<int, int>();
        /// <summary>Per account uid: the event points earned on event stages, less those spent on event gachas.</summary>
        public readonly Dictionary<int, int> EventPoints = new Dictionary<int, int>();
        /// <summary>Per battle id: the raid stage that battle was started on.</summary>
        readonly Dictionary<int, int> raidBattles = new Dictionary<int, int>();

        static readonly bool raidHandlers =
            Handles("IXVEBEX1523", (api, a, d, p, now) => api.ChainRaidBattle()) &&
            Handles("IXVEBEX1521", (api, a, d, p, now) => api.ChainRaidBattle()) &&
            Handles("IXVEBEX0302", (api, a, d, p, now) => d["ranking"]["accumulation_point"] = Points(api.RaidPoints, a)) &&
            Handles("IXVEBEX0301", (api, a, d, p, now) =>
            {
                // The area sent is the event's or the raid's (the raid top asks for its own area's points).
                int area = Int(p, "event_area_id");
                JsonObject kind = api.Find("IXVEBEX1500", "area", area);
                int points = Points(kind != null && (int)kind["type"] == 4 ? api.RaidPoints : api.EventPoints, a);
                d["point"] = points;
                d["accumulation_point"] = points;
                d["reward"] = new JsonArray(api.List("IXVEBEX1521", "event_point_reward").OfType<JsonObject>().Where(r => (int)r["point_group"] <= points)
                    .Select(r => (JsonNode)new JsonObject { ["m_battle_area_id"] = area, ["m_battle_area_reward_id"] = (int)r["id"] }).ToArray());
            }) &&
            Handles("IXVEBEX0303", (api, a, d, p, now) =>
            {
                api.ChainRaidBattle();
                var list = new JsonArray();
                foreach (JsonObject m in d["monster_list"].AsArray().OfType<JsonObject>())
                {
                    int stage = (int)m["m_battle_stage_id"];
                    Boss b = api.BossOf(a, stage, now);
                    if (b == null) continue;
                    list.Add(new JsonObject
                    {
                        ["id"] = stage, ["m_battle_area_id"] = Int(p, "m_battle_area_id"), ["m_battle_stage_id"] = stage, ["damage"] = b.Damage,
                        ["status"] = 0, ["update_time"] = Time(now), ["regist_time"] = Time(b.FirstHit),
                    });
                }
                d["subjugation_list"] = list;
            }) &&
            Handles("IXVEBEX4101", (api, a, d, p, now) => d["expedition"] = new JsonArray(a.Expeditions.Select(x => x.DeepClone()).ToArray())) &&
            Handles("IXVEBEX4102", (api, a, d, p, now) =>
            {
                int stage = Int(p, "stage_id"), slot = Int(p, "slot");
                List<int> serials = Ints(p, "u_card_id");
                JsonObject s = api.List("IXVEBEX1540", "expedition").OfType<JsonObject>().SelectMany(x => x["stage"].AsArray().OfType<JsonObject>()).FirstOrDefault(x => (int)x["id"] == stage);
                JsonObject c1 = a.Card(serials.Count > 0 ? serials[0] : 0), c2 = a.Card(serials.Count > 1 ? serials[1] : 0);
                bool away = a.Expeditions.Any(x => new[] { (int)x["u_partner_card_id1"], (int)x["u_partner_card_id2"] }.Any(c => serials.Contains(c)));
                if (s == null || c1 == null || c2 == null || c1 == c2 || slot < 1 || slot > api.Config("MAX_EXPEDITION_COUNT", 3)) { api.refusal = RaidConsistency; return; }
                if (away || a.Expeditions.Any(x => (int)x["slot"] == slot)) { api.refusal = RaidAlready; return; }
                string back = Time(now.AddSeconds((int)s["time"]));
                a.Expeditions.Add(new JsonObject
                {
                    ["id"] = a.NextExpeditionId++, ["m_expedition_stage_id"] = stage,
                    ["m_partner_id1"] = (int)c1["m_partner_id"], ["u_partner_card_id1"] = (int)c1["id"],
                    ["m_partner_id2"] = (int)c2["m_partner_id"], ["u_partner_card_id2"] = (int)c2["id"],
                    ["status"] = 0, ["condition"] = 0, ["sensitivity"] = 0, ["return_time"] = back, ["slot"] = slot,
                });
                d["expedition"] = new JsonObject { ["slot"] = slot, ["back_time"] = back };
            }) &&
            Handles("IXVEBEX4103", (api, a, d, p, now) =>
            {
                JsonObject e = a.Expeditions.FirstOrDefault(x => (int)x["id"] == Int(p, "expedition_id"));
                if (e == null) { api.refusal = RaidConsistency; return; }
                a.Expeditions.Remove(e);
                bool early = now < DateTime.Parse((string)e["return_time"], System.Globalization.CultureInfo.InvariantCulture);
                JsonObject s = api.List("IXVEBEX1540", "expedition").OfType<JsonObject>().SelectMany(x => x["stage"].AsArray().OfType<JsonObject>()).First(x => (int)x["id"] == (int)e["m_expedition_stage_id"]);
                var items = new JsonArray();
                if (!early)
                {
                    a.Add("coin", (int)s["coin"]);
                    foreach (JsonObject r in s["reward"].AsArray().OfType<JsonObject>())
                    {
                        a.AddItem((int)r["item_id"], (int)r["count"]);
                        items.Add(new JsonObject { ["item_id"] = (int)r["item_id"], ["item_count"] = (int)r["count"], ["item_type"] = 3 });
                    }
                }
                d["result"] = early ? 0 : 1;
                d["reward"] = new JsonObject { ["coin"] = early ? 0 : (int)s["coin"], ["sensitivity"] = early ? 0 : (int)d["reward"]["sensitivity"], ["items"] = items };
                d["item_list"] = a.ItemList();
            });

        static int Points(Dictionary<int, int> book, Account a)
        {
            int points;
            return book.TryGetValue(a.Uid, out points) ? points : 0;
        }

        /// <summary>The boss of a raid stage that has taken damage (null: none, or it escaped, which forgets it).</summary>
        Boss BossOf(Account a, int stage, DateTime now)
        {
            Boss b;
            if (!Bosses.TryGetValue((a.Uid, stage), out b)) return null;
            if (b.FirstHit.AddSeconds(Config("BOSS_RECOVERY_SECOND", 3600)) > now) return b;
            Bosses.Remove((a.Uid, stage));
            return null;
        }

        JsonObject RaidStage(int stage)
        {
            JsonObject s = Find("IXVEBEX1520", "stage", stage);
            JsonObject area = s == null ? null : Find("IXVEBEX1500", "area", (int)s["m_battle_area_id"]);
            return area != null && (int)area["type"] == 4 ? s : null;
        }

        int BossHp(int stage)
        {
            JsonObject m = List("IXVEBEX0303", "monster_list").OfType<JsonObject>().FirstOrDefault(x => (int)x["m_battle_stage_id"] == stage);
            return m == null ? 0 : (int)m["hp"];
        }

        // The normal battle's 3100/3101 answers (a handler another file registered, else the switch) stay for the
        // other stages; a raid stage's battle adds its own. Wrapped once, at the first raid call, so that it
        // wraps whatever the other files registered.
        static bool chained;

        void ChainRaidBattle()
        {
            if (chained) return;
            chained = true;
            foreach (string id in new[] { "IXVEBEX3100", "IXVEBEX3101" })
            {
                string api = id;
                Action<Api, Account, JsonObject, JsonObject, DateTime> before;
                handlers.TryGetValue(api, out before);
                handlers[api] = (x, a, d, p, now) =>
                {
                    bool raid = api == "IXVEBEX3100" ? x.RaidStage(Int(p, "stage_id")) != null : x.raidBattles.ContainsKey(Int(p, "battle_id"));
                    if (raid && api == "IXVEBEX3100" && a.Get("bp") < (int)x.RaidStage(Int(p, "stage_id"))["need_bp"]) { x.refusal = RaidConsistency; return; }
                    if (before != null) before(x, a, d, p, now);
                    else
                    {
                        var self = handlers[api];
                        handlers.Remove(api);
                        try { foreach (var kv in x.Answer(a, api, p, false, now).AsObject().ToList()) d[kv.Key] = kv.Value?.DeepClone(); }
                        finally { handlers[api] = self; }
                    }
                    if (raid && api == "IXVEBEX3100") x.RaidBattleStart(a, d, p, now);
                    else if (raid) x.RaidBattleResult(a, d, p, now);
                };
            }
        }

        void RaidBattleStart(Account a, JsonObject d, JsonObject p, DateTime now)
        {
            int stage = Int(p, "stage_id");
            JsonObject s = RaidStage(stage);
            a.Add("bp", -(int)s["need_bp"]);
            raidBattles[(int)d["battle_id"]] = stage;
            Boss b = BossOf(a, stage, now);
            d["boss_damage"] = b == null ? 0 : b.Damage;
            d["monster_wave"] = new JsonArray(new JsonArray(new JsonObject
            {
                ["name"] = "黒竜", ["lv"] = 50, ["hp"] = BossHp(stage), ["atk"] = 0, ["def"] = 0, ["attribute"] = 1, ["m_skill_id"] = 0,
                ["skill_trigger"] = "", ["image1"] = "monster/monster_10260021", ["m_item_id"] = 0, ["item_count"] = 0,
            }));
        }

        void RaidBattleResult(Account a, JsonObject d, JsonObject p, DateTime now)
        {
            int stage = raidBattles[Int(p, "battle_id")];
            raidBattles.Remove(Int(p, "battle_id"));
            Boss b = BossOf(a, stage, now) ?? new Boss { FirstHit = now };
            b.Damage += Math.Max(0, Int(p, "damage"));
            int left = Math.Max(0, BossHp(stage) - b.Damage);
            if (left > 0) Bosses[(a.Uid, stage)] = b;
            else Bosses.Remove((a.Uid, stage));
            RaidPoints[a.Uid] = Points(RaidPoints, a) + (int)RaidStage(stage)["reward_event_point"];
            d["boss_hp"] = left;
            d["event_point"] = (int)RaidStage(stage)["reward_event_point"];
            d["event_accumulation_point"] = Points(RaidPoints, a);
        }
    }
}
