/*
 * A news screen that lists one category at a time. Each tab handler switches the category only
 * when it differs. ChangeCategory then clears the list and starts a coroutine that awaits the news
 * API and adds one title row per matching item, naming each row by its news id. NewsDetailOpen
 * reads that id back from the row's name, fetches the detail and opens a detail popup on the front
 * layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Message = BL.MD.Localize;

namespace BL
{
    public class HomeNewslist : ScreenBase
    {
        [SerializeField]
        private GameObject mNews = default;

        [SerializeField]
        private GameObject mContents = default;

        [SerializeField]
        private GameObject mNewsDetail = default;

        [SerializeField]
        private GameObject mNoNews = default;

        /// <summary>
        /// Current tab, starting at EVENT. The tab handlers compare against it to avoid reloading
        /// the tab already shown.
        /// </summary>
        private NewsType newsCategpry = NewsType.EVENT;

        [SerializeField]
        private List<Toggle> mCategoryToggleList = default;

        protected override IEnumerator ScreenStart()
        {
            string sceneName = Message.getText(MD.TEXT.SCENENAME_NEWS);
            // The side menu's back action returns to the Home screen, as OnBackButton does.
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.HOMEMENU, sceneName, () =>
              {
                  SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
              });
            ChangeCategory(newsCategpry);
            yield break;
        }

        public void OnBackButton()
        {
            SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
        }

        public void ChangeCategory(NewsType nc)
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            // Old rows are destroyed before the fetch starts, so rows from the previous category
            // never mix with the new ones.
            this.mContents.transform.DestroyChildren();
            StartCoroutine(CoroutineChangeCategory(nc));
        }

        IEnumerator CoroutineChangeCategory(NewsType nt)
        {
            // Waits for the request to finish, because otherNews is read straight afterwards.
            yield return SingletonMonoBehaviour<APIManager>.instance.APINewsListGet(nt);
            foreach (var news in Singleton<OtherData>.instance.otherNews)
            {
                // otherNews can hold items of other types, so only those matching the requested
                // type get a row.
                if (news.type == nt)
                {
                    GameObject instance = Utility.Instantiate(mNews, mContents.transform, true);
                    // The row's name carries the news id. NewsDetailOpen parses it back to know
                    // which item to fetch.
                    instance.name = string.Format("{0}", news.id);
                    instance.GetComponent<NewsListTitle>().SetInformation(news);
                }
            }

            // The "no news" object is shown only when otherNews is empty after the fetch.
            mNoNews.SetActive(Singleton<OtherData>.instance.otherNews.Count <= 0);
        }

        public void ChangeTagEvent()
        {
            // Returning early keeps a tap on the active tab from replaying the sound and
            // refetching the list.
            if (newsCategpry == NewsType.EVENT)
            {
                return;
            }

            newsCategpry = NewsType.EVENT;
            this.ChangeCategory(this.newsCategpry);
        }

        public void ChangeTagMaintenance()
        {
            if (newsCategpry == NewsType.MAINTENANCE)
            {
                return;
            }


            newsCategpry = NewsType.MAINTENANCE;
            this.ChangeCategory(this.newsCategpry);
        }

        public void ChangeTagTrouble()
        {
            if (newsCategpry == NewsType.TROUBLE)
            {
                return;
            }
            newsCategpry = NewsType.TROUBLE;
            this.ChangeCategory(this.newsCategpry);
        }

        public void ChangeTagOther()
        {
            if (newsCategpry == NewsType.OTHER)
            {
                return;
            }
            newsCategpry = NewsType.OTHER;
            this.ChangeCategory(this.newsCategpry);
        }

        public void NewsDetailOpen(GameObject go)
        {
            int id = 0;
            // A name that is not an integer ends the call silently, with no sound and no request.
            if (!int.TryParse(go.name, out id))
            {
                return;
            }
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
            NewsDetail(id);
        }

        void NewsDetail(int id)
        {
            StartCoroutine(NewsDetailOpen(id));
        }

        IEnumerator NewsDetailOpen(int id)
        {
            yield return SingletonMonoBehaviour<APIManager>.instance.APINewsGet(id);
            // If the detail response is null, no popup is created.
            if (SingletonMonoBehaviour<APIManager>.instance.ResponseNewsDetail != null)
            {
                // The popup is parented to the screen manager's front layer rather than to this
                // screen.
                GameObject information = Utility.Instantiate(mNewsDetail, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true);
                information.GetComponent<NewsListDetail>().SetInformation(SingletonMonoBehaviour<APIManager>.instance.ResponseNewsDetail);
            }
        }
    }
}
