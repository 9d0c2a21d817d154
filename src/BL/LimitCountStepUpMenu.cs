/*
 * Fills the step-up banner's three texts. GachaMenu.ViewSteUpCount passes the guaranteed rarity,
 * the draws until the guarantee and the remaining plays, and SetInformation activates the banner
 * before setting the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class LimitCountStepUpMenu : MonoBehaviour
    {
        [SerializeField] private GameObject mDisplayBannerInfo;
        [SerializeField] private Text mkakuteText;
        [SerializeField] private Text mNextCountText;
        [SerializeField] private Text mLimitCountText;

        public void SetInformation(int rare,int kakuteicnt, int limitcount)
        {
            mDisplayBannerInfo.SetActive(true);
            mkakuteText.text = string.Format("★{0}確定まで",rare);
            mNextCountText.text = string.Format("{0}<color=#555555ff>回</color>",kakuteicnt);
            mLimitCountText.text = string.Format("{0}",limitcount);
        }
    }
}
