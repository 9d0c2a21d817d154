// What the story screens' prefabs held beyond the fill rule: the list entry templates (hidden, a Button with
// the children the screens look up: TextName, ImageNew (a "NEW" label), ImageMask, ImageBG, ImageAlert), the
// other-story top with its two category buttons (wired to onClickSubScenario/onClickBattleMission), the
// character tiles of the character story select (named by resource id 13101001-13101020, ten a page, each
// calling OnCharaDetailButton with its character), the story button's sprites per partner and its NEW mark
// under the story button, the card image's five stars; the tutorial's layers, arrow and starter-card choice
// hidden on its canvas (the card template with its four type icons), its movie players as hidden templates and
// its skip button wired to onClickTutorialSkip. One scenario engine (IXVEBEXManager.advEngine) carries the
// starter, which the chapter loader and customAB share; the chapter loader's text address is the server stand-
// in.
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool storyHolds =
            Hold<HomeScenarioMainChapterSelect>(s =>
            {
                Entry(s, "mChapter", "TextName", "ImageMask", "ImageNew");
                Entry(s, "mScenario", "TextName", "ImageNew");
                Under(s, "mChapterList", "mChapterContents");
                Under(s, "mScenarioList", "mContents", "mTextAreaName");
            })
            && Hold<HomeScenarioEventSelect>(s => { Entry(s, "mScenario", "TextName", "ImageNew"); Entry(s, "mScenarioMemoAreaButton", "TextName", "ImageBG", "ImageAlert"); })
            && Hold<HomeScenarioOtherSelect>(s =>
            {
                Entry(s, "mScenario", "TextName", "ImageNew");
                Entry(s, "mScenarioMemoAreaButton", "TextName", "ImageBG", "ImageAlert");
                Under(s, "mScenarios", "mContents", "mTextTypeName");
                var top = (GameObject)Get(s, "mTop");
                StoryCall.Wire(Category(top, "SubQuestButton"), s, "onClickSubScenario");
                StoryCall.Wire(Category(top, "BattleMissionButton"), s, "onClickBattleMission");
            })
            && Hold<HomeScenarioCharacterSelect>(s => Set(s, "listCharacter", Enumerable.Range(1, 20).Select(i =>
            {
                var tile = Layer(((GameObject)Get(s, i <= 10 ? "mPage1" : "mPage2")).transform, (Define.CHARACTER_ID_BASE + i - 1).ToString()).gameObject;
                StoryCall.Wire(tile.AddComponent<Button>(), s, "OnCharaDetailButton", Define.CHARACTER_ID_BASE + i - 1);
                tile.AddComponent<MouseHover>();
                Layer(tile.transform, "ImageAlert");
                return tile;
            }).ToList()))
            && Hold<HomeScenarioCharacterStorySelect>(s =>
            {
                Layer(((GameObject)Get(s, "cardBase")).transform, "ImageAlert");
                Stars((GameObject)Get(s, "cardBase"));
                Under(s, "mCardList", "mCardContents", "noCard");
                Under(s, "mScenarioList", "mContentsScenarioList", "imageCard");
                var button = ((GameObject)Get(s, "mCharacterScenarioButton")).GetComponent<CharacterScenarioButton>();
                button.gameObject.SetActive(false);
                var isNew = Layer(((Button)Get(button, "buttonScenario")).transform, "ImageNew");
                isNew.gameObject.AddComponent<Text>().text = "NEW";
                Set(button, "gameObjectNew", isNew.gameObject);
                Set(button, "listSpriteButton", Enumerable.Range(2, 20).Select(i => Sprite.Create(new Texture2D(1, 1) { name = "scenario_button_" + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList());
            })
            && Hold<TutorialManager>(t =>
            {
                // The layers, the arrow and the starter-card choice lie hidden on the tutorial canvas (CloseAll hides them).
                var canvas = (Transform)Get(t, "mTutorialCanvas");
                foreach (var field in typeof(TutorialManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.DeclaringType == typeof(TutorialManager) && f.FieldType == typeof(GameObject) && f.Name != "mMoviePlayer" && f.Name != "movieUrlDirect").Select(f => (GameObject)f.GetValue(t))
                    .Concat(new[] { ((Transform)Get(t, "mArrow")).gameObject }))
                {
                    field.transform.SetParent(canvas, false);
                    field.SetActive(false);
                }
                ((GameObject)Get(t, "mMoviePlayer")).SetActive(false);
                ((GameObject)Get(t, "movieUrlDirect")).SetActive(false);
                var select = ((GameObject)Get(t, "mTutorialCardSelect")).GetComponent<TutorialSelectDialog>();
                var card = ((GameObject)Get(select, "mTutorialSelectTemplate")).GetComponent<TutorialSelectCard>();
                ((GameObject)Get(select, "mTutorialSelectTemplate")).SetActive(false);
                Stars((GameObject)Get(select, "mImageBaseCard"));
                Set(card, "mTypeIconList", Enumerable.Range(1, 4).Select(i => Sprite.Create(new Texture2D(1, 1) { name = "type_icon_" + i }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList());
                ((Button)Get(t, "mButtonSkip")).onClick.AddListener(t.onClickTutorialSkip);
            })
            // The tree dialog's ticket button holds its label (the tutorial's story node opens with a ticket).
            && Hold<CharaGrowTree>(s => Layer(((Button)Get(((GameObject)Get(s, "mTreeOpenDialog")).GetComponent<TreeOpenDialog>(), "mButtonTicket")).transform, "TextItem").gameObject.AddComponent<Text>())
            && Hold<IXVEBEXManager>(m =>
            {
                // One scenario engine: the starter sits on the engine's object; the chapter loader and customAB use both.
                var starter = m.advEngine.gameObject.AddComponent<Utage.AdvEngineStarter>();
                Object.Destroy(m.advEngineStarter.gameObject);
                m.advEngineStarter = starter;
                Object.Destroy(((Utage.AdvEngine)Get(m.chapterLoader, "engine")).gameObject);
                Set(m.chapterLoader, "engine", m.advEngine);
                Set(m.chapterLoader, "starter", starter);
                m.chapterLoader.serverUrl = ServerUrl.TrimEnd('/') + "/scenario/";
            })
            && Hold<Utage.customAB>(c =>
            {
                Object.Destroy(((Utage.AdvEngineStarter)Get(c, "aes")).gameObject);
                Set(c, "aes", IXVEBEXManager.instance.advEngineStarter);
            });

        // A hidden list entry template (field of the screen) with a Button and the named children.
        static void Entry(Component screen, string field, params string[] children)
        {
            var entry = (GameObject)Get(screen, field);
            entry.SetActive(false);
            if (entry.GetComponent<Button>() == null) entry.AddComponent<Button>();
            foreach (var name in children)
            {
                var child = Layer(entry.transform, name).gameObject;
                if (name.StartsWith("Text")) child.AddComponent<Text>();
                if (name == "ImageNew") child.AddComponent<Text>().text = "NEW";
            }
        }

        // A card image template (ImageBaseCard) with its five rarity stars.
        static void Stars(GameObject card)
        {
            var image = card.GetComponent<ImageBaseCard>();
            Set(image, "mRare", Enumerable.Range(0, 5).Select(i => Layer(card.transform, "rare" + i).GetComponent<Image>()).ToArray());
        }

        // Places the screen's objects in fields under the object in field parent.
        static void Under(Component screen, string parent, params string[] fields)
        {
            foreach (var field in fields)
            {
                var target = Get(screen, field);
                (target is GameObject ? ((GameObject)target).transform : ((Component)target).transform).SetParent(((GameObject)Get(screen, parent)).transform, false);
            }
        }

        static Button Category(GameObject top, string name)
        {
            var button = Layer(top.transform, name).gameObject.AddComponent<Button>();
            Layer(button.transform, "ImageMask");
            Layer(button.transform, "ImageNew").gameObject.AddComponent<Text>().text = "NEW";
            return button;
        }
    }

    /// <summary>
    /// A prefab button's persistent onClick call: on Awake each copy wires its Button to target.method (target is
    /// remapped into the copy), with no argument or the character id of resource id Character.
    /// </summary>
    public class StoryCall : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public int character;

        public static void Wire(Button button, MonoBehaviour target, string method, int character = 0)
        {
            var call = button.gameObject.AddComponent<StoryCall>();
            call.target = target;
            call.method = method;
            call.character = character;
        }

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, character == 0 ? null
                : new object[] { Singleton<MasterData>.instance.GetCharacterByResourceId(character).id }));
        }
    }
}
