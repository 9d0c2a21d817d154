/*
 * Slides a skill cut-in panel, showing the character image and the skill name, across the screen,
 * and returns how long that takes so a caller can wait for it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class SkillCutin : MonoBehaviour
    {
        [SerializeField]
        private Text mTextSkillName = null;
        [SerializeField]
        private Image mImageCharacter = null;
        [SerializeField]
        private GameObject mSkill = null;

        /// <summary>
        /// 返却値は演出のアニメーション時間です（Coroutineで待ぜるのに使います）。
        /// </summary>
        public float SetSkillCutin(
            int characterId,
            string skillName)
        {
			// The ID is zero-padded to two digits, so character 7 loads cutin_07.
			Sprite sprite = Utility.GetSprite(string.Format("Textures/Quest/Player/Front/cutin_{0:D2}", characterId));
			mImageCharacter.sprite = sprite;
			mImageCharacter.SetNativeSize();
			
			mTextSkillName.text = skillName;

            const float intro = 0.5f;
            const float delay = 0.5f;
            const float outro = 0.5f;

            mSkill.transform.localPosition = new Vector3(1000f, -200f, 0f);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(mSkill.transform.DOLocalMoveX(0f, intro));
            // SetDelay holds the panel at x = 0 for 0.5 s before it leaves, so the total is 0.5 +
            // 0.5 + 0.5 = 1.5 s, which matches the returned value.
            sequence.Append(mSkill.transform.DOLocalMoveX(-1000f, outro).SetDelay(delay));

            return intro + outro + delay;
        }
    }
}
