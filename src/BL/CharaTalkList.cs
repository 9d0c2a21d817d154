/*
 * Shows partner talk lines for the base and selected characters stored in UserData, using two
 * views in one screen: a level list and a talk list. ScreenStart finds the pair's link level and
 * shows it with both characters' stand images. It then builds one TalkListNode per ten levels,
 * each open once the level reaches that node's requirement. Choosing a node switches to the talk
 * list, fills ten dialogue rows for that level and points the side menu's back action at
 * ButtonViewLevelList, which switches back and removes that action again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BL.MD;
using System.Linq;
using UnityEngine.UI;

namespace BL
{
    public class CharaTalkList : ScreenBase
    {
        [SerializeField] GameObject mLevelList;
        [SerializeField] GameObject mTalkList;

        [SerializeField] Text mTextLevel;
        [SerializeField] Image mImageCharacter1;
        [SerializeField] Image mImageCharacter2;

        [SerializeField] Text mTextSelectName;

        [SerializeField] GameObject mContents;
        [SerializeField] GameObject mBattleTalkListNode;
        [SerializeField] Transform mContentsBattleTalkListNode;
        [SerializeField] ScrollRect mScrollRectTalkList;

        [SerializeField] Text mTextSelectLevel;
        [SerializeField] GameObject mTalkListNode;
        [SerializeField] Transform mTalkListNodeContent;

        /// <summary>
        /// Current link level of the pair, set in ScreenStart and compared with each node's
        /// required level.
        /// </summary>
        int level = 1;
        /// <summary>
        /// Selected character's full name, kept so the header can be restored after the talk list
        /// puts a title in front of it.
        /// </summary>
        string characterName = string.Empty;

        protected override IEnumerator ScreenStart()
        {
            var menuTitle = "リンクLv";
            SideMenu.SideMenuType menuType = SideMenu.SideMenuType.CHARACTER;
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(menuType, menuTitle, () =>
            {
                SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
            });
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(menuType, string.Empty, null, false);

            mLevelList.SetActive(true);
            mTalkList.SetActive(false); 

            // Pairs may be stored in either order; && binds tighter than ||, so the test reads
            // (id1 is base and id2 is selected) or (id2 is base and id1 is selected).
            level = Singleton<UserData>.instance.userPatners.FirstOrDefault(elem => 
                elem.characterId1 == Singleton<UserData>.instance.partnerBaseCharacterId && elem.characterId2 == Singleton<UserData>.instance.partnerSelectCharacterId ||
                elem.characterId2 == Singleton<UserData>.instance.partnerBaseCharacterId && elem.characterId1 == Singleton<UserData>.instance.partnerSelectCharacterId
            ).lv;

            // Rich text that colours the current level: level 25 with a maximum of 50 gives
            // <color=#f80784>25</color>/50.
            mTextLevel.text = string.Format("<color=#f80784>{0}</color>/{1}", level, Define.MAX_PARTNER_LEVEL);

            var chara1 = Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.partnerBaseCharacterId);
            var chara2 = Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.partnerSelectCharacterId);
            mImageCharacter1.sprite = Utility.AssetBundle.GetSpriteStand(chara1.resourceId);
            mImageCharacter2.sprite = Utility.AssetBundle.GetSpriteStand(chara2.resourceId);

            characterName = Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.partnerSelectCharacterId).GetFullName();
            mTextSelectName.text = characterName;

            // Node i requires level 10*i+1, capped at the maximum; with a maximum of 50 the five
            // nodes require 11, 21, 31, 41 and 50.
            int requireLevel = 11;
            // Integer division sets the node count, so a maximum of 55 still gives five nodes.
            for (int i = 1; i <= Define.MAX_PARTNER_LEVEL / 10; i++) {
                var item = Utility.Instantiate(mTalkListNode, mTalkListNodeContent, true, string.Empty);
                if (Define.MAX_PARTNER_LEVEL < requireLevel) {
                    requireLevel = Define.MAX_PARTNER_LEVEL;
                }
                item.GetComponent<TalkListNode>().Set(i, requireLevel, level >= requireLevel, onClickLevel);
                requireLevel += 10;
            }
            yield break;
        }

        /// <summary>
        /// The node number becomes the talk level used for lookups: node 2, which opens at level
        /// 21, shows the level 20 lines.
        /// </summary>
        public void onClickLevel(int number, string title)
        {
            ViewLevel(number * 10, title);
        }

        /// <summary>
        /// Switches to the talk list view and installs the side menu back action that returns to
        /// the level list; ButtonViewLevelList clears it again.
        /// </summary>
        void ViewLevel(int _level, string title)
        {
            SoundManager.instance.playSe(SE.ENTER);
            mLevelList.SetActive(false);
            mTalkList.SetActive(true);

            ViewTalkList(_level, title);

            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetBackAction(() =>
            {
                ButtonViewLevelList();
            });
        }

        void ViewTalkList(int _level, string title)
        {

            // The header puts the chosen node's formatted title before the character name.
            mTextSelectName.text = title + " " + characterName;

            // Rows from a previous opening are removed, since every call adds ten new ones.
            mContentsBattleTalkListNode.DestroyChildren();

            int baseCharaId = Singleton<UserData>.instance.partnerBaseCharacterId;
            int partnerCharaId = Singleton<UserData>.instance.partnerSelectCharacterId;

            List<string> talkList = new List<string>();

            // Rows come in pairs per talk type: odd rows have the base character give the type 1
            // line and the partner the type 2 reply, and even rows reverse the speakers. Each row
            // passes baseCharaId last so BattleTalkListNode puts the base character in the first
            // slot. Indexing [0] and [1] needs both lookups to have returned a line.
            talkList = GetBattleTalkList(_level,baseCharaId, partnerCharaId, BL.MD.BattleTalk.TalkType.ATK_1, BL.MD.BattleTalk.TalkType.ATK_2);
            GameObject obj = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj.GetComponent<BattleTalkListNode>().SetUp("戦闘1", talkList[0], talkList[1],baseCharaId, partnerCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, partnerCharaId, baseCharaId, BL.MD.BattleTalk.TalkType.ATK_1, BL.MD.BattleTalk.TalkType.ATK_2);
            GameObject obj2 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj2.GetComponent<BattleTalkListNode>().SetUp("戦闘2", talkList[0], talkList[1],partnerCharaId, baseCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, baseCharaId, partnerCharaId, BL.MD.BattleTalk.TalkType.DAMAGE_1, BL.MD.BattleTalk.TalkType.DAMAGE_2);
            GameObject obj3 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj3.GetComponent<BattleTalkListNode>().SetUp("戦闘3", talkList[0], talkList[1],baseCharaId, partnerCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, partnerCharaId, baseCharaId, BL.MD.BattleTalk.TalkType.DAMAGE_1, BL.MD.BattleTalk.TalkType.DAMAGE_2);
            GameObject obj4 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj4.GetComponent<BattleTalkListNode>().SetUp("戦闘4", talkList[0], talkList[1], partnerCharaId, baseCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, baseCharaId, partnerCharaId, BL.MD.BattleTalk.TalkType.IN_OUT_1, BL.MD.BattleTalk.TalkType.IN_OUT_2);
            GameObject obj5 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj5.GetComponent<BattleTalkListNode>().SetUp("戦闘5", talkList[0], talkList[1], baseCharaId, partnerCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, partnerCharaId, baseCharaId, BL.MD.BattleTalk.TalkType.IN_OUT_1, BL.MD.BattleTalk.TalkType.IN_OUT_2);
            GameObject obj6 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj6.GetComponent<BattleTalkListNode>().SetUp("戦闘6", talkList[0], talkList[1], partnerCharaId, baseCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, baseCharaId, partnerCharaId, BL.MD.BattleTalk.TalkType.IN_X_1, BL.MD.BattleTalk.TalkType.IN_X_2);
            GameObject obj7 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj7.GetComponent<BattleTalkListNode>().SetUp("戦闘7", talkList[0], talkList[1], baseCharaId, partnerCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, partnerCharaId, baseCharaId, BL.MD.BattleTalk.TalkType.IN_X_1, BL.MD.BattleTalk.TalkType.IN_X_2);
            GameObject obj8 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj8.GetComponent<BattleTalkListNode>().SetUp("戦闘8", talkList[0], talkList[1], partnerCharaId, baseCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, baseCharaId, partnerCharaId, BL.MD.BattleTalk.TalkType.OUT_X_1, BL.MD.BattleTalk.TalkType.OUT_X_2);
            GameObject obj9 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj9.GetComponent<BattleTalkListNode>().SetUp("戦闘9", talkList[0], talkList[1], baseCharaId, partnerCharaId, baseCharaId);

            talkList = GetBattleTalkList(_level, partnerCharaId, baseCharaId, BL.MD.BattleTalk.TalkType.OUT_X_1, BL.MD.BattleTalk.TalkType.OUT_X_2);
            GameObject obj10 = Utility.Instantiate(mBattleTalkListNode, mContentsBattleTalkListNode, true, string.Empty);
            obj10.GetComponent<BattleTalkListNode>().SetUp("戦闘10", talkList[0], talkList[1], partnerCharaId, baseCharaId, baseCharaId);

        }

        /// <summary>
        /// The partner argument receives the talk level from ViewTalkList. The first line is looked
        /// up with (_charaId1, _charaId2, type1) and the second with the ids reversed and type2,
        /// each taken from the first entry GetBattleTalk returns.
        /// </summary>
        List<string> GetBattleTalkList(int partner,int _charaId1,int _charaId2,BL.MD.BattleTalk.TalkType type1,BL.MD.BattleTalk.TalkType type2)
        {
            Debug.Log(string.Format("partner:{0} _charaId1:{1} _charaId2:{2}", partner, _charaId1, _charaId2));
            var master = Singleton<MasterData>.instance;
            var list = new List<string>();
            try
            {
                var talknList = master.GetBattleTalk(_charaId1, _charaId2, type1,partner,false);
                list.Add(talknList[0].text);
                talknList = master.GetBattleTalk(_charaId2, _charaId1, type2,partner,false);
                list.Add(talknList[0].text);
            }
            catch
            {
                // Any exception, such as indexing an empty result, is logged here and the list is
                // returned with only the lines added before it, so it may hold one line or none.
                Debug.LogError("ERROR: SetText");
            }

            return list;
        }

        /// <summary>
        /// レベル一覧に戻る
        /// </summary>
        public void ButtonViewLevelList()
        {
            // Restores the name-only header and the level view, removes the side menu back action
            // set by ViewLevel, and scrolls the talk list to the top for its next opening.
            mTextSelectName.text = characterName;

            SoundManager.instance.playSe(SE.CANCEL);
            mLevelList.SetActive(true);
            mTalkList.SetActive(false);
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetBackAction(null);

            mScrollRectTalkList.verticalNormalizedPosition = 1.0f;
        }

        /// <summary>
        /// 戻るボタン処理
        /// </summary>
        public void onClickBack()
        {
            // The visible panel decides the target: from the level list this leaves the screen,
            // while from the talk list it only goes back to the levels.
            if (mLevelList.activeSelf)
            {
                // 前の画面に戻る
                SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
            }
            else
            {
                // レベル一覧に戻る
                ButtonViewLevelList();
            }

        }

    }
}
