/*
 * Mission-cleared pop-up: it shows the mission type, description, reward text and item icon, and
 * closes with a shrink animation when OK is pressed. The OK callback runs only after the 0.2
 * second shrink finishes, just before the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace BL            
{
    public class MissionClear : MonoBehaviour
    {
        #pragma warning disable 649

            [SerializeField] private Image baseImage;

    		[SerializeField] private Text mTextInfo;

            [SerializeField] private Text mTextType;

            [SerializeField] private Text mTextReward;

    		[SerializeField] private Text okButtonLabel;

    		[SerializeField] private Image mImageIcon;
    				
            [SerializeField] private Button okButton;

        #pragma warning restore 649

        private Action OnPositive;

        private Action OnNegative;

        public void Setup(string type, string info, string reward, int item_id, int item_type, string ok, Action okAction)
        {
    		SoundManager.instance.playSe(SE.WINDOW_OPEN);

            mTextType.text = type;

            mTextInfo.text = info;

            mTextReward.text = reward;

    		// item_type is cast straight to Utility.ItemType, so the caller's numbering must match
    		// that enum.
    		mImageIcon.sprite = Utility.AssetBundle.GetSprite(item_id, (Utility.ItemType)item_type, Utility.CardType.SMALL, EVOLUTION.NORMAL);

            // A null or empty ok keeps the label already set in the prefab.
            if (!string.IsNullOrEmpty(ok))
            {
                okButtonLabel.text = ok;
            }

            okButton.onClick.AddListener(() =>
            {
                closeAction(okAction);
            });

            RectTransform trans = baseImage.GetComponent<RectTransform>();

            // Setting the scale to 0 after starting the tween makes it grow from 0 to 1, because
            // DOTween reads the start value on a later frame.
            trans.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Define.EASE_OUT);

            trans.localScale = new Vector3(0f, 0f, 0f);
        }

        void closeAction(Action action)
        {
            // The enter sound plays at once, before the shrink starts.
            SoundManager.instance.playSe(SE.ENTER);

            RectTransform trans = baseImage.GetComponent<RectTransform>();

            // action may be null; the pop-up is destroyed either way.
            trans.DOScale(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                if (action != null)
                {
                    action();
                }

                UnityEngine.Object.Destroy(gameObject);
            });
        }

        /// <summary>
        /// Shrinks the dialog's own transform instead of the panel and then destroys it, without
        /// calling any action.
        /// </summary>
        private void CloseDialog()
        {
            RectTransform trans = GetComponent<RectTransform>();

            trans.DOScale((Vector2)Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                UnityEngine.Object.Destroy(gameObject);
            });
        }
    }
}
