/*
 * Detail panel for one character. SetInformation fills the profile texts and stand image and
 * remembers the character id. Each button handler plays the enter sound, hands that id to the next
 * screen through a shared UserData field or PlayerPrefs, and then calls ScreenManager.Next.
 * SetInformation has to run before any handler, or the handlers pass the default id 0.
 */
using UnityEngine;
using UnityEngine.UI;
using BL;
using BL.MD;

namespace BL
{
    public class CharacterListDetail : MonoBehaviour
    {

        [SerializeField] private Text mTextCharaName;
        [SerializeField] private Text mTextCharaNameRuby;
        [SerializeField] private Text mTextBirthday;
        [SerializeField] private Text mTextBloodType;
        [SerializeField] private Text mTextHeight;
        [SerializeField] private Text mTextFlavor;

        [SerializeField] private Button mButtonCardList;
        [SerializeField] private Button mButtonPartner;
        [SerializeField] private Button mButtonScenario;
        [SerializeField] private Button mButtonTraining;
        [SerializeField] private Button mButtonMemories;
        [SerializeField] private Image mImageStand;
        [SerializeField] private Text mTextCharacterVoice;

        /// <summary>
        /// Set only by SetInformation and read by every button handler; it is 0 until the first
        /// call.
        /// </summary>
        private int characterId;

        /// <summary>
        /// キャラクター情報を1件取得して設定
        /// </summary>
        /// <param name="ch"></param>
        public void SetInformation(BL.MD.Character ch)
        {
            // Stored before the text fields are filled, so the handlers and the displayed profile
            // refer to the same character.
            characterId = ch.id;
            mTextCharaName.text = string.Format("{0}", ch.GetFullName());
            mTextCharaNameRuby.text = string.Format("{0}", ch.GetFullNameRuby());
            mTextBirthday.text = string.Format("誕生日:{0}", ch.birthday);
            mTextBloodType.text = string.Format("血液型:{0}", ch.bloodType);
            mTextHeight.text = string.Format("身長:{0}cm", ch.height);
            mTextFlavor.text = string.Format("{0}", ch.flavor);
            mTextCharacterVoice.text = string.Format("CV:{0}", ch.characterVoice);

            // For the player character the card list, partner, scenario and training buttons are
            // disabled. mButtonMemories is not touched here and keeps whatever state it already
            // has.
            mButtonCardList.interactable = !ch.isPlayer;
            mButtonPartner.interactable = !ch.isPlayer;
            mButtonScenario.interactable = !ch.isPlayer;
            mButtonTraining.interactable = !ch.isPlayer;

            // The stand sprite is looked up by resourceId, while every handler below passes the
            // character id.
            mImageStand.sprite = Utility.AssetBundle.GetSpriteStand(ch.resourceId);
        }

        public void OnScenarioButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            Singleton<UserData>.instance.scenarioCharacterId = characterId;
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeScenarioCharacterStorySelect);
        }

        public void OnCardCollectionButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            // The card collection screen gets the id through PlayerPrefs under
            // Define.PLAYERPREFS_CHARA_DETAIL_ID, unlike the other screens, which read UserData
            // fields.
            PlayerPrefs.SetInt(Define.PLAYERPREFS_CHARA_DETAIL_ID, characterId);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaCardCollection);
        }

        public void OnPartnerButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            Singleton<UserData>.instance.partnerBaseCharacterId = characterId;
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaPartnerList);
        }

        public void OnMemoriesButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            Singleton<UserData>.instance.memoriesSelectCharacterId = characterId;
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaMemories);
        }

        public void OnTrainingButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            // The training screen reads the selected character from selectpartnerId.
            Singleton<UserData>.instance.selectpartnerId = characterId;
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaGrowChara);
        }

        public void OnVoiceButton()
        {
            // Stops any voice that is playing first, so repeated taps don't overlap
            // self-introduction voices.
            SoundManager.instance.stopVoice();
            SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.SELF_INTRODUCTION, characterId,0);

        }
    }
}
