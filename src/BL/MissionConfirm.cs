/*
 * Mission-detail pop-up with yes and no buttons, filled from a UserMission: description, message,
 * reward count, character picture, progress and reward icon. Either button shrinks the panel and,
 * once the 0.2 second animation ends, calls its own action and destroys the pop-up. Unlike the
 * clear pop-up, it plays no sound on open or close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.IO;

namespace BL            
{
    public class MissionConfirm : MonoBehaviour
    {
        #pragma warning disable 649

            [SerializeField] private Image baseImage;

            [SerializeField] private Text mTextInfo;

			[SerializeField] private Text mTextMessage;

            [SerializeField] private Text mTextReward;

            [SerializeField] private Text yesButtonLabel;

            [SerializeField] private Text noButtonLabel;

			[SerializeField] private Image mImageCharacter;

            [SerializeField] private Image mImageItemIcon;

            [SerializeField] private Text mTextProgress;
    				
            [SerializeField] private Button yesButton;

            [SerializeField] private Button noButton;

        #pragma warning restore 649

        private Action OnPositive;

        private Action OnNegative;

        public void Setup(UserMission userMission, string yes, Action yesAction, string no, Action noAction)
        {
            mTextInfo.text = userMission.info;
			mTextMessage.text = userMission.message;

			// The reward count is shown as a multiplier, e.g. ×3.
			mTextReward.text = string.Format("×{0}", userMission.count);

			// Only the file name of the mission image is kept, so a/b/chara.png loads
			// Textures/Mission/chara.
			mImageCharacter.sprite = Utility.GetSprite(string.Format("Textures/Mission/{0}", System.IO.Path.GetFileNameWithoutExtension(userMission.image)));

			// Progress is counter over target, with the counter in a highlight colour; unlike the
			// list row, it is not capped here.
			mTextProgress.text = string.Format("<color=#f80784>{0}</color>/{1}", userMission.counter, userMission.conditionCount);

            mImageItemIcon.sprite = Utility.AssetBundle.GetSprite(userMission.item_id, (Utility.ItemType)userMission.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);

            // Empty labels keep the prefab text; listeners are added either way.
            if (!string.IsNullOrEmpty(yes))
            {
                yesButtonLabel.text = yes;
            }
            yesButton.onClick.AddListener(() =>
            {
                closeAction(yesAction);
            });

            if (!string.IsNullOrEmpty(no))
            {
                noButtonLabel.text = no;
            }
            noButton.onClick.AddListener(() =>
            {
                closeAction(noAction);
            });

            RectTransform trans = baseImage.GetComponent<RectTransform>();

            // Started before the scale is zeroed; DOTween takes the start value when the tween
            // begins, which gives a 0-to-1 grow.
            trans.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Define.EASE_OUT);

            trans.localScale = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// Shared by both buttons; a null action only closes the pop-up.
        /// </summary>
        void closeAction(Action action)
        {
            RectTransform trans = baseImage.GetComponent<RectTransform>();

            trans.DOScale(new Vector3(0f, 0f, 0f), 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                if (action != null)
                {
                    action();
                }

                UnityEngine.Object.Destroy(gameObject);
            });
        }

        private void CloseDialog()
        {
            RectTransform trans = GetComponent<RectTransform>();

            // The Vector2 cast scales only x and y to zero.
            trans.DOScale((Vector2)Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                UnityEngine.Object.Destroy(gameObject);
            });
        }
    }
}
