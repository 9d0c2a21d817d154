/*
 * Lists memory titles for the character in memoriesSelectCharacterId and shows the stills behind a
 * chosen title. After the side menu is set to go Home, Init fetches memories from the API and
 * builds one title button per distinct card_id in UserData.userMemories. The API call takes
 * arguments 0,0 for a player character and 99 plus the character id otherwise. Tapping a title
 * downloads the asset bundles for entries that have a still, then fills the still area with one
 * MemoriesStill per entry of that card. Closing a still calls coInit, which fetches again and
 * rebuilds the title list.
 */
using UnityEngine;
using System.Collections;
using BL.MD;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Collections.Generic;

namespace BL
{
    public class CharaMemories : ScreenBase
    {
        [SerializeField]GameObject mTitle;
        [SerializeField]GameObject mTitleImage;

        [SerializeField] GameObject mNoCaraText;
        [SerializeField] Transform mContentsList;
        [SerializeField] GameObject mStill;
        [SerializeField] Transform mContentsStill;
        [SerializeField] ScrollRect mScrollRectStill;
        List<GameObject> listTitleImage;

        /// <summary>
        /// Init runs as its own coroutine, so this method returns at once instead of waiting on the
        /// API request.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            var menuTitle = "思い出帳";
            SideMenu.SideMenuType menuType = SideMenu.SideMenuType.CHARACTER;
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(menuType, menuTitle, () =>
            {
                SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
            });
            // Created before Init starts, since ViewCardList clears this list.
            listTitleImage = new List<GameObject>();


            StartCoroutine(Init());
            yield break;
        }

        IEnumerator Init()
        {
            // Whether the selected character is a player character decides both the API arguments
            // and which list builder runs.
            if (Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.memoriesSelectCharacterId).isPlayer) {
                yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserMemories(0,0); 
                ViewStoryList();
            } else {
                yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserMemories(99, Singleton<UserData>.instance.memoriesSelectCharacterId); 
                ViewCardList();
            }
        }

        /// <summary>
        /// Parameterless wrapper so a still can take it as its close action; it fetches memories
        /// again and rebuilds the titles, which refreshes their new marks.
        /// </summary>
        void coInit()
        {
            StartCoroutine(Init());
        }

        void ViewCardList()
        {

            listTitleImage.Clear();
            mContentsList.DestroyChildren();
            // Only the first entry seen for a card_id gives that card its button: entries for
            // cards 5, 5, 7 produce two buttons.
            var cardIds = new List<int>();

            int count = 0;
            foreach (var userMemories in Singleton<UserData>.instance.userMemories) {
                if (cardIds.Contains(userMemories.card_id)) {
                    continue;
                }
                cardIds.Add(userMemories.card_id);

                // Cards the user does not currently hold are skipped and do not count toward the
                // empty message.
                if (Singleton<UserData>.instance.GetCountCardByCardId(userMemories.card_id) > 0) {
                    var button = Utility.Instantiate(mTitle, mContentsList, true, string.Empty);
                    // A title is marked new when any entry of the same card has still_holder 1 and
                    // count 0.
                    bool isNew = Singleton<UserData>.instance.userMemories.Count(elem => elem.count == 0 && elem.still_holder == 1 && elem.card_id == userMemories.card_id) > 0;
                    // The click handler scans userMemories again when tapped, so it works on
                    // whatever the latest fetch stored.
                    button.GetComponent<MemoriesTitle>().SetUp(isNew, userMemories, () => {
                        mContentsStill.DestroyChildren();
                        // Scrolls the still area back to the top for the newly chosen title.
                        mScrollRectStill.verticalNormalizedPosition = 1.0f;
                        var listUserMemories = new List<UserMemories>();
                        var listSprite = new List<string>();
                        foreach (var memoriesItem in Singleton<UserData>.instance.userMemories) {
                            if (memoriesItem.card_id == userMemories.card_id) {
                                listUserMemories.Add(memoriesItem);
                                // Entries without a still are still listed, as placeholders, but
                                // add no image to download.
                                if (memoriesItem.still_holder != 0)
                                    listSprite.Add(memoriesItem.image);
                            }
                        }

                        if (listUserMemories.Count > 0) {
                            // Stills are created only in the download callback because
                            // MemoriesStill.SetUp reads its sprite from the loaded bundle.
                            StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coListAssetBundleDownload(listSprite, () => {
                                foreach (var memoriesItem in listUserMemories) {
                                    var memObj = Utility.Instantiate(mStill, mContentsStill, true, string.Empty);
                                    memObj.GetComponent<MemoriesStill>().SetUp(memoriesItem, coInit);
                                }
                            }));
                        }
                    });
                    count++;    
                }
            }
            // The empty message shows only when no owned card produced a button.
            mNoCaraText.SetActive(count == 0);
        }

        void ClearTitleImage()
        {
            foreach (var obj in listTitleImage) {
                obj.SetActive(false);
            }
        }

        /// <summary>
        /// Same layout as ViewCardList, but lists every card in userMemories without checking
        /// ownership and leaves the empty message untouched.
        /// </summary>
        void ViewStoryList()
        {

            mContentsList.DestroyChildren();
            var cardIds = new List<int>();
            foreach (var memoriesItem in Singleton<UserData>.instance.userMemories) {
                if (cardIds.Contains(memoriesItem.card_id)) {
                    continue;
                }
                cardIds.Add(memoriesItem.card_id);
                bool isNew = Singleton<UserData>.instance.userMemories.Count(elem => elem.count == 0 && elem.still_holder == 1 && elem.card_id == memoriesItem.card_id) > 0;
                var button = Utility.Instantiate(mTitle, mContentsList, true, string.Empty);
                button.GetComponent<MemoriesTitle>().SetUp(isNew, memoriesItem, () => {
                    mContentsStill.DestroyChildren();
                    mScrollRectStill.verticalNormalizedPosition = 1.0f;
                    var listUserMemories = new List<UserMemories>();
                    var listSprite = new List<string>();
                    foreach (var memoriesItemStory in Singleton<UserData>.instance.userMemories) {
                        if (memoriesItemStory.card_id == memoriesItem.card_id) {
                            listUserMemories.Add(memoriesItemStory);
                            if (memoriesItemStory.still_holder != 0)
                                listSprite.Add(memoriesItemStory.image);
                        }
                    }

                    if (listUserMemories.Count > 0) {
                        StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coListAssetBundleDownload(listSprite, () => {
                            foreach (var memoriesItemStory in listUserMemories) {
                                var memObj = Utility.Instantiate(mStill, mContentsStill, true, string.Empty);
                                memObj.GetComponent<MemoriesStill>().SetUp(memoriesItemStory, coInit);
                            }
                        }));
                    }
                });
            }
        }
    }
}
