// What the character screens' prefabs held beyond the fill rule:
// - The sort-and-filter panel that card lists instantiate (a template: sort and order toggles under "Type/<key>"
//   in their groups, filter toggles named by the value they keep: rarity 1-5, attribute 1-4, evolution 1-3).
// - Templates the screens instantiate hold their component, start hidden, and their sprite/object lists have
//   entries (card icons, card detail, deck page and its cards, training icons, phone-book entries, ...).
// - The deck pager and the mix screen's materials point back to their screen, not to screens of their own.
// - Children the code finds by path: phone book "Button"/"Text", collection rows "MaskN/CardN"+"ImageNo",
//   tree dialog material "Num"/"Icon", tree icon "Icon" (Animator), animations' "CharImage", "BaseCard/Card",
//   "BaseCard/CardEffect", "Text/02".
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool charaHolds = Hold<CardList>(CharaSortFilter) && Hold<CharaDeckEditList>(CharaSortFilter) && Hold<CharaDeckAllEditList>(CharaSortFilter)
            && Hold<CharaGrowChara>(CharaSortFilter) && Hold<QuestExpeditionPossessionCharaList>(CharaSortFilter)
            && Hold<CardList>(s => { CharaPart<CardListIconVertical>(s, "mChara"); CharaCardDetail(CharaPart<UserCardDetail>(s, "mUserCardDetail")); })
            && Hold<CharaDeckSelect>(s =>
            {
                if (s == null || s.transform.parent != null) return;
                CharaDeckRotation(s, (DeckRotation)Get(s, "mDeckRotation"));
                // The menus find the deck pager by its name to save an unsaved deck before leaving.
                ((DeckRotation)Get(s, "mDeckRotation")).name = "Deck";
                foreach (var card in new[] { 1, 2, 3, 4, 5 }) CharaLists((Component)Get(CharaPart<DeckSetNew>(s, "mDeck"), "mCard" + card));
                Recommended((GameObject)Get(s, "mRecommended"));
                CharaPart<DeckPartnerLevelDialog>(s, "mDeckPartnerLevelDialog");
            })
            && Hold<CharaDeckEditList>(s => CharaPart<CardListIconVertical>(s, "mChara"))
            && Hold<CharaDeckAllEditList>(s =>
            {
                // A card's deck-position mark holds its text ("LEADER", ...), shown only for cards in the deck.
                CharaLists(s);
                var icon = CharaPart<CardListIconVertical>(s, "mChara");
                CharaTransform(Get(icon, "mTextAllNumber")).SetParent(CharaTransform(Get(icon, "mAllNumber")), false);
            })
            && Hold<CharaGrowChara>(s => { CharaDeep(s); CharaPart<CardTraining>(s, "mCardIcon"); })
            && Hold<CharaList>(s =>
            {
                Layer(CharaPart<CharacterPhoneBook>(s, "mPhoneBookCharacter").transform, "Button").gameObject.AddComponent<Image>();
                var separator = (GameObject)Get(s, "mPhoneBookSeparate");
                Layer(separator.transform, "Text").gameObject.AddComponent<Text>();
                separator.SetActive(false);
            })
            && Hold<CharaCardCollection>(s =>
            {
                // Each rarity's row holds up to three card frames (normal, then the evolutions): MaskN/CardN with ImageNo.
                foreach (var row in new[] { "mRare1", "mRare2", "mRare3", "mRare4" })
                {
                    var template = (GameObject)Get(s, row);
                    for (int i = 1; i <= 3; i++)
                    {
                        var mask = Layer(template.transform, "Mask" + i);
                        var card = Layer(mask, "Card" + i).gameObject;
                        card.AddComponent<Image>();
                        card.AddComponent<Button>();
                        Layer(mask, "ImageNo");
                    }
                    template.SetActive(false);
                }
                // The master detail's zoom dialog holds the card's frame "ImageCard"; its card is an ImageBaseCard template.
                var master = CharaPart<MasterCardDetail>(s, "mMasterCardDetail");
                Layer(((GameObject)Get(master, "mCardZoom")).transform, "ImageCard");
                CharaPart<ImageBaseCard>(master, "imageBase");
            })
            && Hold<CharaMix>(s =>
            {
                // Each material entry points back to the mix screen (not to a screen of its own).
                if (s == null || s.transform.parent != null) return;
                CharaDeep(s);
                var item = ((GameObject)Get(s, "itemobj")).GetComponent<ItemInformation>();
                // The success animations hold the card (BaseCard/Card, BaseCard/CardEffect) and the caption Text/02; the result its CharImage.
                foreach (var name in new[] { "mPowerUpSuccessAnimation", "mPowerUpBigSuccessAnimation" })
                {
                    var anim = (GameObject)Get(s, name);
                    anim.AddComponent<Animator>();
                    var card = Layer(anim.transform, "BaseCard");
                    Layer(card, "Card");
                    Layer(card, "CardEffect");
                    Layer(Layer(anim.transform, "Text"), "02").gameObject.AddComponent<Image>();
                    anim.SetActive(false);
                }
                Layer(CharaTransform(Get(s, "mMixResult")), "CharImage");
                CharaPart<ImageBaseCard>(s, "imageBase");
                // The chosen materials go to the screen's material row, which the mix and its preview (mMatrials) read.
                UnityEngine.Object.DestroyImmediate((GameObject)Get(item, "Contentsozai"));
                Set(item, "Contentsozai", Get(s, "Contentsozai"));
                UnityEngine.Object.DestroyImmediate(((Transform)Get(s, "mMatrials")).gameObject);
                Set(s, "mMatrials", ((GameObject)Get(s, "Contentsozai")).transform);
                var drag = ((GameObject)Get(item, "sozai")).GetComponent<DragObject>();
                foreach (var part in new Component[] { item, drag })
                {
                    var nested = (Component)Get(part, "charamix");
                    if (nested != null) UnityEngine.Object.DestroyImmediate(nested.gameObject);
                    Set(part, "charamix", s);
                    CharaLists(part);
                }
            })
            && Hold<CharaGrowTree>(s =>
            {
                CharaDeep(s);
                var open = CharaPart<TreeOpenDialog>(s, "mTreeOpenDialog");
                var material = ((GameObject)Get(open, "mBaseMaterial")).transform;
                Layer(material, "Num").gameObject.AddComponent<Text>();
                Layer(material, "Icon").gameObject.AddComponent<Image>();
                // The missing-item dialog's stage row (hidden): a button with its TextTitle and ImageIcon, as the item list's.
                var stage = (GameObject)Get(((GameObject)Get(open, "mConfirmationDialog")).GetComponent<MissingItemDialog>(), "mBaseItem");
                Layer(stage.transform, "TextTitle").gameObject.AddComponent<Text>();
                Layer(stage.transform, "ImageIcon");
                stage.AddComponent<Button>();
                stage.SetActive(false);
                Layer(CharaPart<TreeMapIcon>(s, "mIcon").transform, "Icon").gameObject.AddComponent<Animator>();
                Layer(CharaTransform(Get(s, "mStatusUpAnimation")), "CharImage");
                CharaPart<ImageBaseCard>(s, "imageBase");
            })
            && Hold<CharaMemories>(s =>
            {
                // The still template (hidden) opens its picture: a button with its "ImageStill".
                var still = CharaPart<MemoriesStill>(s, "mStill");
                UnityEngine.Object.DestroyImmediate((GameObject)Get(still, "mStill"));
                var picture = Engine.Template("Still", typeof(Button));
                Layer(picture.transform, "ImageStill").gameObject.AddComponent<Image>();
                Set(still, "mStill", picture);
            })
            // The limit-break dialog templates (of the card detail and the training screen) hold their component.
            && Hold<CharaGrowChara>(s => CharaLimitBreak(s, "LimitBreakDialog")) && Hold<LimitBreakDialog>(CharaDeep);

        /// <summary>The card detail's dialogs: limit break, and the zoomed card (an ImageBaseCard template with its rarity stars).</summary>
        static void CharaCardDetail(UserCardDetail detail)
        {
            CharaLimitBreak(detail);
            CharaPart<ImageBaseCard>(((GameObject)Get(detail, "mCardZoom")).GetComponent<CardZoom>(), "imageBase");
        }

        /// <summary>The limit-break dialog's panels (pick a copy, confirm, result) start hidden; the dialog turns them on in turn.</summary>
        static void CharaLimitBreak(Component screen, string field = "limitbreak")
        {
            UnityEngine.Object.DestroyImmediate((GameObject)Get(screen, field));
            var template = Engine.Template("LimitBreakDialog", typeof(LimitBreakDialog));
            Engine.Fill(template);
            Set(screen, field, template);
            var s = template.GetComponent<LimitBreakDialog>();
            // The two copies' frames hold their status part (with its limit-break icons).
            foreach (var copy in new[] { "cardB1", "cardB3" }) ((Component)Get(s, copy)).GetComponent<LimitBreakCardStatus>();
            CharaDeep(s);
            // Each panel holds the parts declared after it (up to the next panel; the animation is a template of its own).
            GameObject panel = null;
            foreach (var f in typeof(LimitBreakDialog).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (f.Name == "limitbreakanime") break;
                var value = f.GetValue(s);
                if (new[] { "B", "C", "E", "F" }.Contains(f.Name)) panel = (GameObject)value;
                else if (panel != null && (value is Component || value is GameObject)) CharaTransform(value).SetParent(panel.transform, false);
                else if (panel != null && value is System.Collections.IList) foreach (var entry in (System.Collections.IList)value) CharaTransform(entry).SetParent(panel.transform, false);
            }
            foreach (var name in new[] { "B", "C", "E", "F" }) ((GameObject)Get(s, name)).SetActive(false);
            // The animation (an Animator, its caption "Text" seen mid fade-in, when the voice starts) has ImageBaseCard templates with their rarity stars.
            UnityEngine.Object.DestroyImmediate((GameObject)Get(s, "limitbreakanime"));
            var anime = Engine.Template("LimitBreakAnimation", typeof(LimitBreakAnimation), typeof(Animator));
            Layer(anime.transform, "Text").gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
            Engine.Fill(anime);
            Set(s, "limitbreakanime", anime);
            CharaPart<ImageBaseCard>(anime.GetComponent<LimitBreakAnimation>(), "imageBase");
        }

        /// <summary>The deck pager points back to its screen (not to screens of its own) and has one mark per deck.</summary>
        static void CharaDeckRotation(Component screen, DeckRotation rotation)
        {
            foreach (var field in new[] { "deckselect", "qusstdeckselect" })
            {
                UnityEngine.Object.DestroyImmediate(((Component)Get(rotation, field)).gameObject);
                Set(rotation, field, screen.GetType().Name == (field == "deckselect" ? "CharaDeckSelect" : "QuestDeckSelect") ? screen : null);
            }
            CharaLists(rotation);
        }

        /// <summary>The template in the field takes component T (as the prefab held it), hidden, and its empty lists of sprites and objects get entries.</summary>
        static T CharaPart<T>(Component screen, string field) where T : Component
        {
            var part = ((GameObject)Get(screen, field)).GetComponent<T>();
            CharaLists(part);
            part.gameObject.SetActive(false);
            return part;
        }

        /// <summary>Empty serialized lists of sprites, objects or components get six entries (enough for the enums the code indexes them by).</summary>
        static void CharaLists(Component c)
        {
            foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            {
                var list = f.GetValue(c) as System.Collections.IList;
                if (list == null || list.Count > 0 || !(f.FieldType.IsGenericType || f.FieldType.IsArray)) continue;
                var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                var entries = new List<object>();
                for (int i = 0; i < 6; i++)
                {
                    if (type == typeof(Sprite)) entries.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
                    else if (type == typeof(GameObject)) entries.Add(Layer(c.transform, f.Name + i).gameObject);
                    else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) entries.Add(Layer(c.transform, f.Name + i).gameObject.AddComponent(type));
                }
                if (entries.Count == 0) continue;
                if (f.FieldType.IsArray)
                {
                    var array = System.Array.CreateInstance(type, entries.Count);
                    for (int i = 0; i < entries.Count; i++) array.SetValue(entries[i], i);
                    f.SetValue(c, array);
                }
                else entries.ForEach(e => list.Add(e));
            }
        }

        /// <summary>Every game component under the screen gets its lists (CharaLists).</summary>
        static void CharaDeep(Component screen)
        {
            foreach (var c in screen.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == GameAssembly).ToArray()) CharaLists(c);
        }

        static void CharaSortFilter(Component screen)
        {
            ((GameObject)Get(screen, "mSortFilter")).SetActive(false);
            var panel = Engine.Template("CardSortFilter", typeof(CardSortFilter));
            Engine.Fill(panel);
            var csf = panel.GetComponent<CardSortFilter>();
            CharaToggles(csf, "mSortToggleGroup", "rare", "level", "atk", "def", "hp", "orderget", "character", "type");
            CharaToggles(csf, "mOrderToggleGroup", "ascending", "descending");
            Set(csf, "mRareToggleList", CharaToggles(panel.transform, "Rare", 5));
            Set(csf, "mAttributeToggleList", CharaToggles(panel.transform, "Attribute", 4));
            Set(csf, "mEvolutionToggleList", CharaToggles(panel.transform, "Evolution", 3));
            Set(screen, "mSortFilter", panel);
        }

        static Transform CharaTransform(object o)
        {
            return o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
        }

        static void CharaToggles(CardSortFilter csf, string field, params string[] names)
        {
            var group = (ToggleGroup)Get(csf, field);
            var type = Layer(group.transform, "Type");
            foreach (var name in names) Layer(type, name).gameObject.AddComponent<Toggle>().group = group;
        }

        static List<Toggle> CharaToggles(Transform parent, string name, int count)
        {
            var list = Layer(parent, name);
            return Enumerable.Range(1, count).Select(i => Layer(list, i.ToString()).gameObject.AddComponent<Toggle>()).ToList();
        }
    }
}
