using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using BL;

namespace BL
{
	public class Title : ScreenBase
	{
        [SerializeField] GameObject mTitleAnimation;
		[SerializeField] GameObject mTilteObject;
		[SerializeField] IXVEBEXButton button;
		[SerializeField] CanvasGroup buttonGroup;
		[SerializeField] Image titleLogo;
		[SerializeField] Sprite logo_R18;
		[SerializeField] Sprite logo_Normal;
		[SerializeField] CanvasGroup[] characterImage;
		[SerializeField] Button fillButton;
        [SerializeField] GameObject mCacheDelete;
        [SerializeField] GameObject mScreenSize;
        [SerializeField] GameObject mContact;
        [SerializeField] GameObject mCashBack;
        [SerializeField] InputField mInputFieldDebugDmmId;
        [SerializeField] Text mTextVersion;
        [SerializeField] GameObject mURL;
        [SerializeField] Text mTextURLServer;
        [SerializeField] Text mTextURLData;
        [SerializeField] Text mTextURLScenario;
        [SerializeField] GameObject mModalScreenSizeDialog;
        [SerializeField] GameObject mModalTermOfServiceDialog;
        [SerializeField] GameObject mCollaboration;
        [SerializeField] Button mBuutonCollabo;
        [SerializeField] Text mButtonCollaboText;
        [SerializeField] GameObject mDebugDialog;
        [SerializeField] InputField mInputFieldUpdateUID;
        [SerializeField] InputField mInputFieldUpdateLinkID;

        [SerializeField] Text mTextLinkId;

        private bool isDMMLinkCheck = true;
        bool isFinishJsData;
        private bool isDataCheckFinish;
        private bool isFinishMakeRequest;
        #region Unity
        void Awake()
        {
            Time.timeScale = 1f;
            UnityEngine.Input.multiTouchEnabled = false;
            if (Define.IsStore())
            {
                UniLocalNotification.Initialize ();
			}
        }
        #endregion

        #region override
        protected override IEnumerator ScreenStart()
		{
			mTilteObject.SetActive (false);
            mContact.SetActive(false);
            mCashBack.SetActive(false);
			#if FB_CLOSE
			mTextVersion.text = string.Format ("Ver.{0} デバッグ", UniVersionManager.GetVersion());
			#else
			mTextVersion.text = string.Format ("Ver.{0}", UniVersionManager.GetVersion());
			#endif
			Debug.Log("AvailableStorageMB:" + Utility.AvailableStorageMB);
			if (Utility.AvailableStorageMB < 512) 
			{
				IXVEBEXManager.instance.CreateOkDialog (
					"空き容量エラー",
					"このゲームをプレイするのに必要な容量が不足しています。\nお使いの端末の容量を確保してください。",
					"OK",
					() => {
						ScreenManager.instance.Replace (ScreenName.Title, null);
					}
				);
				yield break;
			}
			if (Define.IsStore() && string.IsNullOrEmpty(IXVEBEXManager.instance.playerData.uid))
            {
                //初回起動時の場合
                GameObject dialog = Utility.Instantiate(mModalTermOfServiceDialog, ScreenManager.instance.DialogBase, true);
                ModalTermOfServiceDialog modal = dialog.GetComponent<ModalTermOfServiceDialog>();
                modal.Setup();
            }
			IXVEBEXManager.instance.advEngineStarter.ScenarioLoad();
			mURL.gameObject.SetActive (!APIManager.instance.IsMaster);
			mTextURLServer.text = "ServerURL>>" + APIManager.instance.BaseURL;
			mTextURLData.text = "DataURL>>" + AssetBundleManger.instance.BaseURL;
			mTextURLScenario.text = "ScenarioURL>>" + IXVEBEXManager.instance.advEngineStarter.ServerUrl;
			mCacheDelete.SetActive (false);
            mScreenSize.SetActive (false);
            TutorialManager.instance.CloseAll ();
            SoundManager.instance.playBgm(BGM.TITLE);
            StartCoroutine(coAnimationStart());
        }
        #endregion

        #region private method
        IEnumerator coAnimationStart()
        {
            mInputFieldDebugDmmId.gameObject.SetActive(false);
            APIManager.instance.isR18 = false;
            yield return new WaitForSeconds(1.5f);
            mTitleAnimation.SetActive(true);
            if (APIManager.instance.isR18)
            {
                titleLogo.sprite = logo_R18;
            }
            else
            {
                titleLogo.sprite = logo_Normal;
            }
            Animator animator = mTitleAnimation.GetComponent<Animator>();
            while (true)
            {
                var animInfo = animator.GetCurrentAnimatorStateInfo(0);
                //再生が終了していなければループ継続
                if (animInfo.normalizedTime < 1)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }
            StartCoroutine(coAnimationEnd());
        }

        IEnumerator coAnimationEnd()
        {
            mTilteObject.SetActive(true);
            mBuutonCollabo.interactable = false;
            mCacheDelete.SetActive(true);
            string titlecall = SoundManager.instance.TitleCall(APIManager.instance.isR18);
            string titleVoice = AssetBundleManger.instance.TitleVoice;
            yield return StartCoroutine(AssetBundleManger.instance.ConfirmWhetherCsvExists());
            yield return StartCoroutine(AssetBundleManger.instance.GetHashList());
            if (!string.IsNullOrEmpty(titlecall))
            {
                AssetBundleManger.instance.AddResource(titlecall);
            }
            yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());
            if (Define.IsStore() == false) {
                DmmDataCheck();
                ScreenManager.instance.loadingIndicator.StartView(Loading.IndicatorType.Center, true);
				while (isFinishJsData == false) {
					yield return null;
				}
				isFinishJsData = false;
				ScreenManager.instance.loadingIndicator.EndView();
			}
			if ( Define.IsStore() )
			{
				//Android
				Singleton<UserData>.instance.open_unique_id = IXVEBEXManager.instance.playerData.uid;
				Singleton<UserData>.instance.link_id 		= IXVEBEXManager.instance.playerData.link_id;
				Singleton<UserData>.instance.lock_status 	= IXVEBEXManager.instance.playerData.lock_status;
				if( string.IsNullOrEmpty( IXVEBEXManager.instance.playerData.uid ) ==  false)
				{
					yield return APIManager.instance.APIAccountLink( Singleton<UserData>.instance.open_unique_id, Singleton<UserData>.instance.link_id, APIManager.instance.GetUrlByType( APIManager.URLtype.SP_LINK) );
                    Debug.Log("LinkEnd");
				}
				
				if( IXVEBEXManager.instance.playerData.lock_status != 0 )
				{
					mBuutonCollabo.interactable = false;
                    mButtonCollaboText.text = "データ連動済み";
                }
				else
				{
					mBuutonCollabo.interactable = true;
				}
                mContact.SetActive(true);
                mCashBack.SetActive(true);
			}
			else
			{
                mBuutonCollabo.interactable = true;
                mBuutonCollabo.gameObject.SetActive(isDMMLinkCheck);
            }
			
			if( Singleton<UserData>.instance.link_id != null && Singleton<UserData>.instance.link_id != string.Empty )
			{
				mTextLinkId.gameObject.SetActive(true);
				mTextLinkId.text = string.Format( "ID:{0}",Singleton<UserData>.instance.link_id );
			}

            buttonGroup.alpha = 0f;
			DOTween.To(() => Num, (n) => Num = n, 1f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnStart(() => {
                fillButton.onClick.AddListener(()=> {
                    if (Define.IsStore())
                    {
                        if (string.IsNullOrEmpty(IXVEBEXManager.instance.playerData.uid))
                        {
                            //連動IDがない場合の場合
                            IXVEBEXManager.instance.CreateYesNoDialog("データ連動案内", "Bloody Chainはデータ連動ができます。\nプレイデータの連動を行いますか？", "Yes",
                                ()=> {
                                    Debug.Log("連動する");
                                    OnCollaboration();
                                },
                                "No",
                                ()=> {
									Debug.Log("連動しない");
									FillButtonEvent (titlecall);
                                }
                                 );
                        }
                        else
                        {
                            FillButtonEvent(titlecall);
                        }
                    }
                    else
                    {
                        FillButtonEvent(titlecall);
                    }
                }); 
                
            });

        }
        //新規DMMデータ取得
        void DmmDataCheck()
        {
			string url = APIManager.instance.GetUrlByType( APIManager.URLtype.DMM_LINK );
            Debug.Log("url:" + url);
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("request", "IXVEBEX6000");
            param.Add("device", "1");
            DMM.Unity.RestApiHelper.Batch
           .PostMakeRequest(url, param)
            .Subscribe(result =>
            {
                Debug.LogFormat("外部サーバーが返したステータスコード: {0}", result.rc);
                Debug.Log("外部サーバーが返したレスポンスヘッダー:");
                foreach (KeyValuePair<string, string> kv in result.headers)
                {
                    Debug.LogFormat("\t{0}: {1}", kv.Key, kv.Value);
                }
                Debug.LogFormat("外部サーバーが返したレスポンスボディ: \n{0}", result.body);
                if (result.rc == 200)
                {
                    JsonNode json = JsonNode.Parse(result.body);
                    Singleton<UserData>.instance.userLogin = new UserLogin(json["info"], null);
                    if (Singleton<UserData>.instance.userLogin.status == 0)
                    {//login正常レスポンス
                        switch ((INDEX_STATUS_JSON.STATUS)(int)json["index_0"]["status"].Get<long>())
                        {
                            case INDEX_STATUS_JSON.STATUS.NONE:
                                Singleton<UserData>.instance.isDataExist = false;
                                break;
                            case INDEX_STATUS_JSON.STATUS.DATA_EXIST_NORMAL:
                                Singleton<UserData>.instance.isDataExist = true;
                                if (json["index_0"].ContainsKey("link_id"))
                                {
                                    Singleton<UserData>.instance.link_id = json["index_0"]["link_id"].Get<string>();
                                }
                                if (json["index_0"].ContainsKey("lock_status"))
                                {
                                    Singleton<UserData>.instance.lock_status = (int)json["index_0"]["lock_status"].Get<long>();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                Debug.Log("isFinishJsData");
                isFinishJsData = true;

            }, 
            ex =>
            {
                Debug.Log("AndroidMakeRequest エラー");
                Debug.LogException(ex);
				Debug.Log("LogException End");
                isDMMLinkCheck = false;
                isFinishJsData = true;
                isDataCheckFinish = true;
            });
        }

        private void FillButtonEvent( string titlecall)
        {
            IXVEBEXManager.instance.playerData.StartCount++;
            IXVEBEXManager.instance.SavePlayerData();
            fillButton.onClick.RemoveAllListeners();
            if ( !string.IsNullOrEmpty(titlecall) )
            {
                SoundManager.instance.playVoiceByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle(titlecall));
            }
            StartCoroutine(UserLogin() );
        }
		//新規ユーザー作成
		IEnumerator UserMake( string name )
		{
			PlayerPrefs.DeleteAll();
            yield return APIManager.instance.APIUserMake(name);
			yield return APIManager.instance.APIUserLogin();
			StartCoroutine (coGetData ());
		}

        //ログイン
        IEnumerator UserLogin()
		{
			if ( APIManager.instance.IsOldLogin() ) {//過去のユーザー情報がある場合
				yield return APIManager.instance.APIUserLogin ();
				if (APIManager.instance.isRestAccount) {
					IXVEBEXManager.instance.CreateOkDialog (
						"アカウント休止",
						"アカウントが休止。",
						"閉じる",
						null,
						IXVEBEXManager.ModalDialogType.BROWSER
					);
				} else if (APIManager.instance.isUserMake) {
					APIManager.instance.isUserMake = false;
					StartCoroutine (UserMake (string.Empty));
				} else {
					StartCoroutine (coGetData ());
				}
			} else {
				MakeRequest ();
				ScreenManager.instance.loadingIndicator.StartView(Loading.IndicatorType.Center, true);
				while (isFinishMakeRequest == false) {
                    yield return null;
				}
                ScreenManager.instance.loadingIndicator.EndView();
                #region ロック処理
                if (Singleton<UserData>.instance.userLogin.status != 0)
				{
					Debug.Log ("UserData.instance.userLogin.error_code:" + Singleton<UserData>.instance.userLogin.error_code);
					switch( Singleton<UserData>.instance.userLogin.error_code )
					{
						case -2:
							string message = string.Empty;
							message = "アプリが更新されました。\n新しいアプリをインストールしてください。";
							IXVEBEXManager.instance.CreateOkDialog
							(
								"新しいバージョンがあります",
								message,
								"OK",
								()=>{
									Application.OpenURL(Singleton<UserData>.instance.userLogin.android_url_scheme);
								},
								IXVEBEXManager.ModalDialogType.OS
							);
							break;
						case -1:
							string msg = Singleton<UserData>.instance.userLogin.message;
							IXVEBEXManager.instance.CreateOkDialog(
									"サービス終了のご案内",
									string.Format( "{0}",msg ),
									"閉じる",
									()=>{
									},
									IXVEBEXManager.ModalDialogType.OS
								);
							break;
						default:
							string closeMessage = string.Empty;
							if( Define.IsStore() )
							{
								closeMessage = Define.CLOSE_MESSAGE_STORE;
							}
							else
							{
								if( APIManager.instance.isR18 )//R18
								{
									closeMessage = Define.CLOSE_MESSAGE_R18;
								}
								else
								{
									closeMessage = Define.CLOSE_MESSAGE;
								}
							}

							IXVEBEXManager.instance.CreateOkDialog
							(
								"サービス終了のご案内",
								string.Format( closeMessage ),
								"閉じる",
								()=>{
								},
								IXVEBEXManager.ModalDialogType.OS
							);
							break;
					}

					yield break;
				}
                #endregion
                #region Contact_Code
                SetContactCode();
                #endregion
                yield return APIManager.instance.APIUserLogin ();
				StartCoroutine (coGetData ());
			}

		}
        #region Contact_Code
        void SetContactCode()
        {
            string tmpStr;
            if (!Define.IsStore()) {
                tmpStr = "0";
            } else {
				tmpStr = "1";
            }
            Singleton<UserData>.instance.contact_code = string.Format("{0}{1}{2}",tmpStr,Singleton<UserData>.instance.userLogin.app_ver, Singleton<UserData>.instance.dmm_id);
        }
#endregion

		//作成後データ取得
		IEnumerator coGetData()
		{
			yield return APIManager.instance.APIGetCardDataAndItemData();
			yield return APIManager.instance.APIGetMasterData ();
			yield return APIManager.instance.APIGetMasterData2 ();
			yield return APIManager.instance.APIGetMasterData3 ();
			yield return APIManager.instance.APIGetMasterData4 ();
			yield return APIManager.instance.APIGetMasterData5 ();
            yield return APIManager.instance.APIGetMasterData6();
            yield return APIManager.instance.APIGetMasterHowtoImage ();
            yield return APIManager.instance.APIGetLocalizeData (OtherData.LocalizeCountry.JP);
            yield return APIManager.instance.APIGetUserScenario();
            Singleton<UserData>.instance.userDecks.Clear();
            yield return APIManager.instance.APIGetDeckData();
            yield return APIManager.instance.APILoginBonus();
            if ( Singleton<UserData>.instance.userDecks.Count < 1 )
            {
                yield return APIManager.instance.APICreateTempDeck();
                yield return APIManager.instance.APIGetDeckData();
            }
            yield return APIManager.instance.APIGetReleaseCharacter();
            yield return APIManager.instance.APIUserStageListGet();
            yield return APIManager.instance.APIGetDailyMission ();
			yield return APIManager.instance.APIGetMission(0);
			yield return APIManager.instance.APIGetMission(1);
            yield return APIManager.instance.APIGetPartnerSensitivity ();
            yield return APIManager.instance.APIGetItemList ();
            yield return APIManager.instance.APIGetShopExchangeList();
            yield return AssetBundleManger.instance.coAssetBundleDownload("bgm/bgm_home");

			if ( UniVersionManager.GetVersion() != InductionData.GetReviewStoreVersion()&& IXVEBEXManager.instance.playerData.DeviceTokenOld != IXVEBEXManager.instance.playerData.DeviceToken && string.IsNullOrEmpty( IXVEBEXManager.instance.playerData.DeviceToken ) == false )
			{
				yield return APIManager.instance.APIUserDeviceToken(IXVEBEXManager.instance.playerData.DeviceTokenOld, IXVEBEXManager.instance.playerData.DeviceToken);
			}
        ScreenManager.instance.Reset( ScreenName.TitleResourceLoad );
        }

       
        private float Num
        {
            get { return buttonGroup.alpha; }
            set { buttonGroup.alpha = value; }
        }

		//キャッシュのクリア
		public void onClickCleanCash()
		{
			IXVEBEXManager.instance.CreateYesNoDialog(
				"キャッシュデータのクリア", 
				"ゲームが正常に起動できなくなった時、\n一時保存されているキャッシュデータをクリアし、\nデータを再ダウンロードすることで、正常に起動できる場合があります。\n※プレイしているセーブデータは<color=#f80784>削除されません。</color>\n※データのダウンロードに時間がかかる場合があります。\n<color=#f80784>通信環境の良いところ</color>でおこなってください。\n\nキャッシュデータのクリアをおこないますか？",
				"はい",
				() => {
					Caching.CleanCache();
					IXVEBEXManager.instance.CreateOkDialog
					(
						"キャッシュデータのクリア",
						"クリアしました。",
						"OK"
					);
				}, 
				"いいえ",
				null,
				IXVEBEXManager.ModalDialogType.LARGE
			);
		}

        //画面解像度ダイアログの表示
        public void onClickScreenSize()
        {
            GameObject dialog = Utility.Instantiate(mModalScreenSizeDialog, ScreenManager.instance.DialogBase, true);
            ModalScreenSizeDialog modal = dialog.GetComponent<ModalScreenSizeDialog>();
            if (modal != null)
            {
                modal.Setup();
            }
        }

		//データ連動ボタン押した時
		public void OnCollaboration()
		{
            StartCoroutine(coCollaboration());
        }

        IEnumerator coCollaboration()
        {
			ScreenManager.instance.loadingIndicator.EndView();
            var collabo = Instantiate(mCollaboration);
            collabo.transform.SetParent( ScreenRoot.instance.baseTransform, false);
            collabo.GetComponent<Collaboration>().SetTitlePrefab(this.gameObject);
            SoundManager.instance.stopBgm();
            this.gameObject.SetActive(false);
            yield break;
        }

        public void DebugChangeR18( bool _isR18 )
        {
            APIManager.instance.isR18 = _isR18;
        }

        public void DebugDmmId(string id)
        {
            Debug.Log("id:" + id);
            if (string.IsNullOrEmpty(id) == false)
            {
                IXVEBEXManager.instance.playerData.uid = id;
                Singleton<UserData>.instance.open_unique_id = id;
            }
        }

        IEnumerator coCheckDmmUserJs()
        {
            while (true)
            {
                if (string.IsNullOrEmpty(IXVEBEXManager.instance.checkDmmUserJs) == false)
                {
                    break;
                }
                yield return 0;
            }
            JsonNode node = JsonNode.Parse(IXVEBEXManager.instance.checkDmmUserJs);
            Singleton<UserData>.instance.userLogin = new UserLogin(node["data"]["info"], null);
            if(Singleton<UserData>.instance.userLogin.status == 0)
            {
                switch ((INDEX_STATUS_JSON.STATUS)node["data"]["index_0"]["status"].Get<long>())
                {
                    case INDEX_STATUS_JSON.STATUS.NONE:
                        Singleton<UserData>.instance.isDataExist = false;
                        break;
                    case INDEX_STATUS_JSON.STATUS.DATA_EXIST_NORMAL:
                        Singleton<UserData>.instance.isDataExist = true;
                        if (node["data"]["index_0"].ContainsKey("link_id"))
                        {
                            Singleton<UserData>.instance.link_id = node["data"]["index_0"]["link_id"].Get<string>();
                        }
                        if (node["data"]["index_0"].ContainsKey("lock_status"))
                        {
                            Singleton<UserData>.instance.lock_status = (int)node["data"]["index_0"]["lock_status"].Get<long>();
                        }
                        break;
                }
            }
            Debug.Log("finishGetDMMData");
            isFinishJsData = true;
            IXVEBEXManager.instance.checkDmmUserJs = string.Empty;
        }

        IEnumerator coDebugJavaScript()
        {
            while (true)
            {
                if (string.IsNullOrEmpty(IXVEBEXManager.instance.textFromJs) == false)
                {
                    break;
                }
                yield return 0;
            }
            JsonNode node = JsonNode.Parse(IXVEBEXManager.instance.textFromJs);
            Singleton<UserData>.instance.userLogin = new UserLogin(node["data"]["info"], node["data"]["index_0"]);
            isFinishMakeRequest = true;
            IXVEBEXManager.instance.textFromJs = string.Empty;
        }
        void MakeRequest()
        {
            if ( Define.IsStore() )
            {
                StartCoroutine(coMakeRequest());
            }
            else
            {
                Debug.Log("UserData.instance.userLogin");
				string url = APIManager.instance.GetUrlByType( APIManager.URLtype.LOGIN );
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("request", "IXVEBEX0002");
                DMM.Unity.RestApiHelper.Batch
               .PostMakeRequest(url, param)
                .Subscribe(result =>
                {
                    Debug.LogFormat("外部サーバーが返したステータスコード: {0}", result.rc);
                    Debug.Log("外部サーバーが返したレスポンスヘッダー:");
                    foreach (KeyValuePair<string, string> kv in result.headers)
                    {
                        Debug.LogFormat("\t{0}: {1}", kv.Key, kv.Value);
                    }
                    Debug.LogFormat("外部サーバーが返したレスポンスボディ: \n{0}", result.body);
                    JsonNode json = JsonNode.Parse(result.body);
                    Singleton<UserData>.instance.userLogin = new UserLogin(json["info"], json["index_0"]);
                    Debug.Log("isFinishMakeRequest");
                    isFinishMakeRequest = true;
                    
                }, ex =>
                {
                    Debug.Log("AndroidMakeRequest エラー");
                    Debug.LogException(ex);
                    isFinishMakeRequest = true;
                });
            }
        }

        IEnumerator coMakeRequest()
        {
			yield return APIManager.instance.APIStoreLogin( Singleton<UserData>.instance.open_unique_id, Singleton<UserData>.instance.link_id, APIManager.instance.GetUrlByType( APIManager.URLtype.SP_START) );
            isFinishMakeRequest = true;
            Singleton<UserData>.instance.userLogin.status = 0;
        }

        public void onClickURL()
        {
            mDebugDialog.SetActive( true );
        }

        public void onClickChnageEnvironmentClose()
        {
            mDebugDialog.SetActive( false );
        }

        public void ChangeEnvironment( int environment )
        {
            string environmentKey = string.Empty;
            switch (environment)
            {
                case 0:
                    environmentKey = "planner";
                    break;
                case 1:
                    environmentKey = "develop";
                    break;
                case 2:
                    environmentKey = "staging";
                    break;
                default:
                    return;
            }
            IXVEBEXManager.instance.FromJSRServer( environmentKey );
            ScreenManager.instance.Reset( ScreenName.Title );
            mDebugDialog.SetActive(false);

        }

        public void InitSaveData()
        {
            IXVEBEXManager.instance.NewPlayerData();
            ScreenManager.instance.Reset(ScreenName.Title);
        }
        public void UpdateSaveData()
        {
            if ( !string.IsNullOrEmpty(mInputFieldUpdateUID.text) && !string.IsNullOrEmpty(mInputFieldUpdateLinkID.text) )
            {
                IXVEBEXManager.instance.playerData.uid = mInputFieldUpdateUID.text;
                IXVEBEXManager.instance.playerData.link_id = mInputFieldUpdateLinkID.text;
                IXVEBEXManager.instance.SavePlayerData();
            }
        }
		public void OnContact()
		{
			string adress = "support@mail.example";
			Utility.OpenMailer( adress,Singleton<UserData>.instance.link_id );
		}

		public void OnCashBack()
		{
			SoundManager.instance.playSe(SE.ENTER);
			IXVEBEXManager.instance.CreateOkDialog(
				"【重要】払戻しに関するご案内",
				"「Bloody Chain」サービス終了に伴う\n専用通貨「ルビー」未使用残高の払戻しのお知らせ\n\n" +
				"\n" +
				"日頃より、弊社の提供するサービスをご利用いただき、誠にありがとうございます。\n" +
				"\n" +
				"この度、平成30年12月18日12時00分をもちまして「Bloody Chain」のサービスを終了させていただきます。\n" +
				"つきましては、資金決済に関する法律第20条第１項に基づき、以下のとおり、専用通貨「ルビー」の未使用残高の払戻しを行います。\n\n" +
				"■払戻しを行う前払式支払手段発行者の商号\n" +
				"合同会社エグザンプル\n" +
				"\n" +
				"■払戻し対象となる前払式支払手段の種類\n" +
				"ルビー（iOS / Androidアプリ「Bloody Chain」）\n" +
				"＊有償発行かつ未使用分に限る。\n\n" +
				"■払戻し申出期間\n" +
				"平成30年12月18日12時00分から平成31年3月18日12時00分まで" +
				"\n" +
				"＊上記期間内に払戻しの申出がない場合は、この払戻し手続から除斥されます。\n\n" +
				"■払戻しの申出の方法\n" +
				"当該ゲームアプリより、メーラーが起動しメールにて必要事項（氏名、電話番号、電子メールアドレス、銀行口座）を入力の上、送信することで申出の受付とします。\n\n" +
				"■申出後のお手続きの流れ\n" +
				"当該ゲームアプリより、メーラーが起動しメールにて必要事項（氏名、電話番号、電子メールアドレス、銀行口座）を入力の上、送信。\n\n" +
				"■払戻しの方法\n" +
				"払戻し申出期間経過後、弊社指定の手続きが完了した後、指定された日本国内の銀行口座への振込みにより払戻しを行います。" +
				"\n\n" +
				"＊振込手数料は弊社が負担します。\n\n" +
				"■払戻しに関するお問合わせ先\n" +
				"エグザンプルサポートセンター\n" +
				"メールアドレス：support@mail.example\n" +
				"＊メールでのお問い合わせの場合、ドメイン指定受信を設定されているときは、「@mail.example」のドメイン解除をお願い致します。\n\n" +
				"平成30年11月15日\n" +
				"東京都千代田区サンプル一丁目1番1号\n" +
				"サンプルビル\n" +
				"合同会社エグザンプル\n",

				"戻る",
				null,
				IXVEBEXManager.ModalDialogType.LARGE,
				null,
				TextAnchor.MiddleLeft
			);
		}

		#endregion
	}
}
