/*
 * Screen that lists point-exchange products in a grid, split into two categories taken from master
 * data lists 0 and 1. On start it sets the shop music and side menu, downloads and plays a voice
 * clip, then builds category 0 if either list has entries, or shows a dialog that goes back. Tab
 * toggles rebuild the grid, and each toggle's object name is parsed as the category number, so
 * every toggle must be named with an integer. Each category has its own template and grid cell
 * layout.
 */
using UnityEngine;
using System.Collections.Generic;
using BL.MD;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

namespace BL
{
    public class HomePointExchange : ScreenBase
    {
        [SerializeField] private ProductItem productitem;
        [SerializeField] private ProductItem productreport;

        [SerializeField] private GameObject contents;
        [SerializeField] private List<Toggle> togglelist;

        /// <summary>
        /// Guards OnClickTab from running again while it clears and rebuilds the grid.
        /// </summary>
        bool isBusy = false;
        protected override IEnumerator ScreenStart()
        {
            SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_shop"));

            // タイトルを見てシーンを判別
            string scenename = MD.Localize.getText(TEXT.SCENENAME_EXCHANGE);

            // サイドメニュー 戻るボタンで引数の名前のスクリーンに戻ります
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.GACHA, scenename, () => ScreenManager.instance.Back(), true);

            // The voice clip must be registered and downloaded before it can be taken from the
            // asset bundle, so the download coroutine is awaited first.
            AssetBundleManger.instance.AddResource("voice/21_08_0001");
            yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());
            SoundManager.instance.playVoiceByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("voice/21_08_0001"));

            // Category 0 is shown first even when only list 1 has entries; in that case the grid
            // starts empty until the other tab is picked.
            if (Singleton<MasterData>.instance.pointexchangelist[0].Count > 0 || Singleton<MasterData>.instance.pointexchangelist[1].Count > 0)
            {
                CreateProductItem(0);
            }
            else
            {
                IXVEBEXManager.instance.CreateOkDialog("メダル交換", "現在交換可能なレポート、アイテムはありません", "OK", () => { ScreenManager.instance.Back(); });
                yield break;
            }
            yield break;
        }

        /// <summary>
        /// Any category other than 0 uses the item template and item layout; category 0 uses the
        /// report template and layout. Clones are activated and parented with worldPositionStays
        /// false so the grid lays them out.
        /// </summary>
        private void CreateProductItem(int category)
        {
            if (category == 0)
            {
                foreach (PointExchange data in Singleton<MasterData>.instance.pointexchangelist[category])
                {
                    // The layout is applied once per entry, so with an empty list the grid keeps
                    // whatever layout the previous category set.
                    GridLayoutSetting(120, 305, 90, 250, 0, 250);
                    // インスタンス化して
                    GameObject gameObject = Instantiate<GameObject>(productreport.gameObject);

                    // アクティブにして
                    gameObject.gameObject.SetActive(true);
                    // 対象のBoxに設定
                    gameObject.transform.SetParent(contents.transform, false);

                    gameObject.GetComponent<ProductItem>().SetInformation(data);
                }
            }
            else
            {
                foreach (PointExchange data in Singleton<MasterData>.instance.pointexchangelist[category])
                {
                    GridLayoutSetting(620, 140, 10, 50, 55, 20);
                    // インスタンス化して
                    GameObject gameObject = Instantiate<GameObject>(productitem.gameObject);

                    // アクティブにして
                    gameObject.gameObject.SetActive(true);
                    // 対象のBoxに設定
                    gameObject.transform.SetParent(contents.transform, false);

                    gameObject.GetComponent<ProductItem>().SetInformation(data);
                }
            }
        }

        private void GridLayoutSetting(float cellX, float cellY, float spaceX, float spaceY,int paddingL,int paddingBottom)
        {
            GridLayoutGroup layout = contents.GetComponent<GridLayoutGroup>();
            layout.padding.left = paddingL;
            layout.padding.bottom = paddingBottom;

            layout.cellSize = new Vector2(cellX, cellY);
            layout.spacing = new Vector2(spaceX, spaceY);
        }

        public void OnClickTab()
        {
            // The scroll contents go back to y 0 and z 0 on every tab click, before the busy
            // check.
            contents.transform.localPosition = new Vector3(contents.transform.localPosition.x,0,0);
            if (isBusy) { return; }
            SoundManager.instance.playSe(SE.ENTER);
            isBusy = true;
            contents.DestroyChildren();
            // Every toggle that is on adds its category, so if two were on, both lists would be
            // appended to the same grid.
            foreach (var item in togglelist)
            {
                if (item.isOn)
                {
                    CreateProductItem(int.Parse(item.name));
                }
            }
            isBusy = false;
        }

        public void OnClickGacha()
        {
            SoundManager.instance.playSe(SE.ENTER);
            ScreenManager.instance.Next(ScreenName.Gacha);
        }
    }
}
