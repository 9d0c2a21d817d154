/*
 * Fills a news detail popup from one OtherNews record and animates it in and out. The body has
 * "<br>" turned into line breaks and spaces removed. The news type picks a fixed label and an icon
 * by position in mListImageIcon. Closing scales the popup down and then destroys its object.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BL
{
    public class NewsListDetail : MonoBehaviour
    {
        [SerializeField]
        private Text mTextData = default;

        [SerializeField]
        private Text mTitle = default;

        [SerializeField]
        private Text mText = default;

        [SerializeField]
        private Text mTextType = default;

        [SerializeField]
        private Image mImageIcon = default;

        /// <summary>
        /// Icons are indexed by type: 0 event, 1 maintenance, 2 trouble, 3 other. So the list needs
        /// at least four sprites.
        /// </summary>
        [SerializeField]
        private List<Sprite> mListImageIcon = default;

        [SerializeField]
        private ScrollRect mScrollRect = default;

        [SerializeField]
        private GameObject mNewsDetailBase = default;

        public void SetInformation(OtherNews on)
        {
            Debug.Log("on.date:"+on.date);
            mTextData.text = string.Format("{0}", on.date);
            mTitle.text = string.Format("{0}", on.title);
            string text = on.body.Replace("<br>","\r\n");
            // Every space is removed, including ones between words. For example, "a b<br>c"
            // becomes "ab" and "c" on separate lines.
            text = text.Replace(" ", string.Empty);
            mText.text = string.Format("{0}", text);
            // A type outside these four cases leaves the label and icon as they were in the
            // prefab.
            switch (on.type)
            {
                case NewsType.OTHER:
                    mTextType.text = "その他";
                    mImageIcon.sprite = mListImageIcon[3];
                    break;
                case NewsType.EVENT:
                    mTextType.text = "イベント";
                    mImageIcon.sprite = mListImageIcon[0];
                    break;
                case NewsType.MAINTENANCE:
                    mTextType.text = "メンテナンス";
                    mImageIcon.sprite = mListImageIcon[1];
                    break;
                case NewsType.TROUBLE:
                    mTextType.text = "障害";
                    mImageIcon.sprite = mListImageIcon[2];
                    break;
            }

            RectTransform rect = mNewsDetailBase.GetComponent<RectTransform>();
            // Pops the popup from zero to full scale over 0.2 s.
            rect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rect.localScale = Vector3.zero;
        }

        public void NewsDetailClose()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
            RectTransform rect = mNewsDetailBase.GetComponent<RectTransform>();
            rect.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                // Destroys the whole popup object, not just the scaled child.
                Destroy(gameObject);
            });
        }
    }
}
