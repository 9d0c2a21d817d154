/*
 * Plays quests end to end and checks the printed screens and the server's account after each. A
 * quest goes from stage choice through a sortie with the recommended team and the automatic battle
 * to stepping through the result. The shared Sortie and Result command lists hold those steps, and
 * PlayToResult waits until the result screen prints. Normal, event and time quests are won; one
 * test loses a battle, one plays a main card into death with no bench, and one skips a battle from
 * the stage list.
 */
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        // From the team screen: the recommended team (the five best cards), sortie, and
        // the battle menu's auto setting on "change" so a member below half HP is swapped without asking.
        static readonly string[] Sortie =
        {
            "tap QuestDeckSelect.OnButtonRecommended", "click mRecommended(Clone)/yesButton",
            "tap QuestDeckSelect.SetSelectStartMemberWindow", "tap QuestBattleMenu.onClickAutoPopup",
        };

        // The result: the tap that moves on to the cards' exp, then the badge dialog closed.
        static readonly string[] Result = { "wait 20", "tap QuestBattleResult.onSkipAddExp", "wait 10", "tap ResultDialog.closeAction", "wait 2" };

        static void PlayToResult(GameSession game)
        {
            game.Do(Sortie);
            // Waits of 10 repeat until the result screen prints, at most 12 times, so a battle
            // that never ends still lets the test go on and fail on its asserts. The last wait of
            // 3 lets the result screen settle.
            for (int i = 0; i < 12 && !game.Show().Contains("<QuestBattleResult>"); i++) game.Do("wait 10");
            game.Do("wait 3");
        }

        [Fact]
        public void NormalQuestIsWonByDamageToItsResultWhichGivesCoinExpAndDrops()
        {
            using (var game = new GameSession().ToHome())
            {
                Account account = game.Server.Api.Accounts.Single();
                // World 1, then area 11, lists the stage names, and the check below finds 追跡 among
                // them.
                game.Do("tap Home.onQuestButton", "click 1", "click 11");
                Assert.Contains("mStageName \"追跡\"", game.Show());
                game.Do("click 路地裏の影");
                Assert.Contains("<QuestDeckSelect>", game.Show());
                game.Do(Sortie);
                game.Do("wait 5");
                string battle = game.Show();
                Assert.Contains("mTextCharaName \"影の獣\"", battle);
                // At most one line may still show full 800/800 HP, so damage is already landing by
                // the wait of 5.
                Assert.True(battle.Split('\n').Count(l => l.Contains("mTextHp \"800/800\"")) < 2);
                Assert.Contains("mTextMaxWave \"4\"", battle);
                // The server's AP is already 40 once the battle has started.
                Assert.Equal(40, account.Get("ap"));

                for (int i = 0; i < 12 && !game.Show().Contains("<QuestBattleResult>"); i++) game.Do("wait 10");
                string result = game.Show();
                Assert.Contains("mTextBlockAndStageName \"1-1 路地裏 / 路地裏の影\"", result);
                game.Do(Result);
                // The result gives 100 money and 55 exp. Every card of deck 1 on the server then
                // has exp 55, up from a fresh 0.
                Assert.Contains("mTextMoney \"<color=#EFEDAA>100</color>マニー\"", game.Show());
                Assert.Contains("mTextGetExp \"55\"", game.Show());
                Assert.All(account.Decks[1].Select(account.Card), c => Assert.Equal(55, (int)c["exp"]));
                // The drops raise items 3 and 4 to 12 and 11.
                Assert.Equal(12, account.Items[3]);
                Assert.Equal(11, account.Items[4]);

                game.Do("tap QuestBattleResult.GoQuestBattleSelect");
                string stages = game.Show();
                Assert.Contains("<QuestBattleSelect>", stages);
                // Gold prints 50100, which is the 100 money on top of the 50000 a fresh account
                // holds.
                Assert.Contains("goldNumber \"50100\"", stages);
            }
        }

        [Fact]
        public void EventQuestShowsItsPointRewardsAndBonusCardsThenPlaysAStage()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onQuestButton", "tap SideMenu.OnEventButtleButton", "click mEventButton(Clone)");
                string page = game.Show();
                // The event's page lists only its first stage until that stage is cleared.
                Assert.Contains("mTextAreaName \"イベント 星祭りの夜\"", page);
                Assert.Contains("mStageName \"星祭りの屋台\"", page);
                Assert.DoesNotContain("星降る丘", page);

                // Change flips the page to the point rewards, which hides the stage list.
                game.Do("tap QuestEventBattleSelect.Change");
                string rewards = game.Show();
                Assert.Contains("mTextPoint \"1000\"", rewards);
                Assert.DoesNotContain("星祭りの屋台", rewards);
                game.Do("tap QuestEventBattleSelect.OnClickTokkouList");
                Assert.Contains("mTextTitle \"「イベント 星祭りの夜」 特効レポート\"", game.Show());
                Assert.Contains("mFullName \"鷲尾 カイ\"", game.Show());
                // The bonus dialog is closed, the page flipped back to the stages, and the first
                // stage chosen.
                game.Do("click mDialogTokkou(Clone)/noButton", "tap QuestEventBattleSelect.Change", "click 星祭りの屋台");

                PlayToResult(game);
                Assert.Contains("mTextAreaName \"イベント 星祭りの夜\"", game.Show());
                game.Do(Result);
                game.Do("tap QuestBattleResult.GoQuestBattleSelect");
                string after = game.Show();
                Assert.Contains("<QuestEventBattleSelect>", after);
                // Clearing the first stage opens 星降る丘. The points read 60 because a base of 50
                // with the bonus card's 20% added gives 50 × 1.2 = 60.
                Assert.Contains("mStageName \"星降る丘\"", after);
                // The recommended team holds a bonus card (+20%), and the raid keeps points of its own.
                Assert.Contains("mTextPoint \"60\"", after);
                game.Do("tap GlobalMenu.onHomeButton", "tap Home.onRaidButton", "wait 3");
                // The raid keeps its own event point count, which is still 0 after the quest.
                Assert.Contains("mTextEventPoint \"0\"", game.Show());
            }
        }

        [Fact]
        public void TimeQuestIsPlayedFromTheBlockOfItsRotation()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onQuestButton", "tap SideMenu.OnTimeButtleButton");
                string blocks = game.Show();
                Assert.Contains("mBlockName \"▶ 結晶の洞窟\"", blocks);
                Assert.Contains("mTextTimeLimit \"終了まで：あと", blocks);
                // The object named 3 opens the block in rotation, and then its stage is chosen by
                // name.
                game.Do("click 3", "click 結晶採掘");
                PlayToResult(game);
                Assert.Contains("mTextBlockAndStageName \"結晶の洞窟 / 結晶採掘\"", game.Show());
                // The first three result steps stop before the badge dialog is closed, so its
                // first-clear bonus header can be read. The remaining steps then close it.
                game.Do(Result.Take(3).ToArray());
                Assert.Contains("mTextHeadder \"初回クリアボーナス獲得\"", game.Show());
                game.Do(Result.Skip(3).ToArray());
                game.Do("tap QuestBattleResult.GoQuestBattleSelect");
                string after = game.Show();
                Assert.Contains("<QuestTimeBattleSelect>", after);
                // The block's marker has turned from ▶ to ▼ after the clear and the return.
                Assert.Contains("mBlockName \"▼ 結晶の洞窟\"", after);
            }
        }

        [Fact]
        public void LostBattleEndsAtHomeWithoutAContinueOrClearingTheStage()
        {
            using (var game = new GameSession().ToHome())
            {
                Account account = game.Server.Api.Accounts.Single();
                game.Do("tap Home.onQuestButton", "click 1", "click 11", "click 袋小路");
                game.Do(Sortie);
                // A lost battle reaches no result screen, so up to 20 waits of 10 run until Home
                // prints.
                for (int i = 0; i < 20 && !game.Show().Contains("<Home>"); i++) game.Do("wait 10");
                Assert.Contains("<Home>", game.Show());
                // The first card's exp is still 0, and the next stage has not been opened.
                Assert.Equal(0, (int)account.Cards[0]["exp"]);
                game.Do("tap Home.onQuestButton", "click 1", "click 11");
                Assert.DoesNotContain("大通りの騒ぎ", game.Show());
            }
        }

        [Fact]
        public void AMainThatDiesWithNoBenchAfterTheHalfHpViewStillEndsTheBattleAtHome()
        {
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            // The first session creates the account and its data folder. The second resumes on
            // both after the server's cards have been changed.
            var first = new GameSession(server: server).ToHome();
            // Tougher cards: a main first falls below half HP (the danger view), then dies with no card left to change in.
            foreach (var card in server.Api.Accounts[0].Cards) card["hp"] = (int)card["hp"] * 6;
            using (var game = new GameSession(dataDir: first.DataDir, server: server).ToHome())
            {
                game.Do("tap Home.onQuestButton", "click 1", "click 11", "click 袋小路");
                // Skip(2) leaves out the recommended team, so the deck the account already holds
                // goes out.
                game.Do(Sortie.Skip(2).ToArray());
                for (int i = 0; i < 20 && !game.Show().Contains("<Home>"); i++) game.Do("wait 10");
                Assert.Contains("<Home>", game.Show());
            }
            server.Stop();
        }

        [Fact]
        public void BattleSkipOnAStageWithAllBadgesStartsAndReportsTheBattleAndShowsTheResult()
        {
            using (var game = new GameSession().ToHome())
            {
                Account account = game.Server.Api.Accounts.Single();
                // Setting the recommended team on 追跡's team screen, going Home and back returns
                // the quest screen to the stage list.
                game.Do("tap Home.onQuestButton", "click 1", "click 11", "click 追跡", "tap QuestDeckSelect.OnButtonRecommended",
                    "click mRecommended(Clone)/yesButton", "tap GlobalMenu.onHomeButton", "tap Home.onQuestButton");
                string stages = game.Show();
                Assert.Contains("<QuestBattleSelect>", stages);
                Assert.Contains("mTextButton \"スキップ\"", stages);

                // The trophy button of 追跡 asks whether to skip the battle.
                game.Do("click 追跡/mButtonTrophy");
                Assert.Contains("messageLabel \"バトルをスキップしますか？\"", game.Show());
                game.Do("click prefabOsDialog(Clone)/yesButton", "wait 5");
                string result = game.Show();
                Assert.Contains("<QuestBattleResult>", result);
                Assert.Contains("mTextBlockAndStageName \"1-1 路地裏 / 追跡\"", result);
                Assert.Equal(40, account.Get("ap"));
                // Skipping still spends AP down to 40, and coin reaches 50120, 120 above the 50000
                // of a fresh account.
                Assert.Equal(50120, account.Get("coin"));
            }
        }
    }
}
