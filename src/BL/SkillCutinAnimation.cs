/*
 * Plays a skill cut-in: SetUp picks the normal or mutation sprite, skill and voice line for the
 * card and character and fills the texts. It then starts a coroutine that waits for the Animator
 * to finish, runs the caller's callback and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BL.MD;

namespace BL
{
    public class SkillCutinAnimation : MonoBehaviour {
        [SerializeField]
        private Image character = null;
        [SerializeField]
        private Text skill = null;
        [SerializeField]
        private Text skillRuby = null;

        public void SetUp(System.Action action, int masterCardId, int characterId, bool isMutation)
        {
            if (isMutation)
            {
                character.sprite = Utility.AssetBundle.GetSpriteCutin(characterId, Utility.CutinType.SKILL_MUTATION);
            }
            else
            {
                character.sprite = Utility.AssetBundle.GetSpriteCutin(characterId, Utility.CutinType.SKILL_NORMAL);
            }

            Card card = Singleton<MasterData>.instance.GetCardById(masterCardId);
            Skill workSkill = Singleton<MasterData>.instance.GetSkillById(isMutation ? card.skillId2 : card.skillId);     //変異ならskillId2

            if (isMutation)
            {
                SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_MUTATION_SKILL, characterId, 0);
            }
            else
            {
                // 演出の会話は50%で発生
                if (Utility.Random100(50))
                {
                    SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL1, characterId, 0);
                }
                else
                {
                    SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL2, characterId, 0);
                }
            }

            skillRuby.text = string.Empty;
            skill.text = workSkill.name;

            StartCoroutine(CoroutineAnimation(action));
        }

        /// <summary>
        /// Polls layer 0 each frame; once normalizedTime reaches 1, the current state has played
        /// through once, so the callback fires after the first full play and not before. A null
        /// callback is skipped, but the object is destroyed either way.
        /// </summary>
        private IEnumerator CoroutineAnimation(System.Action action)
        {
            Animator animator = GetComponent<Animator>();
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            if (action != null)
            {
                action();
            }
            Destroy(gameObject);
        }
    }
}
