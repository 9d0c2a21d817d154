// Stand-in for the game server's user records: one account's state, kept in memory while the server
// runs (ids, player figures, cards, items, decks, presents, scenario reads, expeditions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public class Account
    {
        public int Uid;
        public string GameId;
        public string LinkId;
        public string SessionKey;
        public string DmmId;
        public string LinkPassword;
        public int LockStatus;
        /// <summary>Figures of player_info (free_cash, buy_cash, coin, exchange_point, rank, exp, ap, max_ap, bp, max_bp, tutorial, ...).</summary>
        public JsonObject Player = new JsonObject();
        public List<JsonObject> Cards = new List<JsonObject>();
        public SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
        public List<JsonObject> Presents = new List<JsonObject>();
        public SortedDictionary<int, int[]> Decks = new SortedDictionary<int, int[]>();
        public Dictionary<int, int> ScenarioReads = new Dictionary<int, int>();
        public List<JsonObject> Expeditions = new List<JsonObject>();
        public string LastLoginDay;
        /// <summary>When AP and BP last recovered a point or were last full: recovery counts on from there.</summary>
        public DateTime ApFrom, BpFrom;
        public int NextCardSerial = 1;
        public int NextExpeditionId = 1;

        public int Get(string key)
        {
            JsonNode n = Player[key];
            return n == null ? 0 : n.GetValue<int>();
        }

        public void Set(string key, int value) { Player[key] = value; }

        public void Add(string key, int value) { Set(key, Get(key) + value); }

        public JsonObject Card(int serial)
        {
            return Cards.FirstOrDefault(c => (int)c["id"] == serial);
        }

        public JsonArray ItemList()
        {
            var list = new JsonArray();
            foreach (var kv in Items) list.Add(new JsonObject { ["id"] = kv.Key, ["m_item_id"] = kv.Key, ["count"] = kv.Value });
            return list;
        }

        public JsonArray CardList()
        {
            var list = new JsonArray();
            foreach (JsonObject c in Cards) list.Add(c.DeepClone());
            return list;
        }

        public void AddItem(int itemId, int count)
        {
            int have;
            Items.TryGetValue(itemId, out have);
            Items[itemId] = Math.Max(0, have + count);
        }

        /// <summary>Puts an item into the present box, for 30 days.</summary>
        public void AddPresent(string message, JsonNode item, DateTime now)
        {
            Presents.Add(new JsonObject
            {
                ["id"] = Presents.Count == 0 ? 1 : Presents.Max(x => (int)x["id"]) + 1, ["received"] = 0, ["message"] = message,
                ["item_type"] = (int)item["item_type"], ["item_id"] = (int)item["item_id"], ["item_count"] = (int)item["item_count"],
                ["received_time"] = Api.Time(now), ["limit_time"] = Api.Time(now.AddDays(30)),
            });
        }

        /// <summary>Takes stones, free ones first.</summary>
        public void PayStones(int cost)
        {
            int free = Math.Min(cost, Get("free_cash"));
            Add("free_cash", -free);
            Add("buy_cash", -Math.Min(cost - free, Get("buy_cash")));
        }

        /// <summary>Adds the AP and BP recovered since they were last counted: a point per recovery period, up to the maximum.</summary>
        public void Recover(DateTime now, int apSecond, int bpSecond)
        {
            ApFrom = Recover("ap", ApFrom, now, apSecond);
            BpFrom = Recover("bp", BpFrom, now, bpSecond);
        }

        DateTime Recover(string point, DateTime from, DateTime now, int second)
        {
            int missing = Get("max_" + point) - Get(point);
            if (missing <= 0 || from == default(DateTime)) return now;
            int gained = Math.Min(missing, (int)((now - from).TotalSeconds / second));
            Add(point, gained);
            return gained == missing ? now : from.AddSeconds(gained * second);
        }

        /// <summary>player_info as SetPlayerInfo reads it; recovery times follow the AP/BP left.</summary>
        public JsonObject PlayerInfo(DateTime now, int apSecond, int bpSecond)
        {
            Recover(now, apSecond, bpSecond);
            var info = (JsonObject)Player.DeepClone();
            info["uid"] = Uid;
            info["dmm_game_id"] = DmmId ?? "";
            info["ap_recovery_time"] = Api.Time(ApFrom.AddSeconds(Math.Max(0, Get("max_ap") - Get("ap")) * apSecond));
            info["bp_recovery_time"] = Api.Time(BpFrom.AddSeconds(Math.Max(0, Get("max_bp") - Get("bp")) * bpSecond));
            return info;
        }
    }
}
