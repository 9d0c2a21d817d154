// Stand-in for the game server's API: takes the form field "request" as APIRequest sends it (JSON
// {"0": {...}, "1": {...}} or one table, or a bare api id with other form fields as the DMM SDK posts it)
// and answers {"info": {...}, "index_0": {...}, ...}. Each index_N starts as data/<api_id>.json (or
// data/<api_id>.<param><value>.json when the call sends that "type" or "id"), and the calls that read
// or change the account take their lists and figures from the account's state. No game rules (draw
// odds, battle damage, rewards) are rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly string dataDir;
        readonly Dictionary<string, JsonNode> files = new Dictionary<string, JsonNode>();
        readonly List<Account> accounts = new List<Account>();
        readonly object gate = new object();
        int tokenCount;
        int battleCount;
        /// <summary>info.error_code that a handler answers for the call it refuses (0: none); cleared per request.</summary>
        int refusal;

        /// <summary>info.error_code to answer for a call with this api id (tests: an error from the server).</summary>
        public Dictionary<string, int> ErrorCodes = new Dictionary<string, int>();
        /// <summary>info.status to answer for a call with this api id (the login/link status checks).</summary>
        public Dictionary<string, int> Statuses = new Dictionary<string, int>();
        /// <summary>player_info.tutorial of a new account (99: finished, so the start goes on to Home).</summary>
        public int NewAccountTutorial = 99;
        /// <summary>The server's clock (system_time and the times it derives).</summary>
        public Func<DateTime> Clock = () => DateTime.Now;

        public Api(string dataDir) { this.dataDir = dataDir; }

        /// <summary>
        /// Answers by api id kept beside the switch below (the Api.*.cs files add theirs with Handles, from static
        /// fields): handler(api, account, answer index_N to fill, request parameters, now).
        /// </summary>
        static Dictionary<string, Action<Api, Account, JsonObject, JsonObject, DateTime>> handlers;

        static bool Handles(string api, Action<Api, Account, JsonObject, JsonObject, DateTime> handler)
        {
            if (handlers == null) handlers = new Dictionary<string, Action<Api, Account, JsonObject, JsonObject, DateTime>>();
            handlers[api] = handler;
            return true;
        }

        public IList<Account> Accounts { get { return accounts; } }

        public static string Time(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        public string Handle(string path, string contentType, byte[] body, out string ids)
        {
            lock (gate)
            {
                string text = Encoding.UTF8.GetString(body);
                Dictionary<string, string> form = Form(text, contentType);
                string request;
                if (!form.TryGetValue("request", out request)) request = text;
                request = request.Trim();
                var calls = new List<JsonObject>();
                bool plain = !request.StartsWith("{");
                if (plain)
                {
                    var p = new JsonObject();
                    foreach (var kv in form) p[kv.Key] = kv.Value;
                    p["api_id"] = request;
                    calls.Add(p);
                }
                else
                {
                    JsonObject root = JsonNode.Parse(request).AsObject();
                    if (root.ContainsKey("api_id")) calls.Add(root);
                    else foreach (var kv in root.OrderBy(kv => int.Parse(kv.Key))) calls.Add(kv.Value.AsObject());
                }
                ids = string.Join(",", calls.Select(c => Str(c, "api_id")));

                DateTime now = Clock();
                refusal = 0;
                Account a = FindAccount(calls[0], plain);
                int apSecond = Config("RECOVERY_AP_SECOND", 300), bpSecond = Config("RECOVERY_BP_SECOND", 1800);
                if (a != null) a.Recover(now, apSecond, bpSecond);
                var answer = new JsonObject();
                var indexes = new List<JsonNode>();
                foreach (JsonObject call in calls) indexes.Add(Answer(a, Str(call, "api_id"), call, plain, now));

                int error = refusal, status = 0, v;
                foreach (JsonObject call in calls)
                {
                    if (ErrorCodes.TryGetValue(Str(call, "api_id"), out v)) error = v;
                    if (Statuses.TryGetValue(Str(call, "api_id"), out v)) status = v;
                }
                string first = Str(calls[0], "api_id") ?? "";
                int num;
                var info = new JsonObject
                {
                    ["error_code"] = error,
                    ["status"] = status,
                    ["message"] = "",
                    ["api_id"] = int.TryParse(first.Length > 4 ? first.Substring(first.Length - 4) : first, out num) ? num : 0,
                    ["system_time"] = Time(now),
                    ["token"] = "token" + (++tokenCount),
                    ["data_ver"] = 1,
                    ["android_url_scheme"] = "",
                    ["pc_url_scheme"] = "",
                };
                if (a != null) info["player_info"] = a.PlayerInfo(now, apSecond, bpSecond);
                answer["info"] = info;
                for (int i = 0; i < indexes.Count; i++) answer["index_" + i] = indexes[i];
                return answer.ToJsonString(Out);
            }
        }

        // ---- request reading ----

        static Dictionary<string, string> Form(string text, string contentType)
        {
            var form = new Dictionary<string, string>();
            string t = text.TrimStart();
            if (t.StartsWith("{")) return form;
            if (t.StartsWith("--") || contentType.IndexOf("multipart", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                string boundary = t.Substring(0, t.IndexOf("\r\n") < 0 ? t.Length : t.IndexOf("\r\n"));
                foreach (string part in t.Split(boundary))
                {
                    int split = part.IndexOf("\r\n\r\n");
                    if (split < 0) continue;
                    string head = part.Substring(0, split);
                    int n = head.IndexOf("name=");
                    if (n < 0) continue;
                    string name = head.Substring(n + 5).Split(';', '\r', '\n')[0].Trim().Trim('"');
                    string value = part.Substring(split + 4);
                    if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                    form[name] = value;
                }
                return form;
            }
            foreach (string pair in t.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static string Str(JsonObject p, string key)
        {
            JsonNode n;
            if (!p.TryGetPropertyValue(key, out n) || n == null) return null;
            if (n is JsonValue && n.GetValueKind() == JsonValueKind.String) return n.GetValue<string>();
            return n.ToJsonString();
        }

        static int Int(JsonObject p, string key, int def = 0)
        {
            int v;
            return int.TryParse(Str(p, key), out v) ? v : def;
        }

        static List<int> Ints(JsonObject p, string key)
        {
            var list = new List<int>();
            JsonNode n = p[key];
            if (n is JsonArray) foreach (JsonNode e in (JsonArray)n) list.Add(int.Parse(e.ToJsonString().Trim('"')));
            else if (n != null) foreach (string s in Str(p, key).Split(',')) { int v; if (int.TryParse(s.Trim(), out v)) list.Add(v); }
            return list;
        }

        // ---- data files ----

        JsonNode File(string name)
        {
            JsonNode n;
            if (!files.TryGetValue(name, out n))
            {
                string path = Path.Combine(dataDir, name + ".json");
                n = System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path)) : null;
                files[name] = n;
            }
            return n == null ? null : n.DeepClone();
        }

        JsonObject Data(string api, JsonObject p)
        {
            foreach (string key in new[] { "type", "id" })
            {
                string v = Str(p, key);
                if (v == null) continue;
                JsonNode variant = File(api + "." + key + v);
                if (variant != null) return variant.AsObject();
            }
            JsonNode n = File(api);
            return n == null ? new JsonObject() : n.AsObject();
        }

        JsonArray List(string api, string key)
        {
            JsonNode n = File(api);
            return n == null ? new JsonArray() : (JsonArray)n[key];
        }

        JsonObject Find(string api, string key, int id)
        {
            return List(api, key).OfType<JsonObject>().FirstOrDefault(o => (int)o["id"] == id);
        }

        int Config(string key, int def)
        {
            JsonObject c = List("IXVEBEX1001", "config_list").OfType<JsonObject>().FirstOrDefault(o => (string)o["key"] == key);
            int v;
            return c != null && int.TryParse(c["value"].ToJsonString().Trim('"'), out v) ? v : def;
        }

        // ---- accounts ----

        Account FindAccount(JsonObject call, bool plain)
        {
            string api = Str(call, "api_id");
            if (plain)
            {
                string dmm = Str(call, "dmm_id") ?? Str(call, "viewer_id") ?? "dmm";
                Account d = accounts.FirstOrDefault(x => x.DmmId == dmm);
                if (d == null && api == "IXVEBEX0002") d = NewAccount(null, dmm);
                return d;
            }
            string gameId = Str(call, "game_id");
            Account a = string.IsNullOrEmpty(gameId) ? null : accounts.FirstOrDefault(x => x.GameId == gameId);
            string session = Str(call, "session_key");
            if (a == null && !string.IsNullOrEmpty(session)) a = accounts.FirstOrDefault(x => x.SessionKey == session);
            if (a == null && (api == "IXVEBEX0002" || !string.IsNullOrEmpty(gameId))) a = NewAccount(gameId, null);
            return a;
        }

        Account NewAccount(string gameId, string dmmId)
        {
            JsonObject start = File("account").AsObject();
            int uid = 100001 + accounts.Count;
            var a = new Account
            {
                Uid = uid,
                GameId = string.IsNullOrEmpty(gameId) ? uid.ToString() : gameId,
                LinkId = "L" + uid.ToString("D9"),
                SessionKey = Guid.NewGuid().ToString("N"),
                DmmId = dmmId,
                Player = start["player_info"].AsObject(),
            };
            a.Set("tutorial", NewAccountTutorial);
            foreach (JsonNode c in start["cards"].AsArray()) AddCard(a, (int)c);
            foreach (JsonNode i in start["items"].AsArray()) a.AddItem((int)i["m_item_id"], (int)i["count"]);
            foreach (JsonNode pr in List("IXVEBEX0200", "present")) a.Presents.Add(pr.AsObject());
            accounts.Add(a);
            return a;
        }

        JsonObject AddCard(Account a, int cardId)
        {
            JsonObject m = Find("IXVEBEX1310", "partner_card", cardId);
            if (m == null) return null;
            var card = new JsonObject
            {
                ["id"] = a.NextCardSerial++,
                ["m_partner_card_id"] = cardId,
                ["m_partner_id"] = (int)m["m_partner_id"],
                ["rarity"] = (int)m["rarity"],
                ["lv"] = 1,
                ["exp"] = 0,
                ["hp"] = (int)m["default_hp"],
                ["atk"] = (int)m["default_atk"],
                ["def"] = (int)m["default_def"],
                ["skill_lv"] = 1,
                ["rebirth"] = 0,
                ["evolution"] = 0,
                ["tree_hp"] = 0,
                ["tree_atk"] = 0,
                ["tree_def"] = 0,
                ["tree_open"] = 0,
            };
            a.Cards.Add(card);
            return card;
        }

        // Gives what a present, a reward or a drawn card holds (item_type as Utility.ItemType).
        void Give(Account a, int type, int id, int count)
        {
            switch (type)
            {
                case 1: a.Add("coin", count); break;
                case 2: a.Add("free_cash", count); break;
                case 3: a.AddItem(id, count); break;
                case 4: for (int i = 0; i < Math.Max(1, count); i++) AddCard(a, id); break;
                case 6: a.Add("exchange_point", count); break;
            }
        }

        // ---- answers ----

        JsonNode Answer(Account a, string api, JsonObject p, bool plain, DateTime now)
        {
            JsonObject d = Data(api, p);
            if (a == null && api != "IXVEBEX6000" && api != "IXVEBEX6002" && api != "IXVEBEX6010") return d;
            Action<Api, Account, JsonObject, JsonObject, DateTime> handler;
            if (handlers != null && handlers.TryGetValue(api, out handler)) { handler(this, a, d, p, now); return d; }
            switch (api)
            {
                case "IXVEBEX0001": Login(a, d, now); break;
                case "IXVEBEX0002":
                    d["open_unique_id"] = a.GameId;
                    d["session_key"] = a.SessionKey;
                    d["link_id"] = a.LinkId;
                    if (a.DmmId != null) d["dmm_game_id"] = a.DmmId;
                    break;
                case "IXVEBEX0110": d["item_list"] = a.ItemList(); break;
                case "IXVEBEX4070": a.Cards.Remove(a.Card(Int(p, "u_card_unuse_id"))); break;
                case "IXVEBEX4000": d["card"] = a.CardList(); break;
                case "IXVEBEX4001":
                    d["partner"] = new JsonArray(a.Cards.Select(c => (int)c["m_partner_id"]).Distinct().OrderBy(x => x)
                        .Select(x => (JsonNode)new JsonObject { ["m_partner_id"] = x }).ToArray());
                    break;
                case "IXVEBEX4010":
                    {
                        var rows = new JsonArray();
                        foreach (var deck in a.Decks)
                            for (int i = 0; i < deck.Value.Length; i++)
                                if (deck.Value[i] != 0) rows.Add(new JsonObject { ["deck_id"] = deck.Key, ["deck_order"] = i + 1, ["u_partner_card_id"] = deck.Value[i] });
                        d["deck"] = rows;
                    }
                    break;
                case "IXVEBEX4011":
                    {
                        // A deck saved without members (APICreateTempDeck) holds the account's first two cards.
                        var members = new int[5];
                        List<int> sent = Ints(p, "member");
                        if (p["member"] == null) sent.AddRange(a.Cards.Take(2).Select(c => (int)c["id"]));
                        for (int i = 0; i < members.Length && i < sent.Count; i++) members[i] = sent[i];
                        a.Decks[Int(p, "deck_id", 1)] = members;
                    }
                    break;
                case "IXVEBEX6000":
                    if (a != null) d["lock_status"] = a.LockStatus;
                    if (plain)
                    {
                        d["status"] = a == null ? 0 : 1;
                        if (a != null) d["link_id"] = a.LinkId;
                    }
                    break;
            }
            return d;
        }

        JsonObject Summary(Account a)
        {
            JsonObject area = List("IXVEBEX2000", "battle_area").OfType<JsonObject>().FirstOrDefault();
            JsonObject block = List("IXVEBEX2000", "battle_block").OfType<JsonObject>().FirstOrDefault();
            return new JsonObject
            {
                ["player_info"] = new JsonObject { ["rank"] = a.Get("rank"), ["buy_cash"] = a.Get("buy_cash") },
                ["stage"] = new JsonObject { ["m_battle_area_name"] = area == null ? "" : (string)area["name"], ["m_battle_block_name"] = block == null ? "" : (string)block["name"] },
                ["card"] = a.CardList(),
            };
        }

        // The first login of a day counts the day and answers that day's squares of the boards
        // (data IXVEBEX1010 category 0 = daily, 1 = event; IXVEBEX1011 = total), whose items go to the present box,
        // as the bonus dialog says; later logins that day answer none.
        void Login(Account a, JsonObject d, DateTime now)
        {
            var daily = new JsonArray();
            var ev = new JsonArray();
            var total = new JsonArray();
            string today = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (a.LastLoginDay != today)
            {
                a.LastLoginDay = today;
                a.Add("count_login", 1);
                a.Set("max_serial_login", Math.Max(a.Get("max_serial_login"), a.Get("count_login")));
                int count = a.Get("count_login");
                foreach (JsonNode entry in List("IXVEBEX1010", "stamp_list"))
                {
                    JsonArray squares = entry["stamp"]["square"].AsArray();
                    if (squares.Count == 0) continue;
                    JsonNode sq = squares[(count - 1) % squares.Count].DeepClone();
                    int category = (int)entry["stamp"]["category"];
                    if (category == 0) daily.Add(sq);
                    else if (category == 1) ev.Add(sq);
                }
                foreach (JsonNode sq in List("IXVEBEX1011", "total_login_bonus"))
                    if ((int)sq["days"] == count) total.Add(sq.DeepClone());
                foreach (var board in new[] { ("ログインボーナス", daily), ("イベントログインボーナス", ev), ("累計ログインボーナス", total) })
                    foreach (JsonNode sq in board.Item2)
                        a.AddPresent(board.Item1, sq, now);
            }
            d["bonus"] = new JsonObject { ["daily"] = daily, ["event"] = ev, ["total"] = total };
        }

        // The scenario lists of IXVEBEX0600 with the account's read counts.
        JsonObject Scenarios(Account a)
        {
            JsonObject d = Data("IXVEBEX0600", new JsonObject());
            foreach (var kv in d)
            {
                if (!(kv.Value is JsonArray)) continue;
                foreach (JsonObject s in kv.Value.AsArray().OfType<JsonObject>())
                {
                    int count;
                    if (a.ScenarioReads.TryGetValue((int)s["m_scenario_id"], out count)) s["count"] = count;
                }
            }
            return d;
        }
    }
}
