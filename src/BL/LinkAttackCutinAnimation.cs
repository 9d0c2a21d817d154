/*
 * Plays a link-attack cut-in for two characters and then removes itself. SetUp picks a mutation or
 * normal skill cut-in sprite for each character and plays a voice for the first character only. It
 * then starts a coroutine that waits for the Animator's layer 0 state to finish once, invokes the
 * callback and destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{

    public class LinkAttackCutinAnimation : MonoBehaviour
    {
        #region メンバ変数
        [SerializeField] private Image character1;
        [SerializeField] private Image character2;
        #endregion

        #region パブリック関数

        public void SetUp(System.Action action, int characterId1, int characterId2, bool isMutation1, bool isMutation2)
        {
            if (isMutation1)
            {
                this.character1.sprite = Utility.AssetBundle.GetSpriteCutin(characterId1, Utility.CutinType.SKILL_MUTATION);
            }
            else
            {
                this.character1.sprite = Utility.AssetBundle.GetSpriteCutin(characterId1, Utility.CutinType.SKILL_NORMAL);
            }

            if (isMutation2)
            {
                this.character2.sprite = Utility.AssetBundle.GetSpriteCutin(characterId2, Utility.CutinType.SKILL_MUTATION);
            }
            else
            {
                this.character2.sprite = Utility.AssetBundle.GetSpriteCutin(characterId2, Utility.CutinType.SKILL_NORMAL);
            }

            // A mutated first character always gets the mutation skill voice; otherwise
            // Utility.Random100(50) chooses between the two normal skill voices.
            if (isMutation1)
            {
                SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_MUTATION_SKILL, characterId1, 0);
            }
            else
            {
                if (Utility.Random100(50))
                {
                    SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL1, characterId1, 0);
                }
                else
                {
                    SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL2, characterId1, 0);
                }
            }
            this.StartCoroutine(this.CoroutineAnimation(action));
        }
        #endregion

        IEnumerator CoroutineAnimation(System.Action action)
        {
            var animator = this.GetComponent<Animator>();
            // Polled once per frame; normalizedTime reaches 1 at the end of one pass and keeps
            // rising on a looping state, so the loop still ends. The object needs an Animator
            // component.
            while (true)
            {
                var animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            // The callback runs before Destroy, and Unity removes the object at the end of the
            // frame.
            if (action != null) action();

            Destroy(this.gameObject);
        }
    }

}
