/*
 * Displays one reward cell of a login-bonus board and animates its marks with DOTween. Setup and
 * SetInformation fill the image, the day label and the item name. SetStamp and SetNext play the
 * checkmark and next-item animations, moving those marks under a parent the caller gives.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace BL
{
    public class LoginBonusItem : MonoBehaviour
    {
        [SerializeField]
        RectTransform myTransform;
        [SerializeField]
        Image itemImage;
        [SerializeField]
        Text itemText;
        [SerializeField]
        Text completeText;
        [SerializeField]
        public Image chackmark;
        [SerializeField]
        Image nextItem;
        [SerializeField]
        public Image grayout;
        [SerializeField]
        public Image receive;
        [SerializeField]
        public Image mask;
        [SerializeField]
        Text textday;
        [SerializeField]
        Text itemname;
        /// <summary>
        /// Shows the checkmark only when isCompleted is true, and always hides the next marker and
        /// the receive image. For example, day 3 gives the label DAY3.
        /// </summary>
        public void Setup(bool isCompleted, int item_id, int item_type, int day = 0)
        {
            itemImage.sprite = Utility.AssetBundle.GetSprite(item_id, (Utility.ItemType)item_type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            this.textday.text = string.Format("DAY{0}", day.ToString());
            chackmark.gameObject.SetActive(isCompleted);
            nextItem.gameObject.SetActive(false);
            receive.enabled = false;
        }
        public void SetInformation(Square square)
        {
            this.itemname.text = Utility.GetItemNameAndNum((Utility.ItemType)square.type, square.item_id, square.count);
            itemImage.sprite = Utility.AssetBundle.GetSprite(square.item_id, (Utility.ItemType)square.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
        }
        public void ViewMask()
        {
            this.mask.transform.gameObject.SetActive(true);
        }
        public Image GetMask()
        {
            return this.mask;
        }
        /// <summary>
        /// The checkmark is set to double size. When the delay ends it moves under parentTransform,
        /// shows, and shrinks to normal over 0.5 s, then returns under myTransform before action
        /// runs.
        /// </summary>
        public void SetStamp(float delay, Transform parentTransform, System.Action action)
        {
            var trans = chackmark.GetComponent<RectTransform>();
            Transform enterParent = trans.parent;
            trans.localScale = Vector3.one * 2.0f;
            trans.DOScale(1, 0.5f).SetDelay(delay).SetEase(Ease.InExpo).OnStart(()=> 
            {
                trans.SetParent(parentTransform);
                trans.localScale = Vector3.one * 2.0f;
                trans.gameObject.SetActive(true);
            })
            .OnComplete(()=> 
            {
                trans.SetParent(this.myTransform);
                action();
            });
        }
        /// <summary>
        /// After the delay the marker shows under parentTransform and grows to 1.5 times its size
        /// over 0.5 s. With a single loop it stays at that size and under that parent.
        /// </summary>
        public void SetNext(float delay, Transform parentTransform)
        {
            var trans = nextItem.GetComponent<RectTransform>();
            trans.DOScale((Vector3.one * 1.5f), 0.5f)
                .SetDelay(delay)
                .SetEase(Ease.OutExpo).SetLoops(1, LoopType.Yoyo).OnStart(() =>
                {
                    trans.gameObject.SetActive(true);
                    trans.SetParent(parentTransform);
                });
        }
        /// <summary>
        /// Needs a _2dxFX_Shiny_Reflect component on the item image.
        /// </summary>
        public void SetShinyReflect(bool active)
        {
            this.itemImage.GetComponent<_2dxFX_Shiny_Reflect>().enabled = active;
        }
    }
}
