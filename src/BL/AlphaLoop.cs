/*
 * Fades the alpha of an Image, a CanvasGroup, or both, back and forth between alphaFrom and
 * alphaTo without end while enabled. OnEnable kills any held tween before starting a new one, and
 * OnDisable kills it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL {
    public class AlphaLoop : MonoBehaviour {
        public Image image;
        public CanvasGroup canvasGroup;
        Tweener tweener;

        public float alphaFrom = 1.0f;
        public float alphaTo = 0.7f;
        public float time = 0.5f;

        void OnEnable() {
            if (tweener != null) {
                tweener.Kill ();
            }
            if (image != null) {
                // DOTween starts from the value the getter returns, so alpha is reset first. With
                // the defaults, alpha goes linearly 1.0 to 0.7 in 0.5 s, then back.
                image.color = new Color (image.color.r, image.color.g, image.color.b, alphaFrom);
                tweener = DOTween.ToAlpha (
                    () => image.color,
                    n => {
                        image.color = n;
                    }, 
                    alphaTo, 
                    time).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
            } 
            if (canvasGroup != null) {
                canvasGroup.alpha = alphaFrom;
                tweener = DOTween.To (
                    () => canvasGroup.alpha,
                    n => {
                        canvasGroup.alpha = n;
                    }, 
                    alphaTo, 
                    time).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
            }
        }

        void OnDisable() {
            if (tweener != null) {
                tweener.Kill ();
            }
        }
    }
}
