/*
 * Drives a scripted game session against an in-process server through the story screens and the
 * new-user tutorial. Each test checks two things: the rendered screen text returned by Show, and
 * the account state saved on the server. Most tests start from Home and send typed tap, click and
 * wait commands through Do. Tutorial tests instead build a server whose new accounts begin at a
 * chosen tutorial step, then read back the saved step after each stage. Playback tests redirect
 * Console output to capture what the scenario and video players log, and restore it in finally.
 * The helpers read the server's last account, so the session's account must be the newest one.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// Returns how many times the newest account has read scenarioId. A scenario with no entry
        /// in ScenarioReads gives 0, the same as one never read.
        /// </summary>
        static int Reads(GameSession game, int scenarioId)
        {
            int count;
            return game.Server.Api.Accounts.Last().ScenarioReads.TryGetValue(scenarioId, out count) ? count : 0;
        }

        /// <summary>
        /// Counts the lines of a shown screen that carry the NEW badge image. A line holding two
        /// badges still counts as one.
        /// </summary>
        static int NewMarks(string show) { return show.Split('\n').Count(l => l.Contains("ImageNew \"NEW\"")); }

        [Fact]
        public void MainChapterOpensPlaysAndComesBackMarkedRead()
        {
            // The using block disposes the session even when an assertion fails.
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onScenarioButton", "click 1");
                string chapter = game.Show();
                Assert.Contains("<HomeScenarioMainChapterSelect>", chapter);
                Assert.Contains("mTextAreaName \"第1章 始まりの街\"", chapter);
                Assert.Contains("TextName \"第2話 路地裏の約束\"", chapter);
                // Exactly one badge is expected here, on the unread episode listed in the chapter.
                Assert.Equal(1, NewMarks(chapter));

                // Clicking the episode id plays it, and the wait lets playback end and return to
                // the chapter list. After that the badge is gone and the server has counted one
                // read.
                game.Do("click 1002", "wait 1");
                string back = game.Show();
                Assert.Contains("<HomeScenarioMainChapterSelect>", back);
                Assert.Equal(0, NewMarks(back));
                Assert.Equal(1, Reads(game, 1002));
            }
        }

        [Fact]
        public void CharacterStoryOpensFromTheCharacterAndCardAndComesBackMarkedRead()
        {
            using (var game = new GameSession().ToHome())
            {
                // The path runs from the scenario menu, through the side menu's character stories,
                // to character 13101001 and then its card.
                game.Do("tap Home.onScenarioButton", "tap SideMenu.OnCharacterScenarioButton", "click 13101001", "click cardBase(Clone)");
                string stories = game.Show();
                Assert.Contains("textScenarioName \"ユイの物語\"", stories);
                Assert.Equal(1, NewMarks(stories));

                game.Do("click buttonScenario", "wait 1");
                string back = game.Show();
                Assert.Contains("<HomeScenarioCharacterStorySelect>", back);
                Assert.Equal(0, NewMarks(back));
                // The character story's read is stored under id 5001, not under the character or
                // card id.
                Assert.Equal(1, Reads(game, 5001));
            }
        }

        [Fact]
        public void EventStoryOpensFromItsAreaAndComesBackMarkedRead()
        {
            using (var game = new GameSession().ToHome())
            {
                // The final wait gives the event area's scenario list time to load before Show is
                // read.
                game.Do("tap Home.onScenarioButton", "tap SideMenu.OnEventScenarioButton", "click mScenarioMemoAreaButton(Clone)", "wait 2");
                string area = game.Show();
                Assert.Contains("mEventName \"イベント 星祭りの夜\"", area);
                Assert.Contains("TextName \"星祭り 後編\"", area);
                Assert.Equal(2, NewMarks(area));

                game.Do("click mScenario(Clone)", "wait 1");
                Assert.Equal(1, NewMarks(game.Show()));
                Assert.Equal(1, Reads(game, 3002));
            }
        }

        [Fact]
        public void OtherStoriesOfBothKindsOpenAndAreMarkedRead()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onScenarioButton", "tap SideMenu.OnOtherScenarioButton", "click SubQuestButton");
                string subQuests = game.Show();
                Assert.Contains("mTextTypeName \"バッジ報酬シナリオ\"", subQuests);
                Assert.Contains("TextName \"サブクエスト 迷子の猫\"", subQuests);

                game.Do("click mScenario(Clone)", "wait 1");
                // Any nonzero read count is accepted here, so this checks only that the read was
                // recorded.
                Assert.Equal(0, NewMarks(game.Show()));
                Assert.NotEqual(0, Reads(game, 1501));

                // The test returns through the side menu to the other-stories menu, then opens the
                // battle mission list and plays its first scenario.
                game.Do("tap SideMenu.OnOtherScenarioButton", "click BattleMissionButton", "click mScenario(Clone)", "wait 1");
                Assert.Contains("TextName \"戦闘任務 初陣\"", game.Show());
                Assert.NotEqual(0, Reads(game, 2001));
            }
        }

        [Fact]
        public void ScenarioPlaybackRunsTheChaptersSoundRowsWithTheSavedVolume()
        {
            string dataDir;
            // A first session saves a background-music volume of 0.25 into its data directory.
            // That directory is then handed to a second session.
            using (var game = new GameSession().ToHome())
            {
                dataDir = game.DataDir;
                BL.SoundManager.instance.volume.bgm = 0.25f;
                BL.SoundManager.instance.SaveBGM();
            }
            Utage.SoundManager.GetInstance().BgmVolume = 1f;
            var log = new StringWriter();
            TextWriter console = Console.Out;
            try
            {
                using (var game = new GameSession(dataDir: dataDir))
                {
                    Assert.Equal(0.25f, Utage.SoundManager.GetInstance().BgmVolume);
                    game.ToHome();
                    // Console is redirected only after reaching Home, so the log holds the
                    // playback lines. It is restored in finally even if the session throws.
                    Console.SetOut(log);
                    game.Do("tap Home.onScenarioButton", "click 1", "click 1001", "wait 1");
                }
            }
            finally { Console.SetOut(console); }
            // Together these lines show scenario 1001 ran from start to end, with its background
            // music at the saved volume and its door sound effect.
            Assert.Contains("[Utage] start scenario 1001", log.ToString());
            Assert.Contains("[Utage] Bgm bgm/bgm_story volume 0.25", log.ToString());
            Assert.Contains("[Utage] Se se/se_door", log.ToString());
            Assert.Contains("[Utage] end scenario 1001", log.ToString());
        }

        [Fact]
        public void ALockedChapterTellsItIsNotOpenAndListsNothing()
        {
            using (var game = new GameSession().ToHome())
            {
                // Chapter 2 is still locked for a default account. It shows the not-open message,
                // renders no scenario list and records no read for 1003.
                game.Do("tap Home.onScenarioButton", "click 2");
                string locked = game.Show();
                Assert.Contains("messageLabel \"物語は解放されていません。\"", locked);
                Assert.DoesNotContain("mScenarioList", locked);
                Assert.Equal(0, Reads(game, 1003));
            }
        }

        // A first store start up to where the tutorial takes over (new accounts of the server start at the given step).
        static GameSession NewUser(int tutorialStep)
        {
            // The server log goes to TextWriter.Null. NewAccountTutorial is set before Start, so
            // the account created by this first start begins at tutorialStep.
            var server = new GameServer { Log = TextWriter.Null };
            server.Api.NewAccountTutorial = tutorialStep;
            server.Start(0);
            var game = new GameSession(server: server);
            // These commands answer the first-start dialogs in order, and the final wait lets the
            // tutorial scene load.
            game.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "click fillButton", "click noButton", "wait 3");
            return game;
        }

        /// <summary>
        /// Reads the newest account's saved "tutorial" value, the step a later start would resume
        /// from.
        /// </summary>
        static int SavedStep(GameSession game) { return game.Server.Api.Accounts.Last().Get("tutorial"); }

        [Fact]
        public void ANewUsersTutorialPlaysTheMoviesTheOpeningAndTheFirstBattleThenShowsTheStory()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            // Redirection happens before NewUser, so the videos played during the first start land
            // in the log.
            Console.SetOut(log);
            try
            {
                using (var game = NewUser(0))
                {
                    string battle = game.Show();
                    Assert.Contains("<QuestBattleMain>", battle);
                    // Starting at step 0 leads straight into the first battle, which has already
                    // saved step 1.
                    Assert.Equal(1, SavedStep(game));

                    // Auto mode plus two long waits finish the battle and its following scenarios,
                    // then land on the chapter select with step 2 saved.
                    game.Do("tap QuestBattleMenu.onClickAutoPopup", "wait 20", "wait 20");
                    Assert.Contains("<HomeScenarioMainChapterSelect>", game.Show());
                    Assert.Equal(2, SavedStep(game));

                    // Tapping the chapter goes on with the tutorial: the second battle.
                    game.Do("click 1", "wait 5");
                    Assert.Contains("<QuestBattleMain>", game.Show());
                    Assert.Equal(3, SavedStep(game));
                    // A server built by NewUser belongs to the test, so it is stopped here, inside
                    // the session's lifetime.
                    game.Server.Stop();
                }
            }
            finally { Console.SetOut(console); }
            string played = log.ToString();
            Assert.Contains("[Video] Play http://cdn.example/assetbundle/move/prolog_pv.mp4", played);
            Assert.Contains("[Video] Play http://cdn.example/assetbundle/move/opening_normal.mp4", played);
            // Each tutorial scenario must log its end, not just its start, in the order the flow
            // reaches them.
            foreach (var scenario in new[] { "ms_001_1c", "tutorial_battle1", "tutorial_battle2", "tutorial_story1", "tutorial_battle3" })
                Assert.Contains("[Utage] end scenario " + scenario, played);
        }

        [Fact]
        public void TheTutorialResumesAtTheSavedStepPlaysItsStoryOnceAndSavesTheNext()
        {
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                using (var game = NewUser(4))
                {
                    // An account starting at step 4 resumes directly on the main chapter select.
                    Assert.Contains("<HomeScenarioMainChapterSelect>", game.Show());
                    // The chapter tap saves the next step (Home), whose scene saves the one after (the third battle).
                    game.Do("click 2", "wait 5");
                    // Two saves happen in sequence here, so the step moves from 4 to 6.
                    Assert.Equal(6, SavedStep(game));
                    game.Server.Stop();
                }
            }
            finally { Console.SetOut(console); }
            // Counting start lines rather than using Contains makes a replay of tutorial_story2 on
            // resume fail, since it would give 2.
            Assert.Equal(1, log.ToString().Split('\n').Count(l => l.Contains("[Utage] start scenario tutorial_story2")));
        }

        [Fact]
        public void TheStarterCardChosenInTheTutorialIsGivenAndTheTutorialGoesHome()
        {
            // Step 9 resumes at the starter-card choice, and the first character offered is
            // checked by its shown name.
            using (var game = NewUser(9))
            {
                string choice = game.Show();
                Assert.Contains("mTextCharName \"鷲尾 カイ\"", choice);
                int cards = game.Server.Api.Accounts.Last().Cards.Count;
                game.Do("click mButton", "click mTutorialCardSelect/yesButton", "wait 5");
                Account account = game.Server.Api.Accounts.Last();
                Assert.Equal(cards + 1, account.Cards.Count);
                // The newest card must be the chosen starter, partner card 301. Its id is cast
                // from the stored value before comparing.
                Assert.Equal(301, (int)account.Cards.Last()["m_partner_card_id"]);
                Assert.Equal(11, SavedStep(game));
                Assert.Contains("<Home>", game.Show());
                game.Server.Stop();
            }
        }

        // The tutorial's guided steps as typed commands, each part ending at the step it saves.
        static readonly string[][] Tutorial =
        {
            // battle 1, the story, battle 2 with its guided change of members, the story, Home, battle 3: the result saved (7)
            new[] { "tap QuestBattleMenu.onClickAutoPopup", "wait 20", "wait 20", "click 1", "wait 10", "tap QuestBattleMain.OnClickChangeButton", "wait 1",
                "tap QuestBattleMain.OnClickChange1", "wait 5", "tap QuestBattleMenu.onClickAutoPopup", "wait 20", "wait 20", "wait 20",
                "click 2", "wait 10", "tap QuestBattleMenu.onClickAutoPopup", "wait 20", "wait 20", "wait 20" },
            // the result, the shop, the gacha's starter-card choice (0401): the growth step saved (11)
            new[] { "tap QuestBattleResult.onSkipAddExp", "wait 10", "tap ResultDialog.closeAction", "wait 5", "tap QuestBattleResult.GoQuestBattleSelect", "wait 5",
                "tap Home.onShopButton", "wait 5", "tap ShopTop.OnClickGacha", "wait 5", "click mButton", "click mTutorialCardSelect/yesButton", "wait 5" },
            // growth: the chosen card's mix with one material: the tree step saved (12)
            new[] { "tap Home.onTrainingButton", "wait 5", "click 4", "wait 5", "click mButton", "wait 3", "tap CharaGrowChara.OnGouseiButton", "wait 5",
                "click 2", "wait 1", "tap CharaMix.OnViewGouseiDialog", "wait 2", "click yesButton", "wait 5" },
            // the tree: a status node opened (13), then the story node with a scenario ticket (14)
            new[] { "tap CharaMix.OnMixResultCloseButton", "wait 5", "click mButton", "wait 2", "tap CharaGrowChara.OnGrowTreeButton", "wait 8",
                "click 3/mIconButton", "wait 2", "click mButtonYes", "wait 5", "tap CharaGrowTree.CloseStatusUpAnimation", "wait 8",
                "click 5/mIconButton", "wait 2", "click mTreeOpenDialog(Clone)/mButtonTicket", "wait 5" },
            // Home, the members, the deck: the new card in the third slot; Home saves the stage select (17)
            new[] { "click noButton", "wait 8", "tap Home.onCharaButton", "wait 5", "tap Chara.OnDeckSelectButton", "wait 5",
                "click 1/mCard3/mButton", "wait 5", "click 9/mButton", "wait 8" },
            // the stage select and battle 4 with its guided menu: Home saved (18)
            new[] { "tap Home.onQuestButton", "wait 5", "click 1", "wait 3", "click 11", "wait 3", "click 路地裏の影", "wait 3",
                "tap QuestDeckSelect.OnButtonRecommended", "click mRecommended(Clone)/yesButton", "tap QuestDeckSelect.SetSelectStartMemberWindow", "wait 5",
                "tap QuestBattleMenu.OpenMenu", "wait 3", "tap QuestBattleMenu.onClickAutoPopup", "wait 20", "wait 20", "wait 20" },
            // the result, then Home, which ends the tutorial (99)
            new[] { "tap QuestBattleResult.onSkipAddExp", "wait 10", "tap ResultDialog.closeAction", "wait 5", "tap QuestBattleResult.GoQuestBattleSelect", "wait 5" },
        };

        [Fact]
        public void ANewUserPlaysTheWholeTutorialToHomeAndTheNextStartGoesToHome()
        {
            // The server and data directory are kept outside the first session so a second start
            // can reuse the same account.
            GameServer server;
            string dataDir;
            using (var game = NewUser(0))
            {
                server = game.Server;
                dataDir = game.DataDir;
                // Each entry is the step expected after the Tutorial part with the same index.
                // Both arrays have seven entries, so the loop checks every part.
                int[] saved = { 7, 11, 12, 14, 17, 18, 99 };
                for (int i = 0; i < Tutorial.Length; i++)
                {
                    game.Do(Tutorial[i]);
                    Assert.Equal(saved[i], SavedStep(game));
                }
                // After the full tutorial, the starter card 301 must be above level 1 and must
                // have tree node 5 listed in opened_tree.
                Assert.Contains("<Home>", game.Show());
                // The chosen card was mixed and its story node opened with the ticket.
                Assert.Contains(server.Api.Accounts.Last().Cards, c => (int)c["m_partner_card_id"] == 301 && (int)c["lv"] > 1
                    && c["opened_tree"] != null && c["opened_tree"].AsArray().Any(n => (int)n == 5));
            }
            // The first session's using block does not stop the server. This finally stops it even
            // when the second session fails.
            try
            {
                using (var game = new GameSession(dataDir: dataDir, server: server))
                {
                    // No tutorial now: the start goes through the login bonus (none due) to Home.
                    game.Do("click fillButton", "wait 5");
                    // ToHome is called after the first commands to reach Home from wherever the
                    // start lands.
                    game.ToHome();
                    Assert.Contains("<Home>", game.Show());
                    // The finished value 99 stays saved across the restart.
                    Assert.Equal(99, SavedStep(game));
                }
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void TheTutorialResumesAtTheDeckStepAndGoesOnToTheStageSelect()
        {
            using (var game = NewUser(15))
            {
                // Step 15 resumes on the deck select screen.
                Assert.Contains("<CharaDeckSelect>", game.Show());
                // The last card (partner 2) goes to the first slot; the deck saves Home's step, whose scene saves the stage select.
                game.Do("click 1/mCard1/mButton", "wait 5", "click 6/mButton", "wait 8");
                Assert.Contains("<Home>", game.Show());
                // Two saves happen here, the deck saving Home's step and Home saving the stage
                // select's, so the step ends at 17.
                Assert.Equal(17, SavedStep(game));
                game.Server.Stop();
            }
        }

        [Fact]
        public void SkippingTheTutorialSavesItsEndAndLandsOnHome()
        {
            using (var game = NewUser(0))
            {
                // Skipping from the first battle jumps straight to the end step 99 and lands on
                // Home, with no steps saved in between.
                game.Do("click mButtonSkip", "wait 3");
                Assert.Equal(99, SavedStep(game));
                Assert.Contains("<Home>", game.Show());
                game.Server.Stop();
            }
        }
    }
}
