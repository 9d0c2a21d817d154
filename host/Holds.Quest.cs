// What the quest and battle prefabs held beyond the fill rule:
// - the side menu's quest highlights; list entries (areas, blocks, stages, time blocks) whose own Button calls
//   their component's method as the prefab wired it (PrefabButton); a stage row's drop-list dialog rows;
// - the event page: reward rows (blinking effect, item slot), the bonus-card list (rows with card art), the
//   lists sitting in the panels the page switches;
// - the team screen: the deck page (DeckSetNew, its cards' rarity and type sprites), DeckRotation's page marks
//   and its screen, the recommended-team panel (parameter toggles named by sort key in one group, attribute
//   toggles 1-4), the link-level dialog's five bubbles;
// - the battle: the party card (info panel under PushView), two enemy slots and two main views with Spine
//   skeletons, the effect list (empty slots), the stage-start cut-in in a panel of its own, the change dialog's
//   two panels, the damage-number digits, the talk bubbles; the battle talk and the defeat banner end as their
//   animations' events did (PrefabAnimationEvent: talk deleted after 3 s, defeat banner as RetireAnimation's
//   game over, back to Home); fields that point to the screen a part sits in point to it, not to a fill copy;
// - the result: the rank gauge, the drop row, the card-exp rows, the result dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool questHolds =
            Hold<SideMenu>(menu =>
            {
                var list = (List<GameObject>)Get(menu, "SideQuest");
                if (list.Count == 0) list.AddRange(new[] { "NormalBattleOn", "EventBattleOn", "TimeBattleOn", "ExpeditionOn" }.Select(n => Layer(menu.transform, n).gameObject));
            })
            && Hold<QuestBattleSelect>(s =>
            {
                Wire<BattleAreaSelect>((GameObject)Get(s, "mAreaSelect"), "OnNextScreenButton");
                Wire<BattleBlockSelect>((GameObject)Get(s, "mBlock"), "OnNextScreenButton");
                StageRow((GameObject)Get(s, "mStageSelect"));
            })
            && Hold<QuestEventBattleSelect>(s =>
            {
                StageRow((GameObject)Get(s, "mStageSelect"));
                // a reward row: its blinking effect and an item slot (an "Item" image and a "Text" count)
                var reward = Template<EventPointRewardNode>((GameObject)Get(s, "mEventPointRewardNode"));
                Set(reward, "mGradientColor", reward.gameObject.AddComponent<UiEffect.GradientColor>());
                var slot = (GameObject)Get(reward, "mItem");
                Layer(slot.transform, "Item").gameObject.AddComponent<Image>();
                Layer(slot.transform, "Text").gameObject.AddComponent<Text>();
                ((GameObject)Get(s, "mEventButton")).SetActive(false);
                // the event list, the stage list and the reward list sit in the panels the screen switches
                foreach (var pair in new[] { new[] { "mEventContents", "mEvents" }, new[] { "mStageContents", "mStages" }, new[] { "mRewardContents", "mRewards" } })
                {
                    var contents = Get(s, pair[0]);
                    (contents is GameObject ? ((GameObject)contents).transform : (Transform)contents).SetParent(((GameObject)Get(s, pair[1])).transform, false);
                }
                // the bonus-card list: a row per card with its card art (five rarity stars)
                var tokkou = Template<DialogTokkou>((GameObject)Get(s, "mDialogTokkou"));
                var row = Template<DialogTokkouTemplate>((GameObject)Get(tokkou, "mTemplate"));
                var card = Template<ImageBaseCard>((GameObject)Get(row, "imageBase"));
                Set(card, "mRare", Enumerable.Range(0, 5).Select(i => { var star = Layer(card.transform, "rare" + i); return star.GetComponents<Image>().FirstOrDefault() ?? star.gameObject.AddComponent<Image>(); }).ToArray());
            })
            && Hold<QuestTimeBattleSelect>(s =>
            {
                Wire<BattleBlockSelect>((GameObject)Get(s, "mBlock"), "OnNextScreenButton");
                StageRow((GameObject)Get(s, "mStageSelect"));
            })
            && Hold<QuestDeckSelect>(s =>
            {
                var deck = (GameObject)Get(s, "mDeck");
                if (deck == null) return;   // the copy the fill rule made for DeckRotation's field (switched off below)
                if (deck.GetComponents<DeckSetNew>().Length == 0) deck.AddComponent<DeckSetNew>();
                Prepare(deck, new HashSet<GameObject>(Engine.Roots));
                deck.SetActive(false);
                Recommended((GameObject)Get(s, "mRecommended"));
                // the link-level dialog: a speech-bubble mark over each of the five slots
                var link = Template<DeckPartnerLevelDialog>((GameObject)Get(s, "mDeckPartnerLevelDialog"));
                var bubbles = (List<GameObject>)Get(link, "listHukidashi");
                if (bubbles.Count == 0) bubbles.AddRange(Enumerable.Range(1, 5).Select(i => Layer(link.transform, "Hukidashi" + i).gameObject));
            })
            && Hold<QuestBattleMain>(main =>
            {
                if (main.transform.parent != null) return;   // a copy the fill rule made for a field (pointed to the screen below)
                // the party's card: a QuestBattleCharacter with its info panel under PushView
                var cards = (GameObject)Get(main, "mCards");
                cards.AddComponent<QuestBattleCharacter>();
                Layer(Layer(cards.transform, "PushView"), "PlayerInfo");
                Engine.Fill(cards);
                cards.SetActive(false);
                for (int i = 0; i < 2; i++)
                {
                    var enemy = Layer(main.transform, "Enemy" + (i + 1)).gameObject;
                    main.enemyObject[i] = enemy.AddComponent<QuestBattleCharacter>();
                    main.enemyObject[i].state = CharacterState.CHAR_DEAD;   // no enemy in the slot until a wave sets one (CanEnemyAttack)
                    main.enemyObject[i].skeletonAnimation = enemy.AddComponent<Spine.Unity.SkeletonAnimation>();
                    main.mainViewObject[i] = Layer(main.transform, "MainView" + (i + 1)).gameObject;
                    main.mainViewObject[i].AddComponent<Spine.Unity.SkeletonAnimation>();
                }
                Engine.Fill(main.gameObject);
                Set(main, "mEffect", new GameObject[Enum.GetValues(typeof(QuestBattleMain.BattleEffect)).Length]);
                // the stage-start cut-in sits in a panel of its own (the battle hides that panel)
                var cutin = (RectTransform)Get(main, "mCutinStageStart");
                cutin.SetParent(Layer(main.transform, "CutinStageStart"), false);
                Layer(((Transform)Get(main, "mPlayerTransform")), "BattleTalk");
                var change = (GameObject)Get(main, "mChangeDialog");
                foreach (var name in new[] { "PlayerInfo1", "PlayerInfo2" }) Layer(change.transform, name).gameObject.AddComponent<QuestBattleChangeDialogCharacter>();
                Engine.Fill(change);
                change.SetActive(false);
                foreach (var name in new[] { "mDetail", "mLoading", "mGameObjectBlock" }) ((GameObject)Get(main, name)).SetActive(false);
                foreach (var character in main.GetComponentsInChildren<QuestBattleCharacter>(true))
                {
                    var numbers = Template<TextDamageNumber>((GameObject)Get(character, "mTextDamageNumber"));
                    var digits = (List<Image>)Get(numbers, "NumImageList");
                    for (int i = 0; i < 7; i++)
                    {
                        var digit = Layer(numbers.transform, "Digit" + i);
                        digits.Add(digit.GetComponents<Image>().FirstOrDefault() ?? digit.gameObject.AddComponent<Image>());
                    }
                    Template<QuestBattleTalk>((GameObject)Get(character, "mSubTalk"));
                }
                // the defeat banner ends as RetireAnimation does (game over: back to Home) once its animation has played
                var failure = Template<RetireAnimation>((GameObject)Get(main, "mAnimationBattleFailure"));
                failure.gameObject.AddComponent<PrefabAnimationEvent>().Set("RetireAnimation.SetUpGameOver", 1.2f);
                var talk = Template<BattleTalk>((GameObject)Get(main, "mBattleTalkNew"));
                talk.gameObject.AddComponent<PrefabAnimationEvent>().Set("BattleTalk.Delete", 3f);
                ((List<Sprite>)Get(talk, "bgList")).AddRange(QuestSprites("fukidashi", 2));
                ((List<Sprite>)Get(talk, "tailList")).AddRange(QuestSprites("tail", 2));
                foreach (var c in main.GetComponentsInChildren<MonoBehaviour>(true)) PointToOwners(c);
            })
            && Hold<QuestBattleResult>(result =>
            {
                // the rank panel's gauge and level-up mark, the drop row's icon and count
                var gauge = Layer(result.mainCharacter.transform, "NextExpGauge");
                Layer(gauge, "NextExp").gameObject.AddComponent<Text>();
                Layer(gauge, "Slider").gameObject.AddComponent<Slider>();
                Layer(result.mainCharacter.transform, "Lv_UP").gameObject.SetActive(false);
                var item = (GameObject)Get(result, "itemNode");
                Layer(item.transform, "ImageItemIcon").gameObject.AddComponent<Image>();
                Layer(item.transform, "TextNum").gameObject.AddComponent<Text>();
                var exp = Template<ResultCardExp>((GameObject)Get(result, "mResultCardExp"));
                ((List<Sprite>)Get(exp, "mListSpriteRare")).AddRange(QuestSprites("rare", 4));
                ((List<Sprite>)Get(exp, "mTypeIconList")).AddRange(QuestSprites("type", 4));
                // the result dialog: its overflow row of bonus icons sits in a box of its own, which SetBonus shows or hides
                var dialog = Template<ResultDialog>((GameObject)Get(result, "mDialogTemplate"));
                ((Transform)Get(dialog, "mBonusItemBaseOverCount")).SetParent(Layer(dialog.transform, "OverCount"), false);
            })
            && Hold<DeckCard>(card =>
            {
                var rare = (List<Sprite>)Get(card, "mListSpriteRare");
                if (rare.Count == 0) rare.AddRange(QuestSprites("rare", 4));
                var type = (List<Sprite>)Get(card, "mTypeIconList");
                if (type.Count == 0) type.AddRange(QuestSprites("type", 4));
            })
            && Hold<DeckRotation>(rotation =>
            {
                foreach (var field in new[] { "deckselect", "qusstdeckselect" })
                {
                    var filled = (Component)Get(rotation, field);
                    if (filled != null && filled.transform.parent == rotation.transform) filled.gameObject.SetActive(false);
                    Component owner = null;
                    for (var t = rotation.transform.parent; t != null && owner == null; t = t.parent)
                        owner = t.GetComponents<Component>().FirstOrDefault(c => c.GetType() == (field == "deckselect" ? typeof(CharaDeckSelect) : typeof(QuestDeckSelect)));
                    Set(rotation, field, owner);
                }
                var circles = (List<GameObject>)Get(rotation, "mListSelectCircle");
                if (circles.Count == 0) circles.AddRange(Enumerable.Range(1, Define.MAX_DECK).Select(i => Layer(rotation.transform, "Circle" + i).gameObject));
            });

        /// <summary>A stage row: its button opens the team screen; its drop list dialog lists rows (a title, a count and an icon).</summary>
        static void StageRow(GameObject row)
        {
            var stage = row.AddComponent<BattleStageSelect>();
            Engine.Fill(row);
            var drops = Template<ItemDialog>((GameObject)Get(stage, "mItemDialog"));
            var item = (GameObject)Get(drops, "mBaseItem");
            Layer(item.transform, "TextTitle").gameObject.AddComponent<Text>();
            Layer(item.transform, "TextNum").gameObject.AddComponent<Text>();
            var icon = Layer(item.transform, "ImageIcon");
            if (icon.GetComponents<Image>().Length == 0) icon.gameObject.AddComponent<Image>();
            Wire<BattleStageSelect>(row, "OnNextScreenButton");
        }

        /// <summary>The recommended-team panel: toggles for the sort keys UserData.SortFilterUserDeck takes, hp on as its reset leaves it.</summary>
        static void Recommended(GameObject panel)
        {
            if (panel.GetComponents<DeckRecommended>().Length > 0) return;
            var recommended = panel.AddComponent<DeckRecommended>();
            Engine.Fill(panel);
            var group = (ToggleGroup)Get(recommended, "mParameterToggleGroup");
            var parameters = (List<Toggle>)Get(recommended, "mParameterToggleList");
            foreach (var key in new[] { "balance", "hp", "atk", "def" })
            {
                var toggle = Layer(group.transform, key).gameObject.AddComponent<Toggle>();
                toggle.isOn = key == "hp";
                toggle.group = group;
                parameters.Add(toggle);
            }
            var attributes = (List<Toggle>)Get(recommended, "mAttributeToggleList");
            var list = Layer(panel.transform, "Attribute");
            attributes.AddRange(Enumerable.Range(1, 4).Select(i => Layer(list, i.ToString()).gameObject.AddComponent<Toggle>()));
            panel.SetActive(false);
        }

        /// <summary>
        /// A field that refers to a component of a type the object sits under (a menu's screen, a card's battle) points
        /// to that owner, as in the prefab; the copy the fill rule made for it is switched off.
        /// </summary>
        static void PointToOwners(MonoBehaviour c)
        {
            foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || f.FieldType.Assembly != typeof(ScreenManager).Assembly) continue;
                Component owner = null;
                for (var t = c.transform.parent; t != null && owner == null; t = t.parent)
                    owner = t.GetComponents<Component>().FirstOrDefault(o => f.FieldType.IsInstanceOfType(o));
                if (owner == null) continue;
                var filled = (Component)f.GetValue(c);
                if (filled != null && filled != owner && filled.transform.parent == c.transform) filled.gameObject.SetActive(false);
                f.SetValue(c, owner);
            }
        }

        /// <summary>A blank template that holds T (filled), kept switched off as a template.</summary>
        static T Template<T>(GameObject go) where T : Component
        {
            var c = go.GetComponents<T>().FirstOrDefault() ?? go.AddComponent<T>();
            Engine.Fill(go);
            go.SetActive(false);
            return c;
        }

        static List<Sprite> QuestSprites(string name, int count)
        {
            return Enumerable.Range(1, count).Select(i => { var s = Sprite.Create(null, new Rect(), Vector2.zero); s.name = name + i; return s; }).ToList();
        }

        /// <summary>A list entry template whose Button calls method of its T (each clone wires its own, as the prefab's listener did).</summary>
        static void Wire<T>(GameObject template, string method) where T : Component
        {
            PrefabButton.Wire(template, typeof(T).Name + "." + method);
            template.SetActive(false);
        }
    }

    /// <summary>The prefab's persistent onClick listener: on Awake each copy wires its own Button to its own component's method.</summary>
    public class PrefabButton : MonoBehaviour
    {
        public List<string> Calls = new List<string>();

        /// <summary>Makes button (a template's part) call "Type.Method" on the nearest such component of its own or a parent object.</summary>
        public static void Wire(GameObject button, string call)
        {
            if (button.GetComponents<Button>().Length == 0) button.AddComponent<Button>();
            (button.GetComponents<PrefabButton>().FirstOrDefault() ?? button.AddComponent<PrefabButton>()).Calls.Add(call);
        }

        void Awake()
        {
            foreach (var call in Calls)
            {
                int dot = call.LastIndexOf('.');
                var type = typeof(ScreenManager).Assembly.GetTypes().First(t => t.Name == call.Substring(0, dot));
                string method = call.Substring(dot + 1);
                GetComponent<Button>().onClick.AddListener(() =>
                {
                    for (var t = transform; t != null; t = t.parent)
                    {
                        var owner = t.gameObject.GetComponents(type).FirstOrDefault();
                        if (owner != null) { type.GetMethod(method).Invoke(owner, null); return; }
                    }
                });
            }
        }
    }

    /// <summary>The prefab animation's closing event: once the object's Animator has played Length seconds, it calls Method of its component.</summary>
    public class PrefabAnimationEvent : MonoBehaviour
    {
        public string Method;
        public float Length;
        bool done;

        public void Set(string method, float length) { Method = method; Length = length; }

        void Update()
        {
            if (done || GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < Length) return;
            done = true;
            int dot = Method.LastIndexOf('.');
            var type = typeof(ScreenManager).Assembly.GetTypes().First(t => t.Name == Method.Substring(0, dot));
            type.GetMethod(Method.Substring(dot + 1)).Invoke(GetComponent(type), null);
        }
    }
}
