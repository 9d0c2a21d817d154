// What the menu screens' prefabs and the title's data-link prefab held beyond the fill rule (and the server URL of
// each environment the title's switch picks, all the server stand-in): the option
// screen's VolumeManger with its three 0..10 sliders, the row templates of the voice, item, how-to and push
// lists (their child objects, hidden templates, toggle groups), the manga dialog (a template with its two
// zoom icons), the debug menu's counters, and the
// data-link panels (hidden ones, the password fields' own texts). Listeners a prefab wired persistently
// are joined again on each copy by MenuCalls.
using System;
using System.Collections.Generic;
using System.Reflection;
using BL;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        /// <summary>
        /// The holds are chained with &amp;&amp;, so if a Hold call returns false, every Hold after
        /// it in this initializer is skipped; the field only records the combined result.
        /// </summary>
        static readonly bool menuHolds = Hold<SubMenuOption>(screen =>
        {
            // The VolumeManger sits on a new child of the option screen and is filled before the
            // loop, because the loop reads its slider fields through Get and casts them to Slider.
            var volume = MenuChild(screen.transform, "VolumeManger").AddComponent<VolumeManger>();
            Engine.Fill(volume.gameObject);
            // Each entry is "field:method": "bgmslider:SetBGMVolume" reads the slider in field
            // bgmslider and routes its changes to SetBGMVolume.
            foreach (var pair in new[] { "bgmslider:SetBGMVolume", "seslider:SetSEVolume", "allvoiceslider:SetAllVoiceVolume" })
            {
                var slider = (Slider)Get(volume, pair.Split(':')[0]);
                // Writing the serialized maximum gives each slider the range 0..10, with Unity's
                // default minimum of 0.
                Set(slider, "m_MaxValue", 10f);
                // The key becomes "volume." plus the whole pair, so each of the three sliders gets
                // its own key, for example "volume.bgmslider:SetBGMVolume".
                MenuCalls.Join(slider.gameObject, "volume." + pair, go =>
                {
                    var method = pair.Split(':')[1];
                    // The new value v is not passed: the method is invoked with no arguments on
                    // the VolumeManger of the slider's parent, so the slider must stay a direct
                    // child of that object.
                    go.GetComponent<Slider>().onValueChanged.AddListener(v => typeof(VolumeManger).GetMethod(method).Invoke(go.transform.parent.GetComponent<VolumeManger>(), null));
                });
            }
        })
        && Hold<SubMenuVoiceOption>(screen =>
        {
            // The voice row is built as a template: a name, an icon and an ON/OFF slider with a
            // handle.
            var row = (GameObject)Get(screen, "mChara");
            MenuChild(row.transform, "TextName").AddComponent<Text>();
            MenuChild(row.transform, "ImageIcon").AddComponent<Image>();
            var slider = MenuChild(row.transform, "Slider").AddComponent<Slider>();
            slider.handleRect = (RectTransform)MenuChild(slider.transform, "Handle").transform;
            slider.handleRect.gameObject.AddComponent<Image>();
            MenuChild(slider.transform, "TextOn").AddComponent<Text>().text = "ON";
            MenuChild(slider.transform, "TextOff").AddComponent<Text>().text = "OFF";
            // The click goes through a Button added to the slider. It hands the slider to
            // onValueChange on the first SubMenuVoiceOption found in the scene, not on the row's
            // own screen.
            slider.gameObject.AddComponent<Button>();
            MenuCalls.Join(slider.gameObject, "voice", go => go.GetComponent<Button>().onClick.AddListener(() =>
                UnityEngine.Object.FindObjectOfType<SubMenuVoiceOption>().onValueChange(go.GetComponent<Slider>())));
            row.SetActive(false);
        })
        && Hold<SubMenuItemList>(screen =>
        {
            // The item row gets its name and info texts, a nested icon image, and a search button
            // whose label is set here.
            var row = (GameObject)Get(screen, "mItem");
            foreach (var name in new[] { "TextName", "TextInfo" }) MenuChild(row.transform, name).AddComponent<Text>();
            MenuChild(MenuChild(row.transform, "ImageIcon").transform, "Image").AddComponent<Image>();
            var searchButton = MenuChild(row.transform, "SearchButton");
            searchButton.AddComponent<Button>();
            MenuChild(searchButton.transform, "Text").AddComponent<Text>().text = "入手場所";
            row.SetActive(false);
            var contents = (GameObject)Get(screen, "mContents");
            // A new ScrollView with a ScrollRect is placed under the screen, and the item contents
            // are moved inside it.
            var view = MenuChild(screen.transform, "ScrollView");
            view.AddComponent<ScrollRect>();
            contents.transform.SetParent(view.transform, false);
            var tab = (Toggle)Get(screen, "mItemTabToggle");
            MenuChild(MenuChild(tab.transform, "Background").transform, "Label").AddComponent<Text>();
            // The ToggleGroup is added to the mItemTab object, so every tab cloned from this
            // hidden template shares one group.
            tab.group = ((Transform)Get(screen, "mItemTab")).gameObject.AddComponent<ToggleGroup>();
            tab.gameObject.SetActive(false);
            // The search window's item row gets a title, an icon and a Button, and then it is
            // hidden along with the window.
            var search = ((GameObject)Get(screen, "mItemSearchWindow")).GetComponent<MissingItemDialog>();
            var stage = (GameObject)Get(search, "mBaseItem");
            MenuChild(stage.transform, "TextTitle").AddComponent<Text>();
            MenuChild(stage.transform, "ImageIcon").AddComponent<Image>();
            stage.AddComponent<Button>();
            stage.SetActive(false);
            search.gameObject.SetActive(false);
        })
        && Hold<SubMenuPlayerDescription>(screen =>
        {
            var row = (GameObject)Get(screen, "parentmenu");
            // Both the parent row and its middle menu call OnClickButton on their own component
            // through PrefabButton. The middle menu is hidden first, then the row.
            MenuButton(row, "ParentMenu.OnClickButton");
            var middle = (GameObject)Get(row.GetComponent<ParentMenu>(), "middlemenu");
            MenuButton(middle, "MiddleMenu.OnClickButton");
            middle.SetActive(false);
            row.SetActive(false);
        })
        && Hold<SubMenuPushNotification>(screen =>
        {
            // The screen's toggle is switched off and replaced by a fresh filled template that the
            // screen field then points to.
            var old = (TogglePushNotification)Get(screen, "mTogglePushNotification");
            old.gameObject.SetActive(false);
            var row = Engine.Template("TogglePushNotification", typeof(TogglePushNotification)).GetComponent<TogglePushNotification>();
            Engine.Fill(row.gameObject);
            var group = row.gameObject.AddComponent<ToggleGroup>();
            // ToggleYes and ToggleNo share one group, so at most one of them is on.
            foreach (var name in new[] { "ToggleYes", "ToggleNo" }) ((Toggle)Get(row, name)).group = group;
            Set(screen, "mTogglePushNotification", row);
        })
        && Hold<SubMenuCartoon>(screen =>
        {
            var dialog = Engine.Template("cartoonDialog", typeof(CartoonDialog)).GetComponent<CartoonDialog>();
            Engine.Fill(dialog.gameObject);
            // The dialog gets exactly two zoom icons, named from "cartoon_scale".
            Set(dialog, "scaleIcons", Sprites("cartoon_scale", 2).ToArray());
            Set(screen, "cartoonDialog", dialog.gameObject);
        })
        && Hold<SerialCodeInput>(screen =>
        {
            var dialog = ((GameObject)Get(screen, "DialogTemplate")).GetComponent<ResultDialog>();
            // These seven result sections start hidden. The overflow bonus row is moved into a new
            // OverCount child.
            foreach (var name in new[] { "mMutationRelease", "mRankUp", "mTrophy", "mEventPoint", "mBonus", "mRelease", "mMission" })
                ((GameObject)Get(dialog, name)).SetActive(false);
            ((Transform)Get(dialog, "mBonusItemBaseOverCount")).SetParent(MenuChild(dialog.transform, "OverCount").transform, false);
        })
        && Hold<ScreenManager>(sm =>
        {
            // The debug menu's five counters read "0" before the menu is hidden.
            foreach (var name in new[] { "textStone", "textStamina", "textBP", "textGold", "textChipPoint" }) ((Text)Get(sm.debugMenu, name)).text = "0";
            sm.debugMenu.gameObject.SetActive(false);
        })
        && Hold<APIManager>(api => MenuEnvironments(api))
        && Hold<AssetBundleManger>(abm => MenuEnvironments(abm))
        && Hold<Title>(title =>
        {
            var collabo = Engine.Template("Collaboration", typeof(Collaboration)).GetComponent<Collaboration>();
            Engine.Fill(collabo.gameObject);
            // Each entry is "parent: children". In "mCollaboDMM: mCollaboDMMInput
            // mCollaboDMMOutput", the part after ':' starts with a space; RemoveEmptyEntries drops
            // the empty name that space would leave, so only the two real names are reparented.
            foreach (var panel in new[]
            {
                "mTop: mCollaboDMM mCollaboStore mNoDataText mcollaboExistDataText",
                "mCollaboDMM: mCollaboDMMInput mCollaboDMMOutput", "mCollaboStore: mCollaboStoreOutput mCollaboStoreInput",
                "mPassCreate: mPC_LinkId mPC_OKButton mPC_InputField mViewAsteriskPassCreate",
                "mPassOutput: mIssuePass mIssueId mExpiration mLimitTime",
                "mPassInput: mViewAsterisk mInputOKButton mInputField_ID mInputField_Pass mDMMText mStoreText",
                "mCollabocheck: mUnuseDataGroup mNoDataGroupText mUseData mUsePlatform mUseBuyChash mUseUC1 mUseUC2 mUseUC3 mUseUC4 mUseBattleArea mUseBattleStage mCautionBox mUseOkButton mDMMCautionText mStoreCautionText mCheckOKButton",
                "mUnuseDataGroup: mUnuseData mUnusePlatform mUnuseBuyChash mUnuseUC1 mUnuseUC2 mUnuseUC3 mUnuseUC4 mUnuseBattleArea mUnuseBattleStage",
            })
            {
                var parent = ((GameObject)Get(collabo, panel.Split(':')[0])).transform;
                foreach (var name in panel.Split(':')[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A listed member may be a GameObject or a component, so its transform is
                    // taken either way.
                    var member = Get(collabo, name);
                    (member is GameObject ? ((GameObject)member).transform : ((Component)member).transform).SetParent(parent, false);
                }
            }
            foreach (var name in new[] { "mPassCreate", "mPassInput", "mPassOutput", "mCollabocheck", "mNoDataText", "mcollaboExistDataText", "mNoDataGroupText" })
                ((GameObject)Get(collabo, name)).SetActive(false);
            // Each pair points the first field at the Text component inside the input field named
            // second; for example, mInputId gets mInputField_ID's text.
            foreach (var pair in new[] { "mPC_InputPass:mPC_InputField", "mInputId:mInputField_ID", "mInputPass:mInputField_Pass" })
                Set(collabo, pair.Split(':')[0], ((InputField)Get(collabo, pair.Split(':')[1])).textComponent);
            ((Button)Get(collabo, "mUseOkButton")).interactable = false;
            // The title's own panel is switched off, and mCollaboration then refers to the new
            // filled copy.
            var old = (GameObject)Get(title, "mCollaboration");
            old.SetActive(false);
            Set(title, "mCollaboration", collabo.gameObject);
        });

        /// <summary>The scene's server URL of each environment the title's switch picks: here each is the server stand-in.</summary>
        static void MenuEnvironments(Component manager)
        {
            // All four environment fields take MasterURL's value, so any environment picked
            // resolves to the same URL.
            foreach (var name in new[] { "PlannerURL", "ClientURL", "DevelopURL", "StagingURL" }) Set(manager, name, Get(manager, "MasterURL"));
        }

        static GameObject MenuChild(Transform parent, string name)
        {
            // SetParent with worldPositionStays false keeps the new child's local position,
            // rotation and scale at their defaults under its parent.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        static void MenuButton(GameObject row, string call)
        {
            if (row.GetComponent<Button>() == null) row.AddComponent<Button>();
            // An existing PrefabButton is reused, so a second call on the same row appends another
            // "Type.Method" instead of adding a second component.
            var wired = row.GetComponent<PrefabButton>() ?? row.AddComponent<PrefabButton>();
            wired.Calls.Add(call);
        }
    }

    /// <summary>
    /// A listener a prefab wired persistently (a slider's or button's call into the screen): each copy of the object
    /// joins it again when it wakes, by the key the template holds.
    /// </summary>
    public class MenuCalls : MonoBehaviour
    {
        /// <summary>
        /// The dictionary is static and shared by every copy; joining the same key again replaces
        /// its action for all copies.
        /// </summary>
        static readonly Dictionary<string, Action<GameObject>> joins = new Dictionary<string, Action<GameObject>>();
        /// <summary>
        /// The key list is public, so each instantiated copy carries the template's keys with it,
        /// while the actions stay in the static dictionary.
        /// </summary>
        public List<string> Keys = new List<string>();

        public static void Join(GameObject template, string key, Action<GameObject> join)
        {
            joins[key] = join;
            (template.GetComponent<MenuCalls>() ?? template.AddComponent<MenuCalls>()).Keys.Add(key);
        }

        void Awake()
        {
            // Every key must already have been joined when a copy wakes; a key with no entry
            // throws KeyNotFoundException.
            foreach (var key in Keys) joins[key](gameObject);
        }
    }
}
