// What the prefabs of the home hub held beyond the fill rule:
// - Home: its background layers (mListBg: the schedule background, then the layer the home characters stand on);
//   templates and pop-ups (result dialog, how-to dialog, character, limited-sale button, the UI-off panel) start
//   hidden; the badges start hidden, each marked "!" (the scenario badge holds its count); the sale button holds its time; the raid
//   banner's button calls onRaidButton.
// - The loading indicators start hidden; so does the login bonus's item dialog (a template).
// - SideMenu: each group holds its buttons' labels and its lit marks (SideHome etc., one per entry of the group's enum).
// - GlobalMenu: the drawer (mOpen) starts closed and holds the buttons' labels; the "menu" label stays on the bar.
// - HomeNewslist / HomePresent: each row's button calls the screen with the row (NewsDetailOpen(row), Receive(row));
//   the news detail holds its four type icons; a received card is revealed with the gacha's prefabs.
// - HomeMission: its four tabs (daily, panel, event, login: one group, each calling its ChangeTag*), each list in its page; the
//   node and dialog templates start hidden, a node's received mark reads 受取済.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool homeHolds = Hold<Home>(home =>
        {
            Set(home, "mListBg", Enumerable.Range(0, 2).Select(i => Layer(home.transform, "Bg" + i)).ToList());
            foreach (var name in new[] { "mExpeditionResult", "ExpeditionResultDialog", "mHowtoDialog", "mHomeCharacter", "mButtonLimited", "mViewPanel" })
                HomeObject(home, name).SetActive(false);
            foreach (var name in new[] { "mMissionAlert", "mNewsAlert", "mPresentAlert", "mScenarioAlert" })
            {
                var badge = HomeObject(home, name);
                badge.SetActive(false);
                badge.GetComponent<Text>().text = "!";
            }
            HomeObject(home, "mScenarioCount").transform.SetParent(HomeObject(home, "mScenarioAlert").transform, false);
            HomeObject(home, "mTextLimitedTime").transform.SetParent(HomeObject(home, "mButtonLimited").transform, false);
            PrefabCall.Wire(HomeObject(home, "mRaidButton"), home, "onRaidButton");
        })
        && Hold<Loading>(loading => loading.gameObject.SetActive(false))
        && Hold<LoginBonus>(bonus => HomeObject(bonus, "loginitemdialog").SetActive(false))
        && Hold<GlobalMenu>(menu =>
        {
            var drawer = HomeObject(menu, "mOpen");
            drawer.SetActive(false);
            foreach (var name in new[] { "home", "chara", "grow", "scenario", "shop", "gacha", "other" })
                HomeObject(menu, name).transform.SetParent(drawer.transform, false);
        })
        && Hold<SideMenu>(side =>
        {
            // Each group's lit marks (one per entry of the group's enum) and the labels of its buttons.
            var groups = new[]
            {
                new { Group = "mCharacter", Marks = "SideCharacter", Names = "CHARALIST DECKEDIT CHARAINFO", Labels = "cardlist charasell deckselect charalist" },
                new { Group = "mTraining", Marks = "", Names = "", Labels = "charamix charagrow" },
                new { Group = "mQuest", Marks = "SideQuest", Names = "NORMALBATTLE EVENTBATTLE TIMEBATTLE EXPEDITION", Labels = "battleareaselect eventlist expedition" },
                new { Group = "mScenario", Marks = "SideScenario", Names = "MAIN EVENT MEMBER OTHER", Labels = "scenariomain scenariochara scenarioevent scenarioOther" },
                new { Group = "mHomeMenu", Marks = "SideHome", Names = "NEWS PRESENT MISSION", Labels = "news present mission exchange" },
                new { Group = "mGacha", Marks = "SideGacha", Names = "GACHA ITEM WP POINTEXCHANGE", Labels = "normalgacha moneygacha eventgacha freegacha" },
                new { Group = "mFriend", Marks = "", Names = "", Labels = "allfriend approvalfriend anapprovalfriend searchfriend" },
            };
            foreach (var g in groups)
            {
                var group = HomeObject(side, g.Group).transform;
                foreach (var label in g.Labels.Split(' ')) HomeObject(side, label).transform.SetParent(group, false);
                if (g.Marks == "") continue;
                Set(side, g.Marks, g.Names.Split(' ').Select(name =>
                {
                    var mark = new GameObject(name + "On");
                    mark.transform.SetParent(group, false);
                    mark.SetActive(false);
                    return mark;
                }).ToList());
            }
        })
        && Hold<HomeNewslist>(news =>
        {
            PrefabCall.Wire(HomeObject(news, "mNews"), news, "NewsDetailOpen");
            HomeObject(news, "mNews").SetActive(false);
            var detail = HomeObject(news, "mNewsDetail");
            Set(detail.GetComponent<NewsListDetail>(), "mListImageIcon", new[] { "event", "maintenance", "trouble", "other" }
                .Select(name => { var icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); icon.name = "news_" + name; return icon; }).ToList());
            detail.SetActive(false);
        })
        && Hold<HomePresent>(present =>
        {
            PrefabCall.Wire(HomeObject(present, "mPresent"), present, "Receive");
            foreach (var name in new[] { "mPresent", "mPresentHistory", "mPresentReceiveSingle", "mPresentReceiveAll" })
                HomeObject(present, name).SetActive(false);
            // A received card's reveal and its result panel are the gacha's prefabs.
            foreach (var name in new[] { "mGetCardAnime", "mGachaFolder", "cardresult" }) UnityEngine.Object.DestroyImmediate(HomeObject(present, name));
            Set(present, "mGetCardAnime", CardGetTemplate());
            Set(present, "mGachaFolder", Engine.Template("mGachaFolder", typeof(GachaResultAnimation), typeof(Animator)));
            Set(present, "cardresult", Engine.Template("cardresult", typeof(GachaResult)));
        })
        && Hold<HomeMission>(mission =>
        {
            var group = mission.gameObject.AddComponent<ToggleGroup>();
            Set(mission, "mListTab", new[] { "TabDaily:ChangeTagDaily", "TabPanel:ChangeTagBeginner", "TabEvent:ChangeTagPanel", "TabLogin:ChangeTagLogin" }.Select(pair =>
            {
                var tab = new GameObject(pair.Split(':')[0]);
                tab.transform.SetParent(mission.transform, false);
                var toggle = tab.AddComponent<Toggle>();
                toggle.group = group;
                MenuCalls.Join(tab, "mission." + pair, go => go.GetComponent<Toggle>().onValueChanged.AddListener(on =>
                    typeof(HomeMission).GetMethod(pair.Split(':')[1]).Invoke(go.GetComponentInParent<HomeMission>(), null)));
                return toggle;
            }).ToList());
            foreach (var list in new[] { "Daily", "Panel", "Event", "Login" })
                HomeObject(mission, "mContents" + list).transform.SetParent(HomeObject(mission, "m" + list + "Mission").transform, false);
            foreach (var node in new[] { "mDailyMissionNode", "mPanelMissionNode", "mEventMissionNode" })
            {
                var owner = node == "mDailyMissionNode" ? (Component)HomeObject(mission, node).GetComponent<DailyMissionNode>() : HomeObject(mission, node).GetComponent<PanelMissionNode>();
                var received = HomeObject(owner, "mReceived");
                received.GetComponent<Text>().text = "受取済";
                received.SetActive(false);
            }
            foreach (var name in new[] { "mDailyMissionNode", "mPanelMissionNode", "mEventMissionNode", "mLoginMissionNode", "mMissionConfirm", "mMissionClear", "mMissionAllClear", "mCollision" })
                HomeObject(mission, name).SetActive(false);
        });

        static Transform Layer(Transform parent, string name)
        {
            var layer = new GameObject(name).transform;
            layer.gameObject.AddComponent<Image>();
            layer.SetParent(parent, false);
            return layer;
        }

        /// <summary>The GameObject of a component's serialized field (a GameObject or a component).</summary>
        static GameObject HomeObject(Component owner, string field)
        {
            var value = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
            return value is GameObject ? (GameObject)value : ((Component)value).gameObject;
        }
    }

    /// <summary>
    /// A button's call wired in a prefab (a persistent listener, passing the button's own object when the method takes
    /// one): clicking the object's Button calls target.method([thisObject]). Kept by clones, as the prefab's wiring is.
    /// </summary>
    public class PrefabCall : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;

        public static void Wire(GameObject row, MonoBehaviour target, string method)
        {
            if (row.GetComponent<Button>() == null) row.AddComponent<Button>();
            var call = row.AddComponent<PrefabCall>();
            call.target = target;
            call.method = method;
        }

        void Awake()
        {
            var call = target.GetType().GetMethod(method);
            GetComponent<Button>().onClick.AddListener(() =>
                call.Invoke(target, call.GetParameters().Length == 0 ? new object[0] : new object[] { gameObject }));
        }
    }
}
