/*
 * Drives a limit-break effect. SetCardImage places the same card's graphic under the base and
 * material image slots. StartAnime or SetUp waits for the Animator's current layer-0 state to
 * reach its end, then runs a callback and destroys the object, and ViewAnimationEnd raises
 * playback speed so that wait ends almost at once. TESTVoice plays the limit-break voice once a
 * child text starts fading.
 */
using UnityEngine;
using System.Collections;
using System;

using UnityEngine.UI;

namespace BL
{

    public class LimitBreakAnimation : MonoBehaviour
    {
        [SerializeField]
        Image basecard;

        [SerializeField]
        Image matrialcard;

        [SerializeField]
        GameObject imageBase;

        public void SetUp(Action action = null)
        {
            StartCoroutine(
                CoroutineAnimationEndDestroy(action: action)
            );
        }

        /// <summary>
        /// Polls each frame until normalizedTime reaches 1, the end of one pass through the current
        /// state; the action runs before Destroy, which itself takes effect at the end of the
        /// frame.
        /// </summary>
        IEnumerator CoroutineAnimationEndDestroy(Action action = null)
        {
            Animator animator = GetComponent<Animator>();
            
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                    continue;
                }
                break;
            }
            
            if (action != null)
            {
                action();
            }
            
            Destroy(gameObject);
        }
        
        public void StartAnime(Action action = null)
        {
            StartCoroutine(
                CoroutineAnimation(action: action)
            );
        }

        public void SetCardImage(int cardid)
        {
            // Both slots get a fresh imageBase instance built from the same card, and each is
            // scaled to its own slot.
            MD.Card card = MasterData.instance.GetCardById(cardid);

            GameObject createbaseobject = Utility.Instantiate(imageBase, basecard.gameObject.transform);

            createbaseobject.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(card, basecard.gameObject, EVOLUTION.NORMAL);
            createbaseobject.GetComponent<ImageBaseCard>().SetImageBaseScale(basecard.gameObject);
            GameObject creatematerialobject = Utility.Instantiate(imageBase, matrialcard.gameObject.transform);
            creatematerialobject.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(card, basecard.gameObject, EVOLUTION.NORMAL);
            creatematerialobject.GetComponent<ImageBaseCard>().SetImageBaseScale(matrialcard.gameObject);
        }

        IEnumerator CoroutineAnimation(Action action = null)
        {
            Animator animator = GetComponent<Animator>();
            
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                    continue;
                }
                break;
            }
            
            if (action != null)
            {
                action();
            }
            
            Destroy(gameObject);
        }

        public void ViewAnimationEnd()
        {
            Animator animator = GetComponent<Animator>();
            // At 1000x speed the state's normalizedTime passes 1 quickly, which ends the waiting
            // coroutines.
            animator.speed = 1000.0f;
        }

		public IEnumerator TESTVoice(int id)
		{
			while (true)
			{
				// The voice plays on the first frame the Text child's CanvasGroup alpha is
				// strictly between 0 and 1, so only during a fade; a jump straight from 0 to 1
				// between frames never triggers it and the loop keeps polling.
				if (0.0f < transform.Find("Text").GetComponent<CanvasGroup>().alpha && transform.Find("Text").GetComponent<CanvasGroup>().alpha < 1.0f)
				{
					SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.LIMITBREAK, id);
					yield break;
				}
				yield return null;
			}
		}
    }
}
