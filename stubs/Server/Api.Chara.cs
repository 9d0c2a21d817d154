// Stand-in for the game server's answers on cards and characters: mixing materials into a card
// (4030), growth trees (4040 open a node, 4041 the card's opened nodes), limit break (4060) and memories
// (0610 a character's stills, 0611 a still viewed). Bookkeeping
// only: materials and costs are taken, exp is added and the level read back from the card_exp table
// (IXVEBEX1330), an opened node adds its value, a consumed card is removed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        static readonly bool charaHandlers = Handles("IXVEBEX4030", (api, a, d, p, now) =>
        {
            // Each material item gives its exp (IXVEBEX1200) to the card; the mix costs the items' need_coin.
            JsonObject card = a.Card(Int(p, "u_card_id"));
            if (card == null) { d["success"] = 0; return; }
            foreach (int item in Ints(p, "m_item_id"))
            {
                JsonObject m = api.Find("IXVEBEX1200", "item", item);
                int have;
                if (m == null || !a.Items.TryGetValue(item, out have) || have < 1) continue;
                a.AddItem(item, -1);
                a.Add("coin", -Math.Min(a.Get("coin"), (int)m["need_coin"]));
                card["exp"] = (int)card["exp"] + (int)m["exp"];
            }
            card["lv"] = api.CardLevel(card);
            d["card"] = card.DeepClone();
            d["item"] = a.ItemList();
        }) && Handles("IXVEBEX4040", (api, a, d, p, now) =>
        {
            // item_type 0 pays the node's coin and items, 1 pays stones (Define.USE_TREE_STONE_NUM).
            JsonObject card = a.Card(Int(p, "u_card_id"));
            int order = Int(p, "tree_order");
            JsonObject node = api.List("IXVEBEX1320", "tree").OfType<JsonObject>().FirstOrDefault(n => (int)n["order"] == order);
            if (card == null || node == null) return;
            d["card"] = card.DeepClone();
            d["item"] = a.ItemList();
            List<int> opened = api.OpenedTree(card);
            if (opened.Contains(order)) return;
            if (Int(p, "item_type") == 1) a.PayStones(5);
            else
            {
                // Without the node's items nothing opens.
                foreach (JsonObject need in node["item"].AsArray().OfType<JsonObject>())
                {
                    int have;
                    if (!a.Items.TryGetValue((int)need["m_item_id"], out have) || have < (int)need["item_count"]) return;
                }
                foreach (JsonObject need in node["item"].AsArray().OfType<JsonObject>()) a.AddItem((int)need["m_item_id"], -(int)need["item_count"]);
                a.Add("coin", -Math.Min(a.Get("coin"), (int)node["coin"]));
            }
            opened.Add(order);
            card["opened_tree"] = new JsonArray(opened.Select(o => (JsonNode)o).ToArray());
            string key = (int)node["type"] == 0 ? "tree_hp" : (int)node["type"] == 1 ? "tree_atk" : (int)node["type"] == 2 ? "tree_def" : null;
            if (key != null) card[key] = (int)card[key] + (int)node["value"];
            card["tree_open"] = opened.Count;
            d["card"] = card.DeepClone();
            d["item"] = a.ItemList();
        }) && Handles("IXVEBEX4041", (api, a, d, p, now) =>
        {
            JsonObject card = a.Card(Int(p, "u_card_id"));
            if (card == null) return;
            var tree = new JsonArray();
            foreach (int order in api.OpenedTree(card))
            {
                JsonObject node = api.List("IXVEBEX1320", "tree").OfType<JsonObject>().FirstOrDefault(n => (int)n["order"] == order);
                if (node != null) tree.Add(new JsonObject { ["m_partner_tree_order"] = order, ["type"] = (int)node["type"], ["value"] = (int)node["value"] });
            }
            d["tree"] = tree;
        }) && Handles("IXVEBEX0610", (api, a, d, p, now) =>
        {
            // The memories of the group (character) sent, when it has any; count adds the account's views (0611).
            JsonObject[] group = d["still_list"].AsArray().OfType<JsonObject>().Where(n => (int)n["group_id"] == Int(p, "group_id")).ToArray();
            if (group.Length > 0) d["still_list"] = new JsonArray(group.Select(n => n.DeepClone()).ToArray());
            foreach (JsonObject still in d["still_list"].AsArray().OfType<JsonObject>())
                still["count"] = (int)still["count"] + api.stillViews.Count(v => v.Key == a.Uid && v.Value == (int)still["id"]);
        }) && Handles("IXVEBEX0611", (api, a, d, p, now) => api.stillViews.Add(new KeyValuePair<int, int>(a.Uid, Int(p, "m_still_id"))))
        && Handles("IXVEBEX4060", (api, a, d, p, now) =>
        {
            // The unused card (another owned card, such as a stocked copy of the 4080 list) is consumed and the
            // card's limit-break count goes up, at most Define.MAX_REBIRTH (4).
            JsonObject card = a.Card(Int(p, "u_card_id")), spent = a.Card(Int(p, "u_card_unuse_id"));
            if (card == null) return;
            if (spent != null && spent != card && (int)card["rebirth"] < 4)
            {
                a.Cards.Remove(spent);
                card["rebirth"] = (int)card["rebirth"] + 1;
            }
            d["card"] = card.DeepClone();
        });

        /// <summary>Stills viewed (0611): account uid and still id, once a view.</summary>
        readonly List<KeyValuePair<int, int>> stillViews = new List<KeyValuePair<int, int>>();

        /// <summary>The orders of the card's opened tree nodes (at first those of data IXVEBEX4041).</summary>
        List<int> OpenedTree(JsonObject card)
        {
            if (card["opened_tree"] == null)
                card["opened_tree"] = new JsonArray(List("IXVEBEX4041", "tree").Select(n => (JsonNode)(int)n["m_partner_tree_order"]).ToArray());
            return card["opened_tree"].AsArray().Select(n => (int)n).ToList();
        }

        /// <summary>The highest level of the card_exp table (the card's rarity, else rarity 1) that the card's exp reaches.</summary>
        int CardLevel(JsonObject card)
        {
            var rows = List("IXVEBEX1330", "card_exp").OfType<JsonObject>().ToList();
            int rarity = rows.Any(r => (int)r["rarity"] == (int)card["rarity"]) ? (int)card["rarity"] : 1;
            return rows.Where(r => (int)r["rarity"] == rarity && (int)r["exp"] <= (int)card["exp"]).Select(r => (int)r["lv"]).DefaultIfEmpty(1).Max();
        }
    }
}
