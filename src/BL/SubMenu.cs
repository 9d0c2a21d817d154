/*
 * Sub-menu screen that hands the player on to each settings or info screen. Awake prunes buttons
 * before the screen shows. The serial-code and cartoon buttons are always destroyed and the
 * screen-size button is hidden. Outside store builds, push notifications are also removed and
 * "Other" is hidden. ScreenStart sets the side-menu title and back action and hides the header.
 * Every navigation handler plays the same asset-bundle enter sound and then asks ScreenManager for
 * the next screen, while the debug handler only toggles the debug menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BL.MD;
using System.Collections.Generic;
using DG.Tweening;

namespace BL
{
    public class SubMenu : ScreenBase
    {
        [SerializeField] private GameObject mScreenSize; //画面サイズ設定ボタン
        [SerializeField] private GameObject serialcode; //シリアルコード入力ボタン
        [SerializeField] private GameObject mOther; //  その他ボタン
        /// <summary>
        /// Destroyed in Awake along with serialcode.
        /// </summary>
        [SerializeField] private GameObject cartoon;
        /// <summary>
        /// Not read by any code shown here.
        /// </summary>
        [SerializeField] private GameObject cartoonDiolog;
        [SerializeField] private GameObject mPushNotification; // プッシュ通知ボタン

        private void Awake()
        {
            // Runs in every build, so these two buttons are never on screen.
            Destroy(serialcode.gameObject);
            Destroy(cartoon.gameObject);

            // Only hidden, not destroyed, unlike the two buttons above.
            mScreenSize.SetActive(false);

            // A non-store build loses the push-notification button entirely and keeps "Other"
            // inactive.
            if (Define.IsStore() == false)
            {
                Destroy(mPushNotification.gameObject);
                mOther.SetActive(false);
            }
        }

        protected override IEnumerator ScreenStart()
        {
            string scenename = BL.MD.Localize.getText(BL.MD.TEXT.SCENENAME_MENU);

            // NONE side-menu type with the localized title; the back callback returns through
            // ScreenManager with ScreenName.None.
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, scenename, () =>
            {
                ScreenManager.instance.Back(ScreenName.None);
            });
            ScreenManager.instance.SetHeaderMenu(false);
            // No waiting is needed, so the coroutine ends on its first step.
            yield break;
        }

        public void OnUserInfo()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            // Each handler below follows the same two steps: enter sound first, then the screen
            // change.
            ScreenManager.instance.Next(ScreenName.SubMenuUserInfo);
        }

        public void OnSoundOption()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuOption);
        }

        public void OnPlayDescription()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuPlayerDescription);
        }

        public void OnItemList()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuItemList);
        }

        public void OnVoiceOption()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuVoiceOption);
        }

        public void OnSerialCodeInput()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuSerialCodeInput);
        }

        public void OnMovie()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuMovie);
        }

        public void OnScreenSize()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuScreenSize);
        }

        public void OnCartoon()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuCartoon);
        }

        public void onClickDebugMenu()
        {
            // Flips the debug menu's own active flag using activeInHierarchy, so while an ancestor
            // is inactive every press sets it active.
            ScreenManager.instance.debugMenu.gameObject.SetActive(!(ScreenManager.instance.debugMenu.gameObject.activeInHierarchy));
        }

        //右側のメニュー
        public void OnOther()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuOther);
        }

        public void OnPushNotification()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            ScreenManager.instance.Next(ScreenName.SubMenuPushNotification);
        }
    }
}
