/*
 * Holds one how-to page. SetUp starts loading the URL image into the RawImage and sets the title.
 * GetRawImageWidth returns the image's laid-out width truncated to an int, which HowToDialog uses
 * as its page step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class HowToData : MonoBehaviour
    {
        [SerializeField]
        public RawImage mHowToImage;

        [SerializeField]
        public Text mTitleText;

        public void SetUp(string url,string title)
        {
            StartCoroutine(Utility.SetRawImage(mHowToImage, url));
            Debug.Log(title + ":" + url);
            mTitleText.text = title;
        }

        public int GetRawImageWidth()
        {
            return (int)mHowToImage.GetComponent<RectTransform>().rect.width;
        }
    }
}
