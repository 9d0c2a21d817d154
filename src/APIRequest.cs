/*
 * Sends one POST to the game server through BestHTTP and turns the outcome into callbacks, Status
 * and error dialogs. A Request overload stores the callbacks and flags in fields, serializes the
 * setup data to JSON, sends it, and yields each frame until IsFinish is set. BestHTTP then calls
 * OnRequestFinished, which sorts the result into timeouts, connection errors, binary or JSON
 * success, and server error codes. Failures go through the error coroutine, which hides the
 * loading indicator, calls onError, shows a dialog and sets Status to Failure; retry buttons
 * resend the same HTTPRequest, so OnRequestFinished runs again. Every finished response except a
 * DATA_VERSION one destroys the component's GameObject, so each instance serves one request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BL;
using MiniJSON;
using UnityEngine;
using BestHTTP;

public class APIRequest : MonoBehaviour
{
	public enum STATUS
	{
		None,
		Sending,
		Success,
		Failure,
		Timeout,
		UpdateApp,
		UpdateData,
		Maintenance
	}

	public delegate void DRequest( HTTPRequest request );

	public delegate STATUS DResponse( ref object response );

	/// <summary>
	/// Connect timeout: how long the server has to accept the connection before BestHTTP reports
	/// ConnectionTimedOut.
	/// </summary>
	private const int SERVER_TIMEOUT_SECOND = 30;

	/// <summary>
	/// Overall limit for the whole request; going past it reports TimedOut.
	/// </summary>
	private const int REQUEST_TIMEOUT_SECOND = 180;

	private const float EXCEPTION_RETRY_WAIT_SECOND = 0.5f;

	/// <summary>
	/// With a value of 1, the first timeout makes retryCount 1 and 1 &lt; 1 fails, so every timeout
	/// skips the silent resend and goes straight to the retry dialog.
	/// </summary>
	private const int TIMEOUT_RETRY_MAX = 1;

	private const int EXCEPTION_RETRY_MAX = 1;

	/// <summary>
	/// Set to Success by the success branches and to Failure at the end of the error coroutine; the
	/// timeout paths set None just before that coroutine runs.
	/// </summary>
	public STATUS Status = STATUS.None;

	public string Url;

	private System.Action<object> onSuccess;

	private System.Action<APIErrorCode> onError;

	public HTTPRequest httpRequest;

	public HTTPResponse httpResponse;

	/// <summary>
	/// Timeouts counted since the last send from a retry dialog; both timeout states share it and
	/// their retry actions reset it to 0.
	/// </summary>
	public int retryCount = 0;

	public int exceptionCount = 0;

	/// <summary>
	/// Polled by Request each frame; set on Aborted, on the skipped link-check error, and by
	/// finished responses that reach the end of the Finished branch.
	/// </summary>
	public bool IsFinish = false;

	/// <summary>
	/// Byte count from the last timeout or connection-error retry; progress reports subtract it.
	/// nowProgress holds the latest count from OnProgress.
	/// </summary>
	public int beforeProgress = 0;
	public int nowProgress = 0;

	/// <summary>
	/// Per-request flags copied from Request: useBinary hands raw bytes to onSuccess instead of
	/// parsed JSON, and errorCheck asks APIManager for the server's error code before JSON counts
	/// as success.
	/// </summary>
	private bool useBinary;

	private bool errorCheck;

	private void Start()
	{
		this.Status = STATUS.None;
		this.IsFinish = false;
		beforeProgress = 0;
	}

	private void Update()
	{

	}

    /// <summary>
    /// BestHTTP completion callback for the first send and every resend, so it can run several
    /// times per instance. Each handled state either finishes (IsFinish or destroy), resends, or
    /// hands off to the error coroutine, whose dialog may resend later.
    /// </summary>
    private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        Debug.Log("RequestFinished -> " + request.State); 
        this.httpResponse = response;
        switch (request.State)
        {
            case HTTPRequestStates.Aborted:
                this.IsFinish = true;
                break;

            case HTTPRequestStates.ConnectionTimedOut:
                // 接続時にサーバーからの応答がない
                Debug.Log("サーバー接続のタイムアウト");

                this.retryCount++;
                if (this.retryCount < TIMEOUT_RETRY_MAX)
                {
                    request.Send();
                }
                else
                {
                    // The retry action clears retryCount and resends but leaves beforeProgress
                    // unchanged.
                    this.Status = STATUS.None;
					StartCoroutine(error(APIErrorCode.TimeOut, null, onError, () => { this.retryCount = 0;  request.Send(); }));
                }
                break;

            case HTTPRequestStates.TimedOut:
                // リクエストをサーバーに送ったが、時間切れ
                Debug.Log("リクエストのタイムアウト");

                // retryCount counts this attempt too, so this branch resends automatically only
                // while the budget shared with connect timeouts remains.
                this.retryCount++;
                if (this.retryCount < TIMEOUT_RETRY_MAX)
                {
                    request.Send();
                }
                else
                {
                    this.Status = STATUS.None;
					// Unlike the connect-timeout retry, this one moves beforeProgress to
					// nowProgress: with 400 bytes seen and max 1000, a later now of 600 reports
					// 0.2, and any now below 400 is floored at 0.
					StartCoroutine(error(APIErrorCode.TimeOut, null, onError, () => { this.retryCount = 0; beforeProgress = nowProgress; request.Send(); }));
                }
                break;

            case HTTPRequestStates.Error:
                // 予期せぬエラー。ネットワークが繋がっていない場合もここにくる
                // レスポンスエラーの場合はここにはこない
                Debug.Log(string.Empty + (request.Exception != null ? request.Exception.Message : "No Exception"));
                Debug.Log(request.Uri);

                // A failure on the SP_LINK URL ends the request quietly: IsFinish is set, but
                // neither onSuccess nor onError is called and no dialog appears.
                if (request.Uri.ToString() == SingletonMonoBehaviour<APIManager>.instance.GetUrlByType(APIManager.URLtype.SP_LINK))
                {
                    Debug.Log("Skip Link Check");
                    this.IsFinish = true;
                }
                else
                {
                    Debug.Log("予期せぬエラー。ネットワークが繋がっていない場合もここ");
                    // Other errors open the ConnectionError flow; this path neither sets IsFinish
                    // nor destroys the object, so Request keeps waiting.
                    StartCoroutine(error(APIErrorCode.ConnectionError, null, onError, () => { this.retryCount = 0; beforeProgress = nowProgress; request.Send(); }));
                }
                break;



            case HTTPRequestStates.Finished:
                // Success

                if (useBinary)
                {
                    // Binary mode skips JSON handling entirely; a success status passes
                    // response.Data to onSuccess.
                    if (response.IsSuccess)
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(response.Data);
                        }

                        Status = STATUS.Success;
                    }
                    else
                    {
						StartCoroutine(error(APIErrorCode.ConnectionError, null, onError));
                    }
                }
                else
                {
                    // データの間には余計なものが入っていることがあるのでJsonのはじまりを見つけて頭から始まるようにしている
                    string data = response.DataAsText;
                    // For a body of a newline followed by a JSON object, IndexOf finds '{' at 1
                    // and Remove(0, 1) drops the newline; with no '{' at all IndexOf returns -1
                    // and the text stays as it is, which the next check logs.
                    if (!string.IsNullOrEmpty(data) && data[0] != '{')
                    {
                        Debug.Log("レスポンスエラーを強制修正！！！！");

                        int preJson = data.IndexOf("{");
                        if (preJson > 0)
                        {
                            Debug.Log(response.DataAsText);
                            Debug.Log(data.Replace("\n", "/n"));
                            data = data.Remove(0, preJson);
                        }
                    }

                    if (!string.IsNullOrEmpty(data) && data[0] != '{')
                    {
                        // 今データがいびつ
                        Debug.Log("!!!!! JSONではない !!!!!");
                        Debug.Log(data);
                    }

                    Debug.Log("<<<<<<<<<< ReceiveData <<<<<<<<<< \n" + data);

                    JsonNode node = null;
					APIErrorCode errorCode = APIErrorCode.JsonParseError;
					// Only a success status reaches the error-code checks; other statuses become
					// ConnectionError with node still null.
					if (response.IsSuccess)
                    {
						// An empty body becomes APIErrorCode.Empty and goes to the server-error
						// branch. With errorCheck off, any non-empty body counts as SUCCESS once
						// parsed.
						if( !string.IsNullOrEmpty( data ) )
						{
							node = JsonNode.Parse( data );

							errorCode = APIErrorCode.SUCCESS;
							if( errorCheck )
							{
								// Only GetErrorCode is inside the try; when it throws, the
								// JsonParseError dialog opens, the object is destroyed, and the
								// return skips setting IsFinish.
								try {
									errorCode = APIManager.GetErrorCode( node );
								} catch {
									Debug.Log("JSONパースエラー");
									errorCode = APIErrorCode.JsonParseError;
									StartCoroutine(error( errorCode, node, onError ));
									StopAllCoroutines();
									UnityEngine.MonoBehaviour.Destroy(gameObject);
									return;
								}
							}
						}
						else
						{
							errorCode = APIErrorCode.Empty;
						}

                        switch (errorCode)
                        {
                            case APIErrorCode.SUCCESS:
                                if (onSuccess != null)
                                {
                                    onSuccess(node);
                                }

                                this.Status = STATUS.Success;
                                break;
							// These server codes still count as success: the parsed node goes to
							// onSuccess, which leaves the caller to read the code from it.
							case APIErrorCode.ERROR__LOGIN_DMM_CONNECT_ID__FAIL:
							case APIErrorCode.ERROR__LOGIN_ID_PAUSED__FAIL:
								if (onSuccess != null)
								{
									onSuccess(node);
								}

								this.Status = STATUS.Success;
								break;
							case APIErrorCode.ERROR__SHOP_CHARGE_CASH__SHORTAGE_DMM_POINT:
							{
								if( onSuccess != null )
								{
									onSuccess(node);
								}

								this.Status = STATUS.Success;
							}break;
                            default:
                                Debug.Log("レスポンスエラー : " + errorCode);

								// Any other code, including Empty, enters the error flow, and its
								// retry action resends the same request.
								StartCoroutine(error(errorCode, node, onError, () => { request.Send(); }));

								// StartCoroutine runs error synchronously up to its first yield,
								// so the dialog already exists and Status is already Failure when
								// StopAllCoroutines cuts it off. DATA_VERSION is left running
								// because its branch yields on a resource-list download before it
								// creates its dialog.
								if(errorCode != APIErrorCode.DATA_VERSION)
								{
									StopAllCoroutines();
									UnityEngine.MonoBehaviour.Destroy(gameObject);
								}
                                // Returning here skips IsFinish, so Request stays in its wait
                                // loop.
                                return;
                        }
                    }
                    else
                    {
						StartCoroutine(error(APIErrorCode.ConnectionError, node, onError));
                    }
                }

				// Destroy takes effect at the end of the frame, so setting IsFinish afterwards
				// still runs.
				StopAllCoroutines();
				UnityEngine.MonoBehaviour.Destroy(gameObject);
                this.IsFinish = true;
                break;
        }	
    }

    /// <summary>
    /// Waits sec seconds, runs the optional beforeWork, then resends the same request.
    /// </summary>
    private IEnumerator coWaitAndRetry(HTTPRequest request, float sec, Action beforeWork = null)
    {
        Debug.Log("再リクエスト");
        yield return new WaitForSeconds(sec);

        if (beforeWork != null)
        {
            beforeWork();
        }

        request.Send();
    }

    private void addField(HTTPRequest request, string name, string param)
    {
        request.AddField(name, param);
    }

    /// <summary>
    /// Adds each Hashtable entry as a form field; a key or value that is not a string is passed as
    /// null by the as casts.
    /// </summary>
    private void addFiled(HTTPRequest request, Hashtable hash)
    {
        foreach (DictionaryEntry param in hash)
        {
            request.AddField(param.Key as string, param.Value as string);
        }
    }

    // json Dictionary Request
    public IEnumerator Request( string url, Func<Dictionary<string, Hashtable>> onSetup, Action<object> onSuccess, Action<APIErrorCode> onError = null, bool errorCheck = true, bool useBinary = false,
							   Action<float> progress = null )
    {
        // The callbacks and flags go into fields read later by OnRequestFinished, so a second
        // Request on the same instance replaces them.
        this.httpResponse = null;
        this.useBinary = useBinary;
        this.errorCheck = errorCheck;
        this.onSuccess = onSuccess;
        this.onError = onError;

        Debug.Log(string.Format("url = {0}", url));
        Uri uri = new Uri(url);

        bool isKeepAlive = false;

        // With keep-alive off, each send opens its own connection; OnRequestFinished is the
        // completion callback for this send and every resend.
        HTTPRequest httpRequest = new HTTPRequest(uri, HTTPMethods.Post, isKeepAlive, OnRequestFinished);

        httpRequest.AddHeader("Content-Type", "application/json; charset=UTF-8");

        // onSetup is called once; MiniJSON serializes its result and the text is sent as the value
        // of the form field "request".
        if (onSetup != null)
        {
            string data = MiniJSON.Json.Serialize(onSetup());
            Debug.Log(">>>>>>>>>> sendData >>>>>>>>>> \n" + data);
            httpRequest.AddField("request", data);
        }

        httpRequest.ConnectTimeout = new TimeSpan(0, 0, SERVER_TIMEOUT_SECOND);
        httpRequest.Timeout = new TimeSpan(0, 0, REQUEST_TIMEOUT_SECOND);

		// nowProgress is recorded even without a progress callback so a timeout retry can use it
		// as the new baseline. The reported fraction is (now - beforeProgress) / max, floored at
		// 0: now 500, baseline 0 and max 1000 give 0.5.
		httpRequest.OnProgress = (request, now, max) => 
		{
			nowProgress = now;
			
			if( progress != null )
			{ 
				Debug.Log(string.Format( "{0} / {1}", now, max ) );
				progress( (float)Mathf.Max(0, now - beforeProgress) / (float)max ); 
			}
		};
		
        // Request Start
        httpRequest.Send();

        // Yields once per frame until a branch of OnRequestFinished sets IsFinish.
        while (!this.IsFinish)
        {
            yield return null;
        }
    }

    // Hashtable Request
    public IEnumerator Request(string url, Func<Hashtable> onSetup, Action<object> onSuccess, Action<APIErrorCode> onError = null, bool errorCheck = true, bool useBinary = false,
							   Action<float> progress = null)
    {
        // Same flow as the dictionary overload; only the setup data is a Hashtable.
        this.httpResponse = null;
        this.useBinary = useBinary;
        this.errorCheck = errorCheck;
        this.onSuccess = onSuccess;
        this.onError = onError;

        Debug.Log(string.Format("url = {0}", url));
        Uri uri = new Uri(url);

        bool isKeepAlive = false;

        HTTPRequest httpRequest = new HTTPRequest(uri, HTTPMethods.Post, isKeepAlive, OnRequestFinished);

        httpRequest.AddHeader("Content-Type", "application/json; charset=UTF-8");

        if (onSetup != null)
        {
            string data = MiniJSON.Json.Serialize(onSetup());
            Debug.Log(">>>>>>>>>> sendData >>>>>>>>>> \n" + data);
            httpRequest.AddField("request", data);
        }

        httpRequest.ConnectTimeout = new TimeSpan(0, 0, SERVER_TIMEOUT_SECOND);
        httpRequest.Timeout = new TimeSpan(0, 0, REQUEST_TIMEOUT_SECOND);

		httpRequest.OnProgress = (request, now, max) => 
		                              	 	{
			nowProgress = now;
			
			if( progress != null )
			{ 
				Debug.Log(string.Format( "{0} / {1}", now, max ) );
				progress( (float)Mathf.Max(0, now - beforeProgress) / (float)max ); 
			}
		};
		
        // Request Start
        httpRequest.Send();

        while (!this.IsFinish)
        {
            yield return null;
        }
    }

	/// <summary>
	/// Shared failure path. onError runs first and the dialog second, so a caller's handler does
	/// not replace the built-in dialogs except in the default branch, which shows one only when
	/// onError is null. Status becomes Failure at the end in every case.
	/// </summary>
	private IEnumerator error( APIErrorCode errorCode, JsonNode node, Action<APIErrorCode> onError, Action onPositive = null, Action onNegative = null )  
	{ 
		SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicator.EndView();

		if( onError != null )
		{
			onError( errorCode );
		}
		bool isException = false;
		// apiidで通信エラーが起こった場合は特別処理
		if (node != null)
		{
			// A DB_DATA_UPDATE error whose info.api_id is "991" gets a retry dialog that calls
			// onPositive, and skips the code switch below.
			if (node.ContainsKey("info") && node["info"]["api_id"].ToString(false) == "991" &&
				errorCode == APIErrorCode.DB_DATA_UPDATE)
			{
				// リトライ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"通信エラー",
					string.Format("通信エラーが発生しました。\n(APIID:{0}、ERROR:{1})",
						node["info"]["api_id"].ToString(false),
						node["info"]["error_code"].Get<long>()),
					"リトライ",
					() =>
					{
						Debug.Log("リトライ1");
						if(onPositive != null)
						{
							Debug.Log("リトライ2");
							onPositive();
						}
					}, IXVEBEXManager.ModalDialogType.OS);
				isException = true;
			}
		}


		if (isException == false)
		{

			switch (errorCode)
			{
				case APIErrorCode.DATE_SWITCH:
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("日付変更", string.Format("{0}", "日付が変わりました"), "OK", () =>
					{
						SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
					});


				break;

				case APIErrorCode.DATA_VERSION:
					{
						// Waits for the resource-list download before showing the dialog; this is
						// the only branch that yields before its dialog exists, which is why
						// OnRequestFinished keeps the object alive for DATA_VERSION.
						yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.Test_DownLoadResourcesList());

						StopAllCoroutines();

						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
							"新しいデータがあります",
							"リソースのアップデートを行うためタイトルに戻ります。",
							"OK", () =>
							{
								// userdataのバージョンを更新しておく必要ありますね。
								// でないと最初に引き継ぎ確認ページとかに飛ばされてしまいます
								UserData.instance.data_ver = (int) node["info"]["data_ver"].Get<long>();
								// Asset bundles are unloaded and this object is destroyed here,
								// the cleanup OnRequestFinished skipped for this code.
								SingletonMonoBehaviour<AssetBundleManger>.instance.UnLoad();
								Destroy(gameObject);
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
							}, IXVEBEXManager.ModalDialogType.BROWSER);
						
					}break;

				// APP_VERSION, MAINTENANCE and TOKEN_VERIFY_CHECK read node["info"] without a null
				// check; these codes arrive only from the server-code check, where node is the
				// parsed response.
				case APIErrorCode.APP_VERSION:
					string versionText = string.Empty;
					versionText = "アプリが更新されました。\n新しいアプリをインストールしてください。";
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
						"新しいバージョンがあります",
						versionText, "OK", () =>
						{
							string scheme = string.Empty;
							// OK opens info.android_url_scheme with Application.OpenURL.
							scheme = node["info"]["android_url_scheme"].Get<string>();
							Application.OpenURL(scheme);
						}, IXVEBEXManager.ModalDialogType.OS);
					break;

				case APIErrorCode.MAINTENANCE:
					string text = node["info"]["message"].Get<string>();

					// The close button does nothing; the dialog only shows the server's message.
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("サービス終了のご案内", string.Format("{0}", text), "閉じる", () =>
					{

					}, IXVEBEXManager.ModalDialogType.OS);
					break;
				// Retry calls onPositive, which for both timeout states clears retryCount and
				// resends.
				case APIErrorCode.TimeOut:
					{
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
						"通信エラー",
						string.Format("通信環境を確認してください\n(ERROR:{0})", 9000),
						"リトライ", () =>
						{
							if (onPositive != null)
								onPositive();
						}, IXVEBEXManager.ModalDialogType.OS);
					}break;
				case APIErrorCode.ConnectionError:
					{
						string message = string.Empty;

						// The message depends on the build: store builds first, then R18, then the
						// default text.
						if (Define.IsStore())
						{
							message = Define.CLOSE_MESSAGE_STORE;
						}
						else if (SingletonMonoBehaviour<APIManager>.instance.isR18)
						{
							message = Define.CLOSE_MESSAGE_R18;
						}
						else
						{
							message = Define.CLOSE_MESSAGE;
						}

						// Here onPositive only chooses between the two messages, and neither close
						// button resends. Without a retry action the store message is shown
						// whatever the build.
						if(onPositive != null)
						{
							SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
								"サービス終了のご案内",
								string.Format(message),
								"閉じる", () =>
								{
							
								}, IXVEBEXManager.ModalDialogType.OS);
						}
						else
						{
							SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
								"サービス終了のご案内",
								string.Format(Define.CLOSE_MESSAGE_STORE),
								"閉じる", () =>
								{
							
								}, IXVEBEXManager.ModalDialogType.OS);

						}
					}break;
				// Parse failures offer only a return to the title screen.
				case APIErrorCode.JsonParseError:
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
							"通信エラー",
							string.Format("通信環境を確認してください\n(ERROR:{0})", 9002),
							"タイトル", () =>
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
							}, IXVEBEXManager.ModalDialogType.OS);
					}break;
				case APIErrorCode.TOKEN_VERIFY_CHECK:
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
							"通信エラー",
							string.Format("通信エラーが発生しました。\nタイトルに戻ります。\n(APIID:{0}、ERROR:{1})",
							node["info"]["api_id"].ToString(false),
							node["info"]["error_code"].Get<long>()),
							"タイトル",
							() =>
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
							}, IXVEBEXManager.ModalDialogType.OS);
					}break;
			// Unhandled codes show a dialog only when no onError was given. On the title screen
			// the sole button returns to the title; elsewhere the player can also just close it.
			default:
				if (onError == null)
				{
					if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.Title)
					{
						// Without a node the API id is empty and the error shown is the enum's
						// numeric value, as for Empty from a blank body.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
							"通信エラー",
							string.Format("通信エラーが発生しました。\n(APIID:{0}、ERROR:{1})",
							node != null ? node["info"]["api_id"].ToString(false) : string.Empty,
							node != null ? node["info"]["error_code"].Get<long>() : (long)errorCode),
							"タイトル",
							() =>
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
							}, IXVEBEXManager.ModalDialogType.OS);
					}
					else
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog(
							"通信エラー",
							string.Format("通信エラーが発生しました。\n(APIID:{0}、ERROR:{1})",
							node != null ? node["info"]["api_id"].ToString(false) : string.Empty,
							node != null ? node["info"]["error_code"].Get<long>() : (long)errorCode),
							"タイトル",
							() =>
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Title);
							},
							"閉じる",
							() =>
							{
								// nothing
							}
							, IXVEBEXManager.ModalDialogType.OS);
					}
				}
				break;
			}
		}

		// Reached for every code, the 991 retry case included, after its dialog has been created.
		Status = STATUS.Failure;

		yield return null;
	}
}
