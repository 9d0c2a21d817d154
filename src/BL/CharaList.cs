/*
 * Builds the member-list screen. On start it hides the detail panel, sets up music and a side menu
 * whose back action goes Home, and waits for the list of viewable characters. It then fills a
 * hard-coded phone book of character rows under kana headers. Every row gets SetTest as its
 * selection callback. SetTest stores the chosen id in UserData, highlights the matching row
 * through InitColor and fills CharacterListDetail. After the list is built, the id stored from an
 * earlier visit is selected again and its asset resources are loaded, and the onClick handlers
 * jump the scroll view to fixed positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BL;
using BL.MD;
using DG.Tweening;

namespace BL
{
    public class CharaList : ScreenBase
    {
        /// <summary>
        /// Parent for the single player row, kept apart from mPhoneBookContents so InitColor, which
        /// only walks mPhoneBookContents, never recolours it.
        /// </summary>
        [SerializeField] private Transform mPalyerContents;
        [SerializeField] private GameObject mPhoneBookCharacter;
        [SerializeField] private GameObject mPhoneBookSeparate;
        [SerializeField] private Transform mPhoneBookContents;
        [SerializeField] private ScrollRect mPhoneBookScrollRect;
        /// <summary>
        /// Detail panel for the selected character; SetTest activates it and fills it.
        /// </summary>
        [SerializeField] CharacterListDetail characterListDetail;

        protected override IEnumerator ScreenStart()
        {
            // Kept hidden until SetTest fills it, so no stale profile shows while the API call and
            // list building run.
            characterListDetail.gameObject.SetActive(false);
            SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"),new BgmDefine(0,56.47f,11.294f),true);
            string screenName = "メンバー一覧";

            // The callback given to the side menu replaces the whole screen with Home rather than
            // stepping back.
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, screenName, () => { SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home); }, true);

            // Must finish before ViewPhoneBook, because each row checks
            // UserData.IsCharacterRelease to decide whether it shows a name and gets a click
            // handler.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetReleaseCharacter(); //閲覧可能キャラリストを取得

            ViewPhoneBook();
            // Runs after ViewPhoneBook because InitColor needs the rows to exist; this restores
            // the previous selection.
            SetTest(Singleton<UserData>.instance.memberListSelectId);
            // Loads the resource list, then downloads resources, for the restored selection, in
            // the same order a row click uses before it calls SetTest.
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.InroductionResourceList(Singleton<UserData>.instance.memberListSelectId));
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
        }

        /// <summary>
        /// Selection callback for every row; the argument is a character id (ch.id), not a resource
        /// id. It stores the id first so the selection survives leaving the screen, then recolours
        /// rows, shows the panel and fills it from master data.
        /// </summary>
        public void SetTest(int i)
        {
            Singleton<UserData>.instance.memberListSelectId = i;
            InitColor(i);
            characterListDetail.gameObject.SetActive(true);

            characterListDetail.SetInformation(Singleton<MasterData>.instance.GetCharacterById(i));
        }

        void ViewPhoneBook()
        {
            GameObject go = null;

            // The player character is always looked up by this fixed resource id and placed under
            // mPalyerContents instead of the phone book.
            var ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13000001);//必ず13000001
            go = Utility.Instantiate(mPhoneBookCharacter, mPalyerContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);
            // Fixed lavender tint; it is never reset, because InitColor only visits
            // mPhoneBookContents.
            go.transform.Find("Button").GetComponent<Image>().color = new Color(0.9f, 0.87f, 1f);

            // あ
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            // Each separator only carries its kana label. The rows after it are listed by hand in
            // this order rather than sorted from data, so a new character needs its own block
            // under the right header.
            go.transform.Find("Text").GetComponent<Text>().text = "あ";

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101001);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101004);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // か
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "か";

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101017);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101009);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101006);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101012);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101013);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101011);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101016);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101007);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // さ
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "さ";

            // Rows are located by the resource ids written here, while the string passed to
            // Instantiate and later matched by InitColor is the character id.
            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101010);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101002);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // た
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "た";

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101019);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // な
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "な";

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101020);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // は
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "は";

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101014);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101018);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101008);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101015);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101005);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);

            // ま
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            // The ま, や and ら headers get no rows, so these separators stand next to each other
            // before わ.
            go.transform.Find("Text").GetComponent<Text>().text = "ま";

            // や
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "や";

            // ら
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "ら";


            // わ
            go = Utility.Instantiate(mPhoneBookSeparate, mPhoneBookContents, true);
            go.transform.Find("Text").GetComponent<Text>().text = "わ";

            // Last row, under the わ header.
            ch = Singleton<MasterData>.instance.GetCharacterByResourceId(13101003);
            go = Utility.Instantiate(mPhoneBookCharacter, mPhoneBookContents, true, ch.id.ToString());
            go.transform.GetComponent<CharacterPhoneBook>().SetInformation(ch, SetTest);
        }

        /// <summary>
        /// In Unity's ScrollRect, 1 is the top of the scroll range and 0 the bottom. These hand-set
        /// values depend on the row and header layout built in ViewPhoneBook and must be retuned
        /// when rows are added or removed. Each handler plays the enter sound first.
        /// </summary>
        public void onClick1() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 1.0f; }
        public void onClick2() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0.867f; }
        public void onClick3() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0.402f; }
        public void onClick4() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0.269f; }
        public void onClick5() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0.191f; }
        public void onClick6() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0.113f; }
        /// <summary>
        /// onClick7 to onClick10 all scroll to 0, the bottom of the list.
        /// </summary>
        public void onClick7() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0f; }
        public void onClick8() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0f; }
        public void onClick9() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0f; }
        public void onClick10() { SoundManager.instance.playSe(SE.ENTER); mPhoneBookScrollRect.verticalNormalizedPosition = 0f; }

        /// <summary>
        /// Walks every child of mPhoneBookContents. It skips children whose names don't parse as an
        /// integer, tints the row named exactly like id green and sets every other row to white.
        /// For example, with id 5 the row named "5" turns green. Any exception is logged and then
        /// rethrown, so a failure still reaches the caller.
        /// </summary>
        void InitColor(int id)
        {
            try
            {
                foreach (Transform item in mPhoneBookContents)
                {

                    int parsed = 0;
                    // Separators are skipped here through the parse check, so only character rows
                    // are recoloured.
                    if (!(int.TryParse(item.name, out parsed)))
                    {
                        continue;
                    }

                    // Compares the strings, not the parsed value, so a row named "05" would count
                    // as not selected for id 5.
                    if(item.name ==id.ToString())
                    {
                        // A numbered child without a "Button" child makes Find return null, and
                        // the following GetComponent call then throws into the catch.
                        item.Find("Button").GetComponent<Image>().color = new Color(0.78f,1f,0.87f);
                    }
                    else
                    {
                        item.Find("Button").GetComponent<Image>().color = Color.white;
                    }


                }
            }
            catch (System.Exception e)
            {
                Debug.Log("Error:" + e);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }

        }

    }
}
