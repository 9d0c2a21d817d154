/*
 * Shows the all-receive result popup. Setup adds one line of item name and count for each entry in
 * UserData's presentReceiveList, scrolls to the top and pops the panel in. The yes button shrinks
 * the panel, runs the callback and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class PresentReceiveAll : MonoBehaviour
    {
        [SerializeField] Image baseImage = default;
        [SerializeField] GameObject mText = default;
        [SerializeField] Transform mContent = default;
        [SerializeField] Button mButtonYes = default;
        [SerializeField] ScrollRect mScrollRect = default;

        public void Setup(System.Action yesAction = null)
        {
            //メッセージを描画
            foreach (UserPresent v in Singleton<UserData>.instance.presentReceiveList)
            {
                GameObject obj = Utility.Instantiate(mText, mContent);
                obj.GetComponent<Text>().text = Utility.GetItemNameAndNum((Utility.ItemType)(int)v.itemType, v.itemId, v.item_count);
            }
            //表示したアイテムのスクロール位置を先頭に
            mScrollRect.verticalNormalizedPosition = 1f;

            // HomePresent's callback starts a coroutine on HomePresent itself, so destroying this
            // popup afterwards does not stop it.
            mButtonYes.onClick.AddListener(() => closeAction(yesAction));

            //アニメーション
            RectTransform rect = baseImage.GetComponent<RectTransform>();
            rect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            // The scale is zeroed right after the tween is made, so the panel grows from nothing.
            rect.localScale = Vector3.zero;
        }

        private void closeAction(System.Action action)
        {

            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);

            RectTransform rect = baseImage.GetComponent<RectTransform>();
            rect.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                // The callback runs after the shrink finishes and before the popup is destroyed.
                if (action != null) action();
                Destroy(gameObject);
            });
        }
    }
}
