/*
 * End-to-end tests of drawing and exchanging. Each test drives a GameSession from home through the
 * gacha or item screens with scripted commands, then checks both the text Show returns and the
 * server-side account, which it reads through Player. Payments are checked against the stone
 * counter free_cash, which a test can set before a draw. The tests expect card 202 from the first
 * single draw and card 401 from the second.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class GachaTests
    {
        /// <summary>
        /// Path prefix of the premium gacha's menu; button names are appended to it.
        /// </summary>
        const string Premium = "gachamenu(Clone)/";

        /// <summary>
        /// The session's player is taken to be the last account on the server.
        /// </summary>
        static Account Player(GameSession game) { return game.Server.Api.Accounts.Last(); }

        /// <summary>
        /// Counts the account's card records whose m_partner_card_id equals cardId; the count is 0
        /// when there are none.
        /// </summary>
        static int Cards(GameSession game, int cardId) { return Player(game).Cards.Count(c => (int)c["m_partner_card_id"] == cardId); }

        /// <summary>Home → Gacha, premium tab.</summary>
        static GameSession ToPremium(GameSession game)
        {
            // Tab 1 is the premium gacha; the guaranteed-lineup test opens tab 2 instead.
            game.Do("tap Home.OnGachaButton", "wait 3", "click 1", "wait 2");
            return game;
        }

        [Fact]
        public void SingleAndTenDrawShowTheirResultsAndTakeTheStonesTheServerCounts()
        {
            using (var game = new GameSession().ToHome())
            {
                // 3300 stones pay for one single draw (300) and one ten draw (3000): 3300 goes to
                // 3000, then to 0.
                Player(game).Set("free_cash", 3300);
                ToPremium(game).Do("click " + Premium + "buttongachasingle", "wait 1");
                Assert.Contains("『プレミアムガチャ』 を購入しますか？", game.Show());
                game.Do("click buttonyes", "wait 3", "click animeskip", "wait 2");
                string one = game.Show();
                Assert.Contains("<GachaResult>", one);
                // A single draw shows exactly one result card line.
                Assert.Single(one.Split('\n'), l => l.Contains("<ResultCard>"));
                Assert.Equal(3000, Player(game).Get("free_cash"));

                game.Do("click closebutton", "wait 3");
                // After the result is closed, the menu shows the new stone count.
                Assert.Contains("stoneNumber \"3000\"", game.Show());
                game.Do("click " + Premium + "buttongacha", "wait 1", "click buttonyes", "wait 3", "click animeskip", "wait 2");
                string ten = game.Show();
                // Ten draws show nine result cards and one item icon, so one of the ten comes out
                // as an item.
                Assert.Equal(9, ten.Split('\n').Count(l => l.Contains("<ResultCard>")));
                Assert.Contains("mitemicon(Clone) <ItemIcon>", ten);
                Assert.Equal(0, Player(game).Get("free_cash"));
                game.Do("click closebutton", "wait 3");
                Assert.Contains("stoneNumber \"0\"", game.Show());
            }
        }

        [Fact]
        public void DrawWithTooFewStonesIsRefusedByTheGameBeforeAnyCall()
        {
            using (var game = new GameSession().ToHome())
            {
                // 200 stones is below a single draw's 300, so the draw is refused, and the
                // server's stone and card counts must stay as they were.
                Player(game).Set("free_cash", 200);
                int cards = Player(game).Cards.Count;
                ToPremium(game).Do("click " + Premium + "buttongachasingle", "wait 1", "click buttonyes", "wait 1");
                string shown = game.Show();
                // The \\n in this literal is a backslash and an n, matched as the shown message
                // holds them.
                Assert.Contains("ルビーが不足しています。\\n購入しますか？", shown);
                Assert.DoesNotContain("<GachaResult>", shown);
                Assert.Equal(200, Player(game).Get("free_cash"));
                Assert.Equal(cards, Player(game).Cards.Count);
            }
        }

        [Fact]
        public void TicketDrawSpendsOneTicketAndNoStones()
        {
            using (var game = new GameSession().ToHome())
            {
                // Ticket draw from the default account, which starts with 3000 stones.
                ToPremium(game).Do("click " + Premium + "buttonticket", "wait 1");
                Assert.Contains("『プレミアムガチャ』 をガチャ券で入手しますか?", game.Show());
                game.Do("click buttonyes", "wait 3", "click animeskip", "wait 2");
                Assert.Contains("<GachaResult>", game.Show());
                // The ticket count (item 10) reaches 0 after one draw, so the second ticket draw
                // below is refused.
                Assert.Equal(0, Player(game).Items[10]);
                Assert.Equal(3000, Player(game).Get("free_cash"));

                game.Do("click closebutton", "wait 3", "click " + Premium + "buttonticket", "wait 1", "click buttonyes", "wait 1");
                Assert.Contains("ガチャ券が足りません。", game.Show());
            }
        }

        [Fact]
        public void NewCardIsAddedWhileACardAlreadyHeldGainsALimitBreak()
        {
            using (var game = new GameSession().ToHome())
            {
                // Card 202 isn't held at the start; the first single draw adds it as a new card,
                // and no limit break text shows.
                Assert.Equal(0, Cards(game, 202));
                ToPremium(game).Do("click " + Premium + "buttongachasingle", "wait 1", "click buttonyes", "wait 3", "click animeskip", "wait 2");
                Assert.Equal(1, Cards(game, 202));
                Assert.DoesNotContain("限界突破", game.Show());

                game.Do("click closebutton", "wait 3", "click " + Premium + "buttongachasingle", "wait 1", "click buttonyes", "wait 3", "click animeskip", "wait 2");
                // The second draw gives card 401, which is already held, so its count stays 1, its
                // rebirth goes to 1 and the result shows the limit break label.
                Assert.Equal(1, Cards(game, 401));
                Assert.Equal(1, (int)Player(game).Cards.First(c => (int)c["m_partner_card_id"] == 401)["rebirth"]);
                Assert.Contains("limitbreakinfo \"限界突破\"", game.Show());
            }
        }

        [Fact]
        public void DrawAgainPlaysTheSameGachaWithTheSameCountAndPayment()
        {
            using (var game = new GameSession().ToHome())
            {
                ToPremium(game).Do("click " + Premium + "buttongachasingle", "wait 1", "click buttonyes", "wait 3", "click animeskip", "wait 2");
                // continuebutton repeats the last draw with the same count and payment, so two
                // single draws leave 3000 - 300 - 300 = 2400.
                game.Do("click continuebutton", "wait 1");
                Assert.Contains("『プレミアムガチャ』 を購入しますか？", game.Show());
                game.Do("click buttonyes", "wait 3", "click animeskip", "wait 2");
                Assert.Single(game.Show().Split('\n'), l => l.Contains("<ResultCard>"));
                Assert.Equal(2400, Player(game).Get("free_cash"));
                // Counts the second draw's card 401 whether it arrived as a second copy or as a
                // limit break of the held one: copies beyond the first plus rebirth must come to
                // 1.
                Assert.Equal(1, Cards(game, 401) - 1 + (int)Player(game).Cards.First(c => (int)c["m_partner_card_id"] == 401)["rebirth"]);
            }
        }

        [Fact]
        public void ClosingTheRevealStopsTheCardVoice()
        {
            using (var game = new GameSession().ToHome())
            {
                ToPremium(game).Do("click " + Premium + "buttongachasingle", "wait 1", "click buttonyes", "wait 3");
                // Console output is captured while the reveal is skipped, and the finally block
                // restores it so that an exception can't leave it redirected.
                var log = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(log);
                try { game.Do("click animeskip", "wait 1"); }
                finally { Console.SetOut(console); }
                Assert.Contains("stopVoice", log.ToString());
            }
        }

        [Fact]
        public void GuaranteedLineupListsTheEventGachasGuaranteedEntries()
        {
            using (var game = new GameSession().ToHome())
            {
                // Tab 2 holds the event gacha whose guaranteed lineup is listed.
                game.Do("tap Home.OnGachaButton", "wait 3", "click 2", "wait 2");
                game.Do("click 0/mDefineLinenupButton", "wait 2");
                string shown = game.Show();
                Assert.Contains("secretfilename \"『星祭りイベントガチャ』確定ラインナップ\"", shown);
                Assert.Contains("ユイ・夜明けの誓い", shown);
                Assert.Contains("レン・初任務", shown);
                // A card outside the guaranteed entries must not be listed.
                Assert.DoesNotContain("ユイ・初任務", shown);
            }
        }

        [Fact]
        public void MedalExchangeFromGachaTakesTheMedalsAndGivesTheCard()
        {
            using (var game = new GameSession().ToHome())
            {
                // Opens one medal exchange product, which needs 100 medals.
                game.Do("tap Home.OnGachaButton", "wait 3", "tap Gacha.OnClickTrade", "wait 3", "click productreport(Clone)/purchasebtn", "wait 1");
                Assert.Contains("requirewp \"100\"", game.Show());
                game.Do("click purshasebtn", "wait 2");
                string shown = game.Show();
                Assert.Contains("subtitle \"交換しました\"", shown);
                Assert.Contains("exchangeNumber \"50\"", shown);
                // The exchanged card 103 is now held once.
                Assert.Equal(1, Cards(game, 103));

                // Reached again through the side menu, the product shows that it is held once, and
                // a second exchange is refused for too few medals.
                game.Do("click closeButton", "tap SideMenu.OnFreeGachaButton", "wait 1");
                Assert.Contains("possessnum \"1\"", game.Show());
                game.Do("click productreport(Clone)/purchasebtn", "wait 1", "click purshasebtn", "wait 2");
                Assert.Contains("メダルが不足しています。", game.Show());
            }
        }

        [Fact]
        public void ExchangeTicketPicksACardThatGoesToThePresentBox()
        {
            using (var game = new GameSession().ToHome())
            {
                // Opens the item list and searches it to reach the exchange ticket.
                game.Do("tap Home.OnItemListButton", "wait 2", "click SearchButton", "wait 2");
                Assert.Contains("secretfilename \"レポート交換チケット\"", game.Show());
                game.Do("click ExchangeButton", "wait 1");
                Assert.Contains("mConfirmationText \"このレポートでよろしいですか？\"", game.Show());
                game.Do("click mExchangeButton", "wait 2");
                Assert.Contains("アイテムはプレゼントBOXに送られます。", game.Show());
                // The ticket (item 9) is used up, and the account gains an unreceived present of
                // item type 4, item 502.
                Assert.Equal(0, Player(game).Items[9]);
                Assert.Contains(Player(game).Presents, p => (int)p["item_type"] == 4 && (int)p["item_id"] == 502 && (int)p["received"] == 0);
            }
        }

        [Fact]
        public void RefusedTicketExchangeShowsTheGamesExpiryMessage()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.OnItemListButton", "wait 2", "click SearchButton", "wait 2", "click ExchangeButton", "wait 1");
                // The ticket is removed on the server after the confirmation has opened, so the
                // exchange is refused with the expiry message and no present is made.
                Player(game).Items[9] = 0;
                game.Do("click mExchangeButton", "wait 2");
                Assert.Contains("使用期限が切れています。", game.Show());
                Assert.DoesNotContain(Player(game).Presents, p => (int)p["item_id"] == 502);
            }
        }
    }
}
