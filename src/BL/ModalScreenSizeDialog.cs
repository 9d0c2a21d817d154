using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    /// <summary>
    /// A notice dialog with a single OK button that only closes it.
    /// </summary>
    public class ModalScreenSizeDialog : MonoBehaviour {

        [SerializeField]
        private Image baseImage;

        [SerializeField]
        private Button okButton;

        public void Setup()
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);

            okButton.onClick.AddListener(() => {
                SoundManager.instance.playSe(SE.ENTER);
                closeAction(null);
            });

            RectTransform rt = baseImage.GetComponent<RectTransform>();

            // The tween reads its starting value on its first update, so the zero scale set below
            // becomes the starting point of the pop-in.
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        /// <summary>
        /// The callback runs after the shrink animation has finished, and then the dialog is
        /// destroyed.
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

        public void ChangeScreenSize(int type)
        {
        }
    }
}
