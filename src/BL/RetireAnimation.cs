/*
 * Plays the end-of-battle banner for a win or a loss and then switches screens. SetUpClear or
 * SetUpGameOver sets the message and the isClear flag that TestAnim and End read, so the flag has
 * to be set before the sequence is built.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class RetireAnimation : MonoBehaviour
    {
        [SerializeField]
        private GameObject mImageBlack = null;
        [SerializeField]
        private CanvasGroup mCanvasGroup = null;
        [SerializeField]
        private Button mButton = null;
        [SerializeField]
        private GameObject mGoHome = null;
        [SerializeField]
        private Text mText = null;

        private bool isClear = true;

        public void SetUpClear()
        {
            isClear = true;
            mText.text = "戦闘に勝利!!";
            TestAnim();
        }

        public void SetUpGameOver()
        {
            isClear = false;
            mText.text = "戦闘に敗北...";
            TestAnim();
        }

        public void End()
        {
            // KillAll stops every running DOTween tween, not only this object's, before the screen
            // reset; a win leads to the result screen and a loss leads home.
            DOTween.KillAll();
            if (isClear)
                SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleResult);
            else
                SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
        }

        public void TestAnim()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(mImageBlack.transform.DOScaleY(1f, 0.25f)); 
            sequence.Append(mCanvasGroup.DOFade(1f, 0.25f));
            sequence.AppendCallback(() => mButton.interactable = true);
            if (!isClear)
            {
                sequence.AppendInterval(0.5f);
                sequence.AppendCallback(() => mGoHome.SetActive(true));
            }
            // A win reaches End after 3.5 seconds (0.25 + 0.25 + 3); a loss adds the 0.5-second
            // pause, for 4 seconds in all.
            sequence.AppendInterval(3f);
            sequence.AppendCallback(() => End());
        }
    }
}
