/*
 * Builds a manga list screen. On start it sets the side menu title with a back action, hides the
 * header, and adds one title button for each manga whose rating fits the account. Each button
 * opens a CartoonDialog for that manga's id under the dialog base.
 */
namespace BL
{
	using System.Collections;
	using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using BL.MD;

    public class SubMenuCartoon : ScreenBase
    {
        #region SerializeField
        [SerializeField]
        private GameObject titleButton;
        [SerializeField]
        private GameObject cartoonDialog;
        [SerializeField]
        private GameObject storyButton;
        [SerializeField]
        private Transform content;
        #endregion

        protected override IEnumerator ScreenStart()
        {
            var title = "マンガ閲覧";
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, title, () =>
            {
                ScreenManager.instance.Back();
            });
			ScreenManager.instance.SetHeaderMenu(false);
			// Rating 2 applies when the R18 flag is set and 1 otherwise; rating 0 is always shown,
			// so with isR18 false a manga rated 2 is skipped.
			var rating = APIManager.instance.isR18 ? 2 : 1;

            foreach (var manga in Singleton<MasterData>.instance.Mangas)
            {
                if (manga.rating == 0 ||manga.rating == rating)
                {
                    var go = Object.Instantiate(titleButton);
                    go.SetActive(true);
                    go.GetComponent<ButtonData>().titleName.text = manga.title;
                    Debug.Log("path:" + manga.path);

                    // The lambda captures the foreach variable, which in C# 5 and later is a fresh
                    // variable on each iteration, so each button opens its own manga.
                    go.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnOpencartoon(manga.id);
                    });

                    // Passing false keeps the button's local layout values rather than its world
                    // position under content.
                    go.transform.SetParent(content, false);
                }
            }
            yield break;
        }

        public void OnOpencartoon(int cartoonId)
        {
            Debug.Log("bookId:" + cartoonId);
            var go = Object.Instantiate(cartoonDialog);
            go.transform.SetParent(ScreenManager.instance.DialogBase.transform.transform, false);
            go.GetComponent<CartoonDialog>().SetUp(cartoonId);
        }

    }
}
