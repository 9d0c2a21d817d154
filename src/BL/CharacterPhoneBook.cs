/*
 * Builds one phone-book row. A character released to the user gets its names, an icon and a click
 * handler. The handler plays the enter sound, loads that character's asset resource list, waits
 * for the download, and only then passes the id to the callback. A locked character shows "？？？"
 * and gets no listener, so its row does nothing when tapped.
 */
using BL.MD;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class CharacterPhoneBook : MonoBehaviour
    {
        [SerializeField] private Text mTextName;
        [SerializeField] private Text mTextNameRuby;
        [SerializeField] private Image mImageIcon;
        [SerializeField] private Button mButton;

        public void SetInformation(BL.MD.Character character, Action<int> action)
        {
            var isRelease = Singleton<UserData>.instance.IsCharacterRelease(character.id);
            if (isRelease)
            {
                mTextName.text = character.GetFullName();
                mTextNameRuby.text = character.GetFullNameRuby();
                // The player uses icon 00, and any other character uses id minus one, padded to
                // two digits: id 5 loads chara_icon_04 and id 12 loads chara_icon_11.
                if (character.isPlayer)
                    mImageIcon.sprite = Utility.GetSprite("Textures/Character/Battle/chara_icon_00");
                else
                    mImageIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", character.id - 1));

                // AddListener adds to the existing listeners instead of replacing them, so each
                // call to SetInformation on the same row adds one more handler.
                mButton.onClick.AddListener(() =>
                {
                    SoundManager.instance.playSe(SE.ENTER);
                    if (action != null)
                    {
                        StartCoroutine(LoadResourcesAndSelect(character, action));
                    }
                });
            }
            else
            {
                mTextName.text = "？？？";
                mTextNameRuby.text = "？？？";
            }
        }

        /// <summary>
        /// The callback runs only after both coroutines finish, so the selected character's
        /// resources are already downloaded when the caller shows them.
        /// </summary>
        private IEnumerator LoadResourcesAndSelect(Character character, Action<int> action)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.InroductionResourceList(character.id));
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
            action(character.id);
            yield return null;
        }
    }
}
