/*
 * Each test drives a booted game from Home into one of its side screens with typed commands, then
 * checks the printed scene text and the server's account record. Every test opens its own
 * GameSession and reaches Home with ToHome. Each one clicks noButton on Home to close the popup
 * there before its first screen change. Lines of the printed scene carry a component in angle
 * brackets, a quoted text or a control tag such as [button], and the assertions match those
 * pieces. Some tests also read the server's Account or the game's singletons directly.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Server;
using Xunit;

namespace Game.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsItsCharactersBadgesSaleButtonPopupAndHowTo()
        {
            // The popups show once per run of the app (UserData outlives a session in this test process).
            BL.UserData.instance.isHomeNewsPopup = false;
            // ToHome stops on Home with a popup still open. The assertions below run before it is
            // dismissed, so its button label is still printed.
            using (var game = new GameSession().ToHome())
            {
                string home = game.Show();
                // Lines are counted rather than matched with Contains, so exactly three objects
                // must carry the HomeCharacter component.
                Assert.Equal(3, home.Split('\n').Count(l => l.Contains("<HomeCharacter>")));
                Assert.Contains("mNewsAlert \"!\"", home);
                Assert.Contains("mPresentAlert \"!\"", home);
                // A fresh account has no mission reached yet, so the mission badge is not printed
                // at all. The daily mission test shows it appearing after a present is received.
                Assert.DoesNotContain("mMissionAlert", home);
                // Only the leading part of the limited-time text is matched, so the count that
                // follows it need not be known.
                Assert.Contains("mTextLimitedTime \"あと  ", home);
                Assert.Contains("mRaidButton [button]", home);
                Assert.Contains("noButtonLabel \"今日は表示しない\"", home);

                // The popup is closed first because the how-to view is then checked not to contain
                // its label, which would still print while it stayed open.
                game.Do("click noButton", "tap Home.OnHowtoView");
                string howTo = game.Show();
                Assert.DoesNotContain("今日は表示しない", howTo);
                Assert.Contains("mTitleText \"クエストの遊び方\"", howTo);
                Assert.Contains("mTitleText \"バトルの遊び方\"", howTo);
            }
        }

        [Fact]
        public void HomeReturnsAFinishedExpeditionAndShowsItsResult()
        {
            using (var game = new GameSession().ToHome())
            {
                // Single fetches the one account this fresh session created and fails if the
                // server holds more than one.
                Account account = game.Server.Api.Accounts.Single();
                // The expedition is added straight to the server's record with a return time one
                // minute in the past, so it has already finished by the time Home is shown again.
                account.Expeditions.Add(new JsonObject
                {
                    ["id"] = 7, ["m_expedition_stage_id"] = 11, ["m_partner_id1"] = 2, ["u_partner_card_id1"] = 1, ["m_partner_id2"] = 3, ["u_partner_card_id2"] = 2,
                    ["status"] = 0, ["condition"] = 0, ["sensitivity"] = 0, ["return_time"] = Api.Time(DateTime.Now.AddMinutes(-1)), ["slot"] = 1,
                });
                // Going to the news screen and back brings Home up again. The wait of 3 gives the
                // return and its result dialog time to appear.
                game.Do("click noButton", "tap Home.OnNewsButton", "click mButtonBack", "wait 3");
                Assert.Contains("ExpeditionResultDialog(Clone) <ExpeditionResultDialog>", game.Show());
                // The server drops the expedition from the account once the game has returned it.
                Assert.Empty(account.Expeditions);
            }
        }

        [Fact]
        public void NewsListsOneTypeOpensAnItemAndClearsTheBadge()
        {
            using (var game = new GameSession().ToHome())
            {
                // The news list opens on one tag, so the two event items show and the maintenance
                // notice, of another type, does not.
                game.Do("click noButton", "tap Home.OnNewsButton");
                string events = game.Show();
                Assert.Contains("mTitle \"星祭りイベント開催\"", events);
                Assert.Contains("mTitle \"ログインキャンペーン開催\"", events);
                Assert.DoesNotContain("定期メンテナンスのお知らせ", events);

                // Clicks the list entry named 5, whose detail shows its title, the tail of its
                // body and its type text.
                game.Do("click 5");
                string item = game.Show();
                Assert.Contains("mTitle \"ログインキャンペーン開催\"", item);
                Assert.Contains("プレゼントします。\"", item);
                Assert.Contains("mTextType \"イベント\"", item);

                // Switching to the trouble tag replaces the list: the apology item shows and the
                // event items are gone.
                game.Do("tap NewsListDetail.NewsDetailClose", "wait 1", "tap HomeNewslist.ChangeTagTrouble");
                string trouble = game.Show();
                Assert.Contains("mTitle \"不具合のお詫び\"", trouble);
                Assert.DoesNotContain("星祭りイベント開催", trouble);

                game.Do("click mButtonBack");
                string home = game.Show();
                Assert.Contains("<Home>", home);
                // Reading an item clears the news badge, so mNewsAlert is no longer printed on
                // Home.
                Assert.DoesNotContain("mNewsAlert", home);
            }
        }

        [Fact]
        public void OnePresentThenAllAreReceivedIntoTheUsersItemsAndFigures()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("click noButton", "tap Home.OnPresentButton");
                // A fresh account's box holds seven presents, each printed as a PresentTitle
                // button.
                Assert.Equal(7, game.Show().Split('\n').Count(l => l.Contains("<PresentTitle> [button]")));

                // Entry 2 holds five AP recovery potions. Confirming with mButtonYes and waiting 2
                // receives it, which leaves six entries.
                game.Do("click 2");
                Assert.Contains("mTextCount \"AP回復薬・5個\"", game.Show());
                game.Do("click mButtonYes", "wait 2");
                string one = game.Show();
                Assert.Equal(6, one.Split('\n').Count(l => l.Contains("<PresentTitle> [button]")));
                Assert.DoesNotContain("AP回復薬・5個", one);
                // The stone count stays at 3000 because this present holds items, not rubies.
                Assert.Contains("stoneNumber \"3000\"", one);
                // The five potions land on the server's Items[1], taking it from the 3 a fresh
                // account shows in the item list to 8.
                Assert.Equal(8, game.Server.Api.Accounts.Single().Items[1]);

                // AllReceive first lists what it will give in a confirmation; mButtonYes then
                // takes the six that remain.
                game.Do("tap HomePresent.AllReceive");
                string all = game.Show();
                Assert.Contains("mText(Clone) \"500ルビー\"", all);
                Assert.Contains("mText(Clone) \"レン・夜明けの誓い・1枚\"", all);
                game.Do("click mButtonYes", "wait 2");
                string after = game.Show();
                Assert.Contains("mTextNo \"プレゼントがありません\"", after);
                // After all six, the stones read 3650, which is 650 above the 3000 before. The
                // user's cards now include card 202 from the card present.
                Assert.Contains("stoneNumber \"3650\"", after);
                Assert.Contains("exchangeNumber \"180\"", after);
                Assert.Contains(BL.UserData.instance.userCards, c => c.cardId == 202);

                game.Do("tap HomePresent.onPresentHistoryButton");
                // The history keeps all seven received presents, each printed with its own
                // mTextData line.
                Assert.Equal(7, game.Show().Split('\n').Count(l => l.Contains("mTextData \"受取期限 ")));
            }
        }

        [Fact]
        public void AReachedDailyMissionIsClaimedOnceAndAPanelMissionAfterReadingNews()
        {
            using (var game = new GameSession().ToHome())
            {
                // Receiving a present reaches the daily mission; Home then offers the mission screen.
                game.Do("click noButton", "tap Home.OnPresentButton", "click 1", "click mButtonYes", "wait 2", "click mButtonBack");
                string home = game.Show();
                Assert.Contains("mMissionAlert \"!\"", home);
                Assert.Contains("titleLabel \"ミッション達成\"", home);

                // okButton on the reached dialog opens the mission screen, which claims at once.
                // The 1000 money reward takes gold from 50000 to 51000.
                game.Do("click okButton", "wait 2");
                string claimed = game.Show();
                Assert.Contains("mTextType \"デイリーミッションを達成しました\"", claimed);
                Assert.Contains("mTextReward \"1000マニー\"", claimed);
                Assert.Contains("goldNumber \"51000\"", claimed);

                // Already claimed: the mission screen again claims nothing and marks it received.
                game.Do("click okButton", "tap SideMenu.OnNewsButton", "click 1", "tap NewsListDetail.NewsDetailClose", "tap SideMenu.OnMissionButton", "wait 2");
                string again = game.Show();
                Assert.DoesNotContain("<MissionClear>", again);
                Assert.Contains("mReceived \"受取済\"", again);
                // Gold is still 51000, so the second visit paid out nothing.
                Assert.Contains("goldNumber \"51000\"", again);

                // The beginner tab claims the panel mission reached by reading a news item on the
                // way. Its 50-ruby reward lifts the stones to 3550.
                game.Do("tap HomeMission.ChangeTagBeginner", "wait 3");
                string panel = game.Show();
                Assert.Contains("mTextReward \"50ルビー\"", panel);
                Assert.Contains("stoneNumber \"3550\"", panel);
            }
        }

        [Fact]
        public void AMissionJumpsToItsTargetScreen()
        {
            using (var game = new GameSession().ToHome())
            {
                // The button of beginner mission 2 asks before moving, and its text names the
                // deck-building goal.
                game.Do("click noButton", "tap Home.OnMissionButton", "wait 2", "tap HomeMission.ChangeTagBeginner", "wait 2", "click 2/mButton");
                Assert.Contains("mTextInfo \"デッキを編成しよう\"", game.Show());
                // Confirming jumps straight to the deck selection screen the mission points at.
                game.Do("click yesButton");
                Assert.Contains("<CharaDeckSelect>", game.Show());
            }
        }

        [Fact]
        public void GlobalMenuDrawerHeaderAndSideMenuMoveBetweenScreens()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("click noButton", "tap Home.OnNewsButton");
                // mOpen is printed only while the drawer is open, and on the news screen it starts
                // closed.
                Assert.DoesNotContain("mOpen", game.Show());
                game.Do("tap GlobalMenu.onGlobalMenu");
                string drawer = game.Show();
                Assert.Contains("mOpen", drawer);
                Assert.Contains("chara \"キャラ\"", drawer);

                // Choosing an entry both moves to its screen and closes the drawer again.
                game.Do("tap GlobalMenu.onCharaButton");
                string chara = game.Show();
                Assert.Contains("<Chara>", chara);
                Assert.DoesNotContain("mOpen", chara);

                // The first two taps return to Home through the drawer; the header's setting
                // button then opens the sub menu.
                game.Do("tap GlobalMenu.onGlobalMenu", "tap GlobalMenu.onHomeButton", "tap Header.OnSetting");
                Assert.Contains("<SubMenu>", game.Show());
                game.Do("tap GlobalMenu.onGlobalMenu", "tap GlobalMenu.onGachaButton");
                string gacha = game.Show();
                Assert.Contains("<Gacha>", gacha);
                // The gacha screen opened from the drawer prints its paid-stone purchase button.
                Assert.Contains("moneygacha \"課金石購入\"", gacha);
            }
        }

        [Fact]
        public void BackGoesToTheScreenTheSideMenuNamesOrElseToThePreviousOne()
        {
            using (var game = new GameSession().ToHome())
            {
                // HomePresent names Home as its back target: back from news → present goes Home, not to the news.
                game.Do("click noButton", "tap Home.OnNewsButton", "tap SideMenu.OnPresentButton", "click mButtonBack");
                Assert.Contains("<Home>", game.Show());

                // HomeMission and the stone shop (empty action before) go back to the screen before them.
                game.Do("tap Home.OnNewsButton", "tap SideMenu.OnMissionButton", "wait 2", "click mButtonBack");
                // The news list was the screen before the mission screen here, so back returns to
                // it rather than to Home.
                Assert.Contains("<HomeNewslist>", game.Show());
                game.Do("tap Header.OnBuyStone", "click mButtonBack");
                // The stone shop opened from the header goes back the same way, to the news list
                // it was opened from.
                Assert.Contains("<HomeNewslist>", game.Show());
            }
        }
    }
}
