/*
 * Drives a game client session through the raid and expedition screens with scripted taps, clicks
 * and waits. Each test then checks the rendered screen text from Show() and the server state held
 * in game.Server.Api. Raid tests reach the battle through the Home raid button, the battle select
 * and the deck select. They then read the boss record keyed by the first account's Uid and the
 * fixed stage. Expedition tests share one scripted path up to the member confirmation and then add
 * the final yes click, sometimes after injecting a conflicting slot record.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class RaidTests
    {
        /// <summary>
        /// Stage is the second half of the boss lookup key. BossHp matches the "/500000" maximum in
        /// the expected HP text, so the remaining HP shown is BossHp minus the stored Damage: with
        /// Damage 1200 the screen reads 498800/500000.
        /// </summary>
        const int Stage = 611, BossHp = 500000;

        /// <summary>
        /// Runs the whole way from Home to the battle start in two Do calls. The 40 wait lets the
        /// battle play out before the caller inspects the screen. Callers here ignore the returned
        /// output and read Show() instead.
        /// </summary>
        static string ToRaidBattle(GameSession game)
        {
            game.Do("tap Home.onRaidButton", "wait 3", "click mBattleSelect(Clone)", "wait 2");
            return game.Do("tap QuestRaidDeckSelect.onClickBattleStart", "wait 40");
        }

        static Api.Boss Boss(GameSession game)
        {
            Api.Boss boss;
            // TryGetValue leaves boss null when there is no record for (Uid, Stage). The tests
            // rely on that null to show that no battle started or that the boss was ended.
            game.Server.Api.Bosses.TryGetValue((game.Server.Api.Accounts[0].Uid, Stage), out boss);
            return boss;
        }

        [Fact]
        public void RaidBattleLowersTheBossHpShownOnTheRaidTop()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onRaidButton", "wait 3");
                // Before any battle the boss is untouched, so both the remaining and the maximum
                // HP read 500000.
                Assert.Contains("mTextRaidHp \"<color=#f80784><size=22>500000</size></color>/500000\"", game.Show());
                game.Do("click mBattleSelect(Clone)", "wait 2");
                Assert.Contains("<QuestRaidDeckSelect>", game.Show());
                game.Do("tap QuestRaidDeckSelect.onClickBattleStart", "wait 40");

                string top = game.Show();
                Assert.Contains("<QuestRaidBattleSelect>", top);
                // The damage is read back from the server rather than fixed, so the expected HP
                // text below is computed from it.
                int damage = Boss(game).Damage;
                Assert.True(damage > 0);
                Assert.Contains("<size=22>" + (BossHp - damage) + "</size></color>/500000", top);
                Assert.Contains("mTextEventPoint \"100\"", top);
                // A new account's bp reads 3 in the shop tests' shortage case, so one raid battle
                // takes it from 3 to 2.
                Assert.Equal(2, game.Server.Api.Accounts[0].Get("bp"));
            }
        }

        [Fact]
        public void TooLittleBpOpensTheBpHealAndStartsNoBattle()
        {
            using (var game = new GameSession().ToHome())
            {
                // With bp at 0 the start must stop at the deck select with the heal dialog open.
                // The short final wait is enough because no battle runs.
                game.Server.Api.Accounts[0].Set("bp", 0);
                game.Do("tap Home.onRaidButton", "wait 3", "click mBattleSelect(Clone)", "wait 2", "tap QuestRaidDeckSelect.onClickBattleStart", "wait 2");
                string shown = game.Show();
                Assert.Contains("<QuestRaidDeckSelect>", shown);
                Assert.Contains("<APHealDialog>", shown);
                Assert.Null(Boss(game));
            }
        }

        [Fact]
        public void BeatingTheBossShowsTheBattleResultAndEndsThatBoss()
        {
            using (var game = new GameSession().ToHome())
            {
                // Presets the boss one HP short of its maximum, so any positive damage defeats it.
                // The record is then gone, which Boss() reports as null.
                game.Server.Api.Bosses[(game.Server.Api.Accounts[0].Uid, Stage)] = new Api.Boss { Damage = BossHp - 1, FirstHit = DateTime.Now };
                ToRaidBattle(game);
                string result = game.Show();
                Assert.Contains("<QuestBattleResult>", result);
                Assert.Contains("mTextAreaName \"大討伐 黒竜襲来\"", result);
                Assert.Null(Boss(game));
            }
        }

        [Fact]
        public void RaidBattleWithFewerThanFivePartnersOwnedEndsOnTheRaidTop()
        {
            // A separate server is used so that it outlives the first session and the account's
            // cards can be cut between the two sessions.
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            var first = new GameSession(server: server).ToHome();
            // Only the cards of the first two partners stay (the default deck's), so two characters attack instead of five.
            server.Api.Accounts[0].Cards.RemoveAll(c => (int)c["m_partner_id"] > 3);
            // Reusing the first session's data directory logs in as the same account, which now
            // holds only the trimmed card list.
            using (var game = new GameSession(dataDir: first.DataDir, server: server).ToHome())
            {
                ToRaidBattle(game);
                Assert.Contains("<QuestRaidBattleSelect>", game.Show());
                Assert.True(Boss(game).Damage > 0);
            }
            server.Stop();
        }

        /// <summary>
        /// Shared script from Home to the member confirmation: it opens the journey menu, picks a
        /// stage node, and fills member slots 1 and 2 through their select and ok buttons. It stops
        /// before the final yes so that a test can inject a record first.
        /// </summary>
        static readonly string[] ToExpedition =
        {
            "tap Home.onQuestButton", "wait 2", "tap SideMenu.OnJourneyButton", "wait 3", "click mNotSelect", "wait 1",
            "click mExpeditionSelectNode(Clone)", "wait 1", "click select1Button", "wait 2", "click okButton", "wait 2", "click 1/mButton", "wait 2",
            "click select2Button", "wait 2", "click okButton", "wait 2", "click 2/mButton", "wait 2",
        };

        [Fact]
        public void ExpeditionIsSentAndComesBackWithItsResult()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(ToExpedition.Concat(new[] { "click mMemberSelectDialog/yesButton", "wait 5" }).ToArray());
                var account = game.Server.Api.Accounts[0];
                Assert.Single(account.Expeditions);
                // The notification delay must exceed six hours less a minute, which is why the
                // later clock jump of 7 hours is past the return time.
                Assert.Contains(UniLocalNotification.Scheduled, n => n.id.ToString() == "EXPEDITION_3" && n.delaySeconds > 6 * 3600 - 60);
                Assert.Contains("ReturnButton", game.Show());

                int coin = account.Get("coin");
                // Replacing the server Clock makes the expedition count as finished without real
                // waiting; the next journey visit collects it.
                game.Server.Api.Clock = () => DateTime.Now.AddHours(7);
                game.Do("tap Home.onQuestButton", "wait 2", "tap SideMenu.OnJourneyButton", "wait 5");
                string result = game.Show();
                Assert.Contains("<ExpeditionResultDialog>", result);
                Assert.Contains("mTextCoin \"500\"", result);
                Assert.Empty(account.Expeditions);
                // The reward is 500 coin, shown in the dialog and added to the balance read just
                // before the return.
                Assert.Equal(coin + 500, account.Get("coin"));
            }
        }

        [Fact]
        public void AnEarlyReturnBringsThePartnersBackWithoutReward()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(ToExpedition.Concat(new[] { "click mMemberSelectDialog/yesButton", "wait 5" }).ToArray());
                var account = game.Server.Api.Accounts[0];
                int coin = account.Get("coin");
                // Returning early asks for confirmation first; the yes click then yields a result
                // dialog, but coin must stay unchanged.
                game.Do("click ReturnButton", "wait 1");
                Assert.Contains("途中帰還", game.Show());
                game.Do("click yesButton", "wait 5");
                Assert.Contains("<ExpeditionResultDialog>", game.Show());
                Assert.Empty(account.Expeditions);
                Assert.Equal(coin, account.Get("coin"));
            }
        }

        [Fact]
        public void ASlotAlreadyInUseIsRefused()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(ToExpedition);
                var account = game.Server.Api.Accounts[0];
                // Injects an expedition already holding slot 3 with a return time an hour ahead.
                // The yes click must then be refused, so the list keeps only this record and the
                // error dialog shows the APIID and ERROR pair.
                account.Expeditions.Add(new System.Text.Json.Nodes.JsonObject
                {
                    ["id"] = 99, ["m_expedition_stage_id"] = 11, ["m_partner_id1"] = 4, ["u_partner_card_id1"] = 3, ["m_partner_id2"] = 5, ["u_partner_card_id2"] = 4,
                    ["status"] = 0, ["condition"] = 0, ["sensitivity"] = 0, ["return_time"] = Api.Time(DateTime.Now.AddHours(1)), ["slot"] = 3,
                });
                game.Do("click mMemberSelectDialog/yesButton", "wait 5");
                Assert.Single(account.Expeditions);
                Assert.Contains("messageLabel \"通信エラーが発生しました。\\n(APIID:4102、ERROR:21)\"", game.Show());
            }
        }
    }
}
