// Stand-in for the game server's shop, payment and recovery calls: the monthly spending and age bracket
// (0004, 0005), the store receipt check that grants the stones of the product bought (0993), the DMM
// charge calls (0990-0992: the stand-in's DMM account holds no DMM points), buying items with stones (0970),
// and AP/BP recovery with stones (0800, 0801) or a recovery item (0120, 0122: the item's property is the
// percent of the maximum it restores). Refusals answer the error code a real server would (APIErrorCode).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        const int Consistency = 11, NoData = 20, ShortageDmmPoint = 300;

        /// <summary>Per account: what the store receipts granted (order id, price, time).</summary>
        readonly Dictionary<Account, List<(string Order, int Price, DateTime Time)>> payments = new Dictionary<Account, List<(string, int, DateTime)>>();

        List<(string Order, int Price, DateTime Time)> Payments(Account a)
        {
            if (!payments.ContainsKey(a)) payments[a] = new List<(string, int, DateTime)>();
            return payments[a];
        }

        int MonthTotal(Account a, DateTime now)
        {
            return Payments(a).Where(x => x.Time.Year == now.Year && x.Time.Month == now.Month).Sum(x => x.Price);
        }

        int Stones(Account a) { return a.Get("free_cash") + a.Get("buy_cash"); }

        static JsonObject Receipt(string text)
        {
            try { return JsonNode.Parse(text) as JsonObject; }
            catch (Exception) { return null; }
        }

        static readonly bool shopHandlers =
            Handles("IXVEBEX0004", (api, a, d, p, now) => d["total_price"] = api.MonthTotal(a, now)) &&
            Handles("IXVEBEX0005", (api, a, d, p, now) =>
            {
                int age = Int(p, "age_type");
                if (age < 1 || age > 3) { api.refusal = Consistency; return; }
                a.Set("age_type", age);
                a.Player["age_type_update_time"] = Time(now);
                d["total_price"] = api.MonthTotal(a, now);
            }) &&
            // The store's own list; a limited offer (period > 0) runs until that many days after today.
            Handles("IXVEBEX0994", (api, a, d, p, now) =>
            {
                foreach (JsonObject c in d["shop_item_list"].AsArray().OfType<JsonObject>())
                    if (c["period"] != null && (int)c["period"] > 0) c["limit_time"] = Time(now.Date.AddDays((int)c["period"]));
            }) &&
            // Receipt check: a purchased (state 0), signed receipt of a product on sale grants its stones once
            // per order (status 0); a receipt already granted answers 0 again so that it can be consumed.
            Handles("IXVEBEX0993", (api, a, d, p, now) =>
            {
                JsonObject receipt = Receipt(Str(p, "receipt") ?? "");
                string product = receipt == null ? null : Str(receipt, "productId"), order = receipt == null ? null : Str(receipt, "orderId");
                JsonObject charge = api.List("IXVEBEX0994", "shop_item_list").OfType<JsonObject>().FirstOrDefault(c => Str(c, "product_id") == product);
                if (charge == null || order == null || Int(receipt, "purchaseState", -1) != 0 || string.IsNullOrEmpty(Str(p, "signature"))) { d["status"] = 1; return; }
                d["status"] = 0;
                if (api.Payments(a).Any(x => x.Order == order)) return;
                a.Add("buy_cash", (int)charge["item_count"]);
                a.Add("free_cash", (int)charge["free_item_count"]);
                api.Payments(a).Add((order, (int)charge["price"], now));
                foreach (JsonObject bonus in charge["shop_bonus"].AsArray().OfType<JsonObject>())
                    a.AddPresent((string)charge["item_name"], bonus, now);
            }) &&
            // DMM charge request: the DMM account of the stand-in holds no points, so a charge on sale is refused
            // as a shortage (the client goes on to its payment view, which the DMM stand-in answers cancelled).
            Handles("IXVEBEX0990", (api, a, d, p, now) =>
                api.refusal = api.Find("IXVEBEX0980", "shop_item_list", Int(p, "m_charge_id")) == null ? NoData : ShortageDmmPoint) &&
            // No charge request is ever accepted, so there is nothing to confirm; a cancel of it is answered as done.
            Handles("IXVEBEX0991", (api, a, d, p, now) => api.refusal = NoData) &&
            Handles("IXVEBEX0992", (api, a, d, p, now) => d["payment_id"] = Str(p, "payment_id")) &&
            // Buying from the item shop (IXVEBEX1970): the price times the count in stones, the item times the count.
            Handles("IXVEBEX0970", (api, a, d, p, now) =>
            {
                JsonObject entry = api.Find("IXVEBEX1970", "shop_cash_list", Int(p, "id"));
                int count = Int(p, "count", 1);
                if (entry == null || count < 1) { api.refusal = NoData; return; }
                int cost = (int)entry["price"] * count;
                if (api.Stones(a) < cost) { api.refusal = Consistency; return; }
                a.PayStones(cost);
                api.Give(a, (int)entry["item_type"], (int)entry["item_id"], (int)entry["item_count"] * count);
                d["item_list"] = a.ItemList();
            }) &&
            Handles("IXVEBEX0800", (api, a, d, p, now) => api.Refill(a, "ap", api.Config("AP_RECOVERY_CASH_COST", 0))) &&
            Handles("IXVEBEX0801", (api, a, d, p, now) => api.Refill(a, "bp", api.Config("BP_RECOVERY_CASH_COST", 0))) &&
            Handles("IXVEBEX0120", (api, a, d, p, now) => api.UseRecoveryItem(a, d, p, "ap")) &&
            Handles("IXVEBEX0122", (api, a, d, p, now) => api.UseRecoveryItem(a, d, p, "bp"));

        // A full refill for stones; one already at or over its maximum is refused.
        void Refill(Account a, string point, int cost)
        {
            if (a.Get(point) >= a.Get("max_" + point) || Stones(a) < cost) { refusal = Consistency; return; }
            a.PayStones(cost);
            a.Set(point, a.Get("max_" + point));
        }

        void UseRecoveryItem(Account a, JsonObject d, JsonObject p, string point)
        {
            int item = Int(p, "m_item_id"), have;
            JsonObject m = Find("IXVEBEX1200", "item", item);
            if (m == null || !a.Items.TryGetValue(item, out have) || have < 1) { refusal = NoData; return; }
            a.AddItem(item, -1);
            a.Add(point, a.Get("max_" + point) * (int)m["property"] / 100);
            d["item_list"] = a.ItemList();
        }
    }
}
