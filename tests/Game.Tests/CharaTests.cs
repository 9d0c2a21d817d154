/*
 * End-to-end tests of the character screens: member hub, card and character lists, partners,
 * memories, decks, growth tree, mixing, limit break and card sort. Each test brings a new
 * GameSession to the home screen, drives it with scripted tap, click and wait commands through Do,
 * and asserts on the text Show returns and, in some tests, on the account data held by the
 * session's server. Most tests enter through the Owned command, and the growth tree tests share
 * their entry path through ToGrowTree. One test restarts the game by opening a second session on
 * the first one's data directory and server.
 */
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Game.Tests
{
    public class CharaTests
    {
        /// <summary>
        /// The home command that opens the member hub; the first test checks that it shows the
        /// Chara screen, and most tests start with it.
        /// </summary>
        const string Owned = "tap Home.onCharaButton";

        /// <summary>
        /// Walks from home through training, picks character 2, clicks card entry 33 and opens its
        /// growth tree. It returns the same session, so it can wrap a new session inside a using
        /// statement or be chained with Do.
        /// </summary>
        static GameSession ToGrowTree(GameSession game)
        {
            game.Do("tap Home.onTrainingButton", "tap CharaGrowCharaSelect.SetGrowChara 2", "click 33/mButton", "tap CharaGrowChara.OnGrowTreeButton");
            return game;
        }

        [Fact]
        public void MemberHubOpensFromHomeAndLeadsToItsScreens()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned);
                Assert.Contains("Chara <Chara>", game.Show());
                game.Do("tap Chara.OnCharaListButton");
                Assert.Contains("<CharaList>", game.Show());
            }
        }

        [Fact]
        public void CardListShowsTheOwnedCardsAndACardsDetail()
        {
            using (var game = new GameSession().ToHome())
            {
                // okButton closes the sort and filter panel that comes up with the card list; the
                // sort test sets its toggles there before the same click.
                game.Do(Owned, "tap Chara.OnCardListButton", "click okButton");
                string list = game.Show();
                Assert.Contains("mTextCardName \"ユイ・夜明けの誓い\"", list);
                Assert.Contains("mTextCardName \"トウマ・初任務\"", list);
                Assert.Contains("mTextFreeText \"編成中\"", list);
                // Entry 6 of the list opens that card's detail.
                game.Do("click 6/mButton");
                string detail = game.Show();
                Assert.Contains("<UserCardDetail>", detail);
                Assert.Contains("mTextCharacterNameRoman \"Yui Asagiri\"", detail);
            }
        }

        [Fact]
        public void CharacterListShowsEveryCharacterAndADetailWithItsLinks()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCharaListButton");
                string list = game.Show();
                Assert.Contains("mTextName \"瀬川 レン\"", list);
                // An object named 18 of type CharacterPhoneBook must be shown, so the list is
                // built at least that far.
                Assert.Contains("18 <CharacterPhoneBook>", list);
                // Entry 2 is the character whose detail the following tests also open.
                game.Do("click 2/mButton");
                string detail = game.Show();
                Assert.Contains("mTextCharaName \"朝霧 ユイ\"", detail);
                Assert.Contains("mTextHeight \"身長:162cm\"", detail);
                Assert.Contains("mButtonMemories [button]", detail);
            }
        }

        [Fact]
        public void CardCollectionShowsTheCharactersCardsAndAMasterDetail()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCharaListButton", "click 2/mButton", "tap CharacterListDetail.OnCardCollectionButton");
                Assert.Contains("<CharaCardCollection>", game.Show());
                // Card1 under Mask1 of entry 102 is a card of the collection; clicking it opens
                // the master card detail for that card.
                game.Do("click 102/Mask1/Card1");
                string detail = game.Show();
                Assert.Contains("<MasterCardDetail>", detail);
                Assert.Contains("mTextName \"ユイ・夜明けの誓い\"", detail);
            }
        }

        [Fact]
        public void PartnerListShowsTheLinkLevelsOfTheCharacter()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCharaListButton", "click 2/mButton", "tap CharacterListDetail.OnPartnerButton");
                string list = game.Show();
                Assert.Contains("mTextCharaName \"朝霧 ユイのリンクリスト\"", list);
                Assert.Contains("mTextName \"天野 ナギ\"", list);
                Assert.Contains("mTextLv \"<color=#f80784>12</color>/50\"", list);
            }
        }

        [Fact]
        public void ATalkOfAnOpenedTierIsRead()
        {
            using (var game = new GameSession().ToHome())
            {
                // From the partner list, the first partner node's talk list is opened.
                game.Do(Owned, "tap Chara.OnCharaListButton", "click 2/mButton", "tap CharacterListDetail.OnPartnerButton", "tap PartnerNode.onClickTalkList");
                Assert.Contains("mTextLevel \"<color=#f80784>11</color>/50\"", game.Show());
                // The first tier's button (a tap on a locked tier does nothing).
                game.Do("click button#1");
                Assert.Contains("mTalkText1 \"トウマ、合わせて！\"", game.Show());
            }
        }

        [Fact]
        public void MemoriesShowTheCharactersStories()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCharaListButton", "click 2/mButton", "tap CharacterListDetail.OnMemoriesButton");
                string memories = game.Show();
                Assert.Contains("<CharaMemories>", memories);
                Assert.Contains("mTextName \"ユイの物語\"", memories);
                // Another character's story must not appear, because the memories shown belong to
                // the chosen character only.
                Assert.DoesNotContain("レンの物語", memories);
            }
        }

        [Fact]
        public void AStillOpensAfterItsViewIsCountedAndClosesAgain()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCharaListButton", "click 2/mButton", "tap CharacterListDetail.OnMemoriesButton",
                    "click mTitle(Clone)/mButton", "wait 2", "click mStill(Clone)/mButton", "wait 2");
                // The leading space keeps this from matching the mStill(Clone) button; only the
                // opened still itself has to be present.
                Assert.Contains(" Still(Clone) [button]", game.Show());
                game.Do("click Still(Clone)", "wait 1");
                // After one click on the still and a wait of 1, the still is gone.
                Assert.DoesNotContain(" Still(Clone) [button]", game.Show());
            }
        }

        [Fact]
        public void DeckEditIsSavedAndShownAgainAfterARestart()
        {
            // The server is kept outside the sessions so it outlives the first one; its Log is
            // TextWriter.Null, so its log writes go nowhere.
            var server = new GameServer { Log = TextWriter.Null };
            server.Start(0);
            var first = new GameSession(server: server).ToHome();
            // Clicks the mCard2 slot of entry 1, confirms the panel, picks list entry 2 and saves
            // the deck with OnButtonOk.
            first.Do(Owned, "tap Chara.OnDeckSelectButton", "click 1/mCard2/mButton", "click okButton", "click 2/mButton", "tap CharaDeckSelect.OnButtonOk");
            Assert.Contains("mTextCharName \"瀬川 レン\"", first.Show());
            // The second session reads first.DataDir and talks to the same server, so the deck it
            // shows has to come from what the first session saved.
            using (var game = new GameSession(dataDir: first.DataDir, server: server).ToHome())
            {
                game.Do(Owned, "tap Chara.OnDeckSelectButton");
                string deck = game.Show();
                // Only the text before TEAM:01 is searched, so the name has to be in the first
                // team shown, not anywhere in the deck list.
                Assert.Contains("mTextCharName \"瀬川 レン\"", deck.Substring(0, deck.IndexOf("TEAM:01")));
            }
        }

        [Fact]
        public void DeckEditAllAtOnceSavesTheWholeDeck()
        {
            using (var game = new GameSession().ToHome())
            {
                // AllDeselect empties the deck, then slot 0 takes list entry 3 and slot 1 takes
                // entry 4.
                game.Do(Owned, "tap Chara.OnDeckSelectButton", "tap CharaDeckSelect.OnButtonAll", "click okButton", "tap CharaDeckAllEditList.AllDeselect",
                    "tap CharaDeckAllEditList.Deselect 0", "click 3/mButton", "tap CharaDeckAllEditList.Deselect 1", "click 4/mButton");
                Assert.Contains("mTextAllNumber \"SUB LEADER\"", game.Show());
                game.Do("tap CharaDeckAllEditList.onClickOk");
                string deck = game.Show();
                Assert.Contains("mTextCharName \"鷲尾 カイ\"", deck.Substring(0, deck.IndexOf("TEAM:01")));
                // The saved deck holds 3 and 4 in its first two slots, matching the clicked
                // entries, and 0 in the three empty ones.
                Assert.Equal(new[] { 3, 4, 0, 0, 0 }, game.Server.Api.Accounts[0].Decks[1]);
            }
        }

        [Fact]
        public void ADeckTakesNoCardOfACharacterAlreadyInIt()
        {
            using (var game = new GameSession().ToHome())
            {
                // Opens a slot's card choice in a deck that already has members: cards whose
                // character is already in the deck carry one label, and the cards in use carry
                // another.
                game.Do(Owned, "tap Chara.OnDeckSelectButton", "click 1/mCard2/mButton", "click okButton");
                string list = game.Show();
                Assert.Contains("mTextFreeText \"同メンバー不可\"", list);
                Assert.Contains("mTextFreeText \"編成中\"", list);
            }
        }

        [Fact]
        public void GrowthTreeNodeOpensWithItsItemsAndRaisesTheCard()
        {
            using (var game = ToGrowTree(new GameSession().ToHome()))
            {
                // The card's attack goes from 1100 to 1150 once node 3 is opened and confirmed,
                // and the account's item 5 count ends at 4.
                Assert.Contains("mStatusAtk \"1100\"", game.Show());
                game.Do("click 3/mIconButton", "click mButtonYes", "wait 3");
                Assert.Contains("mStatusAtk \"1150\"", game.Show());
                Assert.Equal(4, game.Server.Api.Accounts[0].Items[5]);
            }
        }

        [Fact]
        public void GrowthTreeNodeStaysClosedWithoutItsItems()
        {
            using (var game = new GameSession().ToHome())
            {
                // Item 5 is emptied on the server before the tree is reached, so the node's cost
                // can't be paid and 1150 must not show.
                game.Server.Api.Accounts[0].Items[5] = 0;
                ToGrowTree(game).Do("click 3/mIconButton", "click mButtonYes", "wait 3");
                Assert.DoesNotContain("mStatusAtk \"1150\"", game.Show());
            }
        }

        [Fact]
        public void MixingMaterialsRaisesTheCardsLevel()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do("tap Home.onTrainingButton", "tap CharaGrowCharaSelect.SetGrowChara 2", "click 33/mButton", "tap CharaGrowChara.OnGouseiButton");
                Assert.Contains("TextBaseLv \"<size=27>1</size>/40\"", game.Show());
                // Clicking material entry 2 twice gives a cost of 600, and the mix takes the base
                // level from 1 to 3 of 40.
                game.Do("click mContents/2", "click mContents/2");
                Assert.Contains("TextMoneyCost \"600\"", game.Show());
                game.Do("tap CharaMix.OnViewGouseiDialog", "click mMixDialog(Clone)/yesButton", "wait 5");
                string mix = game.Show();
                Assert.Contains("TextBaseLv \"<size=27>3</size>/40\"", mix);
                Assert.Contains("TextKosuu \"8\"", mix);
            }
        }

        [Fact]
        public void AMixWithoutMaterialsLeavesTheCardAsItWas()
        {
            using (var game = new GameSession().ToHome())
            {
                // The mix is confirmed with no material chosen.
                game.Do("tap Home.onTrainingButton", "tap CharaGrowCharaSelect.SetGrowChara 2", "click 33/mButton", "tap CharaGrowChara.OnGouseiButton",
                    "tap CharaMix.OnViewGouseiDialog", "click mMixDialog(Clone)/yesButton", "wait 5");
                Assert.Contains("TextBaseLv \"<size=27>1</size>/40\"", game.Show());
                // The first card's exp stays at 0 on the server.
                Assert.Equal(0, (int)game.Server.Api.Accounts[0].Cards[0]["exp"]);
            }
        }

        /// <summary>
        /// One limit break script run from the card list, joined with '|' so that it can be split
        /// into Do's commands: it opens entry 7 and runs the limit break with waits in between.
        /// </summary>
        const string LimitBreak = "click 7/mButton|click rebitrhButton|wait 2|click limitbreakButtonA|click startButton|wait 2";

        [Fact]
        public void LimitBreakRaisesTheCardsCapAndGoesBackToTheCardList()
        {
            using (var game = new GameSession().ToHome())
            {
                game.Do(Owned, "tap Chara.OnCardListButton", "click okButton");
                game.Do(LimitBreak.Split('|'));
                // The card's cap rises to 55.
                Assert.Contains("maxlevel \"55\"", game.Show());
                // The animation button, Destory (spelled as the method is) and okButton lead back
                // to the card list, which shows the card at level 1 of 55.
                game.Do("tap LimitBreakDialog.onLimitBreakAnimeButton", "wait 3", "tap LimitBreakDialog.Destory", "wait 2", "click okButton");
                string list = game.Show();
                Assert.DoesNotContain("<LimitBreakDialog>", list);
                Assert.Contains("mTextLv \"Lv1/55\"", list);
            }
        }

        [Fact]
        public void ALimitBreakOfACardHeldOnceIsRefusedForWantOfStock()
        {
            using (var game = new GameSession().ToHome())
            {
                // The present box's ★4 card (レン・夜明けの誓い) is held once.
                game.Do("click noButton", "tap Home.OnPresentButton", "click 3", "click mButtonYes", "wait 2", "click mButtonBack", "click okButton", "wait 2", "tap GlobalMenu.onHomeButton",
                    "tap Home.onTrainingButton", "tap CharaGrowCharaSelect.SetGrowChara 3", "click 30/mButton", "click mButtonLimitBreak", "wait 1");
                // The refusal shows a dialog title, and no limit break dialog opens.
                string shown = game.Show();
                Assert.Contains("titleLabel \"ストック不足\"", shown);
                Assert.DoesNotContain("<LimitBreakDialog>", shown);
            }
        }

        [Fact]
        public void CardListSortIsKeptForTheNextVisit()
        {
            using (var game = new GameSession().ToHome())
            {
                // Sorts by rarity in ascending order.
                game.Do(Owned, "tap Chara.OnCardListButton", "tap CardSortFilter.SetSortToggle rare", "tap CardSortFilter.SetOrderToggle ascending", "click okButton");
                string list = game.Show();
                // With ascending rarity, ユイ・初任務 comes ahead of ユイ・夜明けの誓い.
                Assert.True(list.IndexOf("ユイ・夜明けの誓い") > list.IndexOf("ユイ・初任務"));
                // The list is entered again without okButton, so the panel stays open and its
                // toggles can be read; both must still be on.
                game.Do("tap GlobalMenu.onHomeButton", Owned, "tap Chara.OnCardListButton");
                string panel = game.Show();
                Assert.Contains("rare [toggle on]", panel);
                Assert.Contains("ascending [toggle on]", panel);
            }
        }
    }
}
