/*
 * Fills one reusable expedition confirmation dialog for a single stage and animates it open and
 * closed. SetUp reads the stage's area, rewards and duration from MasterData, draws the two chosen
 * member cards from UserData.serialExpedition1 and serialExpedition2, shows their partner value,
 * and rewires every button on each call. The yes and no buttons go through closeAction, which
 * shrinks the panel and only then runs the caller's callback and deactivates the object. The two
 * select buttons pass 1 or 2 to selectAction and leave the dialog open. The caller activates the
 * GameObject before each SetUp, because closeAction hides it.
 */
using BL.MD;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class MemberSelectDialog : MonoBehaviour
    {
        [SerializeField]
        private GameObject imageBase = null;
        [SerializeField]
        private Text mTextAreaName;

        [SerializeField]
        private Text mTextTitle;

        [SerializeField]
        private Image mImageItem1;

        [SerializeField]
        private Image mImageItem2;

        [SerializeField]
        private Text mTextTime;

        [SerializeField]
        private Text mTextCoin;

        [SerializeField]
        private Image mImageDetailBG;

        /// 背景画像
        [SerializeField]
        private Image baseImage = null;

        [SerializeField]
        private Button yesButton = null;

        [SerializeField]
        private Button noButton = null;

        [SerializeField]
        private Button returnButton = null;

        [SerializeField]
        private Image mImageSelect1 = null;

        [SerializeField]
        private Image mImageSelect2 = null;

        [SerializeField]
        private Button select1Button;

        [SerializeField]
        private Button select2Button;

        [SerializeField]
        private Text mTextTitlePartner;

        [SerializeField]
        private Text mTextPartner;

        [SerializeField]
        private GameObject mLinkFrame;

        [SerializeField]
        private GameObject mGoing;

        [SerializeField]
        private Button mButtonItem1;

        [SerializeField]
        private Button mButtonItem2;

        /// <summary>
        /// Card graphic that the latest SetUp created under mImageSelect1. It stays null until a
        /// SetUp runs with a card in slot 1.
        /// </summary>
        private GameObject mCardNode1;

        /// <summary>
        /// Card graphic that the latest SetUp created under mImageSelect2, kept so the next SetUp
        /// can destroy it.
        /// </summary>
        private GameObject mCardNode2;

        /// モーダルダイアログスクリプト
        private ModalDialog modalDialog;
        /// 戻るボタンのコールバック

        private Action _returnAction;

        /// <summary>
        /// Any callback may be null. yesAction and noAction run only after the close animation
        /// finishes. selectAction receives the member slot number, 1 or 2, and the dialog stays
        /// open.
        /// </summary>
        public void SetUp(ExpeditionStage expeditionStage, Action yesAction = null, Action noAction = null, Action<int> selectAction = null)
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);

            ExpeditionArea expeditionArea = Singleton<MasterData>.instance.GetExpeditionAreaById(expeditionStage.areaId);
            mTextAreaName.text = expeditionArea.name;
            mTextTitle.text = expeditionStage.name;
            // Groups thousands with the current culture's separator and shows no decimals, so a
            // coin value of 12345 shows as "12,345".
            mTextCoin.text = string.Format("{0:#,0}", expeditionStage.coin);
            // Restores the normal colours and the link frame on every call. The else branch near
            // the end greys them out when a member slot is empty, and this same object is reused
            // for the next stage.
            mImageDetailBG.color = Color.white;
            mTextPartner.color = Utility.GetRgbColor("#00a38e");
            mTextTitlePartner.color = new Color(0f, 0f, 0f);
            mLinkFrame.SetActive(true);
            mGoing.SetActive(false);
            Debug.Log("expeditionStage.reward.Count:" + expeditionStage.reward.Count);
            Debug.Log("expeditionStage.id:" + expeditionStage.id);
            // Reward index 0 fills item slot 1. With no rewards, the image and its button are both
            // hidden. If the item lookup returns null, the slot keeps whatever state the previous
            // SetUp left.
            if (expeditionStage.reward.Count > 0)
            {
                var item1 = Singleton<MasterData>.instance.GetItemById(expeditionStage.reward[0].item_id);
                if (item1 != null)
                {
                    // When the sprite cannot be loaded, the image keeps its previous sprite but is
                    // still shown.
                    Sprite s = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(item1.image);

                    if (s != null)
                    {
                        mImageItem1.GetComponent<Image>().sprite = s;
                    }

                    // Earlier listeners are removed first, so the button opens only this stage's
                    // item detail.
                    mButtonItem1.enabled = true;
                    mImageItem1.gameObject.SetActive(true);
                    mButtonItem1.onClick.RemoveAllListeners();
                    mButtonItem1.onClick.AddListener(() =>
                    {
                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(item1.id, Utility.ItemType.ITEM, ItemDetail.DialogType.OS);
                    });
                }
            }
            else
            {
                mButtonItem1.enabled = false;
                mImageItem1.gameObject.SetActive(false);
            }

            // Reward index 1 fills item slot 2 in the same way. Only the first two rewards are
            // displayed, and any later entries in the list are ignored.
            if (expeditionStage.reward.Count > 1)
            {
                var item2 = Singleton<MasterData>.instance.GetItemById(expeditionStage.reward[1].item_id);
                if (item2 != null)
                {
                    Sprite s = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(item2.image);

                    if (s != null)
                    {
                        mImageItem2.GetComponent<Image>().sprite = s;
                    }

                    mButtonItem2.enabled = true;
                    mImageItem2.gameObject.SetActive(true);
                    mButtonItem2.onClick.RemoveAllListeners();
                    mButtonItem2.onClick.AddListener(() =>
                    {
                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(item2.id, Utility.ItemType.ITEM, ItemDetail.DialogType.OS);
                    });
                }
            }
            else
            {
                mButtonItem2.enabled = false;
                mImageItem2.gameObject.SetActive(false);
            }

            select1Button.onClick.RemoveAllListeners();
            select2Button.onClick.RemoveAllListeners();
            yesButton.gameObject.SetActive(true);
            noButton.gameObject.SetActive(true);
            returnButton.gameObject.SetActive(false);
            // expeditionStage.time is a number of seconds. For example, 5400 gives "01:30:00", and
            // 90000 gives "1.01:00:00", with the day count in front.
            TimeSpan ts = new TimeSpan(0, 0, expeditionStage.time);
            mTextTime.text = ts.ToString();

            // A serial of 0 means no card has been chosen for slot 1, so the slot image is hidden
            // and no graphic is built.
            if (Singleton<UserData>.instance.serialExpedition1 != 0)
            {
                mImageSelect1.gameObject.SetActive(true);

                UserCard userCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition1);

                // A new card graphic is instantiated under the slot image on every SetUp. The one
                // made by the previous SetUp is destroyed first.
                if (mCardNode1 != null)
                {
                    Destroy(mCardNode1);
                }
                GameObject imageBaseNode = Utility.Instantiate(imageBase, mImageSelect1.gameObject.transform);
                mCardNode1 = imageBaseNode;
                imageBaseNode.GetComponent<ImageBaseCard>().SetCardGraphic_User(userCard, mImageSelect1.gameObject);
                imageBaseNode.GetComponent<ImageBaseCard>().SetImageBaseScale(mImageSelect1.gameObject);
            }
            else
            {
                mImageSelect1.gameObject.SetActive(false);
            }

            // Slot 2 follows the same steps as slot 1, using serialExpedition2 and mCardNode2.
            if (Singleton<UserData>.instance.serialExpedition2 != 0)
            {
                mImageSelect2.gameObject.SetActive(true);

                UserCard userCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition2);

                if (mCardNode2 != null)
                {
                    Destroy(mCardNode2);
                }
                GameObject imageBaseNode = Utility.Instantiate(imageBase, mImageSelect2.gameObject.transform);
                mCardNode2 = imageBaseNode;
                imageBaseNode.GetComponent<ImageBaseCard>().SetCardGraphic_User(userCard, mImageSelect2.gameObject);
                imageBaseNode.GetComponent<ImageBaseCard>().SetImageBaseScale(mImageSelect2.gameObject);
            }
            else
            {
                mImageSelect2.gameObject.SetActive(false);
            }

            // Yes can be pressed only when both slots hold a card. The partner value is looked up
            // from the chara type ids of the two cards. If either slot is empty, the detail area
            // is greyed out, the link frame is hidden and the value shows "-".
            if (Singleton<UserData>.instance.serialExpedition1 != 0 && Singleton<UserData>.instance.serialExpedition2 != 0)
            {
                yesButton.interactable = true;
                int karma = Singleton<UserData>.instance.GetUserPartnerValue(Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition1).GetCharaTypeId(), Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition2).GetCharaTypeId());
                mTextPartner.text = karma.ToString();
            }
            else
            {
                mImageDetailBG.color = Color.gray;
                mTextPartner.color = Color.white;
                mTextTitlePartner.color = Color.white;
                mLinkFrame.SetActive(false);
                yesButton.interactable = false;
                mTextPartner.text = "-";
            }

            // ボタン操作
            yesButton.onClick.RemoveAllListeners();
            // Yes plays the enter sound and No plays the cancel sound. Both then close through the
            // same animated path.
            yesButton.onClick.AddListener(() =>
            {
                SoundManager.instance.playSe(SE.ENTER);
                closeAction(yesAction);
            });

            noButton.onClick.RemoveAllListeners();
            noButton.onClick.AddListener(() =>
            {
                SoundManager.instance.playSe(SE.CANCEL);
                closeAction(noAction);
            });

            select1Button.onClick.RemoveAllListeners();
            // If selectAction is null, the select buttons play no sound and do nothing.
            select1Button.onClick.AddListener(() =>
            {
                if (selectAction != null)
                {
                    SoundManager.instance.playSe(SE.ENTER);
                    selectAction(1);
                }
            });

            select2Button.onClick.RemoveAllListeners();
            select2Button.onClick.AddListener(() =>
            {
                if (selectAction != null)
                {
                    SoundManager.instance.playSe(SE.ENTER);
                    selectAction(2);
                }
            });

            // Open animation: the scale is forced to zero right after the tween is created. The
            // tween reads its start value when it begins playing, so the panel grows from 0 to 1
            // over 0.2 s.
            RectTransform baseImageTransform = baseImage.GetComponent<RectTransform>();
            baseImageTransform.DOScale(Vector3.one, 0.2f)
                .SetEase(Define.EASE_OUT);
            baseImageTransform.localScale = Vector3.zero;
        }

        /// メンバー選択ボタン押下時の処理.
        public void onClickSelectMember(int num)
        {
            if (num != 1 && num != 2)
            {
                return;
            }
        }

        /// ダイアログを閉じる処理.
        /// <param name="action">コールバック</param>
        private void closeAction(Action action)
        {
            // Reverses the opening animation: the panel shrinks to zero over 0.2 s with the
            // ease-in curve from Define.
            RectTransform baseImageTransform = baseImage.GetComponent<RectTransform>();
            // The callback and the deactivation run only after the 0.2 s shrink completes. A tap
            // during the shrink kills the running tween before starting another, so the action runs once.
            baseImageTransform.DOKill();
            baseImageTransform.DOScale(Vector3.zero, 0.2f)
                .SetEase(Define.EASE_IN)
                .OnComplete(() =>
                {
                    // The callback runs before this object is deactivated.
                    if (action != null) action();
                    this.gameObject.SetActive(false);
                });
        }
    }
}
