/*
 * Shows a talk bubble that fades in and then removes itself: SetText sets the text and drops the
 * canvas group to alpha 0, then after one second tweens it to 1 over two seconds and destroys the
 * object when the tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class QuestBattleTalk : MonoBehaviour {

        [SerializeField]
        private Text mTalkText = null;

        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;


        /// <summary>
        /// TEXT設定
        /// </summary>
        /// <param name="text">表示TEXT</param>
        /// <param name="delay">表示までの秒数</param>
        public void SetText(string text, float delay = 0.0f)
        {
            mTalkText.text = text;

            m_CanvasGroup.alpha = 0;
            DOTween.To(() => m_CanvasGroup.alpha, (alpha) => m_CanvasGroup.alpha = alpha, 1, 2.0f).SetDelay(1.0f).OnComplete(() => Destroy(gameObject));
        }
    }
}
