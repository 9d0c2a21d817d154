/*
 * Drives the account data-link screens: issuing a link ID and password for the current save,
 * entering another save's ID and password, comparing both saves and confirming the link. The
 * public On* handlers start coroutines that validate input and then call the server. In the store
 * build they yield an APIManager call; in the other build they post a form through
 * DmmLinkMakeRequest and poll the JsonDataSet flag until its callback fills UserData and
 * LinkUserData. The issue, check and link coroutines then read UserData.instance.responce_status
 * to pick an error dialog or the next panel. NowScreen records the visible panel for OnBack and
 * ErrorAction, and two masking coroutines mirror typed passwords as asterisks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DMM.Unity;
using System.Text.RegularExpressions;

namespace BL
{
	/// <summary>
	/// MonoBehaviour on the link screen object. SetTitlePrefab must be called before OnBack can
	/// leave the Top screen, because that case re-enables mTitlePrefab and destroys this object.
	/// </summary>
	public class Collaboration : MonoBehaviour
	{
		/// <summary>
		/// Expiry text of the issued password. It is set from the reply in DmmLinkMakeRequest or
		/// coCreateLinkJs, or copied from UserData after the store API call, and is formatted into
		/// mLimitTime on the output panel. It keeps its last value when a reply carries no
		/// limit_time.
		/// </summary>
		private string limit_time;
		/// <summary>
		/// コラボ画面遷移列挙
		/// </summary>
		public enum CollaboScreen{
			/// <summary>
			/// Top is the menu, PassCreate and Output form the issue flow, and Input and Check form
			/// the entry and compare flow; OnBack and ErrorAction branch on these values.
			/// </summary>
			Top,
			PassCreate,
			Output,
			Input,
			Check
		}

		/// <summary>
		/// Title screen object that stays hidden while this screen is open; OnBack on Top
		/// re-enables it.
		/// </summary>
		private GameObject mTitlePrefab;

		/*result*/
		// Result
		[SerializeField] private GameObject ResultDialog;
		[SerializeField] private GameObject CautionDialog;
		[SerializeField] private Transform CollaboBase;

		// 画面管理
		[SerializeField] private GameObject mTop;
		[SerializeField] private GameObject mPassCreate;
		[SerializeField] private GameObject mPassInput;
		[SerializeField] private GameObject mPassOutput;
		[SerializeField] private GameObject mCollabocheck;

		//コンボ方法
		[SerializeField] private GameObject mCollaboDMM;
		[SerializeField] private GameObject mCollaboDMMInput;
		[SerializeField] private GameObject mCollaboDMMOutput;

		// ストア版コラボ方法
		[SerializeField] private GameObject mCollaboStore;
		[SerializeField] private GameObject mCollaboStoreOutput;
		[SerializeField] private GameObject mCollaboStoreInput;

		// 既に存在するデータ又存在した痕跡を
		[SerializeField] private GameObject mNoDataText;
		[SerializeField] private GameObject mcollaboExistDataText;

		/*パスワード発行関連*/
		[SerializeField] private Text mPC_InputPass;
		[SerializeField] private Text mPC_LinkId;
		[SerializeField] private Button mPC_OKButton;
		[SerializeField] private InputField mPC_InputField;
		[SerializeField] private Text mViewAsteriskPassCreate;

		/*パスワード発行*/
		[SerializeField] private Text mViewAsterisk;

		// Issue画面
		[SerializeField] private Text mIssuePass;
		[SerializeField] private Text mIssueId;
		[SerializeField] private Text mExpiration;
		[SerializeField] private Text mLimitTime;
		[SerializeField] private GameObject mDMMText;
		[SerializeField] private GameObject mStoreText;

		/*IDパスワード入力エリア*/
		[SerializeField] private Text mInputId;
		[SerializeField] private Text mInputPass;
		[SerializeField] private Button mInputOKButton;
		[SerializeField] private InputField mInputField_ID;
		[SerializeField] private InputField mInputField_Pass;

		/*引き継ぎデータ確認画面*/
		[SerializeField] private GameObject mUnuseDataGroup;
		[SerializeField] private GameObject mNoDataGroupText;
		[SerializeField] private Text mUnuseData;
		[SerializeField] private Text mUseData;
		[SerializeField] private Text mUnusePlatform;
		[SerializeField] private Text mUsePlatform;
		[SerializeField] private Text mUnuseBuyChash;
		[SerializeField] private Text mUseBuyChash;
		[SerializeField] private Text mUnuseUC1;
		[SerializeField] private Text mUseUC1;
		[SerializeField] private Text mUnuseUC2;
		[SerializeField] private Text mUseUC2;
		[SerializeField] private Text mUnuseUC3;
		[SerializeField] private Text mUseUC3;
		[SerializeField] private Text mUnuseUC4;
		[SerializeField] private Text mUseUC4;
		[SerializeField] private Text mUnuseBattleArea;
		[SerializeField] private Text mUseBattleArea;
		[SerializeField] private Text mUnuseBattleStage;
		[SerializeField] private Text mUseBattleStage;

		/*注意書き確認*/
		[SerializeField] private Toggle mCautionBox;
		[SerializeField] private Button mUseOkButton;

		[SerializeField] private GameObject mDMMCautionText;
		[SerializeField] private GameObject mStoreCautionText;

		// CheckOKボタン
		[SerializeField] private Button mCheckOKButton;

		/// <summary>
		/// Current panel, set by each navigation step; OnBack uses it to pick the previous panel
		/// and ErrorAction uses it to word error code 7.
		/// </summary>
		private CollaboScreen NowScreen;

		/// <summary>
		/// Fully masked copy of the password typed on the create panel, written by
		/// coInputAsteriskPassCreate. coIssueIds puts it in mIssuePass, so the output panel shows
		/// one asterisk per character rather than the password itself.
		/// </summary>
		private String asuta;

		/// <summary>
		/// The ID must be exactly this many characters and the password must fall between the min
		/// and max inclusive; IsRegularID and IsRegularPass read these values.
		/// </summary>
		private static int ID_LENGTH = 10;
	    private static int PASS_LENGTH_MIN = 4;
	    private static int PASS_LENGTH_MAX = 8;

		// Use this for initialization
		void Start()
		{
			// Start picks which platform panel is visible; SetUp repeats the same choice and adds
			// the lock and no-data checks.
			NowScreen = CollaboScreen.Top;
			if (Define.IsStore())
			{
				mCollaboDMM.SetActive(false);
				mCollaboStore.SetActive(true);
			}
			else
			{
				mCollaboDMM.SetActive(true);
				mCollaboStore.SetActive(false);
			}
		}

		/// <summary>
		/// Stores the title object and resets the screen to Top; this is what makes OnBack usable
		/// from Top.
		/// </summary>
		public void SetTitlePrefab(GameObject obj)
		{
			mTitlePrefab = obj;
			SetUp();
		}

		/// <summary>
		/// 画面初期化
		/// </summary>
		public void SetUp(){
			// SetUp only hides the output and input options and shows notice texts; it never
			// re-enables them, so a hidden option stays hidden for the life of this object. The
			// store build reads IXVEBEXManager playerData, and the other build reads UserData.
			NowScreen = CollaboScreen.Top;
			mTop.SetActive(true);
			mPassOutput.SetActive (false);
			mPassInput.SetActive (false);
			mCollabocheck.SetActive (false);
			if (Define.IsStore())
			{
				mCollaboStore.SetActive(true);
				mCollaboDMM.SetActive(false);
				// Without a link ID there is nothing to issue from, so the output option is hidden
				// and the no-data text is shown.
				if (String.IsNullOrEmpty(IXVEBEXManager.instance.playerData.link_id))
				{
					mCollaboStoreOutput.SetActive (false);
					mNoDataText.SetActive (true);
				}
				// Any nonzero lock_status hides both the output and the input option in the store
				// build.
				if (IXVEBEXManager.instance.playerData.lock_status != 0) {
					// 発行禁止状態
					mCollaboStoreOutput.SetActive (false);
					mCollaboStoreInput.SetActive (false);
				}
			}
			else
			{
				mCollaboStore.SetActive(false);
				mCollaboDMM.SetActive(true);
				// Here a nonzero lock_status hides only the input option and shows the
				// existing-data text; output stays available unless isDataExist is false below.
				if (UserData.instance.lock_status != 0) {
					// 連動データ入力禁止状態
					mCollaboDMMInput.SetActive (false);
					mcollaboExistDataText.SetActive (true);
				}
				if (!UserData.instance.isDataExist)
				{
					// 連動データが発行されていない
					mCollaboDMMOutput.SetActive (false);
					mNoDataText.SetActive (true);
				}
			}
		}

		/// <summary>
		/// トップ画面に戻る
		/// </summary>
		public void OnreturnTop()
		{
			NowScreen = CollaboScreen.Top;
			mTop.SetActive(true);
			mPassCreate.SetActive(false);
			mPassOutput.SetActive(false);
			mPassInput.SetActive(false);
		}

		/// <summary>
		/// パスワード作成画面へ
		/// </summary>
		public void OnPassInput()
		{
			StartCoroutine (coPassInput ());
		}

		/// <summary>
		/// パスワード作成画面を開くコルーチン
		/// </summary>
		/// <returns>The pass input.</returns>
		IEnumerator coPassInput(){
			// Runs to its end on the first step: it switches to the create panel, shows the
			// current link ID and starts the masking coroutine that keeps asuta up to date.
			NowScreen = CollaboScreen.PassCreate;
			mTop.SetActive(false);
			mPassCreate.SetActive(true);
			mPC_LinkId.text = UserData.instance.link_id;
			StartCoroutine (coInputAsteriskPassCreate());
			yield break;
		}

		/// <summary>
		/// パスワード発行
		/// </summary>
		public void OnIssueIds()
		{
			StartCoroutine (coIssueIds ());
		}

		/// <summary>
		/// パスワードの発行コルーチン
		/// </summary>
		/// <returns>The issue identifiers.</returns>
		IEnumerator coIssueIds(){
			// The password is read from the field's text component and must pass IsRegularPass
			// before any request is sent; for example "ab1" fails on length and "abc!" fails on
			// the character check.
			string link_pass = mPC_InputField.textComponent.text;
			Debug.Log ("pass:***");

			// 入力情報検査
			if (!IsRegularPass (link_pass)) {
				IXVEBEXManager.instance.CreateOkDialog("失敗", "パスワードの発行に失敗しました\nパスワードは英数字4～8文字で入力してください。", "OK");
				yield break;
			}

			if (Define.IsStore ()) {
				// Store build: the APIManager coroutine is yielded until it finishes, and the
				// expiry is then copied from UserData.instance.limit_time.
				yield return APIManager.instance.APIAccountLinkApplication (
					IXVEBEXManager.instance.playerData.uid, 
					IXVEBEXManager.instance.playerData.link_id, 
					link_pass, 
					APIManager.instance.GetUrlByType(APIManager.URLtype.SP_LINK));
				limit_time = UserData.instance.limit_time;
			} else {
				// ローディング開始
				ScreenManager.instance.loadingIndicator.StartView (Loading.IndicatorType.Center, true);
				// Request IXVEBEX6001 sends no link_id. DmmLinkMakeRequest returns at once, and
				// the loop below polls once a frame until its callback sets JsonDataSet.
				DmmLinkMakeRequest (DmmLinkPostData ("IXVEBEX6001", null, link_pass));
				while (!JsonDataSet)
				{
					yield return null;
				}
				// The flag is reset right after the wait, so the next request waits for its own
				// reply.
				JsonDataSet = false;
				ScreenManager.instance.loadingIndicator.EndView ();
				Debug.Log(UserData.instance.userLogin.status + ":" + UserData.instance.userLogin.error_code);
				// A nonzero info status means the call was rejected as a whole; ErrorAction words
				// the dialog from error_code, and this coroutine stops.
				if (UserData.instance.userLogin.status != 0)
				{
					StartCoroutine(ErrorAction());
					yield break;
				}
			}
			// ステータスチェック
			if (UserData.instance.responce_status != 0) {
				// Both builds reach this check. A nonzero responce_status, including the -1 set on
				// a transport error, ends with a generic retry dialog.
				IXVEBEXManager.instance.CreateOkDialog ("失敗", "パスワードの発行に失敗しました。\n　時間を置いて再度実行してください");
				yield break;
			}
				
			// ユーザーデータ確認
			StopCoroutine(coInputAsteriskPassCreate());
			// On success this switches to the output panel and shows the link ID, the masked
			// password from asuta and the expiry wrapped in a rich-text color tag. It then clears
			// the create field so the panel starts empty next time.
			NowScreen = CollaboScreen.Output;
			mTop.SetActive (false);
			mPassCreate.SetActive (false);
			mPassOutput.SetActive (true);
			mIssueId.text = UserData.instance.link_id;
			mIssuePass.text = asuta;
			mLimitTime.text = string.Format("有効期限は <color={0}>{1}</color>までです。", "#f80784",limit_time); 
			mPC_InputField.textComponent.text = string.Empty;
			mPC_InputField.text = string.Empty;
		}

		/// <summary>
		/// The DMM build's form for a data-link step: the request id, the link ID (when the step takes one) and the
		/// password; the DMM SDK adds who the user is.
		/// </summary>
		private Dictionary<string, string> DmmLinkPostData(string request, string link_id, string link_pass)
		{
			Dictionary<string, string> postData = new Dictionary<string, string>();
			postData.Add("request", request);
			postData.Add("device", Define.DEVICE_TYPE);
			// Only the check and link steps pass a link ID; the issue step passes null, so the key
			// is left out of the form.
			if (link_id != null)
			{
				postData.Add("link_id", link_id);
			}
			postData.Add("link_password", link_pass);
			return postData;
		}

		/// <summary>
		/// Posts to the DMM link URL and copies the reply into UserData and LinkUserData.
		/// JsonDataSet is set even when info.status is nonzero, so a waiting coroutine resumes and
		/// routes to ErrorAction. On a transport exception the error is logged, responce_status is
		/// set nonzero and the flag is set, so a waiting coroutine resumes and reports a failure.
		/// </summary>
		private void DmmLinkMakeRequest(Dictionary<string, string> postData)
		{
			Debug.Log ("UserData.instance.DmmDataCheck");
			string url =APIManager.instance.GetUrlByType (APIManager.URLtype.DMM_LINK);
			// The reply is handled asynchronously in the UniRx subscription; callers learn it has
			// arrived only through JsonDataSet.
			RestApiHelper.Batch.PostMakeRequest(url,postData)
				.Subscribe(result => 
					{
						Debug.Log("外部サーバーが返したステータスコード: " + result.rc);
						Debug.Log("外部サーバーが返したレスポンスヘッダー:");
						foreach (KeyValuePair<string, string> header in result.headers)
						{
							Debug.LogFormat("\t{0}: {1}", header.Key, header.Value);
						}
						Debug.Log("外部サーバーが返したレスポンスボディ: \n" + result.body);
						// The body holds info, which is copied into userLogin, and index_0, the
						// step's own result; index_0 is read only when info.status is 0.
						JsonNode node = JsonNode.Parse(result.body);
						UserData.instance.userLogin = new UserLogin(node["info"],null);
						int status = (int)node["info"]["status"].Get<long>();
						if (status == 0)
						{
							Debug.Log ("isFinishMakeRequest");
							UserData.instance.responce_status = (int)node["index_0"]["status"].Get<long>();
							if (node["index_0"].ContainsKey ("limit_time")) {
								// ここに合言葉有効期限
								limit_time = node["index_0"]["limit_time"].Get<string>();
							}
							if (node["index_0"].ContainsKey ("player"))
							{
								// rank and buy_cash are read as raw text and parsed. A rank of
								// "12" sets level to 12, while text that TryParse rejects leaves
								// the previous value in place.
								string lv_str = node["index_0"]["player"]["player_info"]["rank"].ToString(false);
								int lv = 0;
								if (Int32.TryParse (lv_str, out lv)) {
									UserData.instance.level = lv;
								}
								string bc_str = node["index_0"]["player"]["player_info"]["buy_cash"].ToString(false);
								int bc = 0;
								if (Int32.TryParse (bc_str, out bc)) {
									UserData.instance.buy_cash = bc;
								}

								//ステージ情報
								if(node["index_0"]["player"].ContainsKey("stage")){
									UserData.instance.m_battle_area_name = node["index_0"]["player"]["stage"]["m_battle_area_name"].Get<string>();
									UserData.instance.m_battle_block_name = node["index_0"]["player"]["stage"]["m_battle_block_name"].Get<string>();
								}

								if (node["index_0"]["player"].ContainsKey("card"))
								{
									JsonNode cards = node["index_0"]["player"]["card"];
									// The card list is replaced, not appended to, so cards from an
									// earlier reply do not carry over; an empty or null card array
									// leaves an empty list.
									UserData.instance.userCards = new List<UserCard>();
									if (cards != null  && cards.Count > 0)
									{
										foreach (JsonNode card in cards)
										{
											UserCard uc = new UserCard(card);
					                        UserData.instance.userCards.Add(uc);
										}

									}

								}
							}
							// link_player is the save being linked in; it goes into LinkUserData,
							// which coCheckId shows in the Use column.
							if (node["index_0"].ContainsKey ("link_player"))
							{
								string lv_str = node["index_0"]["link_player"]["player_info"]["rank"].ToString(false);
								int lv = 0;
								if (Int32.TryParse (lv_str, out lv)) {
									LinkUserData.instance.level = lv;
								}
								string bc_str = node["index_0"]["link_player"]["player_info"]["buy_cash"].ToString(false);
								int bc = 0;
								if (Int32.TryParse (bc_str, out bc)) {
									LinkUserData.instance.buy_cash = bc;
								}

								//ステージ情報
								if(node["index_0"]["link_player"].ContainsKey("stage")){
									LinkUserData.instance.m_battle_area_name = node["index_0"]["link_player"]["stage"]["m_battle_area_name"].Get<string>();
									LinkUserData.instance.m_battle_block_name = node["index_0"]["link_player"]["stage"]["m_battle_block_name"].Get<string>();
								}

								if (node["index_0"].ContainsKey("link_player"))
								{
									JsonNode cards = node["index_0"]["link_player"]["card"];
									LinkUserData.instance.linkUserCards = new List<UserCard>();
									if (cards != null  && cards.Count > 0)
									{
										foreach (JsonNode card in cards)
										{
											UserCard uc = new UserCard(card);
											LinkUserData.instance.linkUserCards.Add(uc);
										}

									}

								}
							}
							// open_unique_id, link_id and link_status are read together, and only
							// open_unique_id's presence is checked before all three are read.
							if (node["index_0"].ContainsKey ("open_unique_id"))
							{
								UserData.instance.open_unique_id = node["index_0"]["open_unique_id"].Get<string>();
								UserData.instance.link_id = node["index_0"]["link_id"].Get<string>();
								UserData.instance.link_status = (int)node["index_0"]["link_status"].Get<long>();
							}
						}
						// Set on every parsed reply whatever info.status is, so the waiting
						// coroutine always resumes.
						JsonDataSet = true;
					},
					ex => // 通信失敗時の処理
					{
						Debug.Log ("AndroidMakeRequest エラー");
						Debug.LogException (ex);
						UserData.instance.responce_status = -1;
						JsonDataSet = true;
					}
				);
		}

		/// <summary>
		/// ID入力モードへ
		/// </summary>
		public void OnInputIds()
		{
			// Also reached from OnBack on the Check screen, which clears the fields first. Each
			// call starts a new coInputAsterisk.
			NowScreen = CollaboScreen.Input;
			mTop.SetActive(false);
			mPassInput.SetActive(true);
			mCollabocheck.SetActive(false);
			if (Define.IsStore()) {
				mDMMText.SetActive (true);
				mStoreText.SetActive (false);
			} else {
				mDMMText.SetActive (false);
				mStoreText.SetActive (true);
			}
			StartCoroutine (coInputAsterisk());
		}

		/// <summary>
		/// PassInputに入力されている文字の数だけ見えないように
		/// 最後の文字だけ一瞬見せる処理コルーチン
		/// </summary>
		/// <returns>The input asterisk.</returns>
		IEnumerator coInputAsterisk(){
			// Polls every 0.01 s of unscaled time. When the shown text's length differs from the
			// password field's, it shows every character but the last as '*', waits 0.3 s, then
			// masks the last one too: typing "ab12" shows "***2" and then "****". Equal lengths
			// mean nothing changed, so it just waits.
			int mInputCount = 0;
			float LOOP_WAIT = 0.01f;
			float STOP = 0.3f;
			while(true){
				if (mViewAsterisk.text.Length == mInputField_Pass.text.Length) {
					yield return new WaitForSecondsRealtime (LOOP_WAIT);
					continue;
				} 
				// max is the field length. For an empty field both loops are skipped and the
				// display is cleared, which covers a field that has just been emptied.
				int max = 0 < mInputField_Pass.text.Length ? mInputField_Pass.text.Length : 0;
				char[] sub = mInputField_Pass.text.ToCharArray (0, max);
				String inputA = string.Empty;
				for (int i = 0; i < max; i++) {
					// 最後以外アスタリスク変換
					if(i != max -1)
					{
						sub[i] = '*';
					}
					inputA += sub [i].ToString ();
				}
				mViewAsterisk.text = inputA.ToString ();

				// 時間差でアスタリスク
				sub = mInputField_Pass.text.ToCharArray (0, max);
				String inputB = string.Empty;
				// The 0.3 s pause comes just before the last character is masked; a character
				// typed during the pause shows up on the next pass as a length mismatch.
				for (int i = 0; i < max; i++) {
					// 最後以外アスタリスク変換
					if (i == max - 1) {
						// 最後の文字の入力後の制止時間を設定
						yield return new WaitForSecondsRealtime (STOP);
					}
					sub [i] = '*';
					inputB += sub [i].ToString ();
				}
				mViewAsterisk.text = inputB.ToString ();
				mInputCount = mInputField_Pass.text.Length;
				yield return new WaitForSecondsRealtime (LOOP_WAIT);
			}
		}

		/// <summary>
		/// パスワード発行画面のPassInputに入力されている文字を
		/// Textに１文字ずつアスタリスクに変換する
		/// 【変更】最後の一文字だけ時間差でアスタリスクに
		/// </summary>
		/// <returns>The input asterisk.</returns>
		IEnumerator coInputAsteriskPassCreate(){
			// Same masking as coInputAsterisk, but it reads mPC_InputPass, a Text, and also stores
			// the fully masked string in asuta for the output panel.
			int mInputCount = 0;
			float LOOP_WAIT = 0.01f;
			float STOP = 0.3f;
			while(true){
				if (mViewAsteriskPassCreate.text.Length == mPC_InputPass.text.Length) {
					yield return new WaitForSecondsRealtime (LOOP_WAIT);
					continue;
				}
				int max = 0 < mPC_InputPass.text.Length ? mPC_InputPass.text.Length : 0;
				char[] sub = mPC_InputPass.text.ToCharArray (0, max);
				String inputA = string.Empty;
				for (int i = 0; i < max; i++) {
					// 最後以外アスタリスク変換
					if(i != max -1)
					{
						sub[i] = '*';
					}
					inputA += sub [i].ToString ();
				}
				mViewAsteriskPassCreate.text = inputA.ToString ();

				//時間差でアスタリスク
				sub = mPC_InputPass.text.ToCharArray (0, max);
				String inputB = string.Empty;
				for (int i = 0; i < max; i++) {
					// 最後以外アスタリスク変換
					if (i == max - 1) {
						// 最後の文字の入力後の制止時間を設定
						yield return new WaitForSecondsRealtime (STOP);
					}
					sub [i] = '*';
					inputB += sub [i].ToString ();
				}
				// asuta is updated only after the 0.3 s pause, so it trails the display briefly
				// after each keystroke.
				asuta = inputB.ToString ();
				mViewAsteriskPassCreate.text = inputB.ToString ();
				mInputCount = mPC_InputPass.text.Length;
				yield return new WaitForSecondsRealtime (LOOP_WAIT);
			}
		}

		/// <summary>
		/// ID確認
		/// </summary>
		public void OnCheckId()
		{
			StartCoroutine (coCheckId ());
		}

		IEnumerator coCheckId()
		{
			// Both values must pass validation: the ID must be exactly 10 ASCII letters or digits
			// and the password 4 to 8. A single dialog covers either failure.
			string link_id = mInputField_ID.textComponent.text;
			string link_pass = mInputField_Pass.textComponent.text;
			Debug.Log (link_id+":***");

			if (!IsRegularPass (link_pass) || !IsRegularID (link_id)) {
				IXVEBEXManager.instance.CreateOkDialog("失敗", "IDをご確認のうえ\nパスワードは英数字4～8文字で入力してください。");
				yield break;
			}

			if (Define.IsStore ()) {
				yield return APIManager.instance.APIRequestUserDataAcquisition (
					IXVEBEXManager.instance.playerData.uid, 
					IXVEBEXManager.instance.playerData.link_id, 
					link_id, 
					link_pass,
					APIManager.instance.GetUrlByType(APIManager.URLtype.SP_LINK));
			} else {
				// ローディング開始
				ScreenManager.instance.loadingIndicator.StartView (Loading.IndicatorType.Center, true);
				// Request IXVEBEX6002 carries the entered link ID and uses the same wait-and-reset
				// handshake on JsonDataSet as coIssueIds.
				DmmLinkMakeRequest (DmmLinkPostData ("IXVEBEX6002", link_id, link_pass));
				while (!JsonDataSet)
				{
					yield return null;
				}
				ScreenManager.instance.loadingIndicator.EndView ();
				JsonDataSet = false;
				if (UserData.instance.userLogin.status != 0)
				{
					StartCoroutine(ErrorAction());
					yield break;
				}
			}
			// ステータスチェック
			if (UserData.instance.responce_status != 0) {
				// ステータスタイプによって文章が変わる
				switch (UserData.instance.responce_status) {
					// Per the dialog texts, status 3 means a wrong ID or password, 4 a password
					// locked after repeated misses, and 5 an attempt to link within one platform.
					// Any other nonzero value gets a generic retry message.
					case 3:
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
						break;
					case 4:
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "指定回数ミスされたため、パスワードがロックされています\n再度連動したいデータで発行を行ってください");
						break;
					case 5:
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "同じプラットフォームでは連動できません\n");
						break;
					default:
						IXVEBEXManager.instance.CreateOkDialog ("失敗", "認証に失敗しました。\n時間を置いてから実行してください");
						break;
				}
				yield break;
			} else {
				// ユーザーデータ確認
				StopCoroutine (coInputAsterisk ());
				// On success this switches to the Check panel. The Use column is filled from
				// LinkUserData, the incoming save, and the Unuse column from UserData, the current
				// save.
				NowScreen = CollaboScreen.Check;
				mPassInput.SetActive (false);
				mCollabocheck.SetActive (true);

				Debug.Log ("ViewUserData");
				//ユーザーデータ
				UserData ud = UserData.instance;
				LinkUserData lud = LinkUserData.instance;
				// Userに取得したLinkUserの値を入れる。
				mUseData.text = lud.level.ToString();
				mUseData.text = lud.level.ToString();
				mUseBuyChash.text = lud.buy_cash.ToString();
				// Cards are counted per rarity 1 to 4 with LINQ, and cards of any other rarity
				// fall into none of the four labels; rarities [1,1,3] give 2, 0, 1, 0.
				mUseUC1.text = lud.linkUserCards.Where(elem => elem.GetRarity() == 1).Count().ToString();
				mUseUC2.text = lud.linkUserCards.Where(elem => elem.GetRarity() == 2).Count().ToString();
				mUseUC3.text = lud.linkUserCards.Where(elem => elem.GetRarity() == 3).Count().ToString();
				mUseUC4.text = lud.linkUserCards.Where(elem => elem.GetRarity() == 4).Count().ToString();
				mUseBattleArea.text = lud.m_battle_area_name;
				mUseBattleStage.text = lud.m_battle_block_name;

				// A level of 0 is treated as the current save having no data, so its column is
				// replaced by the no-data text instead of a row of zeros.
				if (ud.level != 0)
				{
					mUnuseData.text = ud.level.ToString();
					mUnuseBuyChash.text = ud.buy_cash.ToString();
					mUnuseUC1.text = ud.userCards.Where (elem => elem.GetRarity () == 1).Count ().ToString();
					mUnuseUC2.text = ud.userCards.Where(elem => elem.GetRarity() == 2).Count().ToString();
					mUnuseUC3.text = ud.userCards.Where(elem => elem.GetRarity() == 3).Count().ToString();
					mUnuseUC4.text = ud.userCards.Where(elem => elem.GetRarity() == 4).Count().ToString();
					mUnuseBattleArea.text = ud.m_battle_area_name;
					mUnuseBattleStage.text = ud.m_battle_block_name;
				}
				else
				{
					mUnuseDataGroup.SetActive(false);
					mNoDataGroupText.SetActive(true);
				}

				// The platform labels swap by build: in the store build the current save is STORE
				// and the incoming one is GAMES, and the reverse holds otherwise.
				if (Define.IsStore()) {
					mUnusePlatform.text = PFType.STORE.ObtainStatus ();
					mUsePlatform.text = PFType.GAMES.ObtainStatus ();
				} else {
					mUnusePlatform.text = PFType.GAMES.ObtainStatus ();
					mUsePlatform.text = PFType.STORE.ObtainStatus ();
				}
			}
		}

		/// <summary>
		/// 結果
		/// </summary>
		public void OnResult()
		{
			StartCoroutine (coCollaboResult ());
		}

		IEnumerator coCollaboResult()
		{
			//取得した値を上書き
			string link_id = mInputField_ID.textComponent.text;
			string link_pass = mInputField_Pass.textComponent.text;
			Debug.Log (link_id+":***");

			// The ID and password are read and validated again here instead of being carried over
			// from the check step.
			if (!IsRegularPass (link_pass) || !IsRegularID (link_id)) {
				IXVEBEXManager.instance.CreateOkDialog("失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
				yield break;
			}

			if (Define.IsStore ()) {
				yield return APIManager.instance.APIDataLink (
					IXVEBEXManager.instance.playerData.uid, 
					IXVEBEXManager.instance.playerData.link_id, 
					link_id, 
					link_pass,
					APIManager.instance.GetUrlByType(APIManager.URLtype.SP_LINK));
			} else {
				// ローディング開始
				ScreenManager.instance.loadingIndicator.StartView (Loading.IndicatorType.Center, true);
				// Request IXVEBEX6010 performs the link and uses the same wait-and-reset handshake
				// on JsonDataSet.
				DmmLinkMakeRequest (DmmLinkPostData ("IXVEBEX6010", link_id, link_pass));
				while (!JsonDataSet)
				{
					yield return null;
				}
				ScreenManager.instance.loadingIndicator.EndView ();
				JsonDataSet = false;
				if (UserData.instance.userLogin.status != 0)
				{
					StartCoroutine(ErrorAction());
					yield break;
				}
			}
			// ステータスチェック
			if (UserData.instance.responce_status != 0) {
				// ステータスタイプによって文章が変わる
				switch (UserData.instance.responce_status) {
					// Statuses 3, 4 and 5 get specific dialogs; any other nonzero status ends the
					// coroutine without a dialog.
					case 3:
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
						break;
					case 4:
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "指定回数ミスされたため、パスワードがロックされています\n再度連動したいデータで発行を行ってください");
						break;
					case 5: // 同じプラットフォームでは連動できません
						IXVEBEXManager.instance.CreateOkDialog ("認証失敗", "同じプラットフォームでは連動できません\n発行したプラットフォームをご確認ください");
						break;
				}
				yield break;
			}
			// 引き継ぎ結果を表示
			GameObject go = Instantiate(this.ResultDialog);
			// On success the result dialog is parented under CollaboBase with worldPositionStays
			// false, so it takes the parent's layout, and is set up as the Reboot type.
			go.transform.SetParent(CollaboBase, false);
			go.GetComponent <CollaboResultDialog> ().DialogSetup (CollaboResultDialog.infoType.Reboot);
		}

		/// <summary>
		/// 注意書き確認ポップアップ
		/// </summary>
		public void OnCautionPop(){
			StartCoroutine (coCautinPop ());
		}

		IEnumerator coCautinPop()
		{
			// Plays the enter sound, then opens the notice page in a web-view modal with a single
			// back button.
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			IXVEBEXManager.instance.CreateOkDialog ("【重要】データ連動に関する注意事項", "http://notice.example/info/html/collabo_notice_store.html",
				"戻る",
				null,
				IXVEBEXManager.ModalDialogType.WEBVIEW);
			yield break;
		}

		/// <summary>
		/// 戻るボタン
		/// </summary>
		public void OnBack()
		{
			// Back moves up one level. Top leaves the screen entirely, PassCreate and Input clear
			// their fields and return to Top, Output returns to Top, and Check clears the ID and
			// password and reopens the input panel.
			switch (NowScreen) {
				
			case CollaboScreen.Top:
				mTitlePrefab.SetActive (true);
				Destroy (this.gameObject);
				break;
			case CollaboScreen.PassCreate:
				// Both the text component and the field's text are cleared so that the shown text
				// and the stored value stay in step.
				mPC_InputField.textComponent.text = string.Empty;
				mPC_InputField.text = string.Empty;
				OnreturnTop();
				break;
			case CollaboScreen.Output:
				OnreturnTop();
				break;
			case CollaboScreen.Input:
				// 入力画面
				mInputField_ID.textComponent.text = string.Empty;
				mInputField_Pass.textComponent.text = string.Empty;
				mInputField_ID.text = string.Empty;
				mInputField_Pass.text = string.Empty;
				OnreturnTop();
				break;
			case CollaboScreen.Check:
				mInputField_ID.textComponent.text = string.Empty;
				mInputField_Pass.textComponent.text = string.Empty;
				mInputField_ID.text = string.Empty;
				mInputField_Pass.text = string.Empty;
				OnInputIds();
				break;
			default:
				break;
			}
		}

		public void ReadCaution()
		{
			// Keeps the OK button's interactable state equal to the caution toggle, so the OK
			// button works only while the toggle is checked.
			mUseOkButton.interactable = mCautionBox.isOn;
		}

		#region Jsコールバック受け取り関数群
		/// <summary>
		/// Handshake between reply handlers and waiting coroutines: a handler sets it once its data
		/// is stored, and the waiting coroutine polls it and then resets it to false.
		/// </summary>
		private bool JsonDataSet = false;
		/// <summary>
		/// dmmJSCreateLink.js名前付け統一用関数
		/// </summary>
		/// <returns>The create link js.</returns>
		IEnumerator coCreateLinkJs()
		{
			// Polls once a frame until createLinkJs holds a payload, then parses it with the reply
			// nested under data. The payload is cleared afterward so that a later call waits for a
			// fresh one.
			while (true) {
				if (!string.IsNullOrEmpty (IXVEBEXManager.instance.createLinkJs)) {
					break;
				}
				yield return 0;
			}
			JsonNode node = JsonNode.Parse (IXVEBEXManager.instance.createLinkJs);
			UserData.instance.userLogin = new UserLogin (node ["data"] ["info"], null);
			if (UserData.instance.userLogin.status == 0) {
				UserData.instance.responce_status = (int)node ["data"] ["index_0"] ["status"].Get<long> ();
				if (node ["data"] ["index_0"].ContainsKey ("limit_time")) {
					// ここに合言葉有効期限
					limit_time = node ["data"] ["index_0"] ["limit_time"].Get<string> ();
				}
			}
			JsonDataSet = true;
			IXVEBEXManager.instance.createLinkJs = string.Empty;
		}

		/// <summary>
		/// 引継ぎ画面用連動データ要求設定
		/// </summary>
		/// <returns>The user data for colla bo.</returns>
		IEnumerator coLinkUserDataJs()
		{
			// Same wait, parse and clear cycle as coCreateLinkJs, here for the check step; it
			// fills UserData from player and LinkUserData from link_player just as
			// DmmLinkMakeRequest does.
			while (true) {
				if (!string.IsNullOrEmpty (IXVEBEXManager.instance.linkUserDataJs)) {
					break;
				}
				yield return 0;
			}
			JsonNode node = JsonNode.Parse (IXVEBEXManager.instance.linkUserDataJs);
			UserData.instance.userLogin = new UserLogin (node ["data"] ["info"], null);
			if (UserData.instance.userLogin.status == 0) {
				UserData.instance.responce_status = (int)node ["data"] ["index_0"] ["status"].Get<long> ();

				// 取得した物をUserに格納
				if (node ["data"] ["index_0"].ContainsKey ("player"))
				{
					string lv_str = node ["data"] ["index_0"] ["player"] ["player_info"] ["rank"].ToString (false);
					int lv = 0;
					if (Int32.TryParse (lv_str, out lv)) {
						UserData.instance.level = lv;
					}
					string bc_str = node ["data"] ["index_0"] ["player"] ["player_info"] ["buy_cash"].ToString (false);
					int bc = 0;
					if (Int32.TryParse (bc_str, out bc)) {
						UserData.instance.buy_cash = bc;
					}

					//ステージ情報
					if(node["data"]["index_0"]["player"].ContainsKey("stage")){
						UserData.instance.m_battle_area_name = node["data"]["index_0"]["player"]["stage"]["m_battle_area_name"].Get<string>();
						UserData.instance.m_battle_block_name = node["data"]["index_0"]["player"]["stage"]["m_battle_block_name"].Get<string>();
					}

					if (node ["data"] ["index_0"].ContainsKey ("player"))
					{
						JsonNode cards = node ["data"] ["index_0"] ["player"] ["card"];
						UserData.instance.userCards = new List<UserCard>();
						if (cards != null  && cards.Count > 0)
						{
							foreach (JsonNode card in cards)
							{
								UserCard uc = new UserCard(card);
								UserData.instance.userCards.Add(uc);
							}

						}
					}
				}
				// 取得した物をLinkUserに格納
				if (node ["data"] ["index_0"].ContainsKey ("link_player"))
				{
					string lv_str = node ["data"] ["index_0"] ["link_player"] ["player_info"] ["rank"].ToString (false);
					int lv = 0;
					if (Int32.TryParse (lv_str, out lv)) {
						LinkUserData.instance.level = lv;
					}
					string bc_str = node ["data"] ["index_0"] ["link_player"] ["player_info"] ["buy_cash"].ToString (false);
					int bc = 0;
					if (Int32.TryParse (bc_str, out bc)) {
						LinkUserData.instance.buy_cash = bc;
					}

					//ステージ情報
					if(node["data"]["index_0"]["link_player"].ContainsKey("stage")){
						LinkUserData.instance.m_battle_area_name = node["data"]["index_0"]["link_player"]["stage"]["m_battle_area_name"].Get<string>();
						LinkUserData.instance.m_battle_block_name = node["data"]["index_0"]["link_player"]["stage"]["m_battle_block_name"].Get<string>();
					}

					if (node ["data"] ["index_0"].ContainsKey ("link_player"))
					{
						JsonNode cards = node ["data"] ["index_0"] ["link_player"] ["card"];
						LinkUserData.instance.linkUserCards = new List<UserCard>();
						if (cards != null  && cards.Count > 0)
						{
							foreach (JsonNode card in cards)
							{
								UserCard uc = new UserCard(card);
								LinkUserData.instance.linkUserCards.Add(uc);
							}

						}
					}
				}
			}
			JsonDataSet = true;
			IXVEBEXManager.instance.linkUserDataJs = string.Empty;
		}

		/// <summary>
		/// 連動データ設定
		/// </summary>
		/// <returns>The data link.</returns>
		IEnumerator coDataLink()
		{
			// Link-step variant. Unlike DmmLinkMakeRequest, it checks open_unique_id, link_id and
			// link_status separately, so a reply may update any subset of them.
			while (true) {
				if (!string.IsNullOrEmpty (IXVEBEXManager.instance.dataLinkJs)) {
					break;
				}
				yield return 0;
			}
			JsonNode node = JsonNode.Parse (IXVEBEXManager.instance.dataLinkJs);
			UserData.instance.userLogin = new UserLogin (node ["data"] ["info"], null);
			if (UserData.instance.userLogin.status == 0) {
				UserData.instance.responce_status = (int)node ["data"] ["index_0"] ["status"].Get<long> ();
				if (node ["data"] ["index_0"].ContainsKey ("open_unique_id")) {
					UserData.instance.open_unique_id = node ["data"] ["index_0"] ["open_unique_id"].Get<string> ();
				}
				if (node ["data"] ["index_0"].ContainsKey ("link_id")) {
					UserData.instance.link_id = node ["data"] ["index_0"] ["link_id"].Get<string> ();
				}
				if (node ["data"] ["index_0"].ContainsKey ("link_status")) {
					UserData.instance.link_status = (int)node ["data"] ["index_0"] ["link_status"].Get<long> ();
				}
			}
			JsonDataSet = true;
			IXVEBEXManager.instance.dataLinkJs = string.Empty;
		}
		#endregion

		/// <summary>
		/// Accepts exactly 10 characters, each an ASCII letter or digit: "AB12cd34EF" passes,
		/// "AB12cd34E" fails on length and "AB12cd34E_" fails on the character class. Null or empty
		/// input returns false before the length check.
		/// </summary>
		private bool IsRegularID(string link_id){
			if (string.IsNullOrEmpty (link_id))
			{
				return false;
			}
			if (link_id.Length != Collaboration.ID_LENGTH)
			{
				return false;
			}
			if (Regex.IsMatch (link_id, "[^a-zA-Z0-9]"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same rules with a length of 4 to 8 inclusive: "ab12" and "ab12cd34" pass, while "ab1"
		/// and "ab12cd345" fail.
		/// </summary>
		private bool IsRegularPass(string link_pass){
			if (string.IsNullOrEmpty (link_pass)) {
				return false;
			}
			if (link_pass.Length < Collaboration.PASS_LENGTH_MIN || link_pass.Length > Collaboration.PASS_LENGTH_MAX) {
				return false;
			}
			if (Regex.IsMatch (link_pass, "[^a-zA-Z0-9]")) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// ステータスに応じたエラーハンドリング
		/// -1:メンテ, 1:link_info_nil, 2:認証失敗, 3:発行者が自分, 4:データ相違, 7:アクセスid無し or 無効
		/// </summary>
		IEnumerator ErrorAction()
		{
			// Reads error_code from the userLogin stored by the last reply; it is called only
			// after info.status was nonzero.
			switch (UserData.instance.userLogin.error_code)
			{
			case -1:
				IXVEBEXManager.instance.CreateOkDialog("メンテナンス", "メンテナンス中です\n終了までしばらくお待ちください");
				break;
			case 1:
				IXVEBEXManager.instance.CreateOkDialog("失敗", "データが不正です");
				break;
			case 2:
				IXVEBEXManager.instance.CreateOkDialog("失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
				break;
			case 3:
				IXVEBEXManager.instance.CreateOkDialog("失敗", "アカウント連動を行うことができませんでした。\n入力情報やプラットフォームのご確認をお願いいたします。");
				break;
			case 4:
				IXVEBEXManager.instance.CreateOkDialog("失敗", "データが更新されました\nゲームを再起動してください");
				break;
			case 7:
				// Code 7 is worded by NowScreen: the create panel blames the password, the input
				// and check panels blame the ID or password, and any other screen gets a generic
				// invalid-input message.
				string massage = string.Empty;
				switch (NowScreen)
				{
				case CollaboScreen.PassCreate:
					massage = "入力したパスワードが不正です\n再度パスワードを入力してください";
					break;
				case CollaboScreen.Input:
					massage = "IDまたはパスワードが間違っています\nID・パスワードを確認してください";
					break;
				case CollaboScreen.Check:
					massage = "IDまたはパスワードが間違っています\nID・パスワードを確認してください";
					break;
				default:
					Debug.Log("screen:" + NowScreen);
					massage = "入力データ不正";
					break;
				}
				IXVEBEXManager.instance.CreateOkDialog("失敗", massage);
				break;
			default:
				// Any unlisted code is shown in the message, so a code of 5 appears as ERROR:5.
				IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", UserData.instance.userLogin.error_code));
				break;
			}
			yield break;
		}
	}
}
