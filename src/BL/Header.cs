/*
 * Keeps the top header bar up to date: level, AP with its timer, gold, medals, stones and the
 * experience gauge. Start, and SetActive(true), run two coroutines. One calls refreshHeader every
 * 0.1 seconds. The other cycles the highlight objects on the gauges and the ruby. refreshHeader
 * computes the experience percentage and the AP ratio, then StaminaOverGage overrides the AP text
 * and fills a second slider when stamina is above its maximum. OnAP opens either the heal dialog
 * or the full-tank warning.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace BL
{

    public class Header : SingletonMonoBehaviour<Header>
    {
        [SerializeField]
        Text levelNumber;
        [SerializeField]
        Image apImage;
        [SerializeField]
        Text apNumber;
        [SerializeField]
        Text apMax;
        [SerializeField]
        Text apTime;
        [SerializeField]
        Text bpNumber;
        [SerializeField]
        Text bpMax;
        [SerializeField]
        Text bpTime;
        [SerializeField]
        Text goldNumber;
        [SerializeField]
        Text rmNumber;
        [SerializeField]
        Text exchangeNumber;
        [SerializeField]
        Text stoneNumber;
        //経験値数字
        [SerializeField]
        Text expNumber;

        [SerializeField]
        Text NowexpNumber;
        //レベルアップまで
        [SerializeField]
        Text NextNumber;

        //経験値ゲージ;
        [SerializeField]
        private Image expBarImage;
        //APゲージ;
        [SerializeField]
        Sprite apBarImage;
        [SerializeField]
        Sprite apBarR18Image;
        //BPゲージ;
        [SerializeField]
        private Image bpBarImage;

        //経験値ゲージ
        [SerializeField]
        Slider expSlider;
        //APゲージ
        [SerializeField]
        Slider apSlider;
        [SerializeField]
        Image apFill;
        //APオーバーゲージ
        [SerializeField]
        Slider apoverSlider;
        //BPゲージ
        [SerializeField]
        Slider bpSlider;


        [SerializeField]
        HorizontalLayoutGroup horizontalLayoutGroup;
        [SerializeField]
        Button ApButton;
        [SerializeField]
        GameObject mSettingButton;

        Color exceedcolor = new Color(0.3529412f, 0.7137255f, 0.654902f);
        //R18のとき
        Color apR18 = new Color(255, 0, 0, 255);
        Color apNomal = new Color(255, 255, 255, 255);
        [SerializeField]
        GameObject expgage;
        [SerializeField]
        GameObject apgage;
        [SerializeField]
        GameObject ruby;
        // Use this for initialization
        void Start()
        {

            StartCoroutine(SetShinyReflect());
            StartCoroutine(coStamina());
        }

        //公開メソッド
        //-アクティブにする
        public void SetActive(bool active)
        {
            // All three highlight objects are hidden and both coroutines stopped on every call.
            // They are restarted only when activating, so repeated calls never stack extra loops.
            gameObject.SetActive(active);
            expgage.SetActive(false);
            apgage.SetActive(false);
            ruby.SetActive(false);

            StopAllCoroutines();
            if (active)
            {
                StartCoroutine(SetShinyReflect());
                StartCoroutine(coStamina());
            }
        }

        //-画面情報を更新する
        public void refreshHeader()
        {
            UserData ud = UserData.instance;
            MasterData md = MasterData.instance;

            levelNumber.text = ud.level.ToString();
            //Textの<color=#0000ff>Chris</color>is growing! in Unity UIでタグが使えた。
            apNumber.text = string.Format("<color=#EEEEA8>{0}</color>/{1}", ud.GetHeardrStamina(), ud.maxStamina);
            apTime.text = ud.getStaminaTimeString2();
            //最大APまで回復したら時間とマークを消す。
            apImage.gameObject.SetActive(UserData.instance.maxStamina <= ud.GetHeardrStamina() ? false : true);

            //gold変更
            goldNumber.text = ud.UpperLimit_Money(ud.gold, ColorType.YELLOW);

            exchangeNumber.text = ud.UpperLimit_Medal(ud.chip, ColorType.YELLOW);
            stoneNumber.text = ud.UpperLimit_Ruby(ud.stone, ColorType.YELLOW);
            // requireExp is the experience needed within the current level and offsetExp is the
            // experience earned since that level began. E.g. a level starting at 100 with 50
            // needed and 130 total exp gives 30/50.
            int requireExp = MasterData.instance.GetRequirePlayerExpByLevel(ud.level);
            int offsetExp = ud.exp - md.GetPlayerExpByLevel(ud.level);

            //カンストしたらそのレベルでのゲージを満タンに。
            if (MasterData.instance.GetConfigByTypeInt(MD.Config.TYPE.MAX_RANK) <= ud.level && requireExp == 0)
            {
                requireExp = MasterData.instance.GetRequirePlayerExpByLevel(ud.level - 1);
                offsetExp = requireExp;
            }

            // The percentage is truncated to an integer (30/50 gives 60, 1/3 gives 33), and the
            // slider reuses it, so the gauge moves in 1% steps.
            int progressExp = (int)((float)offsetExp / (float)requireExp * 100);
            NowexpNumber.text = string.Format("<color=#EEEEA8>{0}</color>/{1}", offsetExp, requireExp);
            expNumber.text = progressExp.ToString() + "%";
            expSlider.value = progressExp / 100.0f;

            // Picks the R18 or normal fill sprite for the AP gauge, depending on the APIManager
            // flag.
            apFill.sprite = SingletonMonoBehaviour<APIManager>.instance.isR18 ? apBarR18Image : apBarImage;
            apSlider.value = (float)ud.GetHeardrStamina() / (float)ud.maxStamina;
            StaminaOverGage();

            //APが最大値ならAPボタンを無効化する.
            ApButton.interactable = ud.GetHeardrStamina() >= ud.maxStamina ? false : true;
        }

        /// <summary>
        /// Called after refreshHeader sets the AP text. At or below the maximum it only resets text
        /// and slider when the over slider is nonzero; otherwise the earlier text stays. Above the
        /// maximum the over slider shows the excess over the maximum, capped at 1: stamina 150 of
        /// 100 gives 0.5, and 250 gives 1.
        /// </summary>
        void StaminaOverGage()
        {
            //スタミナが上限以下か
            if(Singleton<UserData>.instance.stamina <= Singleton<UserData>.instance.maxStamina)
            {
                if (apoverSlider.value != 0)
                {
                    apNumber.color = Color.white;
                    apoverSlider.value = 0;
                    apNumber.text = string.Format("<color=#FFFFFF>{0}</color>/{1}", Singleton<UserData>.instance.stamina, Singleton<UserData>.instance.maxStamina);
                }
                return;
            }
            //色変化
            apNumber.text = string.Format("<color=#5AB6A7>{0}</color>/{1}", Singleton<UserData>.instance.stamina, Singleton<UserData>.instance.maxStamina);
            //オーバーゲージ割合設定
            float overStamina = Singleton<UserData>.instance.stamina - Singleton<UserData>.instance.maxStamina;
            float percent = overStamina / Singleton<UserData>.instance.maxStamina;
            apoverSlider.value = percent >= 1 ? 1 : percent;
        }

        IEnumerator coStamina()
        {
            // Uses scaled time, so a time scale of 0 pauses the refresh. The loop ends only
            // through StopAllCoroutines or deactivation.
            while (true)
            {
                UserData ud = UserData.instance;
                apTime.text = ud.getStaminaTimeString2();

                refreshHeader();

                yield return new WaitForSeconds(0.1f);
            }
        }

        //ストーンショップへ.
        public void OnBuyStone()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
            SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.ShopBuyStone);
        }

        //APをタップがおされた.
        public void OnAP()
        {
            UserData ud = UserData.instance;
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
            Debug.Log("AP回復ボタン");

            // Below the maximum it opens the heal dialog with 0 as the argument; otherwise it
            // shows the full-tank warning. This check runs even though refreshHeader already
            // disables the button at the maximum.
            if(ud.GetHeardrStamina() < ud.maxStamina)
            {
                //AP回復.
                IXVEBEXManager.instance.CreateApHealDialog(0);
            }
            else
            {
                //満タン時警告ダイアログ
                IXVEBEXManager.instance.CreateApFullTankDialog();
            }

            
        }

        public void OnSetting()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
            ScreenManager.instance.Next(ScreenName.SubMenu, null);
        }

        //設定ボタンの表示設定
        public void ViewSettingButton(bool isView)
        {
            mSettingButton.SetActive(isView);
        }

        //ルビー入手画面を促すための光る演出
        IEnumerator SetShinyReflect()
        {
            // Uses real time, so it ignores the time scale. After an initial 5 seconds, the
            // experience and AP highlights show for 5 seconds; then the ruby highlight shows for
            // 0.1 seconds plus the next 5-second wait, and the cycle repeats.
            expgage.SetActive(false);
            apgage.SetActive(false);
            ruby.SetActive(false);

            while (true)
            {
                yield return new WaitForSecondsRealtime(5);
                expgage.SetActive(true);
                apgage.SetActive(true);
                ruby.SetActive(false);

                yield return new WaitForSecondsRealtime(5);
                expgage.SetActive(false);
                apgage.SetActive(false);
                ruby.SetActive(true);
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }
    }
}
