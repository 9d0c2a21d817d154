/*
 * Checks the path from the title to Home: the downloads, the login bonus boards, the DMM start, a
 * second start with saved data, and server refusals. Tests that read the server's request log or
 * reuse an account across sessions start a GameServer themselves and pass it in; the others use
 * the session's own server through game.Server. One test redirects Console.Out to catch a
 * coroutine error and restores it in finally.
 */
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StoreStartLogsInAndReachesHomeWithTheUsersFigures()
        {
            using (var game = new GameSession().ToHome())
            {
                string home = game.Show();
                Assert.Contains("<Home>", home);
                Assert.Contains("goldNumber \"50000\"", home);
                Assert.Contains("stoneNumber \"3000\"", home);
            }
        }

        [Fact]
        public void TitleDownloadsEveryMasterAndUserBatchBeforeTheLoading()
        {
            var log = new StringWriter();
            var server = new GameServer { Log = log };
            server.Start(0);
            using (var game = new GameSession(server: server))
            {
                game.ToHome();
                string calls = log.ToString();
                // Each id is only checked to appear somewhere in the log, not in any order.
                foreach (var api in new[] { "sp_start", "IXVEBEX0001", "IXVEBEX4000,IXVEBEX0110", "IXVEBEX1310", "IXVEBEX1003", "IXVEBEX1600", "IXVEBEX1110",
                    "IXVEBEX1530", "IXVEBEX1350", "IXVEBEX1106", "IXVEBEX2000", "IXVEBEX0600", "IXVEBEX4010", "IXVEBEX1010", "IXVEBEX4001", "IXVEBEX0300",
                    "IXVEBEX0710", "IXVEBEX0700", "IXVEBEX4050", "IXVEBEX1970", "IXVEBEX1980", "AndroidAssetBundleVersion.csv" })
                    Assert.Contains(api, calls);
                game.Server.Stop();
            }
        }

        [Fact]
        public void LoginBonusShowsTheDailyEventAndTotalBoardsThenHome()
        {
            var log = new StringWriter();
            TextWriter console = System.Console.Out;
            // Console output is captured for the whole session so that the final assertion can
            // search it. The finally block restores the previous writer even when an assertion
            // throws.
            System.Console.SetOut(log);
            try
            {
                using (var game = new GameSession())
                {
                    // A new account's start: accept the terms, answer the dialogs, then wait for
                    // the first login bonus.
                    game.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "click fillButton", "click noButton", "wait 5");
                    Assert.Contains("ログインボーナスGET!", game.Show());
                    // The boards come one after another: the daily bonus, the event bonus, then
                    // day one of the cumulative bonus.
                    game.Do("click buttonclose", "click button", "wait 5");
                    Assert.Contains("イベントログインボーナスGET!", game.Show());
                    game.Do("click buttonclose", "wait 2", "click button", "wait 5");
                    Assert.Contains("累計1日目のログインボーナスGET!", game.Show());
                    game.Do("click buttonclose", "wait 5");
                    Assert.Contains("<Home>", game.Show());
                    // The cumulative bonus also lands in the present box.
                    game.Do("click noButton", "tap Home.OnPresentButton");
                    Assert.Contains("mText \"累計ログインボーナス\"", game.Show());
                }
            }
            finally { System.Console.SetOut(console); }
            Assert.DoesNotContain("Coroutine couldn't be started", log.ToString());
        }

        [Fact]
        public void DmmStartAsksTheDmmLinkThenLogsInToHome()
        {
            var log = new StringWriter();
            var server = new GameServer { Log = log };
            server.Start(0);
            using (var game = new GameSession(dmm: true, server: server))
            {
                Assert.DoesNotContain("<ModalTermOfServiceDialog>", game.Show());
                game.ToHome();
                Assert.Contains("<Home>", game.Show());
                Assert.Contains("/dmm_link", log.ToString());
                Assert.Contains("/login", log.ToString());
                game.Server.Stop();
            }
        }

        [Fact]
        public void SecondStartFindsTheSavedUserAndLogsInAsTheSameAccount()
        {
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            string dataDir;
            // Only the data directory is carried over. With it, the second session skips the terms
            // dialog, and the server still holds a single account.
            using (var first = new GameSession(server: server).ToHome()) dataDir = first.DataDir;
            using (var second = new GameSession(dataDir: dataDir, server: server))
            {
                string title = second.Show();
                Assert.DoesNotContain("<ModalTermOfServiceDialog>", title);
                second.ToHome();
                Assert.Contains("<Home>", second.Show());
                Assert.Single(server.Api.Accounts);
            }
            server.Stop();
        }

        [Fact]
        public void LockedStatusStopsTheDmmStartWithTheServiceEndNotice()
        {
            using (var game = new GameSession(dmm: true))
            {
                // Status 1 for this API id makes the DMM start stop at the service-end notice
                // before any login bonus.
                game.Server.Api.Statuses["IXVEBEX0002"] = 1;
                game.Do("click fillButton");
                string shown = game.Show();
                Assert.Contains("サービス終了のご案内", shown);
                Assert.DoesNotContain("<LoginBonus>", shown);
            }
        }

        [Fact]
        public void ErrorCodeFromTheServerShowsTheGamesErrorDialog()
        {
            using (var game = new GameSession())
            {
                // Error 11 on the first login API keeps the client on Title. The error dialog then
                // shows APIID 1 and ERROR 11.
                game.Server.Api.ErrorCodes["IXVEBEX0001"] = 11;
                game.Do("tap ModalTermOfServiceDialog.OnClickYes", "click yesButton", "click fillButton", "click noButton");
                string shown = game.Show();
                Assert.Contains("<Title>", shown);
                Assert.Contains("通信エラーが発生しました。\\n(APIID:1、ERROR:11)", shown);
                Assert.DoesNotContain("<LoginBonus>", shown);
            }
        }
    }
}
