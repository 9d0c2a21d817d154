/*
 * Shows a damage, critical or heal number as digit sprites, then fades it out and destroys itself.
 * SetNumber splits the value into digits and picks the sprite colour from the type; for plain
 * damage, the colour also depends on which side was hit. It then tweens the canvas group alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
    public class TextDamageNumber : MonoBehaviour
    {
        public enum Type {
            DAMAGE,
            CRITICAL,
            HEAL,
            MAX,
        }

        private const int BASE_FONT_SIZE = 45;
        private const int ADD_FONT_SIZE = 5;

        [SerializeField]
        private List<Image> NumImageList = new List<Image>();
        [SerializeField]
        private Sprite[] spriteNumbersWhite = new Sprite[10];
        [SerializeField]
        private Sprite[] spriteNumbersRed = new Sprite[10];
        [SerializeField]
        private Sprite[] spriteNumbersYellow = new Sprite[10];
        [SerializeField]
        private Sprite[] spriteNumbersGreen = new Sprite[10];
        [SerializeField]
        private CanvasGroup mCanvasGroup = null;
        
        public void SetNumber(int number, Type type, BattleSide side, float time = 1.0f, float endAlpha = 0.0f)
        {
            int digit = 0;
            if (number > 0)
            {
                // Counts the digits: 345 gives log10 ≈ 2.54, so 3 digits. Zero or a negative
                // number gives 0 digits, and nothing is shown.
                digit = (int)Mathf.Log10(number) + 1;
            }

            NumImageList.ForEach(elem => elem.gameObject.SetActive(false));

            // Digits are filled lowest first, so NumImageList[0] holds the ones place: for 345,
            // images 0, 1 and 2 get 5, 4 and 3. The list needs at least as many images as there
            // are digits.
            for (int i = 0; i < digit; i++)
            {
                NumImageList[i].gameObject.SetActive(true);

                int nextNum = number % 10;
                number /= 10;

                switch (type)
                {
                    case Type.DAMAGE:
                        //赤　被弾
                        if (side == BattleSide.PLAYER)
                        {
                            NumImageList[i].sprite = spriteNumbersRed[nextNum];
                        }
                        //白　通常攻撃
                        else
                        {
                            NumImageList[i].sprite = spriteNumbersWhite[nextNum];
                        }
                        break;
                    case Type.CRITICAL:
                        //黄　クリティカル
                        NumImageList[i].sprite = spriteNumbersYellow[nextNum];
                        break;
                    case Type.HEAL:
                        //緑　回復
                        NumImageList[i].sprite = spriteNumbersGreen[nextNum];
                        break;
                    // MAX and any other value leave the enabled images with whatever sprite they
                    // already had.
                    default:
                        break;
                }
            }

            DOTween.To(() => mCanvasGroup.alpha, (alpha) => mCanvasGroup.alpha = alpha, endAlpha, time).OnComplete(() => Destroy(gameObject));
        }
    }
}
