/*
 * Drives the sub menu's screens, the title screen's utilities and the data link between the dmm
 * and store builds through GameSession's typed commands. Most tests begin on the sub menu through
 * ToMenu. Tests that check console output wrap their commands in Logged, which captures
 * Console.Out only for that call. Tests that span several sessions share one GameServer, started
 * in the test and passed in, so the accounts stay on it between sessions. Others reuse an earlier
 * session's DataDir so the next session starts on what the first one saved. The data-link tests
 * issue IDs on one build, through IssueOnDmm or the same steps, and enter them on the other.
 */
using System;
using System.IO;
using System.Linq;
using BL;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>Runs the commands and returns what the game and its stand-ins logged meanwhile.</summary>
        static string Logged(GameSession game, params string[] lines)
        {
            var before = Console.Out;
            var log = new StringWriter();
            // Console output goes to a fresh writer, so the returned text holds only what these
            // commands logged.
            Console.SetOut(log);
            // The finally puts the previous writer back even when a command throws, so nothing
            // after this call is captured.
            try { game.Do(lines); }
            finally { Console.SetOut(before); }
            return log.ToString();
        }

        static GameSession ToMenu(bool dmm = false)
        {
            // ToHome, then noButton closes Home's popup before the header's setting button opens
            // the sub menu.
            var game = new GameSession(dmm).ToHome();
            game.Do("click noButton", "tap Header.OnSetting");
            return game;
        }

        [Fact]
        public void MenuOpensFromHeaderAndGlobalMenuAndEachEntryGoesBackToIt()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("click noButton", "tap Header.OnSetting");
                Assert.Contains("<SubMenu>", game.Show());
                // Each entry pairs a SubMenu handler with the screen name it must open, and the
                // two halves are split on the colon.
                foreach (var entry in new[] { "OnUserInfo:SubMenuUserInfo", "OnSoundOption:SubMenuOption", "OnVoiceOption:SubMenuVoiceOption",
                    "OnItemList:SubMenuItemList", "OnSerialCodeInput:SubMenuSerialCodeInput", "OnPlayDescription:SubMenuPlayerDescription", "OnMovie:SubMenuMovie",
                    "OnScreenSize:SubMenuScreenSize", "OnCartoon:SubMenuCartoon", "OnOther:SubMenuOther", "OnPushNotification:SubMenuPushNotification" })
                {
                    game.Do("tap SubMenu." + entry.Split(':')[0]);
                    // The screen name is read from ScreenManager rather than from the printed
                    // scene.
                    Assert.Equal(entry.Split(':')[1], ScreenManager.instance.GetCurrentScreenName().ToString());
                    // Back from every entry must land on the sub menu again, checked before the
                    // loop moves to the next entry.
                    game.Do("click mButtonBack");
                    Assert.Contains("<SubMenu>", game.Show());
                }
                // The global menu's menu entry also reaches the sub menu, here from inside the
                // user info screen.
                game.Do("tap SubMenu.OnUserInfo", "tap GlobalMenu.onGlobalMenu", "tap GlobalMenu.onMenuButton");
                Assert.Contains("<SubMenu>", game.Show());
            }
        }

        [Fact]
        public void UserInfoShowsTheFiguresAndTheStoreBuildHasNoExpiry()
        {
            using (var game = ToMenu())
            {
                Singleton<UserData>.instance.cashLimit = new UserCashLimit(); // as a new process holds (tests share the game's singletons)
                game.Do("tap SubMenu.OnUserInfo");
                string info = game.Show();
                // A fresh account shows 3000 stones and rank 5.
                Assert.Contains("mTextStone \"3000\"", info);
                Assert.Contains("mTextRank \"5\"", info);
                Assert.Contains("mBuyCashName \"■有償ルビー\"", info);
                // The store build prints no expiry line at all.
                Assert.DoesNotContain("mTextLostPlans", info);
            }
        }

        [Fact]
        public void UserInfoOfTheDmmBuildAsksAndShowsTheStonesThatWillExpire()
        {
            using (var game = ToMenu(dmm: true))
            {
                // buy_cash is set on the server account before the user info screen asks for it.
                // The dmm build's line then names the 300 paid stones due to expire.
                game.Server.Api.Accounts.Single().Set("buy_cash", 300);
                game.Do("tap SubMenu.OnUserInfo");
                Assert.Contains("mTextLostPlans \"(300ルビー消失予定です)\"", game.Show());
            }
        }

        [Fact]
        public void SoundSlidersSetTheVolumesOfTheGameAndTheScenarioEngineAndKeepThem()
        {
            string dataDir;
            using (var game = ToMenu())
            {
                // The data folder is kept so that a second session can start on what this one
                // saved.
                dataDir = game.DataDir;
                // A slider step counts in tenths: step 3 gives a BGM volume of 0.3 and step 8 an
                // SE volume of 0.8. Both the game's SoundManager and Utage's take the values,
                // compared to 3 decimals.
                game.Do("tap SubMenu.OnSoundOption", "slide bgmslider 3", "slide seslider 8");
                Assert.Equal(0.3f, BL.SoundManager.instance.volume.bgm, 3);
                Assert.Equal(0.3f, Utage.SoundManager.GetInstance().BgmVolume, 3);
                Assert.Equal(0.8f, Utage.SoundManager.GetInstance().SeVolume, 3);
            }
            // The new session on the same DataDir starts with the singletons reset, so the slider
            // positions printed come from the saved settings.
            using (var again = new GameSession(dataDir: dataDir).ToHome())
            {
                again.Do("click noButton", "tap Header.OnSetting", "tap SubMenu.OnSoundOption");
                string sliders = again.Show();
                Assert.Contains("bgmslider [slider 3]", sliders);
                Assert.Contains("seslider [slider 8]", sliders);
                // The all-voice slider was not touched and prints step 5.
                Assert.Contains("allvoiceslider [slider 5]", sliders);
            }
        }

        [Fact]
        public void VoiceOptionTurnsOneCharacterOffAndKeepsIt()
        {
            using (var game = ToMenu())
            {
                // Clicks the Slider under the object named 3, which turns off the voice of
                // character 3.
                game.Do("tap SubMenu.OnVoiceOption", "click 3/Slider");
                string list = game.Show();
                Assert.Contains("TextOff \"OFF\"", list);
                // Exactly one line prints TextOff, so only that one character changed.
                Assert.Single(list.Split('\n'), l => l.Contains("TextOff"));
                // The off state is also held in UserData for character id 3.
                Assert.False(Singleton<UserData>.instance.GetCharacterByCharacterId(3).voice);
                // Leaving and reopening the screen still shows OFF, so the setting outlives the
                // screen.
                game.Do("click mButtonBack", "tap SubMenu.OnVoiceOption");
                Assert.Contains("TextOff \"OFF\"", game.Show());
            }
        }

        [Fact]
        public void ItemListShowsTheOwnedCountsFiltersByTabAndSearchesWhereAnItemDrops()
        {
            using (var game = ToMenu())
            {
                game.Do("tap SubMenu.OnItemList");
                string all = game.Show();
                // The wide spaces and the × belong to the printed name text, so the owned count is
                // matched together with them.
                Assert.Contains("TextName \"成長の種　　×5\"", all);
                Assert.Contains("Text \"使用する\"", all);
                // The tab toggle clicked here filters to recovery items, which hides the seed
                // item.
                game.Do("click mItemTab/mItemTabToggle(Clone)");
                string recovery = game.Show();
                Assert.Contains("TextName \"AP回復薬　　×3\"", recovery);
                Assert.DoesNotContain("成長の種", recovery);
                // Searching for item 5 opens the dialog about where it drops.
                game.Do("tap SubMenuItemList.OnSearch 5");
                Assert.Contains("<MissingItemDialog>", game.Show());
            }
        }

        [Fact]
        public void SerialCodeGivesItsRewardsToThePresentBoxOnce()
        {
            using (var game = ToMenu())
            {
                Account account = game.Server.Api.Accounts.Single();
                // The count is taken first so that the check below is relative to what the account
                // already holds.
                int presents = account.Presents.Count;
                game.Do("tap SubMenu.OnSerialCodeInput", "type inputfield SERIAL2026", "tap SerialCodeInput.OnClickInputCode");
                string shown = game.Show();
                Assert.Contains("mTextHeadder \"成功\"", shown);
                Assert.Contains("itemcount \"100ルビー\"", shown);
                // The code's rewards go to the account's presents as two new entries, not straight
                // into its items.
                Assert.Equal(presents + 2, account.Presents.Count);

                // Entering the same code again brings the already-entered dialog, no result
                // dialog, and no new presents.
                game.Do("tap ResultDialog.closeAction", "tap SerialCodeInput.OnClickInputCode");
                shown = game.Show();
                Assert.Contains("titleLabel \"入力済みコード\"", shown);
                Assert.DoesNotContain("<ResultDialog>", shown);
                Assert.Equal(presents + 2, account.Presents.Count);
            }
        }

        [Fact]
        public void EmptyOrUnknownSerialCodeIsRefusedByTheGamesErrorDialog()
        {
            using (var game = ToMenu())
            {
                // Pressing input while the field is still empty already brings the invalid-code
                // dialog.
                game.Do("tap SubMenu.OnSerialCodeInput", "tap SerialCodeInput.OnClickInputCode");
                Assert.Contains("titleLabel \"無効なコード\"", game.Show());
                // An unknown code brings the same dialog and no result dialog.
                game.Do("click okButton", "type inputfield NOSUCHCODE", "tap SerialCodeInput.OnClickInputCode");
                string shown = game.Show();
                Assert.Contains("titleLabel \"無効なコード\"", shown);
                Assert.DoesNotContain("<ResultDialog>", shown);
            }
        }

        [Fact]
        public void HowToPlayOpensATopicsPointsAndTheirDetail()
        {
            using (var game = ToMenu())
            {
                game.Do("tap SubMenu.OnPlayDescription");
                Assert.Contains("buttonname \"ガチャ\"", game.Show());
                // Topic 3 lists its points, and MiddleInfo0 opens the first point's detail. After
                // closing it, topic 2 shows a detail of its own.
                game.Do("click 3");
                Assert.Contains("buttonname \"成長の種\"", game.Show());
                game.Do("click MiddleInfo0");
                Assert.Contains("moji \"マスを開くのに使います。\"", game.Show());
                game.Do("tap DescriptionDetail.OnCloseButton", "click 2");
                Assert.Contains("moji \"ルビーやチケットでレポートを入手します。\"", game.Show());
            }
        }

        [Fact]
        public void MoviesPlayThePrologueAndTheOpeningOnTheVideoPlayer()
        {
            using (var game = ToMenu())
            {
                game.Do("tap SubMenu.OnMovie");
                // The video player logs the URL it plays, so both file names turn up in the
                // captured text. Each play gets a wait of 2.
                string log = Logged(game, "tap SubMenuMovie.PlayPrologue", "wait 2", "tap SubMenuMovie.PlayerOpening", "wait 2");
                Assert.Contains("[Video] Play http", log);
                Assert.Contains("prolog_pv.mp4", log);
                Assert.Contains("opening_normal.mp4", log);
            }
        }

        [Fact]
        public void ScreenSizeFromMenuAndTitleSetsTheWindowAndTheNextStartKeepsIt()
        {
            string dataDir;
            using (var game = ToMenu())
            {
                dataDir = game.DataDir;
                // Size choice 2 sets the window to 1080 by 1920.
                game.Do("tap SubMenu.OnScreenSize", "tap SubMenuScreenSize.ChangeScreenSize 2");
                Assert.Equal(1080, Screen.width);
                Assert.Equal(1920, Screen.height);
            }
            // There is no ToHome here, so the title screen itself is tested. The width of 1080
            // already holds from the saved choice before any tap.
            using (var again = new GameSession(dataDir: dataDir))
            {
                Assert.Equal(1080, Screen.width);
                again.Do("tap Title.onClickScreenSize");
                Assert.Contains("<ModalScreenSizeDialog>", again.Show());
                // Choice 0 gives a width of 540, and after a wait of 1 the dialog has closed.
                again.Do("tap ModalScreenSizeDialog.ChangeScreenSize 0", "wait 1");
                Assert.Equal(540, Screen.width);
                Assert.DoesNotContain("<ModalScreenSizeDialog>", again.Show());
            }
        }

        [Fact]
        public void MangaListsTheTitlesOfTheRatingAndOpensOne()
        {
            using (var game = ToMenu())
            {
                game.Do("tap SubMenu.OnCartoon");
                string list = game.Show();
                // Only titles of the rating in use are listed: the first title shows and the other
                // one does not.
                Assert.Contains("titleName \"第1話 白い外套\"", list);
                Assert.DoesNotContain("霧の港", list);
                game.Do("click titleButton(Clone)");
                Assert.Contains("<CartoonDialog>", game.Show());
            }
        }

        [Fact]
        public void OtherShowsThePrivacyPolicyInAWebViewAndMailsTheContact()
        {
            using (var game = ToMenu())
            {
                game.Do("tap SubMenu.OnOther");
                // The web view logs the URL it loads, and the dialog around it carries the privacy
                // title.
                string log = Logged(game, "tap SubMenuOther.OnPrivacyProtection");
                Assert.Contains("[UniWebView] Load http", log);
                Assert.Contains("titleLabel \"個人情報保護\"", game.Show());
                log = Logged(game, "click okButton", "tap SubMenuOther.OnContact");
                // The contact entry opens a mailto URL, which is seen in the log.
                Assert.Contains("OpenURL: mailto:", log);
            }
        }

        [Fact]
        public void PushSettingsKeepTheFlagsAsBitsAndTellTheServerOfTheNews()
        {
            // This test builds its own server with a log writer because a check below reads the
            // request log. Since the server is passed in, GameSession leaves starting and stopping
            // it to the test.
            var log = new StringWriter();
            var server = new GameServer { Log = log };
            server.Start(0);
            using (var game = new GameSession(server: server).ToHome())
            {
                game.Do("click noButton", "tap Header.OnSetting", "tap SubMenu.OnPushNotification");
                game.Do("click ToggleNo");
                // ToggleNo clears bits 8, 16 and 32 of the stored flags, so 63 & ~56 leaves 7.
                Assert.Equal(63 & ~(8 | 16 | 32), PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION));
                game.Do("click ToggleNo#1");
                // ToggleNo#1 then clears bit 1 of those 7, leaving 6.
                Assert.Equal(7 & ~1, PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION));
                // The server's log holds the request code sent when the setting changed.
                Assert.Contains("IXVEBEX0191", log.ToString());
                game.Do("click mButtonBack", "tap SubMenu.OnPushNotification");
                // After reopening, the toggle still prints as on, so the view is drawn from the
                // stored flags.
                Assert.Contains("ToggleNo [toggle on]", game.Show());
            }
            server.Stop();
        }

        [Fact]
        public void DebugMenuAddsGoldToTheUserAndOpensTheDebugScenarios()
        {
            using (var game = ToMenu())
            {
                // Two adds and one subtract leave the pending amount at 1.
                game.Do("tap SubMenu.onClickDebugMenu", "tap DebugMenu.onAddGoldtNum", "tap DebugMenu.onAddGoldtNum", "tap DebugMenu.onSubGoldNum");
                Assert.Contains("textGold \"1\"", game.Show());
                game.Do("tap DebugMenu.onUpdateGoldNum");
                // Updating applies the amount, so gold goes from 50000 to 50001.
                Assert.Equal(50001, Singleton<UserData>.instance.gold);
                game.Do("tap DebugMenu.onClickClose", "click mButtonBack");
                Assert.DoesNotContain("<DebugMenu>", game.Show());
                // The debug scenario is seen only as its request code in the captured log.
                string log = Logged(game, "tap Home.DebugScenarioMainSet");
                Assert.Contains("IXVEBEX9050", log);
            }
        }

        [Fact]
        public void TitleUtilitiesClearTheCacheMailTheContactShowTheRefundAndSwitchAndSaveData()
        {
            // There is no ToHome here: the terms dialog is accepted by hand and every step runs on
            // the title screen.
            using (var game = new GameSession())
            {
                game.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "tap Title.onClickCleanCash", "click yesButton");
                Assert.Contains("messageLabel \"クリアしました。\"", game.Show());
                string log = Logged(game, "click okButton", "tap Title.OnContact");
                Assert.Contains("OpenURL: mailto:", log);
                game.Do("tap Title.OnCashBack");
                Assert.Contains("titleLabel \"【重要】払戻しに関するご案内\"", game.Show());
                game.Do("click okButton", "tap Title.onClickURL", "tap Title.ChangeEnvironment 1");
                // Environment 1 switches the API to the development URL, printed as the server's
                // BaseUrl with exec after it.
                Assert.Contains("mTextURLServer \"ServerURL>>" + game.Server.BaseUrl + "exec\"", game.Show());
                Assert.True(APIManager.instance.isDevelopURL);
                // UpdateSaveData writes the typed uid into the player data, and InitSaveData then
                // empties it again.
                game.Do("type mInputFieldUpdateUID 424242", "type mInputFieldUpdateLinkID L000424242", "tap Title.UpdateSaveData");
                Assert.Equal("424242", IXVEBEXManager.instance.playerData.uid);
                game.Do("tap Title.InitSaveData");
                Assert.True(string.IsNullOrEmpty(IXVEBEXManager.instance.playerData.uid));
            }
        }

        /// <summary>A start as a new process of the game makes it: without the user data an earlier session of this test process left.</summary>
        static GameSession Start(GameServer server, bool dmm = false, string dataDir = null)
        {
            // Both singletons are cleared before GameSession is built. The given server is passed
            // on, so its accounts outlive the session.
            Singleton<UserData>.Replace(null);
            Singleton<LinkUserData>.Replace(null);
            return new GameSession(dmm, dataDir, server);
        }

        // The data link: a DMM account issues its ID and password, a new store install takes its data over.
        static string IssueOnDmm(GameServer server, string password)
        {
            // The first dmm session runs through to Home against the shared server. The second
            // starts again at the title, sets the password and issues the IDs.
            using (var dmm = Start(server, dmm: true).ToHome()) { }
            using (var dmm = Start(server, dmm: true))
            {
                dmm.Do("tap Title.OnCollaboration", "tap Collaboration.OnPassInput", "type mPC_InputField " + password, "wait 1", "tap Collaboration.OnIssueIds", "wait 1");
                string issued = dmm.Show();
                // The issue screen prints its limit-time line once the IDs are issued.
                Assert.Contains("mLimitTime \"有効期限は <color=#f80784>", issued);
                // Split('"')[1] takes the first quoted text on the single mIssueId line, which is
                // the issued ID.
                return issued.Split('\n').Single(l => l.Contains("mIssueId")).Split('"')[1];
            }
        }

        [Fact]
        public void DataLinkCarriesADmmAccountOverToTheStoreBuildAndKeepsTheNewIds()
        {
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            // At this point the server holds only the dmm account that IssueOnDmm created.
            string id = IssueOnDmm(server, "abcd1234");
            Account dmmAccount = server.Api.Accounts.Single();
            string dataDir;
            using (var store = Start(server))
            {
                dataDir = store.DataDir;
                // Unlike ToHome, yesButton here answers the data-link question Yes, and the issued
                // ID and password are then checked.
                store.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "click fillButton", "click yesButton", "tap Collaboration.OnInputIds",
                    "type mInputField_ID " + id, "type mInputField_Pass abcd1234", "tap Collaboration.OnCheckId");
                string check = store.Show();
                Assert.Contains("mUsePlatform \"DMMGAMES版\"", check);
                Assert.Contains("mUseData \"5\"", check);
                store.Do("tap Collaboration.OnResult");
                Assert.Contains("<CollaboResultDialog>", store.Show());
                // After the takeover, the store client's uid is the dmm account's GameId, and the
                // server has set that account's LockStatus to 1.
                Assert.Equal(dmmAccount.GameId, IXVEBEXManager.instance.playerData.uid);
                Assert.Equal(1, dmmAccount.LockStatus);
            }
            // A restart on the same DataDir reaches Home without creating a second account.
            using (var again = Start(server, dataDir: dataDir).ToHome())
            {
                Assert.Contains("<Home>", again.Show());
                Assert.Single(server.Api.Accounts);
            }
            server.Stop();
        }

        [Fact]
        public void DataLinkWithAWrongPasswordOrFromTheSamePlatformIsRefused()
        {
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            string id = IssueOnDmm(server, "abcd1234");
            using (var store = Start(server))
            {
                store.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "tap Title.OnCollaboration", "tap Collaboration.OnInputIds",
                    "type mInputField_ID " + id, "type mInputField_Pass wrong123", "tap Collaboration.OnCheckId");
                string shown = store.Show();
                // A wrong password brings the authentication-failed dialog and no platform line.
                Assert.Contains("titleLabel \"認証失敗\"", shown);
                Assert.DoesNotContain("mUsePlatform", shown);
            }
            string dataDir, storeId;
            // A store account is made and saved; a second session on its DataDir then issues IDs
            // for it.
            using (var store = Start(server).ToHome()) dataDir = store.DataDir;
            using (var store = Start(server, dataDir: dataDir))
            {
                store.Do("tap Title.OnCollaboration", "tap Collaboration.OnPassInput", "type mPC_InputField pass1234", "wait 1", "tap Collaboration.OnIssueIds", "wait 1");
                storeId = store.Show().Split('\n').Single(l => l.Contains("mIssueId")).Split('"')[1];
            }
            using (var other = Start(server))
            {
                other.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "tap Title.OnCollaboration", "tap Collaboration.OnInputIds",
                    "type mInputField_ID " + storeId, "type mInputField_Pass pass1234", "tap Collaboration.OnCheckId");
                // A fresh store install that enters the store-issued ID is refused because both
                // sides are on the same platform.
                Assert.Contains("同じプラットフォームでは連動できません", other.Show());
            }
            server.Stop();
        }

        [Fact]
        public void DmmBuildTakesAStoreAccountOverThroughTheDmmSdk()
        {
            // log collects the server's request lines for the dmm_link check below.
            var log = new StringWriter();
            var server = new GameServer { Log = log };
            server.Start(0);
            string dataDir, id;
            using (var store = Start(server).ToHome()) dataDir = store.DataDir;
            using (var store = Start(server, dataDir: dataDir))
            {
                store.Do("tap Title.OnCollaboration", "tap Collaboration.OnPassInput", "type mPC_InputField pass1234", "wait 1", "tap Collaboration.OnIssueIds", "wait 1");
                id = store.Show().Split('\n').Single(l => l.Contains("mIssueId")).Split('"')[1];
            }
            Account storeAccount = server.Api.Accounts.Single();
            // The issued ID is the store account's LinkId on the server.
            Assert.Equal(storeAccount.LinkId, id);
            using (var dmm = Start(server, dmm: true))
            {
                dmm.Do("tap Title.OnCollaboration", "tap Collaboration.OnInputIds", "type mInputField_ID " + id, "type mInputField_Pass pass1234", "tap Collaboration.OnCheckId");
                string check = dmm.Show();
                // On the dmm build the ID checks out as coming from the app build.
                Assert.Contains("mUsePlatform \"アプリ版\"", check);
                dmm.Do("tap Collaboration.OnResult");
                Assert.Contains("<CollaboResultDialog>", dmm.Show());
            }
            // The dmm_link request is logged with status 200 and its code, and the store account
            // now carries a DmmId.
            Assert.Contains("/dmm_link 200 IXVEBEX6010", log.ToString());
            Assert.NotNull(storeAccount.DmmId);
            // A later dmm start reaches Home on the same single account.
            using (var dmm = Start(server, dmm: true).ToHome())
            {
                Assert.Contains("<Home>", dmm.Show());
                Assert.Single(server.Api.Accounts);
            }
            server.Stop();
        }
    }
}
