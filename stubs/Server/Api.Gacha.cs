// Stand-in for the game server's gacha and exchange answers: the gacha list with the account's play counts
// (0950), the lineup of the gacha asked for (1920, data/IXVEBEX1920.id<N>.json when that gacha has its own),
// the ticket count (0910), the draw (0900), the stock of a card (4080), medal exchange (0971)
// and exchange tickets (1202, 0121). Bookkeeping only: a draw answers the data's results in order, as many
// as the request asked for, and takes its price (stones, paid stones only, event points as Api.Raid.cs
// keeps them, or one ticket); one the account can't pay for is refused (CONSISTENCY), as is a medal
// exchange short of medals, and an exchange without the ticket (DB_DATA_NOTHING). No odds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        const int GachaConsistency = 11, GachaNoData = 20;

        /// <summary>Per account: draws made of each gacha id ([single, multiple]) and results handed out.</summary>
        class GachaState
        {
            public Dictionary<int, int[]> Plays = new Dictionary<int, int[]>();
            public int Drawn;
        }

        readonly Dictionary<Account, GachaState> gachaStates = new Dictionary<Account, GachaState>();

        GachaState GachaOf(Account a)
        {
            GachaState s;
            if (!gachaStates.TryGetValue(a, out s)) gachaStates[a] = s = new GachaState();
            return s;
        }

        JsonObject GachaById(int id)
        {
            return List("IXVEBEX0950", "gacha_list").OfType<JsonObject>().FirstOrDefault(g => (int)g["id"] == id);
        }

        static readonly bool gachaHandlers =
            Handles("IXVEBEX0950", (api, a, d, p, now) =>
            {
                foreach (JsonObject g in d["gacha_list"].AsArray().OfType<JsonObject>())
                {
                    int[] plays;
                    if (!api.GachaOf(a).Plays.TryGetValue((int)g["id"], out plays)) continue;
                    g["single_play_count"] = plays[0];
                    g["multiple_play_count"] = plays[1];
                }
            })
            && Handles("IXVEBEX1920", (api, a, d, p, now) =>
            {
                // The lineup answers for the gacha id sent, with that gacha's type.
                int id = Int(p, "id");
                JsonObject g = api.GachaById(id);
                foreach (JsonObject entry in d["gacha"].AsArray().OfType<JsonObject>())
                {
                    if (g != null) entry["type"] = (int)g["type"];
                    foreach (JsonObject item in entry["items"].AsArray().OfType<JsonObject>()) item["m_gacha_id"] = id;
                }
            })
            && Handles("IXVEBEX0910", (api, a, d, p, now) =>
            {
                int tickets;
                a.Items.TryGetValue((int)d["m_item_id"], out tickets);
                d["count"] = tickets;
            })
            && Handles("IXVEBEX0900", (api, a, d, p, now) => api.GachaPlay(a, d, p))
            // The stock of the card sent: the account's copies beyond the two the limit break raises.
            && Handles("IXVEBEX4080", (api, a, d, p, now) =>
                d["card"] = new JsonArray(a.Cards.Where(c => (int)c["m_partner_card_id"] == Int(p, "m_card_id")).Skip(2).Select(c => c.DeepClone()).ToArray()))
            && Handles("IXVEBEX0971", (api, a, d, p, now) =>
            {
                // Medals (exchange_point) for the list entry sent, count times, when the account has enough.
                JsonObject entry = api.Find("IXVEBEX1980", "shop_exchange_list", Int(p, "id"));
                int count = Math.Max(1, Int(p, "count", 1));
                if (entry == null || a.Get("exchange_point") < (int)entry["price"] * count) { api.refusal = GachaConsistency; return; }
                a.Add("exchange_point", -(int)entry["price"] * count);
                api.Give(a, (int)entry["item_type"], (int)entry["item_id"], (int)entry["item_count"] * count);
            })
            && Handles("IXVEBEX0121", (api, a, d, p, now) =>
            {
                // An exchange ticket held is spent and the card chosen goes to the present box.
                int item = Int(p, "m_item_id"), have;
                if (!a.Items.TryGetValue(item, out have) || have < 1) api.refusal = GachaNoData;
                else if (api.Find("IXVEBEX1310", "partner_card", Int(p, "m_partner_card_id")) == null) api.refusal = GachaConsistency;
                else
                {
                    a.AddItem(item, -1);
                    a.AddPresent("チケット交換", new JsonObject { ["item_type"] = 4, ["item_id"] = Int(p, "m_partner_card_id"), ["item_count"] = 1 }, now);
                }
                d["item_list"] = a.ItemList();
            });

        // The draw: "multiple" 1 asks for the gacha's multiple_count, else one. A card not held is added
        // (card_new); a card held gains a rebirth (card_rebirth, one material per copy drawn) up to 4, then
        // is kept as another copy (card_stock).
        void GachaPlay(Account a, JsonObject d, JsonObject p)
        {
            JsonObject gacha = GachaById(Int(p, "gacha_id"));
            JsonArray pool = d["gacha_result"].AsArray();
            var results = new JsonArray();
            var fresh = new JsonArray();
            var rebirth = new JsonArray();
            var stock = new JsonArray();
            d["gacha_result"] = results;
            d["card_new"] = fresh;
            d["card_rebirth"] = rebirth;
            d["card_stock"] = stock;
            if (gacha == null || pool.Count == 0) { refusal = GachaConsistency; return; }
            bool multiple = Int(p, "multiple") == 1;
            int count = multiple ? (int)gacha["multiple_count"] : 1;
            int cost = multiple ? (int)gacha["multiple_cost"] : (int)gacha["single_cost"];
            int type = (int)gacha["type"], ticket = Int(p, "ticket_id", -1);
            GachaState s = GachaOf(a);
            if (ticket != -1)
            {
                int have;
                if (!a.Items.TryGetValue(ticket, out have) || have < 1) { refusal = GachaConsistency; return; }
                a.AddItem(ticket, -1);
            }
            else if (type == 3)
            {
                if (Points(EventPoints, a) < cost) { refusal = GachaConsistency; return; }
                EventPoints[a.Uid] = Points(EventPoints, a) - cost;
            }
            else if (type == 5)
            {
                if (a.Get("buy_cash") < cost) { refusal = GachaConsistency; return; }
                a.Add("buy_cash", -cost);
            }
            else if (type != 1)
            {
                if (a.Get("free_cash") + a.Get("buy_cash") < cost) { refusal = GachaConsistency; return; }
                a.PayStones(cost);
            }
            int[] plays;
            if (!s.Plays.TryGetValue((int)gacha["id"], out plays)) s.Plays[(int)gacha["id"]] = plays = new int[2];
            plays[multiple ? 1 : 0]++;

            var materials = new Dictionary<int, JsonObject>();
            for (int i = 0; i < count; i++)
            {
                JsonNode r = pool[s.Drawn++ % pool.Count].DeepClone();
                results.Add(r);
                int itemType = (int)r["item_type"], id = (int)r["item_id"];
                if (itemType != 4)
                {
                    Give(a, itemType, id, (int)r["item_count"]);
                    continue;
                }
                JsonObject held = a.Cards.FirstOrDefault(c => (int)c["m_partner_card_id"] == id);
                if (held == null)
                {
                    AddCard(a, id);
                    fresh.Add(new JsonObject { ["m_partner_card_id"] = id, ["rebirth"] = 0, ["material"] = new JsonArray() });
                }
                else if ((int)held["rebirth"] < 4)
                {
                    held["rebirth"] = (int)held["rebirth"] + 1;
                    JsonObject entry;
                    if (!materials.TryGetValue(id, out entry))
                    {
                        materials[id] = entry = new JsonObject { ["m_partner_card_id"] = id, ["rebirth"] = 0, ["material"] = new JsonArray() };
                        rebirth.Add(entry);
                    }
                    entry["rebirth"] = (int)held["rebirth"];
                    entry["material"].AsArray().Add(new JsonObject { ["m_partner_card_id"] = id });
                }
                else
                {
                    AddCard(a, id);
                    stock.Add(new JsonObject { ["m_partner_card_id"] = id });
                }
            }
        }
    }
}
