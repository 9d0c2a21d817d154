/*
 * Builds the push-notification settings screen. It sets the side-menu title and back action, hides
 * the header, and reads the saved bitmask from PlayerPrefs, using 63 when no mask is stored. It
 * then creates four toggle rows from one prefab. Each row's yes and no callbacks re-read the saved
 * mask, set or clear their own bits, and write it back. Only the server row also updates the
 * Firebase Analytics user property and may call the API.
 */
using System.Collections;
using UnityEngine;
using Firebase.Analytics;

namespace BL
{
   public class SubMenuPushNotification : ScreenBase
   {
      [SerializeField]
      private TogglePushNotification mTogglePushNotification = null;
      [SerializeField]
      private Transform mTransformParent = null;

      protected override IEnumerator ScreenStart()
      {
         string name = "プッシュ通知設定";
         SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, name, delegate ()
         {
            SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
         }, false);

         // ヘッダー隠し
         SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(false);

         // PushNotification設定
         PushNotificationFlag flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);

         // Each Instantiate appends the row as the last child of mTransformParent, so creation
         // order is the order of the rows.
         var TogglePushServer = Instantiate(mTogglePushNotification, mTransformParent);
         TogglePushServer.SetUp("お知らせ", delegate () {
            // Re-reading PlayerPrefs bases each write on the current saved mask, not on the value
            // captured when the screen was built, so bits changed by the other rows are kept.
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            // Acts only when SERVER is currently off, so turning the row on when it is already on
            // sends neither analytics nor an API call.
            if ((flag & PushNotificationFlag.SERVER) != PushNotificationFlag.SERVER)
            {
               Debug.Log("ON");
               flag = flag | PushNotificationFlag.SERVER;
               PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);

               FirebaseAnalytics.SetUserProperty("push_enabled", "true");
               // The API call is skipped when the running version equals the version returned by
               // InductionData.GetReviewStoreVersion(); the local flag and analytics still change.
               if (UniVersionManager.GetVersion() != InductionData.GetReviewStoreVersion())
               {
                  // This runs as a coroutine on this screen, so Unity stops it if the screen's
                  // GameObject is destroyed or deactivated.
                  StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUserOption(true));
               }
            }
         }, delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            if ((flag & PushNotificationFlag.SERVER) == PushNotificationFlag.SERVER)
            {
               Debug.Log("OFF");
               // ~SERVER has every bit set except SERVER's, so the AND clears only that bit and
               // leaves the other kinds as they were.
               flag = flag & (~PushNotificationFlag.SERVER);
               PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);

               FirebaseAnalytics.SetUserProperty("push_enabled", "false");
               if (UniVersionManager.GetVersion() != InductionData.GetReviewStoreVersion())
               {
                  StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUserOption(false));
               }
            }
         }, (((int)flag) & (int)PushNotificationFlag.SERVER) == (int)PushNotificationFlag.SERVER);

         var TogglePushAP = Instantiate(mTogglePushNotification, mTransformParent);
         // The AP and BP rows have no already-set check, so a repeat selection rewrites the same
         // value; they change only PlayerPrefs.
         TogglePushAP.SetUp("AP回復", delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag | PushNotificationFlag.AP;
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag & (~PushNotificationFlag.AP);
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, (((int)flag) & (int)PushNotificationFlag.AP) == (int)PushNotificationFlag.AP);

         var TogglePushBP = Instantiate(mTogglePushNotification, mTransformParent);
         TogglePushBP.SetUp("BP回復", delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag | PushNotificationFlag.BP;
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag & (~PushNotificationFlag.BP);
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, (((int)flag) & (int)PushNotificationFlag.BP) == (int)PushNotificationFlag.BP);

         var TogglePushExpedition = Instantiate(mTogglePushNotification, mTransformParent);
         // One row controls three bits, which are always set or cleared together. Its starting
         // state reads EXPEDITION_1 alone, so a mask with only EXPEDITION_2 or EXPEDITION_3 set
         // shows as off.
         TogglePushExpedition.SetUp("探索帰還", delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag | PushNotificationFlag.EXPEDITION_1;
            flag = flag | PushNotificationFlag.EXPEDITION_2;
            flag = flag | PushNotificationFlag.EXPEDITION_3;
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, delegate () {
            flag = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);
            flag = flag & (~PushNotificationFlag.EXPEDITION_1);
            flag = flag & (~PushNotificationFlag.EXPEDITION_2);
            flag = flag & (~PushNotificationFlag.EXPEDITION_3);
            PlayerPrefs.SetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, (int)flag);
         }, (((int)flag) & (int)PushNotificationFlag.EXPEDITION_1) == (int)PushNotificationFlag.EXPEDITION_1);

         // The coroutine ends once the rows are built; from then on, all work happens in the
         // toggle callbacks.
         yield break;
      }
   }
}
