/*
 * Runs a popup for recovering AP or BP, with six panels: recovery choice, ruby recovery, item
 * list, ruby shortage warning, over-limit warning and full warning. Each Set/View method activates
 * one panel and hides the other five. SetUp fills the texts, registers the ruby button listener
 * for the chosen point type, builds one item row per owned item and plays the scale-in animation;
 * SetOver and SetUpFullTank open the two warning panels instead. A ruby tap goes to UseWp, which
 * either runs the recovery API coroutine or shows the shortage panel. Close and GoShop scale the
 * dialog down and destroy it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class APHealDialog : MonoBehaviour
    {
        [SerializeField]
        private Image baseImage;//拡縮用
        /// <summary>
        /// The six panel objects below are switched as a set: every Set/View method sets all six,
        /// with only its own panel active.
        /// </summary>
        [SerializeField]
        GameObject mConfirmation;//選択画面
        [SerializeField]
        GameObject mWpHeal;//ルビー選択画面
        [SerializeField]
        GameObject mItemHeal;//アイテム選択画面
        [SerializeField]
        GameObject mWpConfirmation;//ルビー警告
        [SerializeField]
        GameObject mOver;//上限突破警告（ピンクアイコン）
        [SerializeField]
        GameObject mFullTank;//上限警告
        [SerializeField]
        Text mTextConfirmation;
        [SerializeField]
        Text mTextRequireAp;
        [SerializeField]
        Text mTextConfirmationAp;
        [SerializeField]
        Text mTextConfirmationTitle;
        [SerializeField]
        Text mTextConfirmationAlert;
        [SerializeField]
        Text mTextConfirmationRequireWp;
        [SerializeField]
        Text mTextNowWp;
        [SerializeField]
        Text mTextAfterWp;
        [SerializeField]
        Text mTextWpTitle;
        [SerializeField]
        Text mTextWpRequireWp;
        [SerializeField]
        Text mTextWpRequireWpButton;
        [SerializeField]
        Button mButtonWpUse;
        [SerializeField]
        Transform mItemHealContents;
        [SerializeField]
        GameObject mItemUse;
        [SerializeField]
        GameObject mNoItem;
        [SerializeField]
        Text mTextItemTitle;
        [SerializeField]
        Text mTextItemAlert;
        [SerializeField]
        Text mTextRequireWp;

        [SerializeField]
        Text mTextConfirmationWp;
        [SerializeField]
        Text mTextOverTitle;
        [SerializeField]
        Text mTextOver;
        [SerializeField]
        Text mTextBaseName;
        [SerializeField]
        Text mTextOverRequireAp;
        [SerializeField]
        Text mTextOverAp;
        [SerializeField]
        Text mTextFullTankTitle;
        [SerializeField]
        Text mTextFullTank;
        [SerializeField]
        Text mTextFullTankBaseName;
        [SerializeField]
        Text mTextFullTankAp;

        /// <summary>
        /// Ruby cost of a full recovery, which UseWp compares against the player's stones. It stays
        /// at 10 until SetUp replaces it with a config value, so SetUp must run before the ruby
        /// button is used.
        /// </summary>
        int requireWP = 10;

        /// <summary>
        /// AP回復時必要ルビーと現在のAPをセットする.
        /// </summary>
        public void SetUp(PointType pointType, MD.Item.Type itemType,int requirePoint)
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);
            // The BP cost is read first and replaced only for AP, so any point type other than AP
            // is charged the BP cost. The cost is stored even when SetUp returns early below.
            requireWP = MasterData.instance.GetConfigByTypeInt(MD.Config.TYPE.BP_RECOVERY_CASH_COST);
            if (pointType == PointType.AP)
                requireWP = MasterData.instance.GetConfigByTypeInt(MD.Config.TYPE.AP_RECOVERY_CASH_COST);

            //選択中アイテムが対象外
            if (pointType == PointType.AP && itemType != MD.Item.Type.STAMINA)
                return;

            // Reached only for BP, or for AP with a STAMINA item type. In the other case SetUp
            // returned before activating any panel, registering the ruby listener, building item
            // rows or starting the scale-in.
            string pointTypePoint = PointTypeExt.ObtainStatus(pointType);


            //状態を選択画面に
            mConfirmation.SetActive(true);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(false);
            mFullTank.SetActive(false);

            //選択画面の設定
            mTextRequireAp.text = string.Format("必要{0}:{1}", pointTypePoint, requirePoint);
            // A requirePoint of 0 hides the required-amount label, and the alert below then asks
            // the player to pick a method instead of saying points are short.
            mTextRequireAp.gameObject.SetActive(requirePoint != 0);
            // Shows current/max for the chosen point type, with the current value wrapped in a
            // rich-text color tag.
            mTextConfirmationAp.text = pointType == PointType.AP ? string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetStamina(), UserData.instance.maxStamina) : string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetBp(), UserData.instance.maxBp);
            mTextConfirmationTitle.text = string.Format("{0}回復", pointTypePoint);
            mTextConfirmationAlert.text = requirePoint != 0 ? string.Format("{0}が足りません", pointTypePoint) : string.Format("{0}の回復方法を選択",pointTypePoint);
            mTextConfirmation.text = string.Format("{0}", pointTypePoint);
            mTextConfirmationRequireWp.text = string.Format("{0}ルビーで全回復", requireWP);

            //ルビー回復の設定
            mTextWpTitle.text = string.Format("{0}回復", pointTypePoint);
            mTextNowWp.text = string.Format("{0}",UserData.instance.UpperLimit_Ruby(UserData.instance.stone,ColorType.YELLOW));
            // Preview of stones after paying. Only a positive remainder is formatted; e.g. 5
            // stones with a cost of 10, or exactly 10 stones, show the literal "0".
            mTextAfterWp.text = string.Format("{0}", (UserData.instance.stone - requireWP > 0) ? UserData.instance.UpperLimit_Ruby(UserData.instance.stone - requireWP, ColorType.YELLOW) : "0");
            mTextWpRequireWp.text = string.Format("必要ルビー:{0}", requireWP);
            mTextWpRequireWpButton.text = string.Format("{0}ルビーで全回復", requireWP);

            // The lambda captures pointType for UseWp. AddListener appends, so each SetUp call
            // adds one more listener until UseWp (on success) or Close removes them all.
            mButtonWpUse.onClick.AddListener(() => { UseWp(pointType); });

            //アイテム回復の設定
            mTextItemTitle.text = string.Format("{0}回復アイテム選択", pointTypePoint);
            mTextItemAlert.text = string.Format("{0}回復アイテムがありません", pointTypePoint);

            //選択アイテム取得 & アイテム一覧生成
            List<UserItem> userItem = new List<UserItem>();
            // The empty list created above is replaced by the result of this lookup.
            userItem = UserData.instance.GetItemByType(itemType);

            foreach (var i in userItem)
            {
                // Each owned item of the type gets its own row under the content transform, and
                // this dialog's Close is handed to the row as its callback.
                var obj = Utility.Instantiate(mItemUse, mItemHealContents, true);
                obj.GetComponent<ItemUse>().SetUp(i.itemId, Close);
            }

            // The "no items" notice shows only when the lookup returned no items.
            mNoItem.SetActive(userItem.Count <= 0);
            mTextRequireWp.text = string.Format("必要ルビー:<color=#00a38e>{0}</color>", requireWP);
            mTextConfirmationWp.text = string.Format("{0}", UserData.instance.UpperLimit_Ruby(UserData.instance.stone,ColorType.YELLOW));

            var rt = baseImage.GetComponent<RectTransform>();
            // DOTween reads the start value when the tween begins running, so setting the scale to
            // zero right after creating the tween makes the panel grow from zero to full size over
            // 0.2 seconds.
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_IN);
            rt.localScale = Vector2.zero;
        }

        /// <summary>
        /// Opens only the over-limit panel and fills its texts for the given type, AP by default.
        /// Unlike SetUp, it registers no button listener and plays no scale-in tween.
        /// </summary>
        public void SetOver(int requirePoint, PointType type = PointType.AP)
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);

            //状態を上限突破警告画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(true);
            mFullTank.SetActive(false);

            var pointTypePoint = PointTypeExt.ObtainStatus(type);

            //上限突破警告画面の設定
            mTextOverTitle.text = string.Format("{0}確認" , pointTypePoint);
            mTextOver.text = string.Format("戦闘に必要な{0}が、現在の{0}の上限を超えているため、挑戦できません", pointTypePoint);
            mTextBaseName.text = pointTypePoint;
            mTextOverRequireAp.text = string.Format("必要{0}:{1}", pointTypePoint, requirePoint);
            mTextOverAp.text = type == PointType.AP ? string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetStamina(), UserData.instance.maxStamina) : string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetBp(), UserData.instance.maxBp);
        }

        /// <summary>
        /// Opens only the full-tank panel. For BP between zero and the maximum, the message is
        /// replaced afterwards; e.g. BP 2 of 5 shows the "remaining" text instead of "at or above
        /// the limit".
        /// </summary>
        public void SetUpFullTank(PointType type = PointType.AP)
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);

            //状態を上限満タン警告画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(false);
            mFullTank.SetActive(true);

            var pointTypePoint = PointTypeExt.ObtainStatus(type);

            //上限満タン警告画面の設定
            mTextFullTankTitle.text = string.Format("{0}回復", pointTypePoint);
            mTextFullTank.text = string.Format("{0}が上限以上のため回復できません", pointTypePoint);
            mTextFullTankBaseName.text = pointTypePoint;
            mTextFullTankAp.text = type == PointType.AP ? string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetStamina(), UserData.instance.maxStamina) : string.Format("<color=#f80784>{0}</color>/{1}", UserData.instance.GetBp(), UserData.instance.maxBp);
            if (UserData.instance.GetBp() < UserData.instance.maxBp && type == PointType.BP && UserData.instance.GetBp() > 0)//BPが上限未満で残っている場合
            {
                mTextFullTank.text = string.Format("{0}が残っています", pointTypePoint);
            }
        }


        /// <summary>
        /// Removes the ruby button listeners and clears UserData.IsDialog at once. The object is
        /// destroyed only when the 0.2 second scale-down finishes.
        /// </summary>
        public void Close()
        {
            Debug.Log("Close");
            mButtonWpUse.onClick.RemoveAllListeners();
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL, 0f, false);
            UserData.instance.IsDialog = false;
            var rt = baseImage.GetComponent<RectTransform>();
            rt.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_OUT).OnComplete(() => { Destroy(gameObject); });
        }

        //ルビー回復がタップされた時の動作.
        public void ViewWpHeal()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);

            //状態をルビー回復画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(true);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(false);
            mFullTank.SetActive(false);
        }

        //アイテムがタップされた時の動作.
        public void ViewItemHeal()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);

            //状態をアイテム回復画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(true);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(false);
            mFullTank.SetActive(false);
        }

        //ルビー回復しようとしたがルビー不足だった
        public void ViewWpConfirmation()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);
            //状態をルビー回復警告画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(true);
            mOver.SetActive(false);
            mFullTank.SetActive(false);
        }


        public void ViewOver()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0f, false);
            //状態をAP上限突破警告画面に
            mConfirmation.SetActive(false);
            mWpHeal.SetActive(false);
            mItemHeal.SetActive(false);
            mWpConfirmation.SetActive(false);
            mOver.SetActive(true);
            mFullTank.SetActive(false);
        }

        /// <summary>
        /// Proceeds when stones are at least the cost; e.g. with a cost of 10, 10 stones proceed
        /// and 9 open the shortage panel. Listeners are removed before the coroutine starts, so
        /// further taps during the API call start no second request.
        /// </summary>
        public void UseWp(PointType type)
        {
            if (UserData.instance.stone >= requireWP)
            {
                mButtonWpUse.onClick.RemoveAllListeners();
                StartCoroutine(coUseWp(type));
            }
            else
                ViewWpConfirmation();
        }

        public void GoShop()
        {
            // Scales this component's own RectTransform rather than baseImage. The shop screen
            // replaces the current one only after the tween completes and the dialog is destroyed.
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_OUT).OnComplete(
                () => { 
                    Destroy(gameObject);
                    ScreenManager.instance.ReplaceByScreenName(ScreenName.ShopBuyStone);
                }
            );
        }

        IEnumerator coUseWp(PointType type)
        {
            // Yields on the AP or BP stone-heal API call according to the type. The level-up sound
            // and the success dialog follow once that yield finishes, and the dialog's OK button
            // calls Close.
            if (type == PointType.AP)
                yield return APIManager.instance.APIUseStoneApHeal();
            else
                yield return APIManager.instance.APIUseStoneBpHeal();

            var pointTypePoint = PointTypeExt.ObtainStatus(type);
            SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP, 0f, false);
            IXVEBEXManager.instance.CreateOkDialog(string.Format("{0}回復", pointTypePoint), string.Format("{0}を回復しました", pointTypePoint), "OK", () => { Close(); });
        }
    }
}
