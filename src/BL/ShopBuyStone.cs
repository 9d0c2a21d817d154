/*
 * Screen for buying rubies, the paid currency. ScreenStart sets the side menu and BGM, downloads
 * the shop voice before playing it, then branches on Define.IsStore(). In store mode it shows
 * mStore, refreshes payment info and either opens the age-confirmation dialog, when the recheck
 * interval has passed, or builds panels from the store inventory. Otherwise it shows mDMM,
 * confirms any incomplete charges and builds panels from the master ruby list. AgeConfirm records
 * the chosen age band on the server before the panels are built, and purchase results only raise
 * OK dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL;
using GarviNo;
using BL.MD;

namespace BL
{
	public class ShopBuyStone : ScreenBase
	{
		[SerializeField]
		private GameObject purchasediamond = null;

		[SerializeField]
		private GameObject purchasecontents = null;

		[SerializeField]
		private GameObject shopkeeper = null;

		[SerializeField]
		private Text serif = null;

		[SerializeField]
		private string[] enter = null;

		[SerializeField]
		private Transform mTransformRecommendParent = null;

		[SerializeField]
		private GridLayoutGroup mGridLayoutGroup = null;

		[SerializeField]
		private GameObject mDMM = null;

		[SerializeField]
		private GameObject mStore = null;

		[SerializeField]
		private RectTransform mRectTransformNormalScrollView = null;

		[SerializeField]
		private GameObject mAgeConfirmDialog = null; 

		[SerializeField]
		private Text mTextAgeType1Age = null; 

		[SerializeField]
		private Text mTextAgeType2Age = null; 

		[SerializeField]
		private Text mTextAgeType3Age = null; 

		[SerializeField]
		private Text mTextAgeType1Limit = null; 

		[SerializeField]
		private Text mTextAgeType2Limit = null; 

		[SerializeField]
		private Text mTextAgeType3Limit = null; 

		protected override IEnumerator ScreenStart()
		{
			// シーン名取得
			string scenename = BL.MD.Localize.getText(BL.MD.TEXT.SCENENAME_SHOP_STONE);
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.GACHA, scenename, () => { SingletonMonoBehaviour<ScreenManager>.instance.Back(); });

			// BGM再生
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_shop"));

			// ボイス再生
			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("voice/21_11_0001");
			// The voice clip must be downloaded before GetAudioClipFromAssetBundle can return it,
			// so playback waits for this coroutine.
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			SoundManager.instance.playVoiceByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("voice/21_11_0001"), 0f, false);

			if (Define.IsStore())
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.SetPurchaseManager(true);
				mDMM.SetActive(false);
				mStore.SetActive(true);
				yield return StartCoroutine(coInitStore());
			}
			else
			{
				mDMM.SetActive(true);
				mStore.SetActive(false);
				SetPanel();
			}

			yield break;
		}

		/// <summary>
		/// Passed to each store panel as its refresh callback: it clears the rows and reruns
		/// coInitStore, so the age check runs again too.
		/// </summary>
		private void InitStore()
		{
			purchasecontents.transform.DestroyChildren ();

			StartCoroutine(coInitStore());
		}

		private IEnumerator coInitStore()
		{
			// APIを投げて年齢区分を最新にする
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPaymentInfo());

			PurchaseTask task = SingletonMonoBehaviour<PurchaseManager>.instance.purchaseTask;

			// Expired when now is later than age_type_update_time plus AGE_RECHECK_SECOND seconds.
			// For example, an update at 10:00 with 3600 seconds means the dialog shows from just
			// after 11:00.
			if (Utility.ServerTime.Now.CompareTo(Singleton<UserData>.instance.age_type_update_time.AddSeconds( Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.AGE_RECHECK_SECOND) )) > 0)
			{
				// 期限切れなのでダイアログ表示
				task = PurchaseTask.AGE_CONFUME_DIALOG;
			}
			else
			{
				task = PurchaseTask.WAIT_API_GET_STORE_DATA;
			}

			if (task == PurchaseTask.AGE_CONFUME_DIALOG)
			{
				// 親は現在のCanvasにしておく
				mAgeConfirmDialog.transform.parent = SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform;
				SetPayment();
				mAgeConfirmDialog.SetActive(true);
			}
			else
			{
				SetPanel();
			}
		}

		/// <summary>
		/// Fills the three age bands from config. A max amount of -1 shows "制限なし" (no limit), and
		/// any other value shows a monthly yen cap, so 5000 becomes "月5000円まで".
		/// </summary>
		private void SetPayment()
		{
			mTextAgeType1Age.text = Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.AGE_TYPE_1_TEXT);
			mTextAgeType2Age.text = Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.AGE_TYPE_2_TEXT);
			mTextAgeType3Age.text = Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.AGE_TYPE_3_TEXT);

			int nAgeType1MaxAmount = Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.AGE_TYPE_1_MAX_AMOUNT);
			int nAgeType2MaxAmount = Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.AGE_TYPE_2_MAX_AMOUNT);
			int nAgeType3MaxAmount = Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.AGE_TYPE_3_MAX_AMOUNT);

			mTextAgeType1Limit.text = ( nAgeType1MaxAmount == -1 ) ? "制限なし" : string.Format("月{0}円まで", nAgeType1MaxAmount );
			mTextAgeType2Limit.text = ( nAgeType2MaxAmount == -1 ) ? "制限なし" : string.Format("月{0}円まで", nAgeType2MaxAmount );
			mTextAgeType3Limit.text = ( nAgeType3MaxAmount == -1 ) ? "制限なし" : string.Format("月{0}円まで", nAgeType3MaxAmount );
		}
		/// <summary>
		/// Public entry and the refresh callback given to non-store panels. Each call starts a new
		/// coSetPanel, which fetches the list again from the server.
		/// </summary>
		public void SetPanel()
		{
			StartCoroutine(coSetPanel());
		}

		private IEnumerator coSetPanel()
		{
			if (!Define.IsStore())
			{
				// In non-store mode the list is fetched, and each incomplete charge is confirmed
				// in turn, each call awaited before the next. One success dialog follows the loop.
				yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetDiamondList());

				if (Singleton<UserData>.instance.listChargeIncomplete.Count > 0)
				{
					foreach(ChargeIncomplete chargeIncomplete in Singleton<UserData>.instance.listChargeIncomplete)
					{
						yield return APIManager.instance.APICashChargeConfirm(chargeIncomplete.payment_id);
					}

					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("ルビー購入", "ルビーは正常に購入されました", "OK", null);
				}

				if (Singleton<MasterData>.instance.shopdiamondlist.Count > 0)
				{
					// With an empty list, the OK button goes back a screen and no panels are
					// built.
					CreatePurchasePanel();
				}
				else
				{
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("ルビー購入", "現在販売しているルビーはありません", "OK", ()=>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
					});

					yield break;
				}
			}
			else
			{
				yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetShopList());
				// In store mode an empty shop list raises an OS-style dialog and goes back.
				// Otherwise the store purchase setup starts.
				if (Singleton<MasterData>.instance.shopdiamondlist.Count < 1)
				{
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("ルビー購入", "現在販売しているルビーはありません", "OK", () =>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
					}, IXVEBEXManager.ModalDialogType.OS);

					yield break;
				}

				CreatePurchaseItems ();
			}
		}

		/// <summary>
		/// Clears old rows and makes one PurchaseDiamond row per Charge in master-list order.
		/// </summary>
		public void CreatePurchasePanel()
		{
			purchasecontents.transform.DestroyChildren();

			foreach (Charge diamondlist in Singleton<MasterData>.instance.shopdiamondlist)
			{
				Debug.Log(diamondlist.item_name);
				GameObject obj = Utility.Instantiate(purchasediamond, purchasecontents.transform, true, string.Empty);

				obj.GetComponent<PurchaseDiamond>().SetInformation(diamondlist, SetPanel);
			}
		}

		/// <summary>
		/// Clears the children of the GameObject itself before the rebuild, and CreatePurchasePanel
		/// clears purchasecontents.transform again.
		/// </summary>
		public void DestroyPanels()
		{
			purchasecontents.DestroyChildren();
			CreatePurchasePanel();
		}

		private void Leaving()
		{
			int n = UnityEngine.Random.Range(0, enter.Length);
		}

		//ユーザー情報画面を開く
		public void OnClickUserInformation()
		{
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.SubMenuUserInfo, null, null);
		}

		/// <summary>
		/// Values 1 to 3 are stored on the local user info and then sent to the server. Any other
		/// value resets to ShopTop without an update.
		/// </summary>
		public void AgeConfirm(int type)
		{
			switch (type)
			{
				case 1:
				case 2:
				case 3:
					Singleton<UserData>.instance.userInfoData.ageType = type;
					break;
				default:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.ShopTop, null);
					return;
			}

			StartCoroutine(UpdateAgeType(type));
		}

		/// <summary>
		/// The dialog is hidden only after the server call finishes, and SetPanel then loads the
		/// shop list.
		/// </summary>
		private IEnumerator UpdateAgeType(int type)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUpdatePaymentInfo(type));

			mAgeConfirmDialog.SetActive(false);

			SetPanel();
		}

		//-----------------------------------
		// ↓購入処理
		//-----------------------------------
		void CreatePurchaseItems()
		{
			PurchaseTask task = SingletonMonoBehaviour<PurchaseManager>.instance.purchaseTask;

			StartCoroutine(coCreatePurchaseItems());

			task = PurchaseTask.ITEM_SELECT;
		}

		/// <summary>
		/// Builds the product id list from shopdiamondlist in order and hands initialize two
		/// callbacks. The first builds the store rows once the inventory loads, and the second
		/// handles each purchase result.
		/// </summary>
		private IEnumerator coCreatePurchaseItems()
		{
			Debug.Log("coCreatePurchaseItems");

			List<StoreData> listStoreData = Singleton<GarviNo.PurchaseData>.instance.getData();
			List<string> listProductId = new List<string>();
			foreach (Charge shopDiamond in Singleton<MasterData>.instance.shopdiamondlist)
			{
				listProductId.Add(shopDiamond.productId);
			}

			SingletonMonoBehaviour<PurchaseManager>.instance.initialize(listProductId,
				(storeData) =>
				{
					Debug.Log("initialize inventory");
					CreateStorePurchasePanel(storeData);
				},
				(GarviNo.PurchaseResult result) => {
					SingletonMonoBehaviour<PurchaseManager>.instance.Log("課金アイテム購入完了");
					purchaseResultAction(result.productId, result);
				}
			);

			yield break;
		}

		/// <summary>
		/// Rows come from the store-supplied list, not the master list, and use InitStore as their
		/// refresh callback.
		/// </summary>
		public void CreateStorePurchasePanel(List<Charge> storeData)
		{
			purchasecontents.transform.DestroyChildren();

			foreach (Charge shopDiamond in storeData)
			{
				Debug.Log(shopDiamond.item_name);
				GameObject obj = Utility.Instantiate(purchasediamond, purchasecontents.transform, true, string.Empty);

				obj.GetComponent<PurchaseDiamond>().SetInformation(shopDiamond, InitStore);
			}
		}

		/// <summary>
		/// A successful result opens a completion dialog, and a failed one opens a failure dialog.
		/// </summary>
		private void purchaseResultAction(string productId, PurchaseResult result)
		{
			PurchaseTask task = SingletonMonoBehaviour<PurchaseManager>.instance.purchaseTask;

			Charge charge = Singleton<MasterData>.instance.GetChargeByProductId(result.productId);


			// エラー無しかつ課金できていれば
			if (result.isSuccess == true)
			{
					if (charge != null)
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("課金完了", "「アイテム」の購入が完了しました。", "閉じる", null);
					else
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("課金完了", "「アイテム」の購入が完了しました。", "閉じる", null);
					Debug.Log("productId check : " + result.productId + ", " + productId);
					task = PurchaseTask.PURCHASE_COMPLETE_DIALOG;

			}
			else
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("課金失敗", "課金失敗", "閉じる", null);
				task = PurchaseTask.ITEM_SELECT;
			}
		}

		/// <summary>
		/// Only active in store mode: the config value is passed as the dialog body with the
		/// WEBVIEW dialog type.
		/// </summary>
		public void OnSpecialCommercialLaw()
		{
			if (!Define.IsStore())
				return;

			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("特定商取引法", Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.GOOGLE_URL_SPECIFIED_COMMERCIAL_TRANSACTION_LAW), "閉じる", null, IXVEBEXManager.ModalDialogType.WEBVIEW);
		}

		/// <summary>
		/// Same pattern as OnSpecialCommercialLaw, using the fund settlement law config value.
		/// </summary>
		public void OnFundSettlementLaw()
		{
			if (!Define.IsStore())
				return;

			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("資金決済法", Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.GOOGLE_URL_FUND_SETTLEMENT_LAW), "閉じる", null, IXVEBEXManager.ModalDialogType.WEBVIEW);
		}

	}
}
