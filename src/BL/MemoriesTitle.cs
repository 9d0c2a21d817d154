/*
 * One memory title button: it shows the entry's title and a new badge, and on each tap plays the
 * enter sound and then runs the given action if it is not null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace BL
{
    public class MemoriesTitle : MonoBehaviour
    {
        [SerializeField] Text mTextName;
        [SerializeField] Button mButton;
        [SerializeField] GameObject mNew;
        int characterId;

        public void SetUp(bool isNew, UserMemories userMemories, Action action)
        {
            mTextName.text = userMemories.title;
            mNew.SetActive(isNew);
            mButton.onClick.AddListener(delegate {
                SoundManager.instance.playSe(SE.ENTER);
                if (action != null)
                    action();
            });
        }
    }
}
