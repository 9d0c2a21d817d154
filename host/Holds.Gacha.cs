// What the gacha prefabs held beyond the fill rule: the Gacha screen's three tab toggles (named after the
// list they show: 1 premium, 2 event, 0 free; one toggle group, each wired to SwitchingCategory), its banner
// menus (GachaMenu with its button sprites and its GachaDialog, inactive templates; the event menu carries
// DefiniteLineup), the lineup scroll views (GachaCategory + the LineUp dialog), and the button sprites of
// GachaDialog.
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        /// <summary>
        /// An existing ToggleGroup on mToggles is reused; otherwise one is added. Each tab toggle
        /// gets a GachaTab so that switching it on calls SwitchingCategory.
        /// </summary>
        static readonly bool gachaHolds = Hold<Gacha>(gacha =>
        {
            var toggles = (GameObject)Get(gacha, "mToggles");
            var group = toggles.GetComponent<ToggleGroup>() ?? toggles.AddComponent<ToggleGroup>();
            Set(gacha, "togglegacha", new[] { "1", "2", "0" }.Select(name =>
            {
                var toggle = Layer(toggles.transform, name).gameObject.AddComponent<Toggle>();
                toggle.group = group;
                toggle.gameObject.AddComponent<GachaTab>();
                return toggle;
            }).ToList());
            // Six menu templates are set up. Only "egachamenu" also gets a DefiniteLineup dialog.
            foreach (var field in new[] { "gachamenu", "limitgachamenu", "stepupgachamenu", "buyOnlyGachaMenu", "egachamenu", "gachamenufree" })
                GachaMenuTemplate((GameObject)Get(gacha, field), field == "egachamenu");
            // Each tab's banner list sits in its scroll view.
            foreach (var pair in new[] { new[] { "contents2", "scrollview" }, new[] { "contents4", "eventscrollview" }, new[] { "contents3", "freescrollview" } })
                ((GameObject)Get(gacha, pair[0])).transform.SetParent(((GameObject)Get(gacha, pair[1])).transform, false);
            // Each of the three scroll views points back to the screen's GameObject and gets a
            // separate LineUp template.
            foreach (var field in new[] { "scrollview", "eventscrollview", "freescrollview" })
            {
                var category = ((GameObject)Get(gacha, field)).GetComponent<GachaCategory>();
                Set(category, "gacha", gacha.gameObject);
                Set(category, "lineup", LineUpTemplate());
            }
        })
           && Hold<GachaDialog>(dialog =>
           {
               // Dialogs that sit under a parent start hidden. A parentless dialog template stays
               // active.
               Set(dialog, "buttonimgs", Sprites("gachadialog", 2));
               if (dialog.transform.parent != null) dialog.gameObject.SetActive(false);
           })
           && Hold<GachaResult>(result =>
           {
               // The result animation prefab, whose next prefab is the draw's effects (envelope, cards, skip).
               var anime = Engine.Template("resuleanime", typeof(GachaResultAnimation), typeof(Animator));
               // The effects template is parentless, so the GachaResultAnimation hold keeps it.
               // Prepare then reaches it through this field and runs its holds.
               Set(anime.GetComponent<GachaResultAnimation>(), "nextanime", Engine.Template("GachaResultEffects", typeof(GachaResultEffects)));
               Set(result, "resuleanime", anime);
               ((GachaDialog)Get(result, "gachadialog")).gameObject.SetActive(false);
               // The old dialog is only hidden; the field now points at a new parentless template.
               Set(result, "gachadialog", Engine.Template("gachadialog", typeof(GachaDialog)).GetComponent<GachaDialog>());
               var card = (GameObject)Get(result, "resultcard");
               ResultCardTemplate(card.GetComponent<ResultCard>());
               card.SetActive(false);
               // The four old objects are hidden. Below, detail and mitemicon are replaced by
               // templates, while limitbreak and exchangeitem stay as hidden children.
               foreach (var field in new[] { "mitemicon", "detail", "limitbreak", "exchangeitem" }) ((GameObject)Get(result, field)).SetActive(false);
               // The card detail and item icon prefabs (instantiated as they are).
               var detail = Engine.Template("UserCardDetail", typeof(UserCardDetail));
               Engine.Fill(detail);
               // Empty lists of the detail's component get six entries each (CharaLists).
               CharaLists(detail.GetComponent<UserCardDetail>());
               Set(result, "detail", detail);
               Set(result, "mitemicon", Engine.Template("mitemicon", typeof(ItemIcon), typeof(Image)));
           })
           && Hold<GachaResultEffects>(effects =>
           {
               // Each effect field gets its own template named after the field. Prepare later
               // follows these parentless templates and runs the GachaResultAnimation hold on
               // them.
               foreach (var field in new[] { "gachaenvelopeopen", "gachadistribute", "mGachaDistribute_02", "gachafolder", "dialog" })
                   Set(effects, field, Engine.Template(field, typeof(GachaResultAnimation), typeof(Animator)));
               Set(effects, "cardget", CardGetTemplate());
           })
           && Hold<GachaResultAnimation>(anime =>
           {
               var next = (GameObject)Get(anime, "nextanime");
               // Only a parentless template survives as the next animation. A reference to a child
               // object is cleared to null.
               if (next != null && next.transform.parent != null) Set(anime, "nextanime", null);
               // Creates children named cardback0-cardback9, reportpoen0-9, paper0-9 and
               // flash0-flash2.
               Set(anime, "cardbacks", Children<Image>(anime.transform, "cardback", 10));
               Set(anime, "reportpoen", Children<Image>(anime.transform, "reportpoen", 10).Select(i => i.gameObject).ToList());
               Set(anime, "papers", Children<Image>(anime.transform, "paper", 10));
               Set(anime, "FlashEffect", Children<Image>(anime.transform, "flash", 3).Select(i => i.gameObject).ToList());
               Set(anime, "cardbackimages", Sprites("cardbackimage", 3));
               Set(anime, "gagecolor", Sprites("gagecolor", 5));
           })
           && Hold<ResultCard>(ResultCardTemplate)
           && Hold<LineUp>(lineup =>
           {
               LineUpRow<LineUpRare>((GameObject)Get(lineup, "rarelineup"));
               LineUpRow<LineUpNormal>((GameObject)Get(lineup, "normallineup"));
               // The exchange block is a prefab of its own (CreateExchangeList instantiates it as it is).
               ((GameObject)Get(lineup, "mExchangelineup")).SetActive(false);
               // The exchange template is filled and set up as a row, and LineUpRow hides it. It
               // is then activated again because CreateExchangeList instantiates it as it is.
               var exchange = Engine.Template("mExchangelineup", typeof(LineupExchange));
               Engine.Fill(exchange);
               LineUpRow<LineupExchange>(exchange);
               exchange.SetActive(true);
               ((GameObject)Get(exchange.GetComponent<LineupExchange>(), "mConfirmationDialog")).GetComponent<ExchangeConfirmationDialog>().gameObject.SetActive(false);
               Set(lineup, "mExchangelineup", exchange);
           })
           && Hold<SubMenuItemList>(list =>
           {
               // The item detail prefab (instantiated as it is, so active, outside the scene).
               ((GameObject)Get(list, "mItemDetail")).SetActive(false);
               // Prepare runs after the exchange list is set, so the detail's own holds run and
               // its parentless templates are reached.
               var detail = Engine.Template("ItemDetail", typeof(ItemDetail));
               Layer(Layer(detail.transform, "DialogBlack"), "Text").gameObject.AddComponent<Text>();
               Set(detail.GetComponent<ItemDetail>(), "mExchangeList", LineUpTemplate());
               Prepare(detail);
               Set(list, "mItemDetail", detail);
           })
           && Hold<HomePointExchange>(exchange =>
           {
               foreach (var field in new[] { "productreport", "productitem" })
               {
                   var item = (ProductItem)Get(exchange, field);
                   item.gameObject.SetActive(false);
                   var dialog = (PurchaseItemDialog)Get(item, "dialog");
                   dialog.gameObject.SetActive(false);
                   ((GameObject)Get(dialog, "shopdialog")).SetActive(false);
                   var card = ((GameObject)Get(item, "imageBase")).GetComponent<ImageBaseCard>();
                   // Five star images, rare0 to rare4, stored as an array.
                   Set(card, "mRare", Children<Image>(card.transform, "rare", 5).ToArray());
                   card.gameObject.SetActive(false);
               }
               // These two toggles, "0" and "1", get no ToggleGroup.
               Set(exchange, "togglelist", new[] { "0", "1" }.Select(name => Layer(exchange.transform, name).gameObject.AddComponent<Toggle>()).ToList());
           });

        /// <summary>The card reveal prefab (of a draw, and of a card received from the present box): its flash, rarity stars and card sprites.</summary>
        static GameObject CardGetTemplate()
        {
            var cardget = Engine.Template("cardget", typeof(CardGet), typeof(GachaResultAnimation), typeof(Animator));
            Layer(cardget.transform, "Flash_02").gameObject.AddComponent<Image>();
            // Five star images (rare0 to rare4) and five sprites (cardget0 to cardget4).
            Set(cardget.GetComponent<CardGet>(), "rares", Children<Image>(cardget.transform, "rare", 5));
            Set(cardget.GetComponent<CardGet>(), "cardimgs", Sprites("cardget", 5));
            return cardget;
        }

        static void ResultCardTemplate(ResultCard card)
        {
            Set(card, "starts", Children<Image>(card.transform, "star", 5));
            Set(card, "attributes", Sprites("attribute", 5));
            // NewIcon is added only when absent, and added disabled.
            if (card.transform.Find("NewIcon") == null) Layer(card.transform, "NewIcon").gameObject.AddComponent<Image>().enabled = false;
        }

        static List<T> Children<T>(Transform parent, string name, int count) where T : Component
        {
            // Example: Children<Image>(t, "star", 5) adds Image components to star0 to star4, in
            // that order.
            return Enumerable.Range(0, count).Select(i => Layer(parent, name + i).gameObject.AddComponent<T>()).ToList();
        }

        static void GachaMenuTemplate(GameObject go, bool definiteLineup)
        {
            var menu = go.GetComponent<GachaMenu>();
            Set(menu, "buttonimgs", Sprites("gachamenu", 4));
            var dialog = (GameObject)Get(menu, "dialog");
            Set(dialog.GetComponent<GachaDialog>(), "buttonimgs", Sprites("gachadialog", 2));
            dialog.SetActive(false);
            if (definiteLineup) Set(go.GetComponent<DefiniteLineup>(), "mLineupDialog", LineUpTemplate());
            go.SetActive(false);
        }

        /// <summary>The lineup dialog prefab (LineUp), prepared with its holds.</summary>
        static GameObject LineUpTemplate()
        {
            var lineup = Engine.Template("LineUp", typeof(LineUp));
            Prepare(lineup);
            return lineup;
        }

        static void LineUpRow<T>(GameObject go) where T : Component
        {
            var row = go.GetComponent<T>();
            Set(row, "mListRare", Children<Image>(row.transform, "rare", 5).Select(i => i.gameObject).ToList());
            // Only types declaring a non-public instance field "rareobj" take the card branch. Any
            // other row type must have a "namenormal" field, or Get throws.
            var rare = row.GetType().GetField("rareobj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (rare != null)
            {
                var card = (GameObject)rare.GetValue(row);
                card.GetComponent<Image>();
                card.GetComponent<Button>();
                Layer(card.transform, "Text").gameObject.AddComponent<Text>();
                Layer(card.transform, "ExchangeButton").gameObject.AddComponent<Button>();
                card.SetActive(false);
                var image = ((GameObject)Get(row, "imageBase")).GetComponent<ImageBaseCard>();
                Set(image, "mRare", Children<Image>(image.transform, "rare", 5).ToArray());
                image.gameObject.SetActive(false);
            }
            else
            {
                var name = (GameObject)Get(row, "namenormal");
                name.GetComponent<Text>();
                Layer(name.transform, "Image").gameObject.AddComponent<Image>();
                name.SetActive(false);
            }
            // Every row ends up hidden, including the exchange row, which the LineUp hold turns
            // back on.
            go.SetActive(false);
        }

        static List<Sprite> Sprites(string name, int count)
        {
            // Each sprite has no texture and an empty rect. Entries are told apart by name:
            // Sprites("gachamenu", 4) gives gachamenu0 to gachamenu3.
            return Enumerable.Range(0, count).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).Select((s, i) => { s.name = name + i; return s; }).ToList();
        }
    }

    /// <summary>The tab toggle's persistent listener: each copy calls SwitchingCategory of its own Gacha screen when it is switched on.</summary>
    public class GachaTab : MonoBehaviour
    {
        void Awake()
        {
            // The walk starts at the toggle itself and stops at the nearest ancestor with a Gacha.
            // Only a switch to on calls SwitchingCategory, and nothing happens if no ancestor has
            // a Gacha.
            GetComponent<Toggle>().onValueChanged.AddListener(on =>
            {
                var screen = transform;
                while (screen != null && screen.GetComponents<Gacha>().Length == 0) screen = screen.parent;
                if (on && screen != null) screen.GetComponents<Gacha>()[0].SwitchingCategory();
            });
        }
    }
}
