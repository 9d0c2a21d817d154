/*
 * Single-present confirmation popup. Setup shows the item's small sprite, name and count, then
 * pops the panel in. The yes button plays the cancel sound, shrinks the panel, runs the callback
 * and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class PresentReceiveSingle : MonoBehaviour
    {
        [SerializeField] Image baseImage = default;
        [SerializeField] Text mTextCount = default;
        [SerializeField] Image mImageItem = default;
        [SerializeField] Button mButtonYes = default;

        public void Setup(Utility.ItemType type, int itemId, int num, System.Action yesAction = null)
        {
            mImageItem.sprite = Utility.AssetBundle.GetSprite(itemId, type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            mTextCount.text = Utility.GetItemNameAndNum(type, itemId, num);

            // A listener is added on each Setup call; HomePresent makes a new popup for each
            // receipt.
            mButtonYes.onClick.AddListener(()=> closeAction( yesAction ) );

            //アニメーション
            RectTransform rect = baseImage.GetComponent<RectTransform>();
            rect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            // Zeroed after the tween is created so the panel scales up from nothing.
            rect.localScale = Vector3.zero;
        }

        private void closeAction( System.Action action )
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);

            RectTransform rect = baseImage.GetComponent<RectTransform>();
            rect.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                // The callback runs before Destroy, so HomePresent's result coroutine starts once
                // the close animation has ended.
                if ( action != null ) action();
                Destroy(gameObject);
            });
        }
    }
}
