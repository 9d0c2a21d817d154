// Stand-in for the game server's menu and data-link calls: the stones that will expire (0003: the paid stones,
// at the end of the month six months on), serial codes (5000: the one code of data/IXVEBEX5000.json gives its
// rewards to the present box once; an empty, unknown or reused code is refused), the push setting (0191), and the
// data link between a store and a DMM account: 6001 keeps the issuing account's password for seven days, 6002
// and 6010 check the ID and password sent against it (status 3: wrong or expired, 5: both accounts of the same
// platform); 6010 moves the asking account onto the issuing one (a DMM id follows it) and locks the issuer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class Api
    {
        /// <summary>Per account: the serial codes used, the push setting sent, the link password's time limit.</summary>
        readonly Dictionary<Account, (HashSet<string> Pins, int Push, DateTime LinkLimit)> menuBooks = new Dictionary<Account, (HashSet<string>, int, DateTime)>();

        static readonly bool menuHandlers =
            Handles("IXVEBEX0003", (api, a, d, p, now) =>
            {
                int cash = a.Get("buy_cash");
                var month = new DateTime(now.Year, now.Month, 1).AddMonths(7).AddSeconds(-1);
                d["cash"] = cash;
                d["limit"] = cash > 0 ? Time(month) : "0000-00-00 00:00:00";
            }) &&
            Handles("IXVEBEX5000", (api, a, d, p, now) =>
            {
                var book = api.MenuBook(a);
                string code = Str(p, "pin_code") ?? "", good = (string)d["pin_code"];
                d.Remove("pin_code");
                if (code != good) { api.refusal = 20; d.Remove("pin_reward"); return; }
                if (!book.Pins.Add(code)) { api.refusal = 21; d.Remove("pin_reward"); return; }
                foreach (JsonObject r in d["pin_reward"].AsArray())
                    a.AddPresent("シリアルコード", r, now);
            }) &&
            Handles("IXVEBEX0191", (api, a, d, p, now) => { var b = api.MenuBook(a); b.Push = Int(p, "push"); api.menuBooks[a] = b; }) &&
            Handles("IXVEBEX6001", (api, a, d, p, now) =>
            {
                var b = api.MenuBook(a);
                a.LinkPassword = Str(p, "link_password");
                b.LinkLimit = now.AddDays(7);
                api.menuBooks[a] = b;
                d["status"] = 0;
                d["limit_time"] = Time(b.LinkLimit);
            }) &&
            Handles("IXVEBEX6002", (api, a, d, p, now) => api.Link(a, d, p, now, false)) &&
            Handles("IXVEBEX6010", (api, a, d, p, now) => api.Link(a, d, p, now, true));

        (HashSet<string> Pins, int Push, DateTime LinkLimit) MenuBook(Account a)
        {
            if (!menuBooks.ContainsKey(a)) menuBooks[a] = (new HashSet<string>(), 1, DateTime.MinValue);
            return menuBooks[a];
        }

        // The asker may have no account yet (a new install taking its data over); a DMM asker posts the plain form.
        void Link(Account a, JsonObject d, JsonObject p, DateTime now, bool carryOut)
        {
            foreach (string key in new[] { "player", "link_player" }) d.Remove(key);
            bool askerDmm = p.ContainsKey("request");
            Account target = accounts.FirstOrDefault(x => x != a && x.LinkId == Str(p, "link_id") && x.LinkPassword != null
                && x.LinkPassword == Str(p, "link_password") && MenuBook(x).LinkLimit >= now);
            d["status"] = target == null ? 3 : (target.DmmId != null) == askerDmm ? 5 : 0;
            if ((int)d["status"] != 0) return;
            if (!carryOut)
            {
                d["player"] = a == null ? new JsonObject { ["player_info"] = new JsonObject { ["rank"] = 0, ["buy_cash"] = 0 }, ["card"] = new JsonArray() } : Summary(a);
                d["link_player"] = Summary(target);
                return;
            }
            target.LockStatus = 1;
            target.LinkPassword = null;
            if (askerDmm)
            {
                target.DmmId = Str(p, "dmm_id") ?? Str(p, "viewer_id") ?? "dmm";
                if (a != null) a.DmmId = null;
            }
            d["open_unique_id"] = target.GameId;
            d["link_id"] = target.LinkId;
            d["link_status"] = 1;
        }
    }
}
