/*
 * Fills one character row of the battle member-change dialog from a QuestBattleCharacter: skill
 * turns and current HP in a highlight colour, the full name looked up by resource id, the given
 * portrait and an HP bar. A null character leaves the row untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class QuestBattleChangeDialogCharacter : MonoBehaviour {
        [SerializeField] Text textSkillTurn;
        [SerializeField] Image imageCharacter;
        [SerializeField] Text textHp;
        [SerializeField] Text textName;
        [SerializeField] Slider sliderHp;

        [SerializeField] Button mButtonChange;

        public void SetUp(QuestBattleCharacter questBattleCharacter, Sprite sprite) {
            if(questBattleCharacter != null) {
                this.textSkillTurn.text = string.Format("<color=#efedaa>{0}</color>ターン", questBattleCharacter.needTurn);
                this.textHp.text = string.Format("<color=#efedaa>{0}</color>/{1}", questBattleCharacter.hp, questBattleCharacter.maxHp);
                this.textName.text = Singleton<MasterData>.instance.GetCharacterByResourceId(questBattleCharacter.characterId).GetFullName();
                this.imageCharacter.sprite = sprite;
                // Fraction of max HP, e.g. 30 of 120 gives 0.25.
                this.sliderHp.normalizedValue = (float)questBattleCharacter.hp / (float)questBattleCharacter.maxHp;
                // Only a CHAR_DEAD character gets a disabled change button.
                this.mButtonChange.interactable = (questBattleCharacter.state == CharacterState.CHAR_DEAD) ? false : true;
            }
        }
    }
}
