// What the shop prefabs and the Start scene held beyond the fill rule: IXVEBEXManager's purchaseManager is
// the object that holds GarviNo.PurchaseManager; the stone shop's tile template (a PurchaseDiamond prefab:
// button, banner image, three banner sprites, its info button inside the info mark, its bonus dialog
// template (hidden; a ResultDialog whose row for more than five bonuses sits in a box of its own), pointing
// back at its shop) and its age dialog (holding its texts), hidden until asked; the item shop's tile
// template (hidden, with its "ItemIcon" child), its purchase dialog and done dialog templates (hidden); the
// AP/BP dialog's texts and buttons inside the panel that shows them, and its item row template (hidden).
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool shopHolds =
            Hold<IXVEBEXManager>(m => Set(m, "purchaseManager", Object.FindObjectOfType<GarviNo.PurchaseManager>().gameObject)) &&
            Hold<ShopBuyStone>(shop =>
            {
                var tile = Engine.Template("PurchaseDiamond", typeof(Image), typeof(Button), typeof(PurchaseDiamond));
                Set(tile.GetComponent<PurchaseDiamond>(), "shopbuystone", shop);
                Set(shop, "purchasediamond", tile);
                var age = (GameObject)Get(shop, "mAgeConfirmDialog");
                foreach (var text in new[] { "Age", "Limit" }.SelectMany(k => Enumerable.Range(1, 3).Select(i => "mTextAgeType" + i + k)))
                    ((Text)Get(shop, text)).transform.SetParent(age.transform, false);
                age.SetActive(false);
            }) &&
            Hold<PurchaseDiamond>(tile =>
            {
                Set(tile, "bannerlist", Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToList());
                ((Button)Get(tile, "mButtonInfo")).transform.SetParent(((GameObject)Get(tile, "mInfo")).transform, false);
                var bonus = ((GameObject)Get(tile, "DialogTemplate")).GetComponent<ResultDialog>();
                var over = (Transform)Get(bonus, "mBonusItemBaseOverCount");
                over.SetParent(Layer(bonus.transform, "mBonusOverCount"), false);
                bonus.gameObject.SetActive(false);
            }) &&
            Hold<ShopBuyItem>(shop =>
            {
                var item = (ProductItem)Get(shop, "productitem");
                item.gameObject.SetActive(false);
                Layer(item.transform, "ItemIcon").gameObject.AddComponent<Image>();
                var dialog = (PurchaseItemDialog)Get(item, "dialog");
                dialog.gameObject.SetActive(false);
                ((GameObject)Get(dialog, "shopdialog")).SetActive(false);
            }) &&
            Hold<APHealDialog>(dialog =>
            {
                var panels = new[]
                {
                    "mConfirmation: mTextConfirmation mTextRequireAp mTextConfirmationAp mTextConfirmationTitle mTextConfirmationAlert mTextConfirmationRequireWp",
                    "mWpHeal: mTextWpTitle mTextNowWp mTextAfterWp mTextWpRequireWp mTextWpRequireWpButton mButtonWpUse",
                    "mItemHeal: mTextItemTitle mItemHealContents mNoItem", "mNoItem: mTextItemAlert",
                    "mWpConfirmation: mTextRequireWp mTextConfirmationWp",
                    "mOver: mTextOverTitle mTextOver mTextBaseName mTextOverRequireAp mTextOverAp",
                    "mFullTank: mTextFullTankTitle mTextFullTank mTextFullTankBaseName mTextFullTankAp",
                };
                foreach (var panel in panels.Select(l => l.Split(new[] { ':', ' ' }, System.StringSplitOptions.RemoveEmptyEntries)))
                    foreach (var member in panel.Skip(1))
                    {
                        var o = Get(dialog, member);
                        (o is GameObject ? ((GameObject)o).transform : ((Component)o).transform).SetParent(((GameObject)Get(dialog, panel[0])).transform, false);
                    }
                ((GameObject)Get(dialog, "mItemUse")).SetActive(false);
            });
    }
}
