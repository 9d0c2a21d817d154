using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    /// <summary>
    /// The window-size dialog: each size button calls ChangeScreenSize; the OK button only closes it.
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
            SoundManager.instance.playSe(SE.ENTER);
            SetScreenSize(type);
            closeAction(null);
        }

        /// <summary>
        /// Sets the window to one of the portrait 9:16 sizes, small to large; the engine keeps it for the next start.
        /// An unknown type changes nothing.
        /// </summary>
        public static void SetScreenSize(int type)
        {
            int[] widths = { 540, 720, 1080 };
            if (type < 0 || type >= widths.Length)
            {
                return;
            }
            Screen.SetResolution(widths[type], widths[type] * 16 / 9, false);
        }
    }
}
