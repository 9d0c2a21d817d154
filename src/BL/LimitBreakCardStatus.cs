/*
 * Fills a limit-break status panel from a UserCard: level as current over the maximum for its
 * rebirth count, HP, ATK, DEF, tree progress as a percentage, and one icon per rebirth.
 */
using System.Collections.Generic;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class LimitBreakCardStatus : MonoBehaviour
    {
        [SerializeField]
        private Text mLvText;
        [SerializeField]
        private Text mAtkText;
        [SerializeField]
        private Text mDefText;
        [SerializeField]
        private Text mHpText;
        [SerializeField]
        private Text mTreeText;
        [SerializeField]
        private List<Image> mRevirthIcon = new List<Image>();

        public void SetInformation(UserCard uc)
        {
            mLvText.text = string.Format("Lv{0}/{1}", uc.GetLevel(), uc.GetMaxLevelByRebirthCount(uc.rebirthCount));
            mHpText.text = string.Format("{0}", uc.GetHp());
            mAtkText.text = string.Format("{0}", uc.GetAtk());
            mDefText.text = string.Format("{0}", uc.GetDef());
            // The progress is scaled by 100 and truncated, so 0.456 shows 45%.
            mTreeText.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100));
            // Icons from index 0 up to rebirthCount are turned on and the rest are left as they
            // are; rebirthCount must not exceed the list size.
            for (int i = 0; i < uc.rebirthCount; i++)
            {
                mRevirthIcon[i].gameObject.SetActive(true);
            }

        }
    }
}
