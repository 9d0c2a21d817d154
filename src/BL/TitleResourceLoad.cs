/*
 * Runs the title loading screen. It starts the BGM, spawns the character voice cards and shows
 * download progress, then awaits the asset bundle hash-list and data-list steps in order. When
 * those finish it stops voices, unloads the loading voices, destroys the BannerChara instance,
 * clears the card list and resets to the tutorial screen. While loading runs, Update plays the
 * voice of the card at the carousel's current page on each tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace BL
{
    public class TitleResourceLoad : ScreenBase
    {

        [SerializeField]
        Text mTextLoading;
        [SerializeField]
        Text mTextProgress;
        [SerializeField]
        Slider slidbar;
        [SerializeField]
        private GameObject mBanners;
        [SerializeField]
        private Transform content;

        /// <summary>
        /// Voice cards, indexed directly by LoadingRotation.GetPage, so a card's list position must
        /// match its banner's order.
        /// </summary>
        [SerializeField]
        private List<GameObject> mIntrouduceLists = new List<GameObject>();
        protected override IEnumerator ScreenStart()
        {
            SoundManager.instance.playBgmByAudioClip(
                AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_home")
                , new BgmDefine(0.0f, 56.47f, 11.294f), true
                );
            mTextLoading.text = "Now loading";

            var charaList = (GameObject)Resources.Load("Prefabs/BannerChara");
            Debug.Log(charaList.GetComponent<BannerChara>().BannerCharactersList.Count);
            var character = Utility.Instantiate(charaList, gameObject.transform, true, string.Empty);
            bool firstObject = true;
            foreach (var panel in character.GetComponent<BannerChara>().BannerCharactersList)
            {
                var obj = Utility.Instantiate(panel, content, true, string.Empty);
                // Copies the prefab name, which RotationCard parses as the character id.
                obj.name = panel.name;

                // The first panel is left out and at most CHARACTER_COUNT_MAX are kept, so list
                // index 0 holds the second panel.
                if (!firstObject && mIntrouduceLists.Count < Define.CHARACTER_COUNT_MAX)
                {
                    mIntrouduceLists.Add(obj);
                }
                firstObject = false;
            }

            float check_time;
            check_time = Time.realtimeSinceStartup;
            StartCoroutine(SetTextPercent());

            // These steps are awaited one after another; AssetBundleVersion is read only after the
            // hash-list step completes.
            yield return StartCoroutine(AssetBundleManger.instance.GetHashList());

            string csvname = AssetBundleManger.instance.AssetBundleVersion;


            AssetBundleManger.instance.Test_setcsvname(csvname);
            yield return AssetBundleManger.instance.Test_gyouCnt();
            yield return StartCoroutine(AssetBundleManger.instance.Test_OldDataList());

            // Elapsed real time, in seconds, for the hash-list and data-list steps.
            check_time = Time.realtimeSinceStartup - check_time;
            Debug.Log("check time : " + check_time.ToString("0.00000"));

            mTextLoading.text = "完了";
            SoundManager.instance.stopVoice();

            //ボイスを開放するよ
            AssetBundleManger.instance.LoadingVoiceUnLoad();

            charaList = null;
            Destroy(character);
            mIntrouduceLists.Clear();

            ScreenManager.instance.Reset(ScreenName.TitleTutorial, null);
        }


        private void Update()
        {
            OnPointerUp();
        }
        /// <summary>
        /// タッチした時の、アーム下部キャラクターのボイス　リストの中から再生する
        /// </summary>
        private void OnPointerUp()
        {
            // Taps are ignored while the carousel is moving.
            if (mBanners.GetComponent<LoadingRotation>().CheckSwipe())
            {
                return;
            }
            if (Input.GetMouseButtonUp(0))
            {
                int page = mBanners.GetComponent<LoadingRotation>().GetPage();
                mIntrouduceLists[page].GetComponent<RotationCard>().PlayVoice();
            }
        }

        IEnumerator SetTextPercent()
        {
            // Resets the manager's load count before polling. The loop then runs every frame until
            // this component stops or is destroyed.
            AssetBundleManger.instance.nowLoadCount = 0;
            while (true)
            {
                // Example: a fraction of 0.4567 shows "45.67%", while the slider receives the raw
                // fraction.
                mTextProgress.text = string.Format("{0:f2}%", AssetBundleManger.instance.GetDownLoadPercent() * 100);
                slidbar.value = AssetBundleManger.instance.GetDownLoadPercent();
                yield return null;
            }
        }

        void LoadAssetBundle()
        {
            TextAsset File = Resources.Load("AssetBundleVersion") as TextAsset;
            StringReader Reader = new StringReader(File.text);

            int i;
            i = 0;
            List<string[]> Data_Source = new List<string[]>();
            while (Reader.Peek() > -1)
            {
                string Line = Reader.ReadLine();
                Data_Source.Add(Line.Split(','));
                i++;
            }

            for (int cnt1 = 0; cnt1 < Data_Source.Count; cnt1++)
            {
            }
        }


        /// <summary>
        /// sceneにとばす
        /// </summary>
        public void OnClick()
        {
            ScreenManager.instance.Reset(ScreenName.LoginBonus, null);
        }

        IEnumerator CoTutorialAdventure()
        {
            IXVEBEXManager.instance.advEngine.JumpScenario("Start");
            // Polls once per frame until the scenario reports its end, then moves to the battle
            // screen.
            while (IXVEBEXManager.instance.advEngine.IsEndScenario == false) { yield return 0; }
            ScreenManager.instance.Reset(ScreenName.QuestBattleMain, null);
        }
    }
}
