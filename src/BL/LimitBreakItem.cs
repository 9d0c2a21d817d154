/*
 * Displays one limit-break item entry as a text label plus an icon image. Entries come from
 * Singleton<OtherData>.instance.limitBreakItemCard, where each card holds a list of item data with
 * type, item_id and count. SetInformaiton writes the name and count and loads the icon from the
 * asset bundle. SetItemIcon instead puts the object under a given parent, takes the icon from the
 * serialized exchangeicons list and shows only the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class LimitBreakItem : MonoBehaviour
    {
        [SerializeField]
        GameObject contents;

        [SerializeField]
        Text itemname;

        [SerializeField]
        Image itemIMG;

        private const int COIN_ICON = 0;
        private const int MONEY_ICON = 1;

        [SerializeField]
        List<Sprite> exchangeicons = new List<Sprite>();


        public void SetInformaiton(global::BL.MD.LimitBreakItemData limitbreakitem)
        {
            itemname.text = Utility.GetItemNameAndNum((Utility.ItemType)limitbreakitem.type,limitbreakitem.item_id,limitbreakitem.count);
            // Type 3 loads the sprite as an ITEM. Every other type loads it as a CP.
            if (limitbreakitem.type == 3)
            {
                itemIMG.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(limitbreakitem.item_id, Utility.ItemType.ITEM, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            }
            else
            {
                itemIMG.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(limitbreakitem.item_id, Utility.ItemType.CP, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            }
        }

        private IEnumerator coGetPoolCard0(int cardid)
        {
            // Only the first card whose card_id matches is used. Each of its entries overwrites
            // the label and icon in turn, so the last entry stays on screen.
            foreach (var id in Singleton<OtherData>.instance.limitBreakItemCard)
            {
                if (cardid == id.card_id)
                {
                    foreach (MD.LimitBreakItemData data in id.limitBreakItemData) this.gameObject.GetComponent<LimitBreakItem>().SetInformaiton(data);
                    yield break;
                }
            }
            yield return null;
        }

        public void SetItemIcon(int i, int j, int cardid,GameObject obj)
        {

            gameObject.SetActive(true);

            // Passing false keeps the local position and scale, so the object fits the parent's
            // layout.
            transform.SetParent(obj.transform,false);

            // Type 3 uses exchangeicons[1] and type 6 uses exchangeicons[0]. Any other type keeps
            // the current sprite, and i or j out of range throws.
            if(Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].type == 3)
            {
                itemIMG.GetComponent<Image>().sprite = exchangeicons[1];
            }


            if (Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].type == 6)
            {
                itemIMG.GetComponent<Image>().sprite = exchangeicons[0];
            }

            string type  = Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].type.ToString();

            itemname.text = Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].count.ToString();
            itemIMG.GetComponent<Image>().SetNativeSize();

        }
    }
}
