/*
 * Fills one present row from a UserPresent, showing its deadline, item title, sprite and message.
 * It keeps the present so GetUserPresent can return it when HomePresent handles a tap on the row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class PresentTitle : MonoBehaviour
    {
        [SerializeField] Text mTextData = default;
        [SerializeField] Text mTitle = default;
        [SerializeField] Text mText = default;
        [SerializeField] Image mImageItem = default;

        UserPresent mUserPrsent;

        public void SetInformation( UserPresent up, bool isPresentHistory )
        {
            mUserPrsent = up;
            // An unreceived present whose limitTime is the zeroed timestamp string shows the
            // no-deadline label. History rows show receivedTime instead.
            if( up.limitTime == "0000-00-00 00:00:00" && !isPresentHistory )
            {
                mTextData.text = $"受取期限      無期限";
            }
            else
            {
                mTextData.text = isPresentHistory ? $"受取期限 {up.receivedTime}" : $"制限日時 {up.limitTime}";
            }
            mTitle.text = Utility.GetItemNameAndNum((Utility.ItemType)(int)up.itemType, up.itemId, up.item_count);
            mImageItem.sprite = Utility.AssetBundle.GetSprite(up.itemId, (Utility.ItemType)(int)up.itemType, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            mText.text = $"{up.message}";
		}

        public UserPresent GetUserPresent()
        {
            return mUserPrsent;
        }
    }
}
