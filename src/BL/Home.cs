/*
 * Builds and drives the home screen. ScreenStart runs the startup sequence as one coroutine: it
 * picks the time-of-day background and decides whether home characters need refetching, waits out
 * any running tutorial, and loads home data and asset bundles. It then lays out partner characters
 * and the whiteboard, and shows badges, dialogs and expedition results one at a time. Raid and
 * limited-sale banners each run their own polling coroutine against Utility.ServerTime.Now until
 * their end time passes. The public methods are UI button handlers: each plays a sound effect or a
 * partner voice, then switches to another screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Firebase.Analytics;
using BL.MD;
namespace BL
{

  public class Home : ScreenBase
  {
    /// <summary>
    /// Public switch for the unread-scenario badge; when false, ScreenStart leaves mScenarioAlert
    /// hidden even if unread scenarios exist.
    /// </summary>
    public bool scenarioAleartOn = true;
    [SerializeField] private IXVEBEXButton advTestButton;
    [SerializeField] private GameObject mExpeditionResult;
    [SerializeField] private Transform mBannerBase;
    [SerializeField] private GameObject mBanner;
    [SerializeField] private BannerScrollRotation mBannerScrollRotation;
    [SerializeField] List<Transform> mListBg;
    [SerializeField] private GameObject mHomeCharacter;
    [SerializeField] private GameObject mHomeUI;
    private bool isViewUI = true;
    [SerializeField] private GameObject mMissionAlert;
    [SerializeField] private GameObject mNewsAlert;
    [SerializeField] private GameObject mPresentAlert;
    [SerializeField] private GameObject mScenarioAlert;
    [SerializeField] private GameObject mEventInfo;
    [SerializeField] private Text mScenarioCount;
    [SerializeField] private ExpeditionResultDialog ExpeditionResultDialog;
    private int zoomNumber = 0;
    [SerializeField] private Transform mHomeBGs;
    [SerializeField] private GameObject mShop;
    [SerializeField] private GameObject mZoomOff;
    [SerializeField] private Image mImageTable;
    [SerializeField] private GameObject mMemberButton;
    [SerializeField] private GameObject mTrainingButton;
    [SerializeField] private GameObject mCharaButton;
    [SerializeField] private GameObject mShopButton;
    [SerializeField] private GameObject mRaidButton;
    [SerializeField] private Sprite SpriteRaidNow;
    [SerializeField] private Sprite SpriteRaidEnd;
    [SerializeField] private GameObject mWhiteBoard;
    [SerializeField] private GameObject mViewPanel;
    [SerializeField] private GameObject mHowtoDialog;
    [SerializeField] private GameObject mHowtoImage;
    [SerializeField] private Button mButtonLimited;
    [SerializeField] private Text mTextLimitedTime;

    /// <summary>
    /// Gate between ScreenStart's expedition loop and coSetExpeditionReturn: it is set true before
    /// a result is requested and cleared by the result dialog's close callback, so results appear
    /// one after another.
    /// </summary>
    bool isExpeditionView;
    /// <summary>
    /// Stays DateTime.MinValue until LimitedButtonOpen finds a limited-period item and stores its
    /// limit_time here.
    /// </summary>
    private System.DateTime saleEndTime = System.DateTime.MinValue;

    /// <summary>
    /// The order of the steps matters: later steps read UserData that the earlier API coroutines
    /// fill in, and each yield waits for that request before continuing.
    /// </summary>
    protected override IEnumerator ScreenStart()
    {
      mBanner.SetActive(false);
      mRaidButton.SetActive(false);
      SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0.00f, 56.47f, 11.294f), true);
      // HomeSchedule runs before any API call because its return value decides whether
      // APIGetHomeCharacter is requested below.
      var isHomeCharacterUpdate = HomeSchedule();
      var isTutorial = CheckTutorial();
      // While a tutorial step is active, startup polls once per frame and only continues after
      // TutorialManager reports IsPlaying false.
      if (isTutorial)
      {
        while (SingletonMonoBehaviour<TutorialManager>.instance.IsPlaying) yield return null;
      }      
      yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIHomeStart());
      // Character placements are refetched only when HomeSchedule found a new schedule id or no
      // matching schedule; otherwise the cached userHomeCharacter list is reused.
      if (isHomeCharacterUpdate)
      {
        yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetHomeCharacter());
      }
      yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
      if (!string.IsNullOrEmpty(Singleton<UserData>.instance.userHomeSchedule.whiteboard))
      {
        yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coAssetBundleDownload(Singleton<UserData>.instance.userHomeSchedule.whiteboard, null));
      }
      // バナーガチャをタップ済みにする
      PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, -1);
      // SetExpeditionResult has an empty body: the finished expeditions are returned and their
      // results shown by the loop below (SetExpeditionReturn opens ExpeditionResultDialog).
      if (!isTutorial) SetExpeditionResult();
      // お知らせ有ならフッターアイコンにBADGE表示
      mNewsAlert.SetActive(SingletonMonoBehaviour<APIManager>.instance.ResponseNewsMaxId > PlayerPrefs.GetInt(Define.PLAYERPREFS_NEWS_MAX_ID, 0));

      this.HomeCharacter();
      ViewRaidBanner();
      // The scrolling banner is shown and set up only when tutorialStep equals 99; at any other
      // step mBanner stays hidden from the first line of ScreenStart.
      if (Singleton<UserData>.instance.tutorialStep == 99)
      {
        mBanner.SetActive(true);
        Banner();
      }
      // The login induction dialog appears on start counts that are multiples of
      // Define.LOGIN_INDUCTION, and InductionData.isLoginView keeps it from appearing again once
      // it has been shown.
      if (SingletonMonoBehaviour<IXVEBEXManager>.instance.playerData.StartCount % Define.LOGIN_INDUCTION == 0 && !InductionData.isLoginView && InductionData.IsViewInduction(InductionData.TYPE.LOGIN))
      {
        InductionData.isLoginView = true;
        InductionData.SetDialog(InductionData.TYPE.LOGIN, InductionData.GetURL(), IXVEBEXManager.ModalDialogType.OS);
      }
      // ミッションの達成確認 達成があれば出す
      if (!isTutorial)
      {
        // If any daily, panel or event mission count is positive, the player is sent to the
        // mission screen. The yield break then ends startup, so expedition results, presents, the
        // scenario badge, news popups and the sale button are all skipped this time.
        if (Singleton<UserData>.instance.missionDaily > 0 || Singleton<UserData>.instance.missionPanel > 0 || Singleton<UserData>.instance.missionEvent > 0)
        {
          mMissionAlert.SetActive(true);
          SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN, 0);
          SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("ミッション達成", "条件を達成したミッションがあります。\n「ミッション」で詳細を確認できます。", "OK", () => 
          {
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeMissoin);
          }, IXVEBEXManager.ModalDialogType.BROWSER);
          yield break;
        }
      }

      // Each finished expedition is returned and its result dialog shown before the next is
      // checked; unfinished entries leave isExpeditionView false and pass through without waiting.
      foreach (var exProgress in Singleton<UserData>.instance.userExpeditionProgresses)
      {
        if (exProgress.return_time <= Utility.ServerTime.Now)
        {
          Debug.Log("遠征終了");
          isExpeditionView = true;
          SetExpeditionReturn(exProgress);
        }
        // Waits frame by frame until the result dialog's close callback clears the flag set just
        // above.
        while (isExpeditionView)
        {
          yield return null;
        }
      }
      // Drops the returned expeditions from the local list using the same return_time test as the
      // loop above.
      Singleton<UserData>.instance.userExpeditionProgresses.RemoveAll((elem) => elem.return_time <= Utility.ServerTime.Now);

      yield return SingletonMonoBehaviour<APIManager>.instance.APIPresentListGet();
      // The present badge is shown when at least one present in the freshly fetched list has
      // received set to false.
      if (Singleton<UserData>.instance.userPresents.Where((elem) => !elem.received).Any())
      {
        mPresentAlert.SetActive(true);
      }

      if (scenarioAleartOn && Singleton<UserData>.instance.UnreadScenario())
      {
        mScenarioAlert.SetActive(true);
        // The badge caps at two digits: 42 unread shows "42", while 120 unread shows "99+".
        mScenarioCount.text = Singleton<UserData>.instance.userScenarioUnread.Count < 100 ? Singleton<UserData>.instance.userScenarioUnread.Count.ToString() : "99+";
      }

      mEventInfo.SetActive(Singleton<MasterData>.instance.IsEventsByType());
      // News popups are skipped during the tutorial; ViewHomeNewsPopup also guards itself so it
      // opens at most once per UserData instance.
      if (!isTutorial) { ViewHomeNewsPopup(); }

      // Which list is requested depends on Define.IsStore(); LimitedButtonOpen below reads
      // shopdiamondlist after this request has finished.
      if (!Define.IsStore())
      {
        yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetDiamondList());
      }
      else
      {
        yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetShopList());
      }

      // The sale button is only considered when a Charge with the beginner recommend value exists.
      Charge charge = Singleton<MasterData>.instance.GetChargeByRecommend(Define.PAYMENT_RECOMMEND_BEGINER);
      if (charge != null)
      {
        LimitedButtonOpen(charge);
      }
      yield break;
    }
    /// <summary>
    /// ホームに出すお知らせポップアップの管理 
    /// </summary>
    private void ViewHomeNewsPopup()
    {
      // The flag is set before any popup opens, so returning to Home later does not show the
      // popups again.
      if (Singleton<UserData>.instance.isHomeNewsPopup) { return; }
      Singleton<UserData>.instance.isHomeNewsPopup = true;
      // 非表示にしたリストを取得
      string strPlayerPrefs = PlayerPrefs.GetString(Define.PLAYERPREFS_HOME_NEWS_POPUP_HIDE_ID, string.Empty);
      Debug.Log("strPlayerPrefs:" + strPlayerPrefs);
      // The hidden-id list is stored as comma-joined text; after the first hide it looks like
      // ",12" and splits into "" and "12", so id 12 is then skipped.
      string[] strId = strPlayerPrefs.Split(',');
      foreach (var popup in Singleton<MasterData>.instance.homePopup)
      {
        // masterDataの表示対象リストとPlayerPrefsのデータと同一IDが無ければ表示する
        if (Array.IndexOf(strId, popup.id.ToString()) != -1) { continue; }

        // Every non-hidden popup in homePopup gets its own dialog in the same pass, so several can
        // be stacked at once. The close button does nothing beyond closing.
        ModalDialog modalOk = SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("お知らせ", popup.image, "閉じる", () =>
         {

         },
         "今日は表示しない", () => {
           // The stored list is read again at click time, so ids hidden from other popups in the
           // same pass are kept when this id is appended.
           string strHideId = PlayerPrefs.GetString(Define.PLAYERPREFS_HOME_NEWS_POPUP_HIDE_ID, string.Empty);
           PlayerPrefs.SetString(Define.PLAYERPREFS_HOME_NEWS_POPUP_HIDE_ID, string.Concat(strHideId, ",", popup.id.ToString()));
         },
         type: IXVEBEXManager.ModalDialogType.IMAGE_URL);
        // Tapping the popup image replaces the current screen with the popup's screenName and
        // destroys every child of the dialog layer, closing all stacked popups together.
        modalOk.SetButton(() => 
        {
          SingletonMonoBehaviour<ScreenManager>.instance.Replace(popup.screenName);
          SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.DestroyChildren();
        });
        modalOk.SetWindowHeight(720f);

      }
    }

    /// <summary>
    /// チュートリアル中か確認し、進行に合わせてボタンを非表示にする
    /// </summary>
    /// <returns><c>true</c>, if tutorial is playing, <c>false</c> otherwise.</returns>
    private bool CheckTutorial()
    {
      // Checks run in tutorial order and stop at the first active step: Home1 hides four buttons,
      // ShopTop hides two, Home2 hides one, and the later steps hide none but still count as
      // tutorial.
      if (SingletonMonoBehaviour<TutorialManager>.instance.Home1(0))
      {
        mMemberButton.SetActive(false);
        mTrainingButton.SetActive(false);
        mCharaButton.SetActive(false);
        mShopButton.SetActive(false);
        return true;
      }
      if (SingletonMonoBehaviour<TutorialManager>.instance.ShopTop(0))
      {
        mMemberButton.SetActive(false);
        mTrainingButton.SetActive(false);
        return true;
      }
      if (SingletonMonoBehaviour<TutorialManager>.instance.Home2(0))
      {
        mMemberButton.SetActive(false);
        return true;
      }
      if (SingletonMonoBehaviour<TutorialManager>.instance.MamberTop(0))
      {
        return true;
      }
      if (SingletonMonoBehaviour<TutorialManager>.instance.Home4(0))
      {
        return true;
      }
      if (SingletonMonoBehaviour<TutorialManager>.instance.Home5(0))
      {
        return true;
      }
      return false;
    }


    private void ButtonVoice(SoundManager.VOICETYPE vtype)
    {
      // Picks one home character at random, stops any playing voice and plays that partner's voice
      // of the given type; with no home characters nothing happens.
      if (Singleton<UserData>.instance.userHomeCharacter.Count > 0)
      {
        SoundManager.instance.stopVoice();
        System.Random r = new System.Random();
        int ran = r.Next(0, Singleton<UserData>.instance.userHomeCharacter.Count);
        int cid = Singleton<UserData>.instance.userHomeCharacter[ran].partner_id;
        SoundManager.instance.PlayVoiceByAssetBundle(vtype, cid, 0);
      }
    }

    /// <summary>
    /// ホーム画面の設定
    /// </summary>
    /// <returns>The schedule.</returns>
    private bool HomeSchedule()
    {
      mWhiteBoard.SetActive(false);
      // The first schedule whose daily window contains the current server time wins. Only the time
      // of day is compared, so the date parts of start_time and end_time are ignored.
      foreach (var schedule in Singleton<MasterData>.instance.homeSchedule)
      {
        DateTime start = DateTime.Parse(schedule.start_time);
        DateTime end = DateTime.Parse(schedule.end_time);
        // Both bounds are strict: for 10:00 to 18:00, 12:30 matches but exactly 10:00 or 18:00
        // does not. A window whose end time of day is earlier than its start never matches.
        if (TimeSpan.Compare(Utility.ServerTime.Now.TimeOfDay, start.TimeOfDay) == 1)
        {
          if (TimeSpan.Compare(Utility.ServerTime.Now.TimeOfDay, end.TimeOfDay) == -1)
          {
            // The schedule sets the background sprite, and its type picks the tint for both the
            // table and the whiteboard: type 3 and type 5 have their own colours, and every other
            // type gets white.
            mListBg[0].GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(schedule.bg);
            if (schedule.type == 3)//たつき祭
            {
              mImageTable.color = Utility.GetRgbColor("#ffce77");
              Image board = mWhiteBoard.GetComponent<Image>();
              board.color = Utility.GetRgbColor("#ffce77");

            }
            else if (schedule.type == 5)//端午の節句
            {
              mImageTable.color = Utility.GetRgbColor("#8079d9");
              Image board = mWhiteBoard.GetComponent<Image>();
              board.color = Utility.GetRgbColor("#8079d9");
            }
            else
            {
              mImageTable.color = Utility.GetRgbColor("#FFFFFF");
              Image board = mWhiteBoard.GetComponent<Image>();
              board.color = Utility.GetRgbColor("#FFFFFF");
            }
            // Returns true only when the active schedule id changed, and records the new id, so
            // characters are refetched once per schedule switch.
            if (Singleton<UserData>.instance.homePartnerDisplayId != schedule.id)
            {
              Singleton<UserData>.instance.homePartnerDisplayId = schedule.id;
              return true;
            }
            return false;
          }
        }
      }
      // With no matching schedule, true is returned and characters are refetched on every visit;
      // the background and tints keep their previous values.
      return true;
    }
		/// <summary>
		/// holeのパートナーを床に生成する。
		/// </summary>
		private void HomeCharacter()
    {
      //床に既に生成されているパートナが階層構造の上に配置されているので、最初に破壊する。
      mListBg[1].transform.DestroyChildren();
      List<GameObject> mCharacterObjList = new List<GameObject>();
      // Characters are created in ascending z_index, so a higher z_index becomes a later sibling
      // and draws over lower ones in the UI.
      foreach (UserHomeCharacter userHomeCharacter in Singleton<UserData>.instance.userHomeCharacter.OrderBy(elem => elem.z_index))
      {
        GameObject obj = Utility.Instantiate(mHomeCharacter, mListBg[1]);
        obj.transform.localPosition = new Vector3((float)userHomeCharacter.pos_x, (float)userHomeCharacter.pos_y);
        // The GameObject name carries the partner id; the tap callback below parses it, and
        // AllCharacterAlphaChange compares against it.
        obj.name = userHomeCharacter.partner_id.ToString();
        mCharacterObjList.Add(obj);
        // On tap, a line from GetVoice is downloaded and played only when the matching character
        // data has its voice flag set.
        obj.GetComponent<HomeCharacter>().SetUp(userHomeCharacter, () =>
        {
          int _partnerId = 0;
          if (!int.TryParse(obj.name, out _partnerId)) { return; }
          if (Singleton<UserData>.instance.GetCharacterByCharacterId(userHomeCharacter.partner_id).voice)
          {
            string voice = userHomeCharacter.GetVoice();
            StartCoroutine(coPlayVoice(voice));
          }
        });
      }
      // The whiteboard is loaded in its own coroutine, so characters appear without waiting for
      // its download.
      StartCoroutine(ViewWhiteBoard());
    }

    private IEnumerator ViewWhiteBoard()
    {
      // HomeSchedule deactivated the whiteboard, so it stays hidden when no whiteboard bundle is
      // set or its sprite cannot be loaded.
      if (string.IsNullOrEmpty(Singleton<UserData>.instance.userHomeSchedule.whiteboard))
      {
        Debug.Log("■■■■■■■■■■■■■■■■■■■■■■ ホワイドボード データ空 ■■■■■■■■■■■■■■■■■■■■■■");
        yield break;
      }
      List<string> whiteboards = new List<string>();
      whiteboards.Add(Singleton<UserData>.instance.userHomeSchedule.whiteboard);

      yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coListAssetBundleDownload(whiteboards, null));
      Sprite sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(Singleton<UserData>.instance.userHomeSchedule.whiteboard);
      if(sprite == null)
      {
        Debug.Log("■■■■■■■■■■■■■■■■■■■■■■ ホワイドボード sprite空 ■■■■■■■■■■■■■■■■■■■■■■");
        yield break;
      }

      // SetNativeSize resizes the Image to the sprite's pixel size, so differently sized
      // whiteboard images keep their proportions.
      mWhiteBoard.SetActive(true);
      Image image = mWhiteBoard.GetComponent<Image>();
      image.sprite = sprite;
      //画像に合わせたサイズにする
      image.SetNativeSize();

      yield return null;

    }
    /// <summary>
    /// 会話再生
    /// </summary>
    /// <param name="voice">要求するセリフ</param>
    /// <returns></returns>
    private IEnumerator coPlayVoice(string voice)
    {
      Debug.LogWarning("loadstat " + voice);
      // The voice plays in the download callback, after the bundle is available; any voice already
      // playing is stopped first so lines don't overlap.
      yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coAssetBundleDownload(voice, () =>
        {
          SoundManager.instance.stopVoice();
          SoundManager.instance.playVoiceByAssetBundlep(voice);
          Debug.LogWarning("load end " + voice);
        }));
    }

    private void AllCharacterAlphaChange(float alpha, string name = "")
    {
      // Sets the alpha of every character under the floor except the one whose name equals the
      // given partner id, keeping each image's RGB.
      var length = mListBg[1].transform.childCount;
      for (var i = length - 1; i >= 0; i--)
      {
        if (mListBg[1].transform.GetChild(i).name != name)
        {
          var image = mListBg[1].transform.GetChild(i).GetComponent<Image>();
          image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }
      }
    }

    private void Banner()
    {
      mBannerScrollRotation.SetUp();
    }


    /// <summary>
    /// ExpeditionResult (遠征の結果) の表示？
    /// </summary>
    private void SetExpeditionResult()
    {

    }
    #region advTestButton Method
    public void OnAdventureTest()
    {
      StartCoroutine(CoTalk());
    }

    IEnumerator CoTalk()
    {
      // The home canvas is hidden while the scenario engine plays and is re-enabled once
      // IsEndScenario turns true, checked once per frame.
      SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = false;
      SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.JumpScenario("10010000");
      while (!SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.IsEndScenario)
      {
        yield return 0;
      }
      SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = true;
    }
    #endregion

    public void ViewUI()
    {
      // Moves the header and home UI to fixed offsets and shows mViewPanel; ViewUIEnd restores the
      // header to y 335 and the home UI to the origin.
      SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().transform.localPosition = new Vector3(0, 400f, 0);
      mHomeUI.transform.localPosition = new Vector3(1300f, 0, 0);
      mViewPanel.SetActive(true);
    }

    public void ViewUIEnd()
    {
      SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().transform.localPosition = new Vector3(0, 335f, 0);
      mHomeUI.transform.localPosition = Vector3.zero;
      mViewPanel.SetActive(false);
    }
    /// <summary>
    /// UIオンオフ
    /// </summary>
    /// <param name="isView">If set to <c>true</c> is view.</param>
    public void ViewUI(bool isView)
    {
      // This overload hides or shows the header and home UI by activation instead of moving them.
      SingletonMonoBehaviour<ScreenManager>.instance.GetHeaderMenu().SetActive(isView);
      mHomeUI.SetActive(isView);
    }
    ///<summary>
    // 開発用
    ///</summary>
    public void DebugScenarioMainSet()
    {
      StartCoroutine(coDebugScenarioMainSet());
    }
    private IEnumerator coDebugScenarioMainSet()
    {
      // Runs the debug scenario request, reloads home data, then rebuilds the floor characters
      // from the refreshed list.
      yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIDebugScenario());
      yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIHomeStart());
      this.HomeCharacter();
    }

    private void SetExpeditionReturn(UserExpeditionProgress userExpeditionProgress)
    {
      StartCoroutine(coSetExpeditionReturn(userExpeditionProgress));
    }

    private IEnumerator coSetExpeditionReturn(UserExpeditionProgress userExpeditionProgress)
    {
      // Reports the return first, then refreshes cards, items and home characters, so the result
      // dialog and the home screen show post-expedition data.
      yield return SingletonMonoBehaviour<APIManager>.instance.APISetExpeditionReturn(userExpeditionProgress.id, userExpeditionProgress.slot);
      yield return SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData();
      yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetHomeCharacter());
      GameObject go = Utility.Instantiate(ExpeditionResultDialog.gameObject, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);

      // The dialog's close callback clears isExpeditionView, which lets ScreenStart's loop move on
      // to the next expedition.
      go.GetComponent<ExpeditionResultDialog>().SetUp(Singleton<UserData>.instance.userExpeditionResult, userExpeditionProgress, () => 
      {
        isExpeditionView = false;
      });
    }

    /// <summary>
    /// レイドボタン処理
    /// </summary>
    public void onRaidButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      ScreenName _scene = ScreenName.QuestRaidBattleSelect;
      SingletonMonoBehaviour<ScreenManager>.instance.Next(_scene);
    }

    /// <summary>
    /// お知らせボタン処理
    /// </summary>
    public void OnNewsButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeNewsList);
      
    }
    /// <summary>
    /// プレゼントBoXボタン処理
    /// </summary>
    public void OnPresentButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomePresent);
    }

    /// <summary>
    /// ガチャ一覧ボタン処理
    /// </summary>
    public void OnGachaButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Gacha);
    }

    /// <summary>
    /// アイテムボタン処理
    /// </summary>
    public void OnItemListButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.SubMenuItemList);
    }


    /// <summary>
    /// ミッションボタン処理
    /// </summary>
    public void OnMissionButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.HomeMissoin);
    }

    /// <summary>
    /// バナーの遷移処理
    /// </summary>
    public void OnBunnerButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.Gacha);
    }

    /// <summary>
    /// アイテム購入処理
    /// </summary>
    public void OnItemPurchaseButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyItem);
    }

    /// <summary>
    /// 宝石購入処理
    /// </summary>
    public void OnWpPurchaseButton()
    {
      SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
      SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone);
    }

    /// <summary>
    /// クエストをタップした時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onQuestButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.BATTLE));
    }

    /// <summary>
    /// メンバーをタップした時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onCharaButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.MEMBER));
    }
    /// <summary>
    /// シナリオをタップした時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onScenarioButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.SCENARIO));
    }
    /// <summary>
    /// ショップをタップした時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onShopButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.SHOP));
    }

    /// <summary>
    /// メニューボタンを押した時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onMenuButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.MENU));
    }

    /// <summary>
    /// ごうかボタンを選択した時に再生（流れる）ボイスを再生する
    /// </summary>
    public void onTrainingButton()
    {
      StartCoroutine(coPlayVoice(SoundManager.VOICETYPE.REINFORCEMENT2));
    }

    /// <summary>
    /// ショップ閉じるボタン
    /// </summary>
    public void onCloseShopButton()
    {
      if (mShop.activeSelf)
      {
        SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL, 0);
        RectTransform mr = mShop.GetComponent<RectTransform>();
        mr.DOScale(Vector2.zero, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
        {
          mShop.SetActive(false);
        });
      }
    }
    /// <summary>
    /// 各ボタンを押した時に再生（流れる）ボイスを再生する
    /// </summary>
    /// <param name="vtype">押したボタンのシーン遷移先のシーン名のEnum</param>
    private IEnumerator coPlayVoice(SoundManager.VOICETYPE vtype)
    {
      // Maps the voice type to the screen its button opens; a type not listed falls back to Home.
      ScreenName scene = ScreenName.Home;
      if (vtype == SoundManager.VOICETYPE.BATTLE)
      {
        scene = ScreenName.QuestBattleSelect;
      }
      if (vtype == SoundManager.VOICETYPE.MEMBER)
      {
        scene = ScreenName.Chara;
      }
      if (vtype == SoundManager.VOICETYPE.SCENARIO)
      {
        scene = ScreenName.HomeScenarioMainChapterSelect;
      }
      if (vtype == SoundManager.VOICETYPE.SHOP)
      {
        scene = ScreenName.ShopTop;
      }
      if (vtype == SoundManager.VOICETYPE.MENU)
      {
        scene = ScreenName.SubMenu;
      }
      if (vtype == SoundManager.VOICETYPE.REINFORCEMENT2)
      {
        scene = ScreenName.CharaGrowCharaSelect;
      }
      // HumeCharaの数が0の時、ボタンの遷移先のシーンに切り替える
      if (Singleton<UserData>.instance.userHomeCharacter.Count == 0)
      {
        SoundManager.instance.stopVoice();
        SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
        SingletonMonoBehaviour<ScreenManager>.instance.Next(scene);
        yield break;
      }
      // Random.Next(0, Count) returns an index from 0 to Count - 1, so one current home character
      // is chosen at random.
      System.Random r = new System.Random();
      int ran = r.Next(0, Singleton<UserData>.instance.userHomeCharacter.Count);
      if (ran < 0 || Singleton<UserData>.instance.userHomeCharacter.Count < ran)
      {
        ran = 0;
      }
      int partner_id = Singleton<UserData>.instance.userHomeCharacter[ran].partner_id;
      // HumeCharaのVoiceの数が0の時、ボタンの遷移先のシーンに切り替える
      if (!Singleton<UserData>.instance.GetCharacterByCharacterId(partner_id).voice)
      {
        SoundManager.instance.stopVoice();
        SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
        SingletonMonoBehaviour<ScreenManager>.instance.Next(scene);
        yield break;
      }
      // Navigation waits for the voice download, because the screen change happens inside the
      // download callback together with the voice and sound effect.
      string voice = SingletonMonoBehaviour<AssetBundleManger>.instance.SeniVoice(partner_id, vtype);
      yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coAssetBundleDownload(voice, () =>
      {
        SoundManager.instance.stopVoice();
        SoundManager.instance.playVoiceByAssetBundlep(voice);
        SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
        SingletonMonoBehaviour<ScreenManager>.instance.Next(scene);
      }));
    }

    /// <summary>
    /// バナーの表示するしないを決定する
    /// </summary>
    private void ViewRaidBanner()
    {
      // RAIDがそもそもない場合は、非表示のままにしておく
      if (HaveRaidInThePast() == false) { return; }
      // The raid button stays hidden, as ScreenStart set it, unless master data has a past raid
      // schedule.
      StartCoroutine(coCheckRaidEventBanner());
    }
    /// <summary>
    /// RAIDがそもそもあったか調べる
    /// </summary>
    /// <returns><c>true</c>, if in the past was raidd, <c>false</c> otherwise.</returns>
    private bool HaveRaidInThePast()
    {
      // RAIDの情報を取ってくる 
      BattleSchedule listBattleSchedule = Singleton<MasterData>.instance.GetEventStageInThePast(AreaType.RAID);
      // RAIDがそもそもない場合は、非表示
      if (listBattleSchedule == null) { return false; }
      return true;
    }

    /// <summary>
    /// RAIDバナーの確認
    /// </summary>
    private IEnumerator coCheckRaidEventBanner()
    {
      // RAIDのバナーを表示する
      mRaidButton.SetActive(true);
      // The two loops run in sequence: first the sprite shows a raid in progress until it closes,
      // then the end sprite stays until endTime and the button is hidden.
      yield return StartCoroutine(coChangeRaidBanner());
      yield return StartCoroutine(coViewUntilDesignatedTime());
    }
    /// <summary>
    /// RAIDバナーの切り替え状況を調べて、表示するバナーを切り替える
    /// </summary>
    private IEnumerator coChangeRaidBanner()
    {
      // Polls once per real-time second, unaffected by Time.timeScale, and stops after switching
      // to the end sprite.
      Image imageRaidButton = mRaidButton.GetComponent<Image>();
      while (true)
      {
        bool isHeld = IsRaidHeldNow();
        if (isHeld)
        {
          // RAID開催中
          imageRaidButton.sprite = SpriteRaidNow;
        }
        else
        {
          // RAID終了中(3日のインターバル)
          imageRaidButton.sprite = SpriteRaidEnd;
          // 終了したらループを終える
          yield break;
        }
        yield return new WaitForSecondsRealtime(1f);
      }
    }

    /// <summary>
    /// RAIDを今、開催しているか
    /// </summary>
    /// <returns><c>true</c>, if raid held now was ised, <c>false</c> otherwise.</returns>
    private bool IsRaidHeldNow()
    {
      // RAIDの情報を取ってくる 
      BattleSchedule listBattleSchedule = Singleton<MasterData>.instance.GetEventStageInThePast(AreaType.RAID);
      // RAID閉鎖までの時間を計算
      var nowtime = Utility.ServerTime.Now;
      var endtime = listBattleSchedule.startTime;
      // Remaining time is open_second plus (startTime - now). With open_second 86400 and a start
      // one hour ago, it is 86400 - 3600 = 82800 seconds, so the raid counts as held. One second
      // or less counts as closed.
      var elapsedtime = endtime - nowtime;
      // 閉鎖までの残り時間を計算する
      double remainingPeriod = listBattleSchedule.open_second + elapsedtime.TotalSeconds;
      // マスターデータOpen時間(秒）open_second
      if ((int)remainingPeriod <= 1)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 指定の時間を経過するまで、表示する
    /// </summary>
    /// <returns>The until designated time.</returns>
    private IEnumerator coViewUntilDesignatedTime()
    {
      // RAIDの終了時間を取ってくる 
      BattleSchedule listBattleSchedule = Singleton<MasterData>.instance.GetEventStageInThePast(AreaType.RAID);

      // Polls every real-time second and hides the raid button once fewer than one second remains
      // before endTime.
      while (true)
      {
        // 現在時間を取得
        var nowtime = Utility.ServerTime.Now;
        // RAIDの終了予定時間を取得
        var endtime = listBattleSchedule.endTime;
        // 現在の時間と終了予定時間を比較
        var elapsedtime = endtime - nowtime;
        // 既に終了している場合は、バナーを非表示にして、終わる
        if (elapsedtime.TotalSeconds < 1)
        {
          mRaidButton.SetActive(false);
          yield break;
        }
        // 終了してない場合は、1秒ずらす
        yield return new WaitForSecondsRealtime(1f);
      }
    }

    public void OnHowtoView()
    {
      GameObject dialog = Utility.Instantiate(mHowtoDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
      var howto = dialog.GetComponent<HowToDialog>();
      howto.SetUp();
    }

    public void LimitedButtonOpen(Charge charge)
    {
      // sale_list要素からバナー表示判定
      var isView = false;
      // Every item with a positive period enables the button, and each such item overwrites
      // saleEndTime, so the last limited item in the list sets the countdown end.
      foreach (var val in Singleton<MasterData>.instance.shopdiamondlist)
      {
        if (val.period > 0)
        {
          // period要素（期間限定商品）バナーを表示する
          isView = true;
          saleEndTime = Utility.Time.GetDateTimeByString(val.limit_time);
          Debug.Log(saleEndTime.ToString());
        }
      }
      // When shown, the button image is loaded from the configured URL and the countdown starts
      // toward saleEndTime.
      if (isView)
      {
        mButtonLimited.gameObject.SetActive(true);
        StartCoroutine(Utility.SetRawImage(mButtonLimited.gameObject.GetComponent<RawImage>(), Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.SALE_NEW_REGISTRATION_URL), true));
        StartCoroutine(coLimitTime(saleEndTime));
      }
      // The click listener is added whether or not the button was shown; a click opens the stone
      // purchase screen.
      mButtonLimited.onClick.AddListener(delegate ()
      {
        SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0);
        SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone);
      });
    }

    /// <summary>
    /// 制限時間を表示する
    /// </summary>
    /// <returns>The limit time.</returns>
    /// <param name="end">End.</param>
    private IEnumerator coLimitTime(DateTime end)
    {
      var now = Utility.ServerTime.Now;

      // An end time already in the past starts no countdown, and the text keeps its previous
      // content.
      if (end < now)
      {
        yield break;
      }
      while (true)
      {
        now = Utility.ServerTime.Now;
        TimeSpan ts = end - now;
        double totalSecond = ts.TotalSeconds;
        // Splits the remaining seconds into hours, minutes and seconds: 3725 seconds gives 3725 /
        // 3600 = 1, 3725 % 3600 = 125, 125 / 60 = 2 and 125 % 60 = 5, shown as "あと  01:02:05".
        int minute = (int)totalSecond % 3600;
        int second = minute % 60;

        string sTime = string.Format("あと  {0:D2}:{1:D2}:{2:D2}", (int)totalSecond / 3600, minute / 60, second % 60);
        mTextLimitedTime.text = sTime;
        // Once the whole-second remainder reaches zero or less, the button is hidden and the
        // countdown stops.
        if ((int)totalSecond <= 0)
        {
          mButtonLimited.gameObject.SetActive(false);
          yield break;
        }
        // Refreshes every tenth of a second in scaled time, unlike the raid loops, which use real
        // time.
        yield return new WaitForSeconds(0.1f);
      }
    }
  }
}
