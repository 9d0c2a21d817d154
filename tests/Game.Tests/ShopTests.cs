/*
 * Covers the stone shop, the item shop and the AP and BP recovery dialogs, each through a fresh
 * session. Each test checks the rendered screen text and account fields such as free_cash,
 * buy_cash, ap, bp and Items. Store purchases are steered by the static
 * Prime31.GoogleIAB.NextPurchaseSucceeds flag, set before a purchase click. Server failures are
 * injected through Api.ErrorCodes keyed by API id and removed again to test recovery. The DMM test
 * runs its own server with a StringWriter log so that it can check the order of the API calls.
 */
using System.IO;
using System.Linq;
using BL;
using Server;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // Header → stone shop; the age bracket is past its recheck time on a new account, so the age dialog comes first.
        static string ToStoneShop(GameSession game, int ageType)
        {
            game.Do("tap Header.OnBuyStone");
            Assert.Contains("mTextAgeType3Limit \"制限なし\"", game.Show());
            // The bracket number goes with the confirm tap. Bracket 3, whose limit reads 制限なし,
            // lets the purchase through, while bracket 1 leads to the monthly cap refusal.
            game.Do("tap ShopBuyStone.AgeConfirm " + ageType);
            return game.Show();
        }

        [Fact]
        public void StoreStoneShopListsTheStoreProductsAndAnUnpaidPurchaseEndsInTheStoreFailure()
        {
            using (var game = new GameSession().ToHome())
            {
                string shop = ToStoneShop(game, 3);
                // The store build lists four products, against three on the DMM build below.
                Assert.Equal(4, shop.Split('\n').Count(l => l.Contains("PurchaseDiamond(Clone) <PurchaseDiamond> [button]")));
                // The label's 310 is the sum of its parts, 300 paid plus 10 free.
                Assert.Contains("mTextRuby \"310<size=22>ルビー</size>\\n<size=18><color=#f80784>（有償300+無償10）</color></size>\"", shop);
                Assert.Contains("wp \"あと  ", shop);

                game.Do("click mButtonInfo");
                Assert.Contains("5500ルビー＋おまけ", game.Show());

                // NextPurchaseSucceeds is not set, so the purchase ends in the store failure and
                // the stones stay at the starting 3000.
                game.Do("click PurchaseDiamond(Clone)");
                string after = game.Show();
                Assert.Contains("購入に失敗しました。\\nストアエラー", after);
                Assert.Contains("stoneNumber \"3000\"", after);
            }
        }

        [Fact]
        public void PaidStorePurchaseIsCheckedByTheServerAndItsStonesReachTheHeader()
        {
            using (var game = new GameSession().ToHome())
            {
                ToStoneShop(game, 3);
                Prime31.GoogleIAB.NextPurchaseSucceeds = true;
                game.Do("click PurchaseDiamond(Clone)");
                string after = game.Show();
                Assert.Contains("「アイテム」の購入が完了しました。", after);
                // The starting 3000 stones plus the 5000 bought give 8500. buy_cash records the
                // same 5000 and a present with its message is stored.
                Assert.Contains("stoneNumber \"8500\"", after);
                var account = game.Server.Api.Accounts.Single();
                Assert.Equal(5000, account.Get("buy_cash"));
                Assert.Contains(account.Presents, p => (string)p["message"] == "期間限定ルビー×5000");
            }
        }

        [Fact]
        public void PurchaseOverTheMonthlyCapOfTheAgeBracketIsRefusedBeforeTheStore()
        {
            using (var game = new GameSession().ToHome())
            {
                ToStoneShop(game, 1);
                Prime31.GoogleIAB.NextPurchaseSucceeds = true;
                game.Do("click PurchaseDiamond(Clone)");
                // The flag is reset right after the click, so it does not stay set once this
                // purchase is refused.
                Prime31.GoogleIAB.NextPurchaseSucceeds = false;
                Assert.Contains("月の課金限度額を超えているため購入できません。", game.Show());
                Assert.Equal(1, game.Server.Api.Accounts.Single().Get("age_type"));
                Assert.Equal(0, game.Server.Api.Accounts.Single().Get("buy_cash"));
            }
        }

        [Fact]
        public void PurchaseWhoseReceiptCheckFailedIsRestoredOnTheNextVisit()
        {
            using (var game = new GameSession().ToHome())
            {
                ToStoneShop(game, 3);
                // With this API answering error 11, the paid purchase gets no completion message
                // and the stones stay at 3000.
                game.Server.Api.ErrorCodes["IXVEBEX0993"] = 11;
                Prime31.GoogleIAB.NextPurchaseSucceeds = true;
                game.Do("click PurchaseDiamond(Clone)");
                Assert.DoesNotContain("購入が完了しました", game.Show());
                Assert.Contains("stoneNumber \"3000\"", game.Show());

                // Once the injected error is removed, reopening the shop delivers the pending
                // stones: 3000 + 5000 = 8500.
                game.Server.Api.ErrorCodes.Remove("IXVEBEX0993");
                game.Do("tap Header.OnBuyStone", "wait 3");
                string after = game.Show();
                Assert.Contains("未受取のルビーを受け取りました。", after);
                Assert.Contains("stoneNumber \"8500\"", after);
            }
        }

        [Fact]
        public void DmmPurchaseAsksForTheChargeAndTheCancelledPaymentViewCancelsIt()
        {
            var log = new StringWriter();
            var server = new GameServer { Log = log };
            server.Start(0);
            using (var game = new GameSession(dmm: true, server: server).ToHome())
            {
                game.Do("tap Header.OnBuyStone");
                string shop = game.Show();
                Assert.Equal(3, shop.Split('\n').Count(l => l.Contains("PurchaseDiamond(Clone) <PurchaseDiamond> [button]")));
                Assert.Contains("price \"<size=24>2400</size><size=18>DMMポイント</size>\"", shop);

                game.Do("click PurchaseDiamond(Clone)");
                Assert.Contains("キャンセルしました", game.Show());
                string calls = log.ToString();
                // The first occurrence of each API id in the server log must appear in this order:
                // 0980, then 0990, then 0992.
                Assert.True(calls.IndexOf("IXVEBEX0980") < calls.IndexOf("IXVEBEX0990") && calls.IndexOf("IXVEBEX0990") < calls.IndexOf("IXVEBEX0992"));
                // The cancelled payment leaves free_cash at the starting 3000.
                Assert.Equal(3000, game.Server.Api.Accounts.Single().Get("free_cash"));
            }
        }

        [Fact]
        public void ItemShopFromTheShopTopBuysAnItemWithStones()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onShopButton", "wait 2");
                Assert.Contains("mTextTitle \"調達\"", game.Show());
                game.Do("tap ShopTop.OnClickItem");
                string shop = game.Show();
                Assert.Equal(3, shop.Split('\n').Count(l => l.Contains("productitem(Clone) <ProductItem>")));
                Assert.Contains("itemname \"プレミアムガチャチケット\"", shop);

                // The first click, on purchasebtn, opens the confirmation with the 300 stone
                // price. The second, on the button named purshasebtn, buys.
                game.Do("click purchasebtn");
                Assert.Contains("requirewp \"300\"", game.Show());
                game.Do("click purshasebtn");
                string after = game.Show();
                Assert.Contains("msg \"プレミアムガチャチケット×1\"", after);
                // 3000 - 300 = 2700 stones, and Items[10] reaches 2, so the account already held
                // one ticket.
                Assert.Contains("stoneNumber \"2700\"", after);
                Assert.Equal(2, game.Server.Api.Accounts.Single().Items[10]);

                // Opened again, the ticket's tile shows the new count (2, as the BP potion's).
                game.Do("click closeButton", "tap SideMenu.OnEventGachaButton");
                Assert.Equal(2, game.Show().Split('\n').Count(l => l.Contains("possessnum \"2\"")));
            }
        }

        [Fact]
        public void ItemPurchaseWithTooFewStonesOffersTheStoneShop()
        {
            using (var game = new GameSession().ToHome())
            {
                // With 350 stones, the first 300 stone buy leaves 50, too few for a second one.
                game.Server.Api.Accounts.Single().Set("free_cash", 350);
                game.Do("tap Home.OnItemPurchaseButton", "click purchasebtn", "click purshasebtn", "click closeButton", "wait 1");
                Assert.Contains("stoneNumber \"50\"", game.Show());

                game.Do("click purchasebtn", "click purshasebtn");
                Assert.Contains("ルビーが不足しています。購入しますか？", game.Show());
                game.Do("click yesButton", "wait 1");
                Assert.Contains("ShopBuyStone <ShopBuyStone>", game.Show());
                // Items[10] is still 2, so only the first purchase went through.
                Assert.Equal(2, game.Server.Api.Accounts.Single().Items[10]);
            }
        }

        [Fact]
        public void OlderShopHubLeadsToTheStoneAndItemShops()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onShopButton", "wait 2", "tap GlobalMenu.onShopButton");
                Assert.Contains("Shop <Shop>", game.Show());
                game.Do("tap Shop.OnBuyItem");
                Assert.Contains("ShopBuyItem <ShopBuyItem>", game.Show());
                game.Do("tap SideMenu.OnMoneyGachaButton");
                Assert.Contains("ShopBuyStone <ShopBuyStone>", game.Show());
            }
        }

        [Fact]
        public void HeaderApRecoversWithStonesThenTheFullTankIsShown()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Header.OnAP");
                string dialog = game.Show();
                Assert.Contains("mTextConfirmationAlert \"APの回復方法を選択\"", dialog);
                // A full recovery costs 50 stones, so the header later reads 3000 - 50 = 2950.
                Assert.Contains("mTextConfirmationRequireWp \"50ルビーで全回復\"", dialog);

                game.Do("tap APHealDialog.ViewWpHeal", "click mButtonWpUse");
                Assert.Contains("APを回復しました", game.Show());
                game.Do("click okButton", "wait 1");
                string after = game.Show();
                Assert.Contains("apNumber \"<color=#EEEEA8>60</color>/60\"", after);
                Assert.Contains("stoneNumber \"2950\"", after);
                // With AP full, no AP notification stays scheduled.
                Assert.DoesNotContain(UniLocalNotification.Scheduled, n => n.id.Equals(PushNotificationFlag.AP));

                game.Do("tap Header.OnAP");
                Assert.Contains("mTextFullTank \"APが上限以上のため回復できません\"", game.Show());
                // The second open spends nothing, so free_cash remains at 2950.
                Assert.Equal(2950, game.Server.Api.Accounts.Single().Get("free_cash"));
            }
        }

        [Fact]
        public void RecoveryItemsRaiseApAndBpByTheirShareOfTheMaximum()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Header.OnAP", "tap APHealDialog.ViewItemHeal");
                // An item can push AP past its maximum, here to 75 of 60, and the header then
                // shows it in a different color.
                Assert.Contains("mTextAfterAp \"75/60\"", game.Show());
                game.Do("click useButton");
                Assert.Contains("APを回復しました", game.Show());
                game.Do("click okButton", "wait 1");
                Assert.Contains("<color=#5AB6A7>75</color>/60", game.Show());

                // The tap with argument 0 opens the BP heal dialog directly. One item use raises
                // bp from 3 to 4.
                game.Do("tap IXVEBEXManager.CreateBpHealDialog 0", "tap APHealDialog.ViewItemHeal", "click useButton");
                Assert.Contains("BPを回復しました", game.Show());
                var account = game.Server.Api.Accounts.Single();
                Assert.Equal(4, account.Get("bp"));
                Assert.Equal(2, account.Items[1]);
                Assert.Equal(1, account.Items[2]);
            }
        }

        [Fact]
        public void StoneRecoveryWithTooFewStonesShowsTheShortagePanel()
        {
            using (var game = new GameSession().ToHome())
            {
                // The account gets 10 stones against the 50 needed. The stone shop tap comes first
                // because, as in the AP test below, its answer tells the client the new balance.
                game.Server.Api.Accounts.Single().Set("free_cash", 10);
                game.Do("tap Header.OnBuyStone");
                game.Do("tap IXVEBEXManager.CreateBpHealDialog 2", "tap APHealDialog.ViewWpHeal", "click mButtonWpUse");
                string shortage = game.Show();
                Assert.Contains("mTextRequireWp \"必要ルビー:<color=#00a38e>50</color>\"", shortage);
                Assert.DoesNotContain("mTextConfirmationAlert", shortage);
                Assert.DoesNotContain("BPを回復しました", shortage);
                // The shortage panel replaces the confirmation, so no recovery happens and bp
                // stays at 3.
                Assert.Equal(3, game.Server.Api.Accounts.Single().Get("bp"));
            }
        }

        [Fact]
        public void StageStartWithTooLittleApAsksForARecoveryAndThenGoesOn()
        {
            using (var game = new GameSession().ToHome())
            {
                // AP spent elsewhere: the client learns it with the next answer (the stone shop's payment info).
                game.Server.Api.Accounts.Single().Set("ap", 2);
                game.Do("tap Header.OnBuyStone", "tap GlobalMenu.onHomeButton", "wait 2");
                // The stage needs 5 AP against the 2 held, so the recovery dialog opens instead of
                // the deck select.
                game.Do("tap Home.onQuestButton", "click 1", "click 11", "click 路地裏の影");
                string dialog = game.Show();
                Assert.Contains("mTextConfirmationAlert \"APが足りません\"", dialog);
                Assert.Contains("mTextRequireAp \"必要AP:5\"", dialog);
                Assert.DoesNotContain("<QuestDeckSelect>", dialog);

                // After the stone recovery, clicking the same stage again goes through, and AP
                // stands at the maximum of 60.
                game.Do("tap APHealDialog.ViewWpHeal", "click mButtonWpUse", "click okButton", "wait 1", "click 路地裏の影");
                Assert.Contains("<QuestDeckSelect>", game.Show());
                Assert.Equal(60, game.Server.Api.Accounts.Single().Get("ap"));
            }
        }
    }
}
