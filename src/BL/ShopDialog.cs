/*
 * Shows a shop panel of stone purchase rows and closes itself with a shrink animation. Setup fills
 * the title, close label and stone count, then creates nine StonePurchase rows from the prefab
 * under the content transform and scales the panel in. Each row's callback and the close button go
 * through closeAction, which runs the given callback only after the shrink and then destroys the
 * dialog. SetInformation is a separate setup that shows one shop item's name.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace BL
{
    public class ShopDialog : MonoBehaviour
    {

        [SerializeField]
        private Image baseImage;

        [SerializeField]
        private Text titleLabel;

        [SerializeField]
        private Text closeButtonLabel;

        [SerializeField]
        private Transform tranformContents;

        [SerializeField]
        private StonePurchase stonePurchase;

        [SerializeField]
        private Text textStoneNum;

        [SerializeField]
        private Text msg;

        [SerializeField]
        private Button closeButton;


        /// <summary>
        /// Looks up the item by sil.item_id in MasterData and shows its name; this close button
        /// destroys the object before calling closeAction.
        /// </summary>
        public void SetInformation(MD.ShopItemList sil, System.Action _closeAction)
        {
            MD.Item _item = Singleton<MasterData>.instance.GetItemById(sil.item_id);
            msg.text = string.Format("{0}", _item.name);
            closeButton.onClick.AddListener(() =>
            {
                Destroy(gameObject);
                closeAction(_closeAction);
            });
        }

        /// <summary>
        /// Listeners are added, not replaced, so a second call adds second handlers to the close
        /// button. A null or empty close text keeps the prefab label.
        /// </summary>
        public void Setup(string title, string close, Action buyAfterAction, System.Action _closeAction)
        {
            titleLabel.text = title;

            if (!string.IsNullOrEmpty(close))
            {
                closeButtonLabel.text = close;
            }

            closeButton.onClick.AddListener(() => {
                closeAction(_closeAction);
            });

            textStoneNum.text = Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone);

            // A purchase row closes the shop first and runs buyAfterAction once the shrink ends.
            // Its arguments are passed to StonePurchase.Setup as written.
            StonePurchase sp = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp.Setup("1.課金石", "100円", 1, false, 1,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp1 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp1.Setup("2.課金石", "200円", 2, false, 2,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp2 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp2.Setup("3.課金石", "300円", 3, false, 3,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp3 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp3.Setup("4.課金石", "400円", 4, false, 4,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp4 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp4.Setup("5.課金石", "500円", 5, false, 5,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp5 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp5.Setup("6.課金石", "600円", 6, false, 6,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp6 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp6.Setup("7.課金石", "700円", 7, false, 7,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp7 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp7.Setup("8.課金石", "800円", 8, false, 8,
                () => { closeAction(buyAfterAction); });

            StonePurchase sp8 = IXVEBEXManager.Create<StonePurchase>(stonePurchase, tranformContents);
            sp8.Setup("9.課金石", "900円", 100, true, 9,
                () => { closeAction(buyAfterAction); });

            // Sets the content's local Y back to 0 after all rows are added.
            tranformContents.transform.SetLocalPosY(0);

            RectTransform rt = baseImage.GetComponent<RectTransform>();

            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        /// <summary>
        /// The callback runs inside the tween completion, before Destroy removes the dialog at the
        /// end of the frame.
        /// </summary>
        private void closeAction(Action action)
        {
            RectTransform rt = baseImage.GetComponent<RectTransform>();

            rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() => {
                if (action != null)
                {
                    action();
                }
                Destroy(gameObject);
            });
        }
    }
}
