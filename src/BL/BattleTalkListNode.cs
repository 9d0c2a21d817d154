/*
 * Fills one row of the battle dialogue list with a title, two speech lines and two face icons. The
 * line passed as baseTalk is always shown with characterId1's icon. When baseCharacterId is not
 * characterId1, the two slots swap, so the base character's icon still lands in the first slot
 * when it is characterId2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class BattleTalkListNode : MonoBehaviour
    {
        [SerializeField] Text mTitle;
        [SerializeField] Text mTalkText1;
        [SerializeField] Text mTalkText2;

        [SerializeField] Image mFaceIcon1;
        [SerializeField] Image mFaceIcon2;

        [SerializeField] Transform mLeftFukidashi;

        public void SetUp(string title, string baseTalk, string selectTalk, int characterId1, int characterId2, int baseCharacterId)
        {
            mTitle.text = title;

            if (baseCharacterId == characterId1)
            {
                mTalkText1.text = baseTalk;
                mTalkText2.text = selectTalk;
                // Icons are looked up by a zero-based, two-digit index: character id 3 loads
                // chara_icon_02.
                mFaceIcon1.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", characterId1 - 1));
                mFaceIcon2.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", characterId2 - 1));

            }
            else
            {
                // In the swapped case the left bubble is moved to the end of its parent's child
                // order.
                mLeftFukidashi.SetAsLastSibling();
                mTalkText1.text = selectTalk;
                mTalkText2.text = baseTalk;
                mFaceIcon1.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", characterId2 - 1));
                mFaceIcon2.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", characterId1 - 1));
                
            }
        }
    }
}
