/*
 * Shows a terms-of-service panel that stays open until the player confirms. Setup only plays the
 * open sound and scales the panel in. The three public click handlers open further dialogs through
 * IXVEBEXManager, and only the Yes path, after a second confirmation, shrinks and destroys this
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class ModalTermOfServiceDialog : MonoBehaviour {

        [SerializeField]
        private Image baseImage;

        public void Setup()
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);
            RectTransform rt = baseImage.GetComponent<RectTransform>();

            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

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

        /// <summary>
        /// This panel closes only when the confirmation's Yes is pressed; its No has no callback,
        /// so this panel stays open.
        /// </summary>
        public void OnClickYes()
        {
            SoundManager.instance.playSe(SE.ENTER);
            IXVEBEXManager.instance.CreateYesNoDialog("利用規約", "利用規約を確認されましたか？", "Yes", () => {
                    closeAction(null);
                    }, "No", null, IXVEBEXManager.ModalDialogType.OS);
        }
        /// <summary>
        /// Only shows a notice that agreement is needed; this panel stays open.
        /// </summary>
        public void OnClickNo()
        {
            SoundManager.instance.playSe(SE.ENTER);
            IXVEBEXManager.instance.CreateOkDialog("利用規約", "Bloody Chainをプレイするには、\n利用規約の同意が必要です", "戻る", null, IXVEBEXManager.ModalDialogType.OS);
        }
        /// <summary>
        /// Opens the terms page in a web-view OK dialog on top of this one.
        /// </summary>
        public void OnClickTermOfService()
        {
            SoundManager.instance.playSe(SE.ENTER);
            IXVEBEXManager.instance.CreateOkDialog("利用規約", "http://cdn.example/info/html/terms_of_service.html", "戻る", null, IXVEBEXManager.ModalDialogType.WEBVIEW);
        }
    }
}
