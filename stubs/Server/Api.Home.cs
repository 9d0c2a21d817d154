// Stand-in for the game server's home-hub calls: the present box (0200 list, 0201 receive one by id or all),
// news (1102 list of one type, 1103 one item, 1100 the newest id), and missions (0710/0711 daily list and
// claim, 0700/0701 panel and event lists and claim). A mission's progress is the data's, except where its
// "counter" names what the account did ("present": presents received, "news": news items read); a claimed
// mission answers status 2 and its reward (and a panel's complete_reward once all its squares are claimed) is
// given once. A call that makes a mission reached answers it in mission_daily / mission_panel, as the client reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        /// <summary>Per account: news items read, missions claimed (id key + id, e.g. "m_mission_daily_id1"), panels completed.</summary>
        readonly Dictionary<Account, (HashSet<int> NewsRead, HashSet<string> Claimed, HashSet<int> PanelsDone)> homeBooks =
            new Dictionary<Account, (HashSet<int>, HashSet<string>, HashSet<int>)>();

        static readonly bool homeHandlers =
            Handles("IXVEBEX0200", (api, a, d, p, now) => d["present"] = new JsonArray(a.Presents.Select(x => x.DeepClone()).ToArray())) &&
            Handles("IXVEBEX0201", (api, a, d, p, now) =>
            {
                var before = api.Reached(a);
                int id = Int(p, "id", -1);
                var got = new JsonArray();
                var fresh = new JsonArray();
                foreach (JsonObject pr in a.Presents.Where(x => (int)x["received"] == 0 && (id == -1 || (int)x["id"] == id)))
                {
                    int type = (int)pr["item_type"], item = (int)pr["item_id"];
                    if (type == 4 && !a.Cards.Any(c => (int)c["m_partner_card_id"] == item) && !fresh.Any(c => (int)c["m_partner_card_id"] == item))
                        fresh.Add(new JsonObject { ["m_partner_card_id"] = item, ["rebirth"] = 0, ["material"] = new JsonArray() });
                    pr["received"] = 1;
                    pr["received_time"] = Time(now);
                    api.Give(a, type, item, (int)pr["item_count"]);
                    got.Add(pr.DeepClone());
                }
                d["receive_list"] = got;
                d["card_new"] = fresh;
                d["item_list"] = a.ItemList();
                api.NewlyReached(a, before, d);
            }) &&
            Handles("IXVEBEX1100", (api, a, d, p, now) => d["max_id"] = new JsonObject { ["id"] = api.AllNews().Max(n => (int)n["id"]) }) &&
            Handles("IXVEBEX1102", (api, a, d, p, now) =>
                d["news_list"] = new JsonArray(api.AllNews().Where(n => (int)n["type"] == Int(p, "type")).Select(n => n.DeepClone()).ToArray())) &&
            Handles("IXVEBEX1103", (api, a, d, p, now) =>
            {
                JsonObject news = api.AllNews().FirstOrDefault(n => (int)n["id"] == Int(p, "id"));
                if (news == null) return;
                d["news_detail"] = news.DeepClone();
                api.HomeBook(a).NewsRead.Add(Int(p, "id"));
            }) &&
            Handles("IXVEBEX0710", (api, a, d, p, now) => api.Progress(a, d["mission_daily"].AsArray(), "m_mission_daily_id")) &&
            Handles("IXVEBEX0711", (api, a, d, p, now) =>
            {
                JsonArray rows = api.List("IXVEBEX0710", "mission_daily");
                api.Claim(a, rows, "m_mission_daily_id");
                d["mission_daily"] = rows.DeepClone();
            }) &&
            Handles("IXVEBEX0700", (api, a, d, p, now) => api.Progress(a, d["mission_panel"]["square"].AsArray(), "m_mission_panel_id")) &&
            Handles("IXVEBEX0701", (api, a, d, p, now) =>
            {
                // The panel sent (mission_panel.id of 0700 type 0 or 1): its reached squares are claimed; the
                // complete_reward is answered (and given) once, when every square is claimed.
                JsonObject panel = api.Panels().FirstOrDefault(x => (int)x["id"] == Int(p, "panel_id"));
                var complete = new JsonArray();
                if (panel != null)
                {
                    JsonArray rows = panel["square"].AsArray();
                    api.Claim(a, rows, "m_mission_panel_id");
                    if (rows.All(r => (int)r["progress"]["status"] == 2) && api.HomeBook(a).PanelsDone.Add((int)panel["id"]))
                        foreach (JsonObject reward in panel["complete_reward"].AsArray().OfType<JsonObject>())
                        {
                            api.Give(a, (int)reward["item_type"], (int)reward["item_id"], (int)reward["item_count"]);
                            complete.Add(reward.DeepClone());
                        }
                }
                d["mission_panel"] = new JsonObject { ["complete"] = complete };
            });

        (HashSet<int> NewsRead, HashSet<string> Claimed, HashSet<int> PanelsDone) HomeBook(Account a)
        {
            if (!homeBooks.ContainsKey(a)) homeBooks[a] = (new HashSet<int>(), new HashSet<string>(), new HashSet<int>());
            return homeBooks[a];
        }

        /// <summary>All news of the data files IXVEBEX1102*.json.</summary>
        IEnumerable<JsonObject> AllNews()
        {
            return Directory.GetFiles(dataDir, "IXVEBEX1102*.json").Select(f => File(Path.GetFileNameWithoutExtension(f)))
                .SelectMany(f => f["news_list"].AsArray().OfType<JsonObject>());
        }

        /// <summary>The mission panels (0700 type 0 and type 1).</summary>
        IEnumerable<JsonObject> Panels()
        {
            return new[] { "type0", "type1" }.Select(t => File("IXVEBEX0700." + t)).Where(f => f != null).Select(f => f["mission_panel"].AsObject());
        }

        /// <summary>Sets each mission row's progress from the account: a counted mission its count (status 1 once reached), a claimed one status 2.</summary>
        void Progress(Account a, JsonArray rows, string idKey)
        {
            foreach (JsonObject row in rows.OfType<JsonObject>())
            {
                JsonObject m = row["mission"].AsObject(), progress = row["progress"].AsObject();
                int goal = (int)m["condition_count"];
                string counter = m["counter"] == null ? null : (string)m["counter"];
                if (counter != null)
                {
                    int count = Math.Min(goal, counter == "present" ? a.Presents.Count(x => (int)x["received"] != 0) : HomeBook(a).NewsRead.Count);
                    progress["count"] = count;
                    progress["status"] = count >= goal ? 1 : 0;
                }
                if (HomeBook(a).Claimed.Contains(idKey + (int)m[idKey]))
                {
                    progress["count"] = goal;
                    progress["status"] = 2;
                }
            }
        }

        /// <summary>Claims the reached rows (status 1): gives each reward once and answers them as received.</summary>
        void Claim(Account a, JsonArray rows, string idKey)
        {
            Progress(a, rows, idKey);
            foreach (JsonObject row in rows.OfType<JsonObject>().Where(r => (int)r["progress"]["status"] == 1))
            {
                JsonObject m = row["mission"].AsObject();
                HomeBook(a).Claimed.Add(idKey + (int)m[idKey]);
                Give(a, (int)m["item_type"], (int)m["item_id"], (int)m["item_count"]);
                row["progress"]["status"] = 2;
            }
        }

        /// <summary>The reached, unclaimed missions: daily ids and (panel id, square id, panel type).</summary>
        (List<int> Daily, List<(int Panel, int Square, int Type)> Squares) Reached(Account a)
        {
            JsonArray daily = List("IXVEBEX0710", "mission_daily");
            Progress(a, daily, "m_mission_daily_id");
            var squares = new List<(int, int, int)>();
            foreach (JsonObject panel in Panels())
            {
                JsonArray rows = panel["square"].AsArray();
                Progress(a, rows, "m_mission_panel_id");
                squares.AddRange(rows.OfType<JsonObject>().Where(r => (int)r["progress"]["status"] == 1)
                    .Select(r => ((int)panel["id"], (int)r["mission"]["m_mission_panel_id"], (int)panel["type"])));
            }
            return (daily.OfType<JsonObject>().Where(r => (int)r["progress"]["status"] == 1).Select(r => (int)r["mission"]["m_mission_daily_id"]).ToList(), squares);
        }

        /// <summary>Answers the missions reached since before (mission_daily, mission_panel as BattleResultMission* read them).</summary>
        void NewlyReached(Account a, (List<int> Daily, List<(int Panel, int Square, int Type)> Squares) before, JsonObject d)
        {
            var now = Reached(a);
            d["mission_daily"] = new JsonArray(now.Daily.Except(before.Daily).Select(x => (JsonNode)new JsonObject { ["m_mission_daily_id"] = x }).ToArray());
            d["mission_panel"] = new JsonArray(now.Squares.Except(before.Squares)
                .Select(x => (JsonNode)new JsonObject { ["m_mission_panel_id"] = x.Panel, ["m_mission_panel_square_id"] = x.Square, ["type"] = x.Type }).ToArray());
        }
    }
}
