/*
 * One row in the mission list: it shows where the mission comes from, its name, reward icon and
 * count, a character picture and capped progress, and connects the row button to the caller's
 * action. A received mark can be shown at once during setup. Through SetReceived it is shown
 * instead with a check mark that shrinks from 1.3 to normal size while fading in over half a
 * second.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.IO;

namespace BL
{
    public class PanelMissionNode : MonoBehaviour
    {

        [SerializeField]
        private Text mTextFrom;

        [SerializeField]
        private Text mTextName;

        [SerializeField]
        private Image mImageItemIcon;

        [SerializeField]
        private Button mButton;

        [SerializeField]
        private Image mImageButton;

		[SerializeField]
		private Image mImageCharacter;

		[SerializeField]
		private Text mTextProgress;

        [SerializeField]
        private GameObject mReceived;

        [SerializeField]
        private Transform mReceivedCheck;

        [SerializeField]
        private CanvasGroup mCanvasGroupReceivedCheck;

        [SerializeField]
        private Text mTextCount;

        public void SetUp(UserMission userMission, bool isReceived, Action action)
        {
            mTextFrom.text = userMission.from;
            mTextName.text = userMission.name;
            mTextCount.text = string.Format("×{0}", userMission.count);
			// The counter is capped at the target before display, so 12 of 10 shows 10/10; the
			// capped value is assigned back to userMission.counter.
			if(userMission.counter > userMission.conditionCount)userMission.counter = userMission.conditionCount;
			mTextProgress.text = string.Format("<color=#f80784>{0}</color>/{1}", userMission.counter, userMission.conditionCount);

            mImageItemIcon.sprite = Utility.AssetBundle.GetSprite(userMission.item_id, (Utility.ItemType)userMission.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);

            // Hidden first, and turned back on below only when isReceived is true.
            mReceived.SetActive(false);

			mImageCharacter.sprite = Utility.GetSprite(string.Format("Textures/Mission/{0}", System.IO.Path.GetFileNameWithoutExtension(userMission.image)));

            if (isReceived)SetReceivedNoAnim();

            // Earlier click listeners are removed first, so a row set up twice runs only the
            // latest action.
            mButton.onClick.RemoveAllListeners();
            mButton.onClick.AddListener(() =>
            {
                // A null action makes the button do nothing.
                if (action != null)
                {
                    action();
                }
            });
        }

        public void SetReceived()
        {
            mReceived.SetActive(true);

            // The check starts 30% oversized and eases down to normal size over 0.5 seconds.
            mReceivedCheck.localScale = Vector3.one * 1.3f;
            mReceivedCheck.gameObject.SetActive(true);
            mReceivedCheck.DOScale(1f, 0.5f).SetEase(Ease.OutExpo);

            // Alpha is reset to 0 so the tween below fades the check in to 1 over the same 0.5
            // seconds.
            mCanvasGroupReceivedCheck.alpha = 0f;

            DOTween.To(
                () =>
            {
                return mCanvasGroupReceivedCheck.alpha;
            },
                (float alpha) =>
                {
                    mCanvasGroupReceivedCheck.alpha = alpha;
                }, 1f, 0.5f);
        }

        /// <summary>
        /// Same end state as SetReceived but with no scale or fade; the check's scale and alpha are
        /// left as they are.
        /// </summary>
        public void SetReceivedNoAnim()
        {
            mReceivedCheck.gameObject.SetActive(true);

            mReceived.SetActive(true);
        }
    }
}
