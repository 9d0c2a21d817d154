/*
 * A Unity singleton component that wraps the game's HTTP API. Each API method is a coroutine that
 * passes Request two lambdas. The setup lambda builds one parameter table per server call, keyed
 * "0", "1" and so on. The success lambda reads the matching "index_0", "index_1" nodes of the JSON
 * reply into the shared Singleton stores UserData, MasterData and OtherData. Request clones an
 * APIRequest prefab through createRequest, picks the URL from the environment flags or an
 * override, and keeps the loading indicator up for the round trip. Most handlers first sync the
 * clock, token and player status through SetServerTime and SetPlayerInfo, and some calls rely on
 * state left by earlier ones, such as the battle id that APIBattleStart stores for
 * APIBattleResult.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using BL;

public partial class APIManager : SingletonMonoBehaviour<APIManager>
{
    [SerializeField] public bool isR18;
    /// <summary>
    /// Candidate endpoints filled in the Unity inspector. Which one is used is decided by the
    /// environment flags below, in BaseURL, WebViewURL and ServerName.
    /// </summary>
    [SerializeField] private string PlannerURL;
    [SerializeField] private string ClientURL;
    [SerializeField] private string DevelopURL;
    [SerializeField] private string StagingURL;
    [SerializeField] private string MasterURL;

    /// <summary>
    /// Environment selectors. When several are true, the first in the order Planner, Client,
    /// Develop, Staging wins. When none is true, the master URL and name are used.
    /// </summary>
    [SerializeField] public bool isPlannerURL;
    [SerializeField] public bool isClientURL;
    [SerializeField] public bool isDevelopURL;
    [SerializeField] public bool isStagingURL;

    /// <summary>
    /// Template that createRequest clones once per call. Each clone becomes a child of this object
    /// for as long as it exists.
    /// </summary>
    [SerializeField] private APIRequest prefabAPIRequest;

    /// <summary>
    /// Outcome flags of APIUserLogin. Both are cleared at the start of every login call and set at
    /// most one of them from the reply's error code, so they are meaningful only after that
    /// coroutine has finished.
    /// </summary>
    public bool isUserMake;
    public bool isRestAccount;
    /// <summary>
    /// Latest news id from the home batch in APIHomeStart. It is kept only in memory, unlike the id
    /// APINewsListGet persists to PlayerPrefs.
    /// </summary>
    public int ResponseNewsMaxId;

    /// <summary>
    /// Selects which fixed path GetUrlByType appends to the base URL. NORMAL means the base URL
    /// itself.
    /// </summary>
    public enum URLtype
    {
        NORMAL,
        LOGIN,
        SP_START,
        SP_LINK,
        DMM_LINK,
    }

    /// <summary>
    /// Runtime URL override. When non-empty it replaces the flag-selected URL in BaseURL, but
    /// WebViewURL, ServerName, ItemURL and IsMaster keep following the flags.
    /// </summary>
    public string JSURL = string.Empty;

    /// <summary>
    /// Holds the last news item loaded by APINewsGet. It is replaced by a new object on each
    /// successful call, so references taken earlier keep the old item.
    /// </summary>
    public OtherNews ResponseNewsDetail = new OtherNews();

    /// <summary>
    /// Endpoint for ordinary calls. A non-empty JSURL wins outright; otherwise the flags are tested
    /// in fixed order. For example, with JSURL empty and both isClientURL and isStagingURL true,
    /// ClientURL is returned because the Client test comes first. With all four flags false the
    /// result is MasterURL.
    /// </summary>
    public string BaseURL
    {
        get
        {
            if (!string.IsNullOrEmpty(JSURL))
            {
                return JSURL;
            }
            return isPlannerURL ? PlannerURL : isClientURL ? ClientURL : isDevelopURL ? DevelopURL : isStagingURL ? StagingURL : MasterURL;
        }
    }

    /// <summary>
    /// Prefix for the special entry points, made from BaseURL by deleting the text "exec".
    /// String.Replace removes every occurrence, not only a trailing one. A base ending in
    /// ".../api/exec" becomes ".../api/", and GetUrlByType then appends a path such as "login"; an
    /// "exec" elsewhere in the host or path would be removed too.
    /// </summary>
    private string BaseURLNoExec
    {
        get
        {
            string url = BaseURL;
            url = url.Replace("exec", string.Empty);
            return url;
        }
    }

    /// <summary>
    /// Maps a URLtype to a full URL. NORMAL returns BaseURL unchanged, including a JSURL override,
    /// while the other four cases append a fixed path to the exec-stripped base. A cast value
    /// outside the five members reaches default and returns an empty string rather than throwing,
    /// so callers must handle "".
    /// </summary>
    public string GetUrlByType(URLtype type)
    {
        string url = string.Empty;

        switch (type)
        {
            case URLtype.NORMAL:
                url = BaseURL;
                break;
            case URLtype.LOGIN:
                url = BaseURLNoExec + "login";
                break;
            case URLtype.SP_START:
                url = BaseURLNoExec + "sp_start";
                break;
            case URLtype.SP_LINK:
                url = BaseURLNoExec + "sp_link";
                break;
            case URLtype.DMM_LINK:
                url = BaseURLNoExec + "dmm_link";
                break;
            default:
                break;
        }

        return url;
    }

    /// <summary>
    /// Uses the same flag chain as BaseURL but ignores JSURL, so a web view keeps pointing at the
    /// configured environment even while a JSURL override redirects API calls.
    /// </summary>
    public string WebViewURL
    {
        get
        {
            return isPlannerURL ? PlannerURL : isClientURL ? ClientURL : isDevelopURL ? DevelopURL : isStagingURL ? StagingURL : MasterURL;
        }
    }

    /// <summary>
    /// Label for the active environment, derived with the same flag order as BaseURL. With all
    /// flags false it reports Master, and like WebViewURL it does not reflect a JSURL override.
    /// </summary>
    public string ServerName
    {
        get
        {
            return isPlannerURL ? "Planner" : isClientURL ? "Client" : isDevelopURL ? "Develop" : isStagingURL ? "Staging" : "Master";
        }
    }

    /// <summary>
    /// Icon address chosen with the same flag priority as BaseURL. The strings are fixed per
    /// environment rather than built from the serialized URL fields, so changing those fields in
    /// the inspector does not move this address.
    /// </summary>
    public string ItemURL
    {
        get
        {
            return isPlannerURL ? "http://203.0.113.10/images/wp_icon.jpg" : isClientURL ? "http://203.0.113.11/images/wp_icon.jpg" : isDevelopURL ? "http://203.0.113.12/images/wp_icon.jpg" : isStagingURL ? "http://203.0.113.13/images/wp_icon.jpg" : "http://203.0.113.13/images/wp_icon.jpg";
        }
    }

    /// <summary>
    /// True only when none of the four flags is set, which is exactly when BaseURL falls through to
    /// MasterURL. A JSURL override does not change this result.
    /// </summary>
    public bool IsMaster
    {
        get
        {
            return !isPlannerURL && !isClientURL && !isDevelopURL && !isStagingURL;
        }
    }

    /// <summary>
    /// Ties the older login path to the Client environment. The result always equals isClientURL,
    /// so both must be read together when that flag changes meaning.
    /// </summary>
    public bool IsOldLogin()
    {
        return isClientURL;
    }

    /// <summary>
    /// Constant platform code. It does not inspect the platform the build actually runs on.
    /// </summary>
    public int Platform
    {
        get
        {
            int platform = 1;
            return platform; // Android
        }
    }

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Static shorthand for the singleton instance provided by SingletonMonoBehaviour. It is the
    /// same object the setup lambdas reach through APIManager.instance.
    /// </summary>
    public static APIManager Get()
    {
        return APIManager.instance;
    }

    /// <summary>
    /// Runs one batched API call. The setup dictionary's keys "0", "1" and so on come back in the
    /// reply as "index_0", "index_1", which is how every success handler here finds its data. The
    /// request object is created first, then the indicator is shown, the APIRequest coroutine is
    /// awaited and the indicator is hidden. EndView runs only after the nested coroutine finishes,
    /// so the indicator stays up for the whole round trip.
    /// </summary>
    public IEnumerator Request
    (
        string apiName,
        Func<Dictionary<string, Hashtable>> setup,
        Action<object> success,
        Action<APIErrorCode> error = null,
        Loading.IndicatorType indicator = Loading.IndicatorType.None,
        bool errorCheck = true,
        bool useBinary = false,
        Action<float> progress = null,
        string specialURL = ""
    )
    {
        // baseAppend is the inverse of useBinary. A text request keeps the base or special URL,
        // while a binary request with a non-empty apiName uses apiName itself as the URL (see
        // createRequest).
        APIRequest request = createRequest(apiName, baseAppend: useBinary == false, specialURL: specialURL);
        // The API methods here pass Center. The default None is handed to StartView unchanged, and
        // each StartView is paired with the EndView after the request completes.
        ScreenManager.instance.loadingIndicator.StartView(indicator);

        // setup, success, error, errorCheck and progress are passed through untouched. The URL is
        // read back from the request object that createRequest filled in, so any override chosen
        // there applies.
        yield return StartCoroutine(request.Request(request.Url, setup, success, error, errorCheck, useBinary, progress));
        Debug.Log("リクエスト終了");
        ScreenManager.instance.loadingIndicator.EndView();
    }

    /// <summary>
    /// Same flow as the dictionary overload, for a setup lambda that returns a single parameter
    /// table. C# picks this overload when the lambda's return expression is a Hashtable, since a
    /// Hashtable does not convert to the Dictionary type. The account-link calls and the store
    /// login use it.
    /// </summary>
    public IEnumerator Request
    (
        string apiName,
        Func<Hashtable> setup,
        Action<object> success,
        Action<APIErrorCode> error = null,
        Loading.IndicatorType indicator = Loading.IndicatorType.None,
        bool errorCheck = true,
        bool useBinary = false,
        Action<float> progress = null,
        string specialURL = ""
    )
    {
        // URL choice matches the batched overload: a binary request swaps the base URL for
        // apiName, a text request keeps BaseURL or the given specialURL.
        APIRequest request = createRequest(apiName, baseAppend: useBinary == false, specialURL: specialURL);
        ScreenManager.instance.loadingIndicator.StartView(indicator);

        yield return StartCoroutine(request.Request(request.Url, setup, success, error, errorCheck, useBinary, progress));
        Debug.Log("リクエスト終了");
        ScreenManager.instance.loadingIndicator.EndView();
    }

    /// <summary>
    /// Builds the request object for one call. A non-empty specialURL replaces BaseURL. Then, if
    /// baseAppend is false and apiName is non-empty, apiName replaces either one. Traced from
    /// Request: useBinary false gives baseAppend true, so the URL stays BaseURL or specialURL.
    /// useBinary true gives baseAppend false, so a call named "APIGetCardData" would be sent to
    /// "APIGetCardData" itself. For text calls apiName therefore only labels the object.
    /// </summary>
    APIRequest createRequest(string apiName, bool baseAppend = true, string specialURL = "")
    {
        // URLが変な時、ここを疑え
        string url = string.IsNullOrEmpty(specialURL) ? BaseURL : specialURL;
        // An empty apiName never replaces the URL, even for binary requests, so that case keeps
        // the base or special URL.
        if (!string.IsNullOrEmpty(apiName) && !baseAppend)
        {
            url = apiName;
        }
        // Every call clones the prefab and parents it under this object, which is what
        // GetRequestCount counts. The object name carries apiName, so concurrent calls can be told
        // apart in the hierarchy.
        var request = Instantiate(prefabAPIRequest);
        request.transform.SetParent(gameObject.transform);
        request.gameObject.name = "Request - " + apiName;

        // The URL is stored on the object rather than returned separately, and Request reads it
        // from there when starting the transfer.
        request.Url = url;

        return request;
    }

    /// <summary>
    /// Reads info.error_code from a reply and casts the long to APIErrorCode. Any exception while
    /// indexing or converting is caught and reported as APIErrorCode.Empty, so a reply without an
    /// info block yields Empty rather than an exception. APIUserLogin, APIGetMission and
    /// APIGetDailyMission branch on this value themselves.
    /// </summary>
    public static APIErrorCode GetErrorCode(JsonNode node)
    {
        try
        {
            APIErrorCode code = (APIErrorCode)node["info"]["error_code"].Get<long>();
            return code;
        }
        catch
        {
            Debug.Log("Error");
            return APIErrorCode.Empty;
        }
    }

    /// <summary>
    /// True only for APIErrorCode.SUCCESS. Empty, which GetErrorCode returns for an unreadable
    /// reply, counts as failure, as does any server error code.
    /// </summary>
    public static bool CheckResult(JsonNode node)
    {

        APIErrorCode errorCode = APIManager.GetErrorCode(node);
        return errorCode == APIErrorCode.SUCCESS;
    }

    /// <summary>
    /// Counts APIRequest components on this object and its children, which covers the request
    /// objects createRequest parented here while they still exist. Unity's parameterless
    /// GetComponentsInChildren skips inactive objects, so a deactivated request is not counted.
    /// </summary>
    public int GetRequestCount()
    {
        int count = gameObject.GetComponentsInChildren<APIRequest>().Length;
        return count;
    }

    /// <summary>
    /// Convert.ToInt32 maps true to 1 and false to 0, the same mapping APIUserOption writes inline
    /// for its push flag.
    /// </summary>
    public int Bool2Int(bool b)
    {
        return System.Convert.ToInt32(b);
    }

    /// <summary>
    /// Any non-zero value counts as true, so -1 and 2 both give true. Only 0 gives false.
    /// </summary>
    public bool Int2Bool(int i)
    {
        return i != 0 ? true : false;
    }

    /// <summary>
    /// Reads the Android secure setting android_id through Unity's Java bridge. The current
    /// activity from UnityPlayer supplies a ContentResolver, which Settings.Secure.getString then
    /// queries, and the string it returns becomes the result.
    /// </summary>
    public string GetVendorID()
    {
        string vendorID = "UnityEditor";
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        vendorID = secure.CallStatic<string>("getString", contentResolver, "android_id");
        return vendorID;
    }

    #region API
    /// <summary>
    /// Fetches the login-bonus stamp boards in one call and stores them in OtherData. Each stamp
    /// entry becomes a LoginBonusBoard. Category 0 replaces LoginNormal and category 1 replaces
    /// LoginEvent with a clone, and that entry's squares are then appended to the stored clone.
    /// Entries of any other category are parsed but not stored.
    /// </summary>
    public IEnumerator APILoginBonus()
    {
        yield return StartCoroutine(
            Request(
                "APILoginBonus",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    // Headers are built inside setup, so they carry the token, session key and ids
                    // that UserData holds when setup runs, not when this coroutine was started.
                    // The same pattern is used in every call below.
                    RequestParameter param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1010");
                    // The key "0" is what makes this call's result appear under index_0 in the
                    // reply.
                    dic.Add("0", param.Parameter);
                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    // The clock and token are refreshed before the early return below, so even a
                    // reply without stamp_list updates them. Player status is not read in this
                    // handler.
                    SetServerTime(node);
                    JsonNode squareNode = node["index_0"]["stamp_list"];

                    // Without stamp_list the stored LoginNormal and LoginEvent boards are left
                    // exactly as they were.
                    if (!node["index_0"].ContainsKey("stamp_list"))
                    {
                        return;
                    }

                    int totalLogins = 0;
                    JsonNode listNodes = node["index_0"]["stamp_list"];
                    // A missing or empty list also leaves both boards untouched, because nothing
                    // below the guard runs.
                    if (listNodes != null && listNodes.Count > 0)
                    {
                        foreach (JsonNode listnode in listNodes)
                        {
                            JsonNode stampNode = listnode["stamp"];
                            BL.LoginBonusBoard bb = new BL.LoginBonusBoard(stampNode);

                            // The board is cloned before squares are added, so the squares go into
                            // the copy held by OtherData, not into bb. If two entries share a
                            // category, the later one replaces the earlier clone and only its
                            // squares remain.
                            if (bb.category == 0)
                            {
                                BL.OtherData.instance.LoginNormal = (BL.LoginBonusBoard)bb.Clone();
                            }
                            else if (bb.category == 1)
                            {
                                BL.OtherData.instance.LoginEvent = (BL.LoginBonusBoard)bb.Clone();
                            }


                            // Squares are read from the raw stamp node again and routed by the
                            // same category test. For a category other than 0 or 1 they are
                            // dropped together with the board.
                            JsonNode squareListNode = listnode["stamp"]["square"];
                            foreach (JsonNode squarenode in squareListNode)
                            {
                                BL.Square sq = new BL.Square(squarenode);

                                if (bb.category == 0)
                                {
                                    BL.OtherData.instance.LoginNormal.listsuare.Add(sq);
                                }
                                else if (bb.category == 1)
                                {
                                    BL.OtherData.instance.LoginEvent.listsuare.Add(sq);
                                }
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads the news list for one NewsType and, in the same round trip, the latest news id. The
    /// OtherData list is replaced on every success and is empty when the reply has no news. The max
    /// id is persisted to PlayerPrefs, unlike APIHomeStart, which keeps its copy only in
    /// ResponseNewsMaxId.
    /// </summary>
    public IEnumerator APINewsListGet(BL.NewsType nt)
    {
        yield return StartCoroutine(
            Request(
                "APINewsListGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1102");
                    // The enum goes out as its integer value, so the server sees the underlying
                    // number of nt.
                    param.SetParameter("type", (int)nt);
                    dic.Add("0", param.Parameter);

                    // A second table under key "1" batches the max-id call into the same request.
                    // Its result is read from index_1.
                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1100");
                    dic.Add("1", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // A fresh list is assigned before parsing, so a reply without news clears the
                    // earlier items instead of keeping them.
                    BL.OtherData.instance.otherNews = new List<OtherNews>();
                    JsonNode newsNodes = node["index_0"]["news_list"];
                    if (newsNodes != null && newsNodes.Count > 0)
                    {
                        foreach (JsonNode listnode in newsNodes)
                        {
                            BL.OtherNews on = new BL.OtherNews(listnode);
                            BL.OtherData.instance.otherNews.Add(on);
                        }
                    }

                    JsonNode newsMaxIdNode = node["index_1"]["max_id"]["id"];
                    // The long id is narrowed with an int cast, which in the default unchecked
                    // context wraps values above 2147483647 to negatives. PlayerPrefs.Save writes
                    // to storage at once rather than waiting for the application to quit.
                    PlayerPrefs.SetInt(Define.PLAYERPREFS_NEWS_MAX_ID, (int)newsMaxIdNode.Get<long>());
                    PlayerPrefs.Save();
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Builds a standalone banner-list parameter table so APIHomeStart can place it at key "0" of
    /// its batch. It sends no type parameter, whereas APIGetMasterData6 sends type 1 with the same
    /// api id.
    /// </summary>
    Hashtable APIMasterBannerGet()
    {
        RequestParameter param = new RequestParameter(APIManager.instance.UserRequestHeader());
        param.SetParameter("api_id", "IXVEBEX1101");

        return param.Parameter;
    }

    /// <summary>
    /// Fetches one news item by id and replaces ResponseNewsDetail with it. The coroutine returns
    /// nothing itself, so callers read that field after yielding on it.
    /// </summary>
    public IEnumerator APINewsGet(int id)
    {
        yield return StartCoroutine(
            Request(
                "APINewsGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1103");
                    param.SetParameter("id", id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode nodes = node["index_0"]["news_detail"];
                    // A new OtherNews object is stored, so code that kept the previous
                    // ResponseNewsDetail still sees the previous item.
                    ResponseNewsDetail = new OtherNews(nodes);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads the tree layout for a tree and a partner card into MasterData.treeData, replacing the
    /// previous list on success. The tree id goes out as a string while the card id stays an int.
    /// </summary>
    public IEnumerator APITreeMapGet(int treeId, int m_partner_card_id)
    {
        yield return StartCoroutine(
            Request(
                "APITreeMapGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1320");
                    param.SetParameter("id", treeId.ToString());
                    param.SetParameter("m_partner_card_id", m_partner_card_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode treeNode = node["index_0"]["tree"];
                    Singleton<MasterData>.instance.treeData = new List<BL.MD.TreeData>();
                    // There is no null or Count guard here, unlike most handlers, so the reply
                    // must contain index_0.tree for this loop to run.
                    foreach (JsonNode listnode in treeNode)
                    {
                        BL.MD.TreeData treeData = new BL.MD.TreeData(listnode);
                        Singleton<MasterData>.instance.treeData.Add(treeData);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces MasterData.battleEventPointReward with the point rewards for one area. The list is
    /// reassigned before the guard, so a reply without entries leaves it empty rather than keeping
    /// another area's rewards.
    /// </summary>
    public IEnumerator APIEventPointReward(int m_area_id)
    {
        yield return StartCoroutine(
            Request(
                "APIEventPointReward",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1521");
                    param.SetParameter("m_area_id", m_area_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    JsonNode eventPointRewardNode = node["index_0"]["event_point_reward"];

                    Singleton<MasterData>.instance.battleEventPointReward = new List<BL.MD.BattleEventPointReward>();
                    if (eventPointRewardNode != null && eventPointRewardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in eventPointRewardNode)
                        {
                            BL.MD.BattleEventPointReward eventPointReward = new BL.MD.BattleEventPointReward(listnode);
                            Singleton<MasterData>.instance.battleEventPointReward.Add(eventPointReward);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Batches five master-table calls and rebuilds five MasterData lists: cards, skills, leader
    /// skills, characters and items. Each list is reassigned before its guard, so an absent or
    /// empty node leaves an empty list. Characters and items are then reordered by their sort
    /// field, while the other three keep reply order.
    /// </summary>
    public IEnumerator APIGetMasterData()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1310");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1400");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1410");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1300");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1200");
                    dic.Add("4", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    // Batch positions map one to one onto setup keys: index_0 is the card call,
                    // index_1 the skill call and so on through index_4. Reordering the setup
                    // tables requires the same change here.
                    JsonNode cardNode = node["index_0"]["partner_card"];

                    Singleton<MasterData>.instance.cards = new List<BL.MD.Card>();
                    if (cardNode != null && cardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in cardNode)
                        {
                            BL.MD.Card card = new BL.MD.Card(listnode);
                            Singleton<MasterData>.instance.cards.Add(card);
                        }
                    }

                    // index_1 and index_2 both use the key "skill". Only the batch position tells
                    // plain skills from leader skills.
                    JsonNode skillNode = node["index_1"]["skill"];

                    Singleton<MasterData>.instance.skills = new List<BL.MD.Skill>();
                    if (skillNode != null && skillNode.Count > 0)
                    {
                        foreach (JsonNode listnode in skillNode)
                        {
                            BL.MD.Skill skill = new BL.MD.Skill(listnode);
                            Singleton<MasterData>.instance.skills.Add(skill);
                        }
                    }

                    JsonNode leaderSkillNode = node["index_2"]["skill"];

                    Singleton<MasterData>.instance.leaderSkills = new List<BL.MD.LeaderSkill>();
                    if (leaderSkillNode != null && leaderSkillNode.Count > 0)
                    {
                        foreach (JsonNode listnode in leaderSkillNode)
                        {
                            BL.MD.LeaderSkill leaderSkill = new BL.MD.LeaderSkill(listnode);
                            Singleton<MasterData>.instance.leaderSkills.Add(leaderSkill);
                        }
                    }

                    JsonNode charaNode = node["index_3"]["partner"];

                    Singleton<MasterData>.instance.characters = new List<BL.MD.Character>();
                    if (charaNode != null && charaNode.Count > 0)
                    {
                        foreach (JsonNode listnode in charaNode)
                        {
                            BL.MD.Character chara = new BL.MD.Character(listnode);
                            Singleton<MasterData>.instance.characters.Add(chara);
                        }
                    }

                    // LINQ OrderBy is a stable sort, so characters with equal sort values keep the
                    // server's order. ToList creates a new list, so references to the unsorted
                    // list taken earlier are not updated.
                    Singleton<MasterData>.instance.characters = Singleton<MasterData>.instance.characters.OrderBy(elem => elem.sort).ToList();

                    JsonNode itemNode = node["index_4"]["item"];

                    Singleton<MasterData>.instance.items = new List<BL.MD.Item>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.MD.Item item = new BL.MD.Item(listnode);
                            Singleton<MasterData>.instance.items.Add(item);
                        }
                    }

                    // Same stable reordering for items. Sort values 3, 1, 3 in reply order become
                    // 1, 3, 3, with the two 3s still in their original order.
                    Singleton<MasterData>.instance.items = Singleton<MasterData>.instance.items.OrderBy(elem => elem.sort).ToList();
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }


    /// <summary>
    /// Second master batch: rank experience, battle areas, blocks, stages and card experience
    /// tables, at index_0 through index_4 in setup order. Every list is reassigned before parsing,
    /// so each success gives a complete replacement and a missing node gives an empty list. No
    /// sorting is applied.
    /// </summary>
    public IEnumerator APIGetMasterData2()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData2",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1003");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1500");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1510");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1520");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1330");
                    dic.Add("4", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // expData
                    JsonNode playerExpNode = node["index_0"]["rank_exp"];

                    Singleton<MasterData>.instance.playerExp = new List<BL.MD.PlayerExp>();
                    if (playerExpNode != null && playerExpNode.Count > 0)
                    {
                        foreach (JsonNode listnode in playerExpNode)
                        {
                            BL.MD.PlayerExp playerExp = new BL.MD.PlayerExp(listnode);
                            Singleton<MasterData>.instance.playerExp.Add(playerExp);
                        }
                    }

                    // Areas, blocks and stages are stored as separate flat lists in reply order.
                    // Nothing here links a stage to its block or a block to its area.
                    JsonNode areaNode = node["index_1"]["area"];
                    Singleton<MasterData>.instance.battleArea = new List<BL.MD.BattleArea>();
                    if (areaNode != null && areaNode.Count > 0)
                    {
                        foreach (JsonNode listnode in areaNode)
                        {
                            BL.MD.BattleArea battleArea = new BL.MD.BattleArea(listnode);
                            Singleton<MasterData>.instance.battleArea.Add(battleArea);
                        }
                    }

                    JsonNode blockNode = node["index_2"]["block"];
                    Singleton<MasterData>.instance.battleBlock = new List<BL.MD.BattleBlock>();
                    if (blockNode != null && blockNode.Count > 0)
                    {
                        foreach (JsonNode listnode in blockNode)
                        {
                            BL.MD.BattleBlock battleBlock = new BL.MD.BattleBlock(listnode);
                            Singleton<MasterData>.instance.battleBlock.Add(battleBlock);
                        }
                    }

                    JsonNode stageNode = node["index_3"]["stage"];
                    Singleton<MasterData>.instance.battleStage = new List<BL.MD.BattleStage>();
                    if (stageNode != null && stageNode.Count > 0)
                    {
                        foreach (JsonNode listnode in stageNode)
                        {
                            BL.MD.BattleStage battleStage = new BL.MD.BattleStage(listnode);
                            Singleton<MasterData>.instance.battleStage.Add(battleStage);
                        }
                    }

                    JsonNode cardExpNode = node["index_4"]["card_exp"];
                    Singleton<MasterData>.instance.levelCards = new List<BL.MD.LevelCard>();
                    if (cardExpNode != null && cardExpNode.Count > 0)
                    {
                        foreach (JsonNode listnode in cardExpNode)
                        {
                            BL.MD.LevelCard levelCard = new BL.MD.LevelCard(listnode);
                            Singleton<MasterData>.instance.levelCards.Add(levelCard);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Third master batch covering main, card and event scenario tables, partner experience and
    /// expedition areas. The three scenario kinds share the StoryScenario type and are told apart
    /// only by the MasterData list each is added to. Every list is reassigned before parsing.
    /// </summary>
    public IEnumerator APIGetMasterData3()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData3",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1600");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1630");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1340");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1540");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1612");
                    dic.Add("4", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode scenarioMainNode = node["index_0"]["scenario_main"];

                    Singleton<MasterData>.instance.storyScenarios = new List<BL.MD.StoryScenario>();
                    if (scenarioMainNode != null && scenarioMainNode.Count > 0)
                    {
                        foreach (JsonNode listnode in scenarioMainNode)
                        {
                            BL.MD.StoryScenario storyScenario = new BL.MD.StoryScenario(listnode);
                            Singleton<MasterData>.instance.storyScenarios.Add(storyScenario);
                        }
                    }

                    // Card scenarios come from the "scenario_card" key of the second call. The
                    // local name differs from the key, so the key string is what must match the
                    // server.
                    JsonNode partenerScenarioNode = node["index_1"]["scenario_card"];
                    Singleton<MasterData>.instance.cardScenarios = new List<BL.MD.StoryScenario>();
                    if (partenerScenarioNode != null && partenerScenarioNode.Count > 0)
                    {
                        foreach (JsonNode listnode in partenerScenarioNode)
                        {
                            BL.MD.StoryScenario storyScenario = new BL.MD.StoryScenario(listnode);
                            Singleton<MasterData>.instance.cardScenarios.Add(storyScenario);
                        }
                    }

                    // exp partner
                    JsonNode partnerExpNode = node["index_2"]["sensitivity_exp"];
                    Singleton<MasterData>.instance.partnerExp = new List<BL.MD.PartnerExp>();
                    if (partnerExpNode != null && partnerExpNode.Count > 0)
                    {
                        foreach (JsonNode listnode in partnerExpNode)
                        {
                            BL.MD.PartnerExp staffEexp = new BL.MD.PartnerExp(listnode);
                            Singleton<MasterData>.instance.partnerExp.Add(staffEexp);
                        }
                    }

                    // Expedition areas from index_3 are what the expedition calls further down
                    // refer to by stage id.
                    JsonNode expFieldNode = node["index_3"]["expedition"];
                    Singleton<MasterData>.instance.expeditionAreas = new List<BL.MD.ExpeditionArea>();
                    if (expFieldNode != null && expFieldNode.Count > 0)
                    {
                        foreach (JsonNode listnode in expFieldNode)
                        {
                            BL.MD.ExpeditionArea expF = new BL.MD.ExpeditionArea(listnode);
                            Singleton<MasterData>.instance.expeditionAreas.Add(expF);
                        }
                    }

                    JsonNode eventScenarioNode = node["index_4"]["scenario_event"];
                    Singleton<MasterData>.instance.eventScenarios = new List<BL.MD.StoryScenario>();
                    if (eventScenarioNode != null && eventScenarioNode.Count > 0)
                    {
                        foreach (JsonNode listnode in eventScenarioNode)
                        {
                            BL.MD.StoryScenario storyScenario = new BL.MD.StoryScenario(listnode);
                            Singleton<MasterData>.instance.eventScenarios.Add(storyScenario);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Fourth master batch: home schedules, how-to pages, tree maximums, and side and sub-quest
    /// scenarios. How-to pages go to OtherData while the rest go to MasterData. Each list is
    /// reassigned before it is filled.
    /// </summary>
    public IEnumerator APIGetMasterData4()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData4",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1110");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1105");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1321");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1610");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1611");
                    dic.Add("4", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode homeNode = node["index_0"]["home_schedule"];

                    Singleton<MasterData>.instance.homeSchedule = new List<BL.MD.HomeSchedule>();
                    if (homeNode != null && homeNode.Count > 0)
                    {
                        foreach (JsonNode listnode in homeNode)
                        {
                            BL.MD.HomeSchedule home = new BL.MD.HomeSchedule(listnode);
                            Singleton<MasterData>.instance.homeSchedule.Add(home);
                        }
                    }

                    JsonNode howtoNode = node["index_1"]["howto"];

                    // The how-to list lives in OtherData rather than MasterData, so code looking
                    // for it must use that singleton.
                    Singleton<OtherData>.instance.howtoplays = new List<BL.HowToPlay>();
                    if (howtoNode != null && howtoNode.Count > 0)
                    {
                        foreach (JsonNode howtonode in howtoNode)
                        {
                            BL.HowToPlay howto = new BL.HowToPlay(howtonode);
                            Singleton<OtherData>.instance.howtoplays.Add(howto);
                        }
                    }

                    JsonNode treeMaxNode = node["index_2"]["tree_max"];
                    Singleton<MasterData>.instance.treeMax = new List<BL.MD.TreeMax>();
                    // tree_max is iterated without a null or Count guard, so the reply must
                    // include it for this loop to run.
                    foreach (JsonNode treemaxnode in treeMaxNode)
                    {
                        BL.MD.TreeMax treeMax = new BL.MD.TreeMax(treemaxnode);
                        Singleton<MasterData>.instance.treeMax.Add(treeMax);
                    }


                    // scenario_side entries are stored as battleScenarios. The local variable name
                    // reuses scenarioMainNode, but it holds the side list.
                    JsonNode scenarioMainNode = node["index_3"]["scenario_side"];

                    Singleton<MasterData>.instance.battleScenarios = new List<BL.MD.StoryScenario>();
                    if (scenarioMainNode != null && scenarioMainNode.Count > 0)
                    {
                        foreach (JsonNode listnode in scenarioMainNode)
                        {
                            BL.MD.StoryScenario storyScenario = new BL.MD.StoryScenario(listnode);
                            Singleton<MasterData>.instance.battleScenarios.Add(storyScenario);
                        }
                    }

                    JsonNode subquestScenarioNode = node["index_4"]["scenario_sub_quest"];
                    Singleton<MasterData>.instance.subScenarios = new List<BL.MD.StoryScenario>();
                    if (subquestScenarioNode != null && subquestScenarioNode.Count > 0)
                    {
                        foreach (JsonNode listnode in subquestScenarioNode)
                        {
                            BL.MD.StoryScenario storyScenario = new BL.MD.StoryScenario(listnode);
                            Singleton<MasterData>.instance.subScenarios.Add(storyScenario);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Fifth master batch: trophy rewards, config rows, drop items, tutorial cards and battle
    /// schedules. After the config rows load, recovery timers are parsed from config values into
    /// MasterData fields that other code reads directly.
    /// </summary>
    public IEnumerator APIGetMasterData5()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData5",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1530");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1001");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1201");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1002");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1522");
                    dic.Add("4", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode rewardNode = node["index_0"]["trophy"];

                    Singleton<MasterData>.instance.trophyreward = new List<BL.MD.TrophyReward>();
                    // trophy is iterated without a guard, so index_0.trophy must be present in the
                    // reply.
                    foreach (JsonNode listnode in rewardNode)
                    {
                        BL.MD.TrophyReward cashReward = new BL.MD.TrophyReward(listnode);
                        Singleton<MasterData>.instance.trophyreward.Add(cashReward);
                    }

                    JsonNode configsNode = node["index_1"]["config_list"];
                    Singleton<MasterData>.instance.configs = new List<BL.MD.Config>();
                    // The timers below are updated only when config rows arrive. An empty
                    // config_list leaves the list empty and all three timer fields at their
                    // earlier values.
                    if (configsNode != null && configsNode.Count > 0)
                    {
                        foreach (JsonNode listnode in configsNode)
                        {
                            BL.MD.Config drop = new BL.MD.Config(listnode);
                            Singleton<MasterData>.instance.configs.Add(drop);
                        }

                        // int.Parse throws FormatException on an empty or non-numeric string, so
                        // RECOVERY_AP_SECOND has to hold an integer whenever any config rows
                        // arrive.
                        Singleton<MasterData>.instance.StaminaRecoveryTime = int.Parse(Singleton<MasterData>.instance.GetConfigByType(BL.MD.Config.TYPE.RECOVERY_AP_SECOND));

                        // The two later timers are assigned only inside their guards. When a
                        // guard's lookup returns an empty string, the previous value is kept.
                        if (Singleton<MasterData>.instance.GetConfigByType(BL.MD.Config.TYPE.BP_RECOVERY_CASH_COST) != string.Empty)
                        {
                            Singleton<MasterData>.instance.BpRecoveryTime = int.Parse(Singleton<MasterData>.instance.GetConfigByType(BL.MD.Config.TYPE.RECOVERY_BP_SECOND));
                        }

                        if (Singleton<MasterData>.instance.GetConfigByType(BL.MD.Config.TYPE.BOSS_RECOVERY_SECOND) != string.Empty)
                        {
                            Singleton<MasterData>.instance.BossRecoverySeconds = int.Parse(Singleton<MasterData>.instance.GetConfigByType(BL.MD.Config.TYPE.BOSS_RECOVERY_SECOND));
                        }
                    }

                    JsonNode dropItemNode = node["index_2"]["item"];

                    // Drop items are reassigned before the guard, so an empty reply clears them.
                    Singleton<MasterData>.instance.dropItems = new List<BL.MD.DropItem>();
                    if (dropItemNode != null && dropItemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in dropItemNode)
                        {
                            BL.MD.DropItem dropItem = new BL.MD.DropItem(listnode);
                            Singleton<MasterData>.instance.dropItems.Add(dropItem);
                        }
                    }


                    // This reads config_list from index 3 but parses each entry as a TutorialCard,
                    // so it depends on IXVEBEX1002 returning tutorial-card rows under that key.
                    JsonNode configNode = node["index_3"]["config_list"];
                    Singleton<MasterData>.instance.tutorialCards = new List<BL.MD.TutorialCard>();
                    if (configNode != null && configNode.Count > 0)
                    {
                        foreach (JsonNode listnode in configNode)
                        {
                            BL.MD.TutorialCard card = new BL.MD.TutorialCard(listnode);
                            Singleton<MasterData>.instance.tutorialCards.Add(card);
                        }
                    }

                    JsonNode battleScheduleNode = node["index_4"]["battle_schedule"];

                    // Battle schedules are stored in reply order, with no filtering by date here.
                    Singleton<MasterData>.instance.battleSchedule = new List<BL.MD.BattleSchedule>();
                    if (battleScheduleNode != null && battleScheduleNode.Count > 0)
                    {
                        foreach (JsonNode listnode in battleScheduleNode)
                        {
                            BL.MD.BattleSchedule battleSchedule = new BL.MD.BattleSchedule(listnode);
                            Singleton<MasterData>.instance.battleSchedule.Add(battleSchedule);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Sixth batch: maximum rebirth data, total login-bonus squares and home popup banners. Unlike
    /// the other master loads, these lists are cleared and refilled only when the reply list is
    /// non-empty, so a missing or empty node keeps the earlier contents instead of emptying them.
    /// </summary>
    public IEnumerator APIGetMasterData6()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterData6",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1350");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1011");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1101");
                    // The banner api id is sent here with type 1, while APIMasterBannerGet sends
                    // it without a type. The results go to homePopup here and to banners in
                    // APIHomeStart.
                    param.SetParameter("type", 1);
                    dic.Add("2", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode partnerLiberationNode = node["index_0"]["max_rebirth"];
                    if (partnerLiberationNode != null && partnerLiberationNode.Count > 0)
                    {
                        // Clear empties the existing list in place rather than assigning a new
                        // one, so every holder of that list object sees the refill.
                        Singleton<OtherData>.instance.maxribirth.Clear();
                        foreach (JsonNode listnode in partnerLiberationNode)
                        {
                            BL.MD.MaxRebirthData maxrebirthdata = new BL.MD.MaxRebirthData(listnode);
                            Singleton<OtherData>.instance.maxribirth.Add(maxrebirthdata);
                        }
                    }

                    JsonNode totalLoginBonusNode = node["index_1"]["total_login_bonus"];
                    if (totalLoginBonusNode != null && totalLoginBonusNode.Count > 0)
                    {
                        Singleton<MasterData>.instance.totalLoginBonus.Clear();
                        foreach (JsonNode listnode in totalLoginBonusNode)
                        {
                            BL.Square square = new BL.Square(listnode);
                            // Total login-bonus squares reuse the BL.Square type that
                            // APILoginBonus and APIUserLogin build from their own nodes.
                            Singleton<MasterData>.instance.totalLoginBonus.Add(square);
                        }
                    }

                    JsonNode bannerNode = node["index_2"]["banner"];
                    if (bannerNode != null && bannerNode.Count > 0)
                    {
                        Singleton<MasterData>.instance.homePopup.Clear();
                        foreach (JsonNode listnode in bannerNode)
                        {
                            BL.MD.Banner banner = new BL.MD.Banner(listnode);
                            Singleton<MasterData>.instance.homePopup.Add(banner);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads how-to images and orders them by id. The list is reset on every success, but sorting
    /// runs only when entries arrived, so an empty reply leaves an empty list.
    /// </summary>
    public IEnumerator APIGetMasterHowtoImage()
    {
        yield return StartCoroutine(
            Request(
                "APIGetMasterHowtoImage",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1106");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    JsonNode howtoImageNode = node["index_0"]["play_img"];

                    Singleton<MasterData>.instance.HowtoImages = new List<BL.MD.HowtoImage>();
                    if (howtoImageNode != null && howtoImageNode.Count > 0)
                    {
                        foreach (JsonNode listnode in howtoImageNode)
                        {
                            BL.MD.HowtoImage card = new BL.MD.HowtoImage(listnode);
                            Singleton<MasterData>.instance.HowtoImages.Add(card);
                        }
                        // OrderBy is stable and ToList replaces the reference stored in
                        // MasterData, so equal ids keep reply order.
                        Singleton<MasterData>.instance.HowtoImages = Singleton<MasterData>.instance.HowtoImages.OrderBy(elem => elem.id).ToList();
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Fetches ranking rewards for one battle area. The m_area_id argument is sent under the
    /// parameter name m_battle_area_id, and the rewards are read from the reply key raking_reward.
    /// Both strings must match the server exactly.
    /// </summary>
    public IEnumerator APISubjugationReward(int m_area_id)
    {
        yield return StartCoroutine(
            Request(
                "APISubjugationReward",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1523");
                    param.SetParameter("m_battle_area_id", m_area_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    JsonNode subjugationRewardNode = node["index_0"]["raking_reward"];

                    // The reward list is reset before the guard, so an area without rewards leaves
                    // an empty list. The id sort runs only for a non-empty reply.
                    Singleton<MasterData>.instance.battleSubjugationReward = new List<BL.MD.BattleSubjugationReward>();
                    if (subjugationRewardNode != null && subjugationRewardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in subjugationRewardNode)
                        {
                            BL.MD.BattleSubjugationReward subjugationReward = new BL.MD.BattleSubjugationReward(listnode);
                            Singleton<MasterData>.instance.battleSubjugationReward.Add(subjugationReward);
                        }
                        Singleton<MasterData>.instance.battleSubjugationReward = Singleton<MasterData>.instance.battleSubjugationReward.OrderBy(elem => elem.id).ToList();
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }


    // 1. ガチャ交換アイテムリスト
    public IEnumerator APIGetExchangeList(int id, Action<APIErrorCode> errorAction = null)
    {
        // Loads the exchange lineup for one item id into OtherData.exchangelineup. The list is
        // cleared in place and then filled from index_0.partner_card. The error lambda logs the
        // code and forwards it to errorAction when one was given; with null it only logs.
        yield return StartCoroutine(
            Request(
                "APIGetExchangeList",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1202");
                    param.SetParameter("m_item_id", id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // 一覧リスト
                    JsonNode itemNode = node["index_0"]["partner_card"];
                    // Clearing happens before the guard, so an empty reply leaves an empty lineup
                    // rather than the previous item's lineup.
                    Singleton<OtherData>.instance.exchangelineup.Clear();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        JsonNode listNodes = node["index_0"]["partner_card"];
                        foreach (JsonNode listnode in listNodes)
                        {
                            BL.MD.ExchangeLineup item = new BL.MD.ExchangeLineup(listnode);
                            Singleton<OtherData>.instance.exchangelineup.Add(item);
                        }
                    }
                    // Logs the resulting lineup size as a warning on every success, including
                    // zero.
                    Debug.LogWarning("____" + Singleton<OtherData>.instance.exchangelineup.Count.ToString());
                },
                error: (APIErrorCode error) =>
            {
                Debug.Log("error:" + error);
                if (errorAction != null)
                {
                    // errorAction receives the raw APIErrorCode, so the caller decides what to
                    // show. Success state is not touched on this path.
                    errorAction(error);
                }
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Exchanges an item for a partner card and refreshes the inventory. The old userItems list is
    /// first cleared in place and then replaced by a new list built from index_0.item_list. Code
    /// still holding the previous list therefore sees it empty, not stale.
    /// </summary>
    public IEnumerator APIExchangeCard(int itemid, int cardid, Action<APIErrorCode> errorAction = null)
    {
        yield return StartCoroutine(
            Request(
                "APIExchangeCard",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0121");
                    param.SetParameter("m_item_id", itemid);
                    param.SetParameter("m_partner_card_id", cardid);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    // The in-place Clear runs before the reply is even cast, so it happens on
                    // every success regardless of reply content.
                    Singleton<UserData>.instance.userItems.Clear();
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    // Player info is applied before the item list is rebuilt. The two come from
                    // different parts of the reply, so their order does not change the result.
                    SetPlayerInfo(node);

                    // user items

                    JsonNode itemNode = node["index_0"]["item_list"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }
                },
                error: (APIErrorCode error) =>
            {
                // Same forwarding pattern as APIGetExchangeList: log, then hand the code to
                // errorAction only when it is non-null.
                Debug.Log("error:" + error);
                if (errorAction != null)
                {
                    errorAction(error);
                }
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }


    // 1. ガチャ情報取得
    public IEnumerator APIGetGachaList(int id)
    {
        // Loads one gacha's lineup into OtherData.lineups. Only the first element of the gacha
        // array is read: its type is stored in the static LineUp.lineuptype and its items become
        // the lineup. The list is cleared first, so an empty reply leaves it empty with lineuptype
        // unchanged.
        yield return StartCoroutine(
            Request(
                "APIGetGachaList",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1920");
                    // The id is sent as a string here, while APIGachaPlay and APIGachaCheckTicket
                    // send gacha ids as ints.
                    param.SetParameter("id", id.ToString());
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // 一覧リスト
                    JsonNode itemNode = node["index_0"]["gacha"];
                    Singleton<OtherData>.instance.lineups.Clear();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        // lineuptype is static, so it is shared by all LineUp uses and reflects
                        // only the most recent load with content.
                        BL.LineUp.lineuptype = (int)node["index_0"]["gacha"][0]["type"].Get<long>();

                        JsonNode listNodes = node["index_0"]["gacha"][0]["items"];
                        foreach (JsonNode listnode in listNodes)
                        {
                            BL.MD.GachaLineup item = new BL.MD.GachaLineup(listnode);
                            Singleton<OtherData>.instance.lineups.Add(item);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 2. アイテムマスタデータ取得
    public IEnumerator APIGetItemList()
    {
        // Rebuilds MasterData.shopitemlist from shop_cash_list, clearing the existing list in
        // place. The loop has no null guard, so the key must be present in every reply.
        yield return StartCoroutine(
            Request(
                "APIGetItemList",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1970");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // 一覧リスト
                    JsonNode listNodes = node["index_0"]["shop_cash_list"];
                    Singleton<MasterData>.instance.shopitemlist.Clear();
                    foreach (JsonNode listnode in listNodes)
                    {
                        BL.MD.ShopItemList item = new BL.MD.ShopItemList(listnode);
                        Singleton<MasterData>.instance.shopitemlist.Add(item);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 3. ポイント交換アイテムマスタデータ取得
    public IEnumerator APIGetShopExchangeList()
    {
        // Loads point-exchange entries and splits them in two. After success pointexchangelist
        // holds exactly two lists: [0] with every entry whose type is not 3 and [1] with those
        // whose type is 3. For types 1, 3, 2 in reply order, [0] gets the type-1 and type-2
        // entries and [1] the type-3 entry.
        yield return StartCoroutine(
            Request(
                "APIGetShopExchangeList",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1980");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    // 一覧リスト
                    JsonNode listNodes = node["index_0"]["shop_exchange_list"];
                    // Clearing the outer list before adding keeps it at two entries. Without it,
                    // each reload would append another pair.
                    Singleton<MasterData>.instance.pointexchangelist.Clear();

                    List<BL.MD.PointExchange> itemlist = new List<BL.MD.PointExchange>();
                    List<BL.MD.PointExchange> materiallist = new List<BL.MD.PointExchange>();
                    foreach (JsonNode listnode in listNodes)
                    {
                        BL.MD.PointExchange item = new BL.MD.PointExchange(listnode);
                        // Any type other than 3, including unexpected ones, lands in the first
                        // list.
                        if (item.type == 3)
                        {
                            materiallist.Add(item);
                        }
                        else
                        {
                            itemlist.Add(item);
                        }
                    }
                    Singleton<MasterData>.instance.pointexchangelist.Add(itemlist);
                    Singleton<MasterData>.instance.pointexchangelist.Add(materiallist);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Logs in and loads the daily, event and total login-bonus squares. The outcome is reported
    /// through isUserMake and isRestAccount, which are reset before the call so a caller can test
    /// them after the coroutine returns.
    /// </summary>
    public IEnumerator APIUserLogin()
    {
        // Cleared up front, before the request is even sent, so flags from a previous login cannot
        // leak into this result, including when the call fails.
        isUserMake = false;
        isRestAccount = false;
        yield return StartCoroutine(
            Request(
                "APIUserLogin",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0001");
                    if (isClientURL)
                    {
                        string tmpdmm = string.Empty;
                        if (!string.IsNullOrEmpty(Singleton<UserData>.instance.dmm_id))
                        {
                            tmpdmm = Singleton<UserData>.instance.dmm_id;
                            Debug.Log("dmm_id2:" + tmpdmm);
                        }
                        else
                        {
                            tmpdmm = System.Guid.NewGuid().ToString();
                            Debug.Log("dmm_id3:" + tmpdmm);
                        }
                        Debug.Log("Google用処理を記述してください:");
                    }
                    else
                    {
                        // Outside the Client environment the stored dmm_id is sent as is, even
                        // when it is empty.
                        param.SetParameter("dmm_id", Singleton<UserData>.instance.dmm_id);
                    }
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);
                // One error code sets isUserMake and another sets isRestAccount. In either case
                // player info and the bonus lists are left untouched.
                if (GetErrorCode(node) == APIErrorCode.ERROR__LOGIN_DMM_CONNECT_ID__FAIL)
                {
                    isUserMake = true;
                }
                else if (GetErrorCode(node) == APIErrorCode.ERROR__LOGIN_ID_PAUSED__FAIL)
                {
                    isRestAccount = true;
                }
                else
                {
                    // Only a reply without those two codes updates player status and rebuilds the
                    // three bonus lists.
                    SetPlayerInfo(node);


                    // login bonus
                    JsonNode bonusDailyNode = node["index_0"]["bonus"]["daily"];

                    // Each of the three bonus lists is reassigned before its guard, so a login
                    // without that bonus kind leaves an empty list.
                    Singleton<UserData>.instance.loginbonusDailys = new List<Square>();
                    if (bonusDailyNode != null && bonusDailyNode.Count > 0)
                    {
                        foreach (JsonNode listnode in bonusDailyNode)
                        {
                            BL.Square bonus = new BL.Square(listnode);
                            Singleton<UserData>.instance.loginbonusDailys.Add(bonus);
                        }
                    }

                    JsonNode bonusEventNode = node["index_0"]["bonus"]["event"];

                    Singleton<UserData>.instance.loginbonusEvents = new List<Square>();
                    if (bonusEventNode != null && bonusEventNode.Count > 0)
                    {
                        foreach (JsonNode listnode in bonusEventNode)
                        {
                            BL.Square bonus = new BL.Square(listnode);
                            Singleton<UserData>.instance.loginbonusEvents.Add(bonus);
                        }
                    }

                    JsonNode bonusTotalNode = node["index_0"]["bonus"]["total"];

                    Singleton<UserData>.instance.loginbonustotals = new List<Square>();
                    if (bonusTotalNode != null && bonusTotalNode.Count > 0)
                    {
                        foreach (JsonNode listnode in bonusTotalNode)
                        {
                            BL.Square bonus = new BL.Square(listnode);
                            Singleton<UserData>.instance.loginbonustotals.Add(bonus);
                        }
                    }

                    // When at least one daily bonus square came back, the saved hide id for the
                    // home news popup is deleted. The popup's hidden state is therefore reset on
                    // such logins and kept otherwise.
                    if (Singleton<UserData>.instance.loginbonusDailys.Count > 0)
                    {
                        PlayerPrefs.DeleteKey(Define.PLAYERPREFS_HOME_NEWS_POPUP_HIDE_ID);
                    }
                }
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Account-creation call. On success only the clock, token and player status are updated from
    /// the reply through SetServerTime and SetPlayerInfo.
    /// </summary>
    public IEnumerator APIUserMake(string name)
    {
        yield return StartCoroutine(
            Request(
                "APIUserMake",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0002");
                    string tmpdmm = string.Empty;
                    if (!string.IsNullOrEmpty(Singleton<UserData>.instance.dmm_id))
                    {
                        tmpdmm = Singleton<UserData>.instance.dmm_id;
                    }
                    else
                    {
                        tmpdmm = System.Guid.NewGuid().ToString();
                    }
                    Debug.Log("Google用処理を記述してください:");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);

                SetPlayerInfo(node);
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Fetches cash-expiry data. The first argument only labels the request object, since text
    /// calls use the base URL. cashLimit is reset to a default UserCashLimit and replaced with a
    /// parsed one only when index_0 has content.
    /// </summary>
    public IEnumerator APIGetCashLimit()
    {
        yield return StartCoroutine(
            Request(
                "U_EXPIRATION_DATE_CLOSE_CASH",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0003");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);
                SetPlayerInfo(node);
                JsonNode cashNodes = node["index_0"];

                // The default is assigned before the guard, so an empty reply leaves a default
                // object rather than the previous limits.
                Singleton<UserData>.instance.cashLimit = new UserCashLimit();

                if (cashNodes != null && cashNodes.Count > 0)
                {
                    Singleton<UserData>.instance.cashLimit = new UserCashLimit(cashNodes);
                }
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reads the accumulated total_price from index_0 into UserData. The key is read without a
    /// presence check, and the long is narrowed to int.
    /// </summary>
    public IEnumerator APIGetPaymentInfo()
    {
        yield return StartCoroutine(
            Request(
                "U_GET_PAYMENT_INFO",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0004");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);
                SetPlayerInfo(node);
                JsonNode cashNodes = node["index_0"];

                Singleton<UserData>.instance.total_price = (int)cashNodes["total_price"].Get<long>();
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Sends the chosen age_type and reads back total_price in the same way as APIGetPaymentInfo.
    /// SetPlayerInfo also refreshes age_type and age_type_update_time from the info block.
    /// </summary>
    public IEnumerator APIUpdatePaymentInfo(int age_type)
    {
        yield return StartCoroutine(
            Request(
                "U_UPDATE_PAYMENT_INFO",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0005");
                    param.SetParameter("age_type", age_type);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);
                SetPlayerInfo(node);
                JsonNode cashNodes = node["index_0"];

                Singleton<UserData>.instance.total_price = (int)cashNodes["total_price"].Get<long>();
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces UserData.userCards with the full card list from index_0.card. An empty reply yields
    /// an empty card list, not the old one.
    /// </summary>
    public IEnumerator APIGetCardData()
    {
        yield return StartCoroutine(
            Request(
                "APIGetCardData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4000");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode cardNode = node["index_0"]["card"];

                    Singleton<UserData>.instance.userCards = new List<UserCard>();
                    if (cardNode != null && cardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in cardNode)
                        {
                            BL.UserCard card = new BL.UserCard(listnode);
                            Singleton<UserData>.instance.userCards.Add(card);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Batches the card-list call with the item-list call so both inventories refresh in one round
    /// trip. Cards come from index_0 and items from index_1, and the request reuses the name
    /// APIGetCardData.
    /// </summary>
    public IEnumerator APIGetCardDataAndItemData()
    {
        yield return StartCoroutine(
            Request(
                "APIGetCardData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4000");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0110");
                    dic.Add("1", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode cardNode = node["index_0"]["card"];

                    Singleton<UserData>.instance.userCards = new List<UserCard>();
                    if (cardNode != null && cardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in cardNode)
                        {
                            BL.UserCard card = new BL.UserCard(listnode);
                            Singleton<UserData>.instance.userCards.Add(card);
                        }
                    }

                    // user items

                    JsonNode itemNode = node["index_1"]["item_list"];

                    // The item list is rebuilt as a new list, as in APIUseItem, so references to
                    // the old list keep their previous contents.
                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Uses one item, rebuilds userItems from the reply, and then calls SetPush for the AP flag
    /// with zero and an empty message. The same call follows the other AP recoveries in this class.
    /// </summary>
    public IEnumerator APIUseItem(int m_item_id)
    {
        yield return StartCoroutine(
            Request(
                "APIUseItem",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0120");
                    param.SetParameter("m_item_id", m_item_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // user items

                    JsonNode itemNode = node["index_0"]["item_list"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }

                    // キャンセル処理
                    BL.Utility.SetPush(BL.PushNotificationFlag.AP, 0, string.Empty);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }


    /// <summary>
    /// BP counterpart of APIUseItem. It applies the same item refresh, then calls SetPush for the
    /// BP flag with zero and an empty message.
    /// </summary>
    public IEnumerator APIUseItemBp(int m_item_id)
    {
        yield return StartCoroutine(
            Request(
                "APIUseItemBP",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0122");
                    param.SetParameter("m_item_id", m_item_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // user items

                    JsonNode itemNode = node["index_0"]["item_list"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }

                    BL.Utility.SetPush(BL.PushNotificationFlag.BP, 0, string.Empty);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Saves the push-notification option. The flag is sent as 1 for true and 0 for false, the
    /// mapping Bool2Int also gives.
    /// </summary>
    public IEnumerator APIUserOption(bool isPush)
    {
        yield return StartCoroutine(
            Request(
                "APIUserOption",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0191");
                    param.SetParameter("push", isPush ? 1 : 0);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);
                SetPlayerInfo(node);
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces UserData.userPresents with the present-box contents, leaving an empty list when the
    /// box is empty.
    /// </summary>
    public IEnumerator APIPresentListGet()
    {
        yield return StartCoroutine(
            Request(
                "APIPresentListGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0200");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode presentNode = node["index_0"]["present"];
                    Singleton<UserData>.instance.userPresents = new List<UserPresent>();
                    if (presentNode != null && presentNode.Count > 0)
                    {
                        foreach (JsonNode listnode in presentNode)
                        {
                            BL.UserPresent present = new BL.UserPresent(listnode);
                            Singleton<UserData>.instance.userPresents.Add(present);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Claims presents and applies what the claim produced: items, the received list, card
    /// exchanges, rebirth results, stocked cards and new cards, then the mission counters.
    /// </summary>
    public IEnumerator APIPresentGet(int id = -1)
    {
        yield return StartCoroutine(
            Request(
                "APIPresentGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0201");
                    // -1 is the default sentinel. With it no id parameter is sent at all.
                    if (id != -1)
                    {
                        param.SetParameter("id", id);
                    }
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // user items
                    JsonNode itemNode = node["index_0"]["item_list"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }

                    // receive_list is reassigned before its guard, so a claim that received
                    // nothing leaves an empty list.
                    JsonNode presentNode = node["index_0"]["receive_list"];
                    Singleton<UserData>.instance.presentReceiveList = new List<UserPresent>();
                    if (presentNode != null && presentNode.Count > 0)
                    {
                        foreach (JsonNode listnode in presentNode)
                        {
                            BL.UserPresent present = new BL.UserPresent(listnode);
                            Singleton<UserData>.instance.presentReceiveList.Add(present);
                        }
                    }

                    // card_exchange, card_rebirth, card_stock and card_new are iterated without
                    // null checks on the nodes themselves, so the reply must carry all four keys.
                    // Null elements inside them are skipped.
                    JsonNode cardExchangeNode = node["index_0"]["card_exchange"];
                    Singleton<OtherData>.instance.limitBreakItemCard.Clear();
                    foreach (JsonNode item in cardExchangeNode)
                    {
                        if (item != null)
                        {
                            BL.MD.LimitBreakItemCard data = new BL.MD.LimitBreakItemCard(item);
                            Singleton<OtherData>.instance.limitBreakItemCard.Add(data);
                        }
                    }
                    // 2.　限界突破結果よう
                    JsonNode cardRebirthNode = node["index_0"]["card_rebirth"];
                    Singleton<OtherData>.instance.gachalimitbreak.Clear();
                    foreach (JsonNode item in cardRebirthNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, 0, 0);
                            Singleton<OtherData>.instance.gachalimitbreak.Add(data);
                        }
                    }

                    // 3. ストック登録
                    JsonNode cardStockNode = node["index_0"]["card_stock"];
                    Singleton<OtherData>.instance.gachastock.Clear();
                    foreach (JsonNode item in cardStockNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, "0");
                            // Only the card id of each stocked card is kept, so gachastock is a
                            // list of ids rather than result objects.
                            Singleton<OtherData>.instance.gachastock.Add(data.cardId);
                        }
                    }

                    JsonNode cardNewNode = node["index_0"]["card_new"];
                    Singleton<OtherData>.instance.gachanewcards.Clear();
                    foreach (JsonNode item in cardNewNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, 0);
                            Singleton<OtherData>.instance.gachanewcards.Add(data);
                        }
                    }

                    // Player info is applied again after the card lists, then the mission counters
                    // are updated from index_0 through SetMissionStatus.
                    SetPlayerInfo(node);
                    SetMissionStatus(node["index_0"]);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Stores the raw stage JSON nodes for the normal, point, gacha and time stage groups in
    /// UserData without parsing them. The nodes are assigned directly, so whoever reads them parses
    /// the reply structure.
    /// </summary>
    public IEnumerator APIUserStageListGet()
    {
        yield return StartCoroutine(
            Request(
                "APIUserStageListGet",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0300");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // stage
                    JsonNode normalStageNode = node["index_0"]["stage_normal"];
                    JsonNode eventStageNode = node["index_0"]["stage_point"];
                    JsonNode eventGachaStageNode = node["index_0"]["stage_gacha"];
                    JsonNode timeStageNode = node["index_0"]["stage_time"];
                    Singleton<UserData>.instance.jsonNodeUserStageListNormal = normalStageNode;
                    Singleton<UserData>.instance.jsonNodeUserStageListEvent = eventStageNode;
                    Singleton<UserData>.instance.jsonNodeUserStageListEventGacha = eventGachaStageNode;
                    Singleton<UserData>.instance.jsonNodeUserStageListTime = timeStageNode;
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reads event points for one event area. eventp and eventAccumurationPoint are zeroed first
    /// and set only when their keys exist, so a reply without them reports 0. The reward list is
    /// replaced only when rewards arrive; otherwise the previous eventGetReward list stays.
    /// </summary>
    public IEnumerator APIGetEventPoint(int event_area_id)
    {
        yield return StartCoroutine(
            Request(
                "U_EVENT_POINT_GET",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0301");
                    param.SetParameter("event_area_id", event_area_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    JsonNode pointNode = node["index_0"];
                    Singleton<UserData>.instance.eventp = 0;
                    Singleton<UserData>.instance.eventAccumurationPoint = 0;
                    // Each key is checked on its own, so a reply with point but without
                    // accumulation_point gives the point and a zero accumulation.
                    if (pointNode.ContainsKey("point"))
                    {
                        Singleton<UserData>.instance.eventp = (int)pointNode["point"].Get<long>();
                    }
                    if (pointNode.ContainsKey("accumulation_point"))
                    {
                        Singleton<UserData>.instance.eventAccumurationPoint = (int)pointNode["accumulation_point"].Get<long>();
                    }

                    JsonNode eventGetNode = node["index_0"]["reward"];
                    if (eventGetNode != null && eventGetNode.Count > 0)
                    {
                        // A new list is created only inside the guard, which is why an empty
                        // reward node keeps the older rewards.
                        Singleton<UserData>.instance.eventGetReward = new List<BL.MD.EventGetReward>();
                        foreach (JsonNode itemnode in eventGetNode)
                        {
                            if (itemnode != null)
                            {
                                BL.MD.EventGetReward data = new BL.MD.EventGetReward(itemnode);
                                Singleton<UserData>.instance.eventGetReward.Add(data);
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reads raid rank and accumulated points for a battle area. raidAccumurationPoint is zeroed
    /// first but raidRanking is not, so a reply without rank keeps the previous rank. Rewards go
    /// into the same eventGetReward list that APIGetEventPoint fills, replaced only when present.
    /// </summary>
    public IEnumerator APIGetRaidRanking(int m_battle_area_id)
    {
        yield return StartCoroutine(
            Request(
                "U_EVENT_POINT_GET",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0302");
                    param.SetParameter("m_battle_area_id", m_battle_area_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    JsonNode rankNode = node["index_0"]["ranking"];
                    Singleton<UserData>.instance.raidAccumurationPoint = 0;
                    if (rankNode.ContainsKey("rank"))
                    {
                        Singleton<UserData>.instance.raidRanking = (int)rankNode["rank"].Get<long>();
                    }
                    if (rankNode.ContainsKey("accumulation_point"))
                    {
                        Singleton<UserData>.instance.raidAccumurationPoint = (int)rankNode["accumulation_point"].Get<long>();
                    }

                    JsonNode eventGetNode = node["index_0"]["reward"];
                    if (eventGetNode != null && eventGetNode.Count > 0)
                    {
                        Singleton<UserData>.instance.eventGetReward = new List<BL.MD.EventGetReward>();
                        foreach (JsonNode itemnode in eventGetNode)
                        {
                            if (itemnode != null)
                            {
                                BL.MD.EventGetReward data = new BL.MD.EventGetReward(itemnode);
                                Singleton<UserData>.instance.eventGetReward.Add(data);
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads raid monsters and the subjugation list for a battle area. raidMonsters is replaced
    /// only when monsters arrive, while raidSubjugationList is reset on every success, so the two
    /// lists follow different rules on an empty reply.
    /// </summary>
    public IEnumerator APIGetRaidDamage(int m_battle_area_id)
    {
        yield return StartCoroutine(
            Request(
                "U_SUBJUGATION_DAMAGE_GET",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0303");
                    param.SetParameter("m_battle_area_id", m_battle_area_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode monsterNode = node["index_0"]["monster_list"];
                    if (monsterNode != null && monsterNode.Count > 0)
                    {
                        Singleton<UserData>.instance.raidMonsters = new List<BL.MD.RaidMonster>();
                        foreach (JsonNode itemnode in monsterNode)
                        {
                            if (itemnode != null)
                            {
                                BL.MD.RaidMonster data = new BL.MD.RaidMonster(itemnode);
                                Singleton<UserData>.instance.raidMonsters.Add(data);
                            }
                        }
                    }

                    // The subjugation list is reset before its node is read, so a reply without
                    // subjugation_list leaves it empty.
                    Singleton<UserData>.instance.raidSubjugationList = new List<BL.MD.RaidSubjugationList>();
                    JsonNode subjugationListNode = node["index_0"]["subjugation_list"];
                    if (subjugationListNode != null && subjugationListNode.Count > 0)
                    {
                        foreach (JsonNode itemnode in subjugationListNode)
                        {
                            if (itemnode != null)
                            {
                                Debug.Log("GetEnemyDamage");
                                BL.MD.RaidSubjugationList data = new BL.MD.RaidSubjugationList(itemnode);
                                Singleton<UserData>.instance.raidSubjugationList.Add(data);
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reports tutorial progress with the given id, 0 by default. The reply refreshes player
    /// status, including tutorialStep through SetPlayerInfo, and the mission counters.
    /// </summary>
    public IEnumerator APIUserTutorial(int id = 0)
    {
        yield return StartCoroutine(
            Request(
                "APIUserTutorial",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0400");
                    param.SetParameter("id", id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    JsonNode tutorialNode = node["index_0"]["tutorial"];
                    SetMissionStatus(node["index_0"]);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }


    /// <summary>
    /// Sends the tutorial card choice and replaces the whole userCards list with index_0.card.
    /// After success userCards holds exactly the cards in the reply.
    /// </summary>
    public IEnumerator APIUserTutorialCard(int m_card_id)
    {
        yield return StartCoroutine(
            Request(
                "APIUserTutorialCard",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0401");
                    param.SetParameter("m_card_id", m_card_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    JsonNode tutorial_CardNode = node["index_0"]["card"];
                    Singleton<UserData>.instance.userCards = new List<UserCard>();
                    if (tutorial_CardNode != null && tutorial_CardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in tutorial_CardNode)
                        {
                            BL.UserCard tutorial_Card = new BL.UserCard(listnode);
                            Singleton<UserData>.instance.userCards.Add(tutorial_Card);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Sends the old and new device tokens in one call. The reply only refreshes the clock and
    /// player status.
    /// </summary>
    public IEnumerator APIUserDeviceToken(string device_token, string new_device_token)
    {
        yield return StartCoroutine(
            Request(
                "U_DEVICE_TOKEN",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0402");
                    param.SetParameter("device_token", device_token);
                    param.SetParameter("new_device_token", new_device_token);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads read-state for five scenario kinds. Each list is reset before parsing, so a kind
    /// missing from the reply becomes empty. UnreadScenarioSet runs last, so it sees all five lists
    /// already rebuilt.
    /// </summary>
    public IEnumerator APIGetUserScenario()
    {
        yield return StartCoroutine(
            Request(
                "APIGetUserScenario",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0600");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode mainNode = node["index_0"]["scenario_main"];
                    JsonNode subquestNode = node["index_0"]["scenario_sub_quest"];
                    JsonNode battleNode = node["index_0"]["scenario_battle_mission"];
                    JsonNode eventNode = node["index_0"]["scenario_event"];
                    JsonNode partnerNode = node["index_0"]["scenario_partner"];

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    //mainストーリー読了情報
                    Singleton<UserData>.instance.userScenarioMain = new List<UserScenario>();
                    if (mainNode != null && mainNode.Count > 0)
                    {
                        foreach (JsonNode listnode in mainNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioMain.Add(userScenario);
                        }
                    }

                    //サブクエストストーリー読了情報
                    Singleton<UserData>.instance.userScenarioSub = new List<UserScenario>();
                    if (subquestNode != null && subquestNode.Count > 0)
                    {
                        foreach (JsonNode listnode in subquestNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioSub.Add(userScenario);
                        }
                    }

                    //戦闘任務読了情報
                    Singleton<UserData>.instance.userScenarioBattle = new List<UserScenario>();
                    if (battleNode != null && battleNode.Count > 0)
                    {
                        foreach (JsonNode listnode in battleNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioBattle.Add(userScenario);
                        }
                    }

                    //イベントストーリー読了情報
                    Singleton<UserData>.instance.userScenarioEvent = new List<UserScenario>();
                    if (eventNode != null && eventNode.Count > 0)
                    {
                        foreach (JsonNode listnode in eventNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioEvent.Add(userScenario);
                        }
                    }

                    //パートナーストーリー読了情報
                    Singleton<UserData>.instance.userScenarioPartner = new List<UserScenario>();
                    if (partnerNode != null && partnerNode.Count > 0)
                    {
                        foreach (JsonNode listnode in partnerNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioPartner.Add(userScenario);
                        }
                    }

                    // Must stay after the five rebuilds. Called earlier, it would compute from the
                    // previous lists.
                    Singleton<UserData>.instance.UnreadScenarioSet();
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Marks a scenario read and merges the returned read-state. Unlike APIGetUserScenario, a
    /// kind's list is replaced only when the reply carries entries for it, so the other kinds keep
    /// their current lists before UnreadScenarioSet recomputes.
    /// </summary>
    public IEnumerator APIScenarioRead(int scenarioId, int type = 0)
    {
        yield return StartCoroutine(
            Request(
                "APIScenarioRead",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0601");
                    param.SetParameter("m_scenario_id", scenarioId);
                    // type defaults to 0 and is sent with every call together with the scenario
                    // id.
                    param.SetParameter("type", type);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode mainNode = node["index_0"]["scenario_main"];
                    JsonNode subquestNode = node["index_0"]["scenario_sub_quest"];
                    JsonNode battleNode = node["index_0"]["scenario_battle_mission"];
                    JsonNode eventNode = node["index_0"]["scenario_event"];
                    JsonNode partnerNode = node["index_0"]["scenario_partner"];

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    //mainストーリー読了情報
                    if (mainNode != null && mainNode.Count > 0)
                    {
                        Debug.Log("scenario_main");
                        Singleton<UserData>.instance.userScenarioMain = new List<UserScenario>();
                        foreach (JsonNode listnode in mainNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioMain.Add(userScenario);
                        }
                    }

                    //サブクエストストーリー読了情報
                    if (subquestNode != null && subquestNode.Count > 0)
                    {
                        Debug.Log("scenario_sub_quest");
                        Singleton<UserData>.instance.userScenarioSub = new List<UserScenario>();
                        foreach (JsonNode listnode in subquestNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioSub.Add(userScenario);
                        }
                    }

                    //戦闘任務読了情報
                    if (battleNode != null && battleNode.Count > 0)
                    {
                        Debug.Log("scenario_battle_mission");
                        Singleton<UserData>.instance.userScenarioBattle = new List<UserScenario>();
                        foreach (JsonNode listnode in battleNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioBattle.Add(userScenario);
                        }
                    }

                    //イベントストーリー読了情報
                    if (eventNode != null && eventNode.Count > 0)
                    {
                        Debug.Log("scenario_event");
                        Singleton<UserData>.instance.userScenarioEvent = new List<UserScenario>();
                        foreach (JsonNode listnode in eventNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioEvent.Add(userScenario);
                        }
                    }

                    //パートナーストーリー読了情報
                    if (partnerNode != null && partnerNode.Count > 0)
                    {
                        Debug.Log("scenario_partner");
                        Singleton<UserData>.instance.userScenarioPartner = new List<UserScenario>();
                        foreach (JsonNode listnode in partnerNode)
                        {
                            UserScenario userScenario = new UserScenario(listnode);
                            Singleton<UserData>.instance.userScenarioPartner.Add(userScenario);
                        }
                    }

                    // Runs after the partial update, so unchanged kinds feed into the recount with
                    // their existing lists.
                    Singleton<UserData>.instance.UnreadScenarioSet();
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces userMemories with the still list for the given type and group. An empty reply
    /// clears the list.
    /// </summary>
    public IEnumerator APIGetUserMemories(int type, int group_id)
    {
        yield return StartCoroutine(
            Request(
                "APIGetUserMemories",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0610");
                    param.SetParameter("type", type);
                    param.SetParameter("group_id", group_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode memoriesNode = node["index_0"]["still_list"];
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    Singleton<UserData>.instance.userMemories = new List<UserMemories>();
                    if (memoriesNode != null && memoriesNode.Count > 0)
                    {
                        foreach (JsonNode listnode in memoriesNode)
                        {
                            UserMemories userMemory = new UserMemories(listnode);
                            Singleton<UserData>.instance.userMemories.Add(userMemory);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Registers a view of one still. Only the clock and player status are refreshed, and no list
    /// is changed.
    /// </summary>
    public IEnumerator APIStillCountUp(int m_still_id)
    {
        yield return StartCoroutine(
            Request(
                "APIStillCountUp",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0611");
                    param.SetParameter("m_still_id", m_still_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads panel or event missions. errorCheck is false, so this handler inspects the error code
    /// itself. On DB_DATA_NOTHING it resets the list and info for the requested type and returns
    /// without touching the clock or player status.
    /// </summary>
    public IEnumerator APIGetMission(int type)
    {
        yield return StartCoroutine(
            Request(
                "GET_MISSION",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0700");
                    param.SetParameter("type", type);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    APIErrorCode errorcode = GetErrorCode(node);
                    if (errorcode == APIErrorCode.DB_DATA_NOTHING)
                    {
                        // Only types 0 and 1 are reset here. Another type value returns with
                        // nothing changed.
                        if (type == 0)
                        {
                            Singleton<UserData>.instance.userPanelMissions = new List<UserMission>();
                            Singleton<UserData>.instance.missionPanelInfo = new MissionPanelInfo();
                        }
                        else if (type == 1)
                        {
                            Singleton<UserData>.instance.userEventMissions = new List<UserMission>();
                            Singleton<UserData>.instance.missionEventInfo = new MissionPanelInfo();
                        }
                        return;
                    }

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode panelNode = node["index_0"]["mission_panel"];
                    JsonNode missionListNode = node["index_0"]["mission_panel"]["square"];

                    JsonNode rewardNode = node["index_0"]["mission_panel"]["complete_reward"];

                    // The branch is chosen from the type in the reply's mission_panel, not from
                    // the requested type. Without a panel it stays -1 and nothing is stored.
                    int getType = -1;
                    if (panelNode != null)
                    {
                        getType = (int)panelNode["type"].Get<long>();
                    }

                    if (getType == 0)
                    {
                        Singleton<UserData>.instance.userPanelMissions = new List<UserMission>();
                        if (missionListNode != null)
                        {
                            foreach (JsonNode listnode in missionListNode)
                            {
                                UserMission data = new UserMission(listnode, false);
                                Singleton<UserData>.instance.userPanelMissions.Add(data);
                            }
                        }
                        // missionPanelInfo is built from the panel and its complete_reward node
                        // and replaces the earlier info object.
                        Singleton<UserData>.instance.missionPanelInfo = new MissionPanelInfo(panelNode, rewardNode);

                        // Counts missions whose status is 1. Statuses 1, 0, 1 give missionPanel =
                        // 2.
                        Singleton<UserData>.instance.missionPanel = Singleton<UserData>.instance.userPanelMissions.Count(elem => elem.status == 1);
                    }
                    else if (getType == 1)
                    {
                        Singleton<UserData>.instance.userEventMissions = new List<UserMission>();
                        if (missionListNode != null)
                        {
                            foreach (JsonNode listnode in missionListNode)
                            {
                                UserMission data = new UserMission(listnode, false);
                                Singleton<UserData>.instance.userEventMissions.Add(data);
                            }
                        }
                        Singleton<UserData>.instance.missionEventInfo = new MissionPanelInfo(panelNode, rewardNode);
                        Debug.Log("BL.UserData.instance.userEventMissions.Count:" + Singleton<UserData>.instance.userEventMissions.Count);
                        Debug.Log("BL.UserData.instance.missionEventInfo:" + Singleton<UserData>.instance.missionEventInfo.name);

                        // Same count for event missions, stored in missionEvent.
                        Singleton<UserData>.instance.missionEvent = Singleton<UserData>.instance.userEventMissions.Count(elem => elem.status == 1);
                    }
                }
            , indicator: Loading.IndicatorType.Center, errorCheck: false
            )
        );
    }

    /// <summary>
    /// Claims a panel's reward and sets missionPanelInfo.status from the reply: 2 when the complete
    /// list is non-empty, otherwise 0. The complete node is read with no null guard, so it must be
    /// present.
    /// </summary>
    public IEnumerator APIPanelMissionSendPresent(int panel_id)
    {
        yield return StartCoroutine(
            Request(
                "APIDailyMissionSendPresent",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0701");
                    param.SetParameter("panel_id", panel_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;

                SetServerTime(node);

                SetPlayerInfo(node);

                JsonNode missionListNode = node["index_0"]["mission_panel"]["complete"];
                Singleton<UserData>.instance.missionPanelInfo.status = missionListNode.Count > 0 ? 2 : 0;//status=0が受領済み
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads daily missions with errorCheck false. Here the clock and player status are applied
    /// before the error check, so they update even when no missions exist. DB_DATA_NOTHING then
    /// leaves an empty list and a zero count.
    /// </summary>
    public IEnumerator APIGetDailyMission()
    {
        yield return StartCoroutine(
            Request(
                "GET_DAILY_MISSION",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0710");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;

                SetServerTime(node);

                SetPlayerInfo(node);

                APIErrorCode errorcode = GetErrorCode(node);
                if (errorcode == APIErrorCode.DB_DATA_NOTHING)
                {
                    Singleton<UserData>.instance.userDailyMissions = new List<UserMission>();
                    Singleton<UserData>.instance.missionDaily = 0;
                }
                else
                {
                    JsonNode missionListNode = node["index_0"]["mission_daily"];

                    Singleton<UserData>.instance.userDailyMissions = new List<UserMission>();
                    if (missionListNode != null && missionListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in missionListNode)
                        {
                            BL.UserMission bl = new BL.UserMission(listnode, true);
                            Singleton<UserData>.instance.userDailyMissions.Add(bl);
                        }
                    }
                    // missionDaily counts entries with status 1, the same rule APIGetMission uses
                    // for the panel and event counts.
                    Singleton<UserData>.instance.missionDaily = Singleton<UserData>.instance.userDailyMissions.Count(elem => elem.status == 1);
                }
            }
            , indicator: Loading.IndicatorType.Center, errorCheck: false
            )
        );
    }

    /// <summary>
    /// Claims the daily mission rewards in one call without any id. The reply refreshes only the
    /// clock and player status; the daily list is not updated here.
    /// </summary>
    public IEnumerator APIDailyMissionSendPresent()
    {
        yield return StartCoroutine(
            Request(
                "APIDailyMissionSendPresent",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0711");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                JsonNode missionListNode = node["index_0"]["mission_daily"];
                SetServerTime(node);

                SetPlayerInfo(node);
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Spends currency on AP recovery. After the player refresh, SetPush is called for AP with zero
    /// and an empty message.
    /// </summary>
    public IEnumerator APIUseStoneApHeal()
    {
        yield return StartCoroutine(
            Request(
                "APIUseStoneApHeal",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0800");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);

                    // キャンセル処理
                    BL.Utility.SetPush(BL.PushNotificationFlag.AP, 0, string.Empty);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// BP version of APIUseStoneApHeal, with the SetPush call made for the BP flag.
    /// </summary>
    public IEnumerator APIUseStoneBpHeal()
    {
        yield return StartCoroutine(
            Request(
                "APIUseStoneBpHeal",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0801");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);
                    BL.Utility.SetPush(BL.PushNotificationFlag.BP, 0, string.Empty);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Plays a gacha and stores each result group in OtherData: drawn results, limit-break item
    /// cards, rebirth results, stocked card ids and new cards. Each list is cleared in place before
    /// refilling. Unlike most handlers, the clock, player info and mission counters are applied
    /// last, after all lists are rebuilt.
    /// </summary>
    public IEnumerator APIGachaPlay(int id, int consumegachatype, int playcount, int ticket_id = -1)
    {
        yield return StartCoroutine(
            Request(
                "APIGachaPlay",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0900");
                    param.SetParameter("gacha_id", id);
                    param.SetParameter("consume_type", consumegachatype);
                    param.SetParameter("multiple", playcount);
                    // A ticket id is sent only when the caller passes one. The default -1 means
                    // none.
                    if (ticket_id != -1)
                    {
                        param.SetParameter("ticket_id", ticket_id);
                    }
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    // 1. ガチャ結果
                    JsonNode resultNodes = node["index_0"]["gacha_result"];
                    Singleton<OtherData>.instance.gacharesults.Clear();

                    // gacha_result and the four card_* keys are iterated without guards on the
                    // nodes, so all five must be in the reply.
                    foreach (JsonNode resultNode in resultNodes)
                    {
                        BL.MD.GachaResult result = new BL.MD.GachaResult(resultNode);
                        Singleton<OtherData>.instance.gacharesults.Add(result);
                    }

                    int cnt = Singleton<OtherData>.instance.gacharesults.Count;

                    // 2.　限界突破結果よう
                    JsonNode cardExchangeNode = node["index_0"]["card_exchange"];
                    Singleton<OtherData>.instance.limitBreakItemCard.Clear();
                    foreach (JsonNode item in cardExchangeNode)
                    {
                        if (item != null)
                        {
                            BL.MD.LimitBreakItemCard data = new BL.MD.LimitBreakItemCard(item);
                            Singleton<OtherData>.instance.limitBreakItemCard.Add(data);
                        }
                    }

                    // 2.　限界突破結果よう
                    JsonNode cardRebirthNode = node["index_0"]["card_rebirth"];
                    Singleton<OtherData>.instance.gachalimitbreak.Clear();
                    foreach (JsonNode item in cardRebirthNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, 0, 0);
                            Singleton<OtherData>.instance.gachalimitbreak.Add(data);
                        }
                    }

                    // 3. ストック登録
                    JsonNode cardStockNode = node["index_0"]["card_stock"];
                    Singleton<OtherData>.instance.gachastock.Clear();
                    foreach (JsonNode item in cardStockNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, "0");
                            Singleton<OtherData>.instance.gachastock.Add(data.cardId);
                        }
                    }

                    JsonNode cardNewNode = node["index_0"]["card_new"];
                    Singleton<OtherData>.instance.gachanewcards.Clear();
                    foreach (JsonNode item in cardNewNode)
                    {
                        if (item != null)
                        {
                            BL.MD.GachaResult data = new BL.MD.GachaResult(item, 0, 0);
                            Singleton<OtherData>.instance.gachanewcards.Add(data);
                        }
                    }

                    // These run after the lists, so a failure while parsing the lists leaves the
                    // clock, currency and mission counts as they were.
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    SetMissionStatus(node["index_0"]);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reads the ticket item for a gacha. The whole index_0 node is parsed as one UserItem, and a
    /// clone of it is stored as OtherData.gachaticket.
    /// </summary>
    public IEnumerator APIGachaCheckTicket(int gachaid)
    {
        yield return StartCoroutine(
            Request(
                "APIGachaCheckTicket",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0910");
                    param.SetParameter("id", gachaid);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);
                    JsonNode itemNode = node["index_0"];
                    UserItem item = new UserItem(itemNode);
                    Singleton<OtherData>.instance.gachaticket = (UserItem)item.Clone();
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Builds the gacha menu as three lists in OtherData.listgacha: [0] standard, [1] rare, step-up
    /// and buy-only, [2] event. Types outside these five are dropped. listgacha ends with exactly
    /// three lists, empty ones included.
    /// </summary>
    public IEnumerator APIGetGachaType()
    {
        yield return StartCoroutine(
            Request(
                "APIGetGachaType",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0950");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);
                    JsonNode gachaNode = node["index_0"]["gacha_list"];
                    List<GachaTest> liststandard = new List<GachaTest>();
                    List<GachaTest> listspecial = new List<GachaTest>();
                    List<GachaTest> listevent = new List<GachaTest>();
                    if (gachaNode != null && gachaNode.Count > 0)
                    {
                        foreach (JsonNode listnode in gachaNode)
                        {
                            // A limit_count below 1 means no cap. With a cap of 10 and 3 single
                            // plus 7 multiple plays, 10 <= 10 holds and the gacha is skipped; with
                            // 9 plays in total it is kept.
                            GachaTest data = new GachaTest(listnode);
                            // ガチャ回数上限チェック
                            // 回数上限設定のあるガチャかつ上限回数に達していたら無視する
                            if (1 <= data.limit_count && data.limit_count <= data.single_play_count + data.multiple_play_count)
                            {
                                Debug.Log("■■■■■■■■■■■■■■■■■■■■■■ 上限を超えた回数ガチャ除外 ■■■■■■■■■■■■■■■■■■■■■■ " + data.id);
                                continue;
                            }
                            // The five type tests are independent ifs, not else-ifs, but a value
                            // can match at most one of them, so each gacha is added once.
                            if (data.type == TESTGACHA.STANDARD)
                            {
                                liststandard.Add(data);
                            }
                            if (data.type == TESTGACHA.RARE)
                            {
                                listspecial.Add(data);
                            }
                            if (data.type == TESTGACHA.EVENT)
                            {
                                listevent.Add(data);
                            }
                            if (data.type == TESTGACHA.STEPUP)
                            {
                                listspecial.Add(data);
                            }
                            if (data.type == TESTGACHA.BUYONLY)
                            {
                                listspecial.Add(data);
                            }
                        }
                    }

                    // The outer list is cleared before the three lists are added, so repeated
                    // loads do not stack extra entries.
                    Singleton<OtherData>.instance.listgacha.Clear();
                    Singleton<OtherData>.instance.listgacha.Add(liststandard);
                    Singleton<OtherData>.instance.listgacha.Add(listspecial);
                    Singleton<OtherData>.instance.listgacha.Add(listevent);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Buys a shop item; count defaults to 1. Only the clock and player status are read back, so
    /// currency changes reach UserData through SetPlayerInfo.
    /// </summary>
    public IEnumerator APIPurchaseItem(int id, int count = 1)
    {
        yield return StartCoroutine(
            Request(
                "APIPurchaseItem",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0970");
                    param.SetParameter("id", id);
                    param.SetParameter("count", count);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Sells or exchanges items; count defaults to 1. As with purchase, the result is visible only
    /// through the player status fields.
    /// </summary>
    public IEnumerator APISellExchangeItem(int id, int count = 1)
    {
        yield return StartCoroutine(
            Request(
                "APISellExchangeItem",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0971");
                    param.SetParameter("id", id);
                    param.SetParameter("count", count);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads the purchasable currency list, incomplete charges and two charge-related strings.
    /// shopdiamondlist and listChargeIncomplete are cleared in place and refilled. The two strings
    /// are overwritten only when their nodes are present, so a missing key keeps the earlier value.
    /// </summary>
    public IEnumerator APIGetDiamondList()
    {
        yield return StartCoroutine(
            Request(
                "APIGetDiamondList",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0980");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);

                    JsonNode diamondListNode = node["index_0"]["shop_item_list"];

                    Singleton<MasterData>.instance.shopdiamondlist.Clear();
                    if (diamondListNode != null && diamondListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in diamondListNode)
                        {
                            // false is passed as the second Charge argument here, while
                            // APIGetShopList passes true for the same list.
                            BL.MD.Charge data = new BL.MD.Charge(listnode, false);
                            Singleton<MasterData>.instance.shopdiamondlist.Add(data);
                        }
                    }

                    //チャージ失敗リスト
                    JsonNode chargeListNode = node["index_0"]["shop_charge_incomplete"];

                    // The incomplete-charge list is cleared before its guard, so a reply without
                    // entries leaves it empty.
                    Singleton<UserData>.instance.listChargeIncomplete.Clear();

                    if (chargeListNode != null && chargeListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in chargeListNode)
                        {
                            BL.MD.ChargeIncomplete data = new BL.MD.ChargeIncomplete(listnode);
                            Singleton<UserData>.instance.listChargeIncomplete.Add(data);
                        }
                    }

                    // チャージコールバック
                    JsonNode callbackNode = node["index_0"]["shop_charge_callback"];
                    if (callbackNode != null)
                    {
                        Singleton<UserData>.instance.shop_charge_callback = callbackNode.GetString();
                    }

                    JsonNode finishNode = node["index_0"]["shop_charge_finish"];
                    if (finishNode != null)
                    {
                        Singleton<UserData>.instance.shop_charge_finish = finishNode.GetString();
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Registers a charge with its master id, payment id and order time. Only the clock and player
    /// status come back into state.
    /// </summary>
    public IEnumerator APICashChargeRequest(int m_charge_id, string payment_id, string order_time)
    {
        yield return StartCoroutine(
            Request(
                "APICashChargeRequest",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0990");
                    param.SetParameter("m_charge_id", m_charge_id);
                    param.SetParameter("payment_id", payment_id);
                    param.SetParameter("order_time", order_time);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Confirms a charge by payment id. State updates are limited to the clock and player status.
    /// </summary>
    public IEnumerator APICashChargeConfirm(string payment_id)
    {
        yield return StartCoroutine(
            Request(
                "APICashChargeConfirm",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0991");
                    param.SetParameter("payment_id", payment_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode itemNode = node["index_0"]["charge"];
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Cancels a pending charge by payment id, with the same reply handling as confirm.
    /// </summary>
    public IEnumerator APICashChargeCancel(string payment_id)
    {
        yield return StartCoroutine(
            Request(
                "APICashChargeCancel",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0992");
                    param.SetParameter("payment_id", payment_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Submits a store receipt and signature. Both callbacks are invoked without null checks, so
    /// callers must pass both. okAction receives index_0.status, or -1 when the reply lacks it, and
    /// errorAction is called with no code after logging.
    /// </summary>
    public IEnumerator APIPayment(string receipt, string signature, Action<int> okAction, Action errorAction)
    {
        yield return StartCoroutine(
            Request(
                "APIPayment",
                setup: () =>
                {
                    // Regex.Unescape turns escape sequences back into characters, so {\"id\":1}
                    // becomes {"id":1}. It runs when setup is invoked and reassigns the captured
                    // parameter.
                    receipt = System.Text.RegularExpressions.Regex.Unescape(receipt);

                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0993");
                    param.SetParameter("receipt", receipt);
                    param.SetParameter("signature", signature);

                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    int status = -1;
                    if (node["index_0"].ContainsKey("status"))
                    {
                        status = (int)node["index_0"]["status"].Get<long>();
                    }
                    okAction(status);
                }
            ,
                error: (APIErrorCode error) =>
            {
                Debug.Log("error:" + error);
                errorAction();
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Reloads shopdiamondlist like APIGetDiamondList, but builds each Charge with true and leaves
    /// the incomplete-charge list and the charge strings untouched.
    /// </summary>
    public IEnumerator APIGetShopList()
    {
        yield return StartCoroutine(
            Request(
                "U_CASH_CHARGE_LIST",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0994");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);

                    SetPlayerInfo(node);

                    JsonNode diamondListNode = node["index_0"]["shop_item_list"];

                    Singleton<MasterData>.instance.shopdiamondlist.Clear();
                    if (diamondListNode != null && diamondListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in diamondListNode)
                        {
                            BL.MD.Charge data = new BL.MD.Charge(listnode, true);
                            Singleton<MasterData>.instance.shopdiamondlist.Add(data);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Redeems a code and replaces serialCodeItems with its rewards. The error handler shows one
    /// dialog for DB_DATA_ALREADY and another for every other code. Neither is forwarded to the
    /// caller, which learns of failure only by the unchanged state.
    /// </summary>
    public IEnumerator APIPinCode(string pin_code)
    {
        yield return StartCoroutine(
            Request(
                "U_PLAYER_PIN_USE",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX5000");
                    param.SetParameter("pin_code", pin_code);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    JsonNode rewardNode = node["index_0"]["pin_reward"];

                    // The reward list is reassigned before its guard, so a redeemed code without
                    // rewards still leaves an empty list.
                    Singleton<OtherData>.instance.serialCodeItems = new List<BL.MD.Reward>();
                    if (rewardNode != null && rewardNode.Count > 0)
                    {
                        foreach (JsonNode listnode in rewardNode)
                        {
                            BL.MD.Reward data = new BL.MD.Reward(listnode);
                            Singleton<OtherData>.instance.serialCodeItems.Add(data);
                        }
                    }
                }
            , error: (APIErrorCode error) =>
            {
                Debug.Log("error:" + error);
                if (error == APIErrorCode.DB_DATA_ALREADY)
                {
                    Debug.Log("入力済みコード");
                    IXVEBEXManager.instance.CreateOkDialog("入力済みコード", string.Format("入力済みコードです", error));
                    return;
                }
                else
                {
                    Debug.Log("無効なコード");
                    IXVEBEXManager.instance.CreateOkDialog("無効なコード", string.Format("無効なコードです", error));
                    return;
                }
            }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Loads decks and normalizes them into exactly Define.MAX_DECK decks with ids 1 to MAX_DECK.
    /// Reply rows are grouped by deck id, and each row's card is placed at its deck_order through
    /// SetCard.
    /// </summary>
    public IEnumerator APIGetDeckData()
    {
        yield return StartCoroutine(
            Request(
                "APIGdtDeckData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4010");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode DeckNode = node["index_0"]["deck"];
                    Singleton<UserData>.instance.userDecks = new List<UserDeck>();

                    // With no rows, userDecks stays an empty list rather than holding MAX_DECK
                    // empty decks.
                    if (DeckNode != null && DeckNode.Count > 0)
                    {
                        // APIから受け取ったリスト
                        List<UserDeck> decklist = new List<UserDeck>();
                        foreach (JsonNode listnode in DeckNode)
                        {
                            BL.UserDeck userDeck = new BL.UserDeck(listnode);
                            decklist.Add(userDeck);
                        }

                        // データの整理
                        for (int i = 1; i <= Define.MAX_DECK; i++)
                        {
                            // Example with MAX_DECK 5 and rows (deck 1, order 0), (deck 1, order
                            // 1), (deck 3, order 0): five decks are built, deck 1 gets two cards,
                            // deck 3 one, and decks 2, 4 and 5 stay empty. Rows with ids outside 1
                            // to 5 are dropped, and every row is scanned for every deck id.
                            UserDeck userDeck = new UserDeck();
                            userDeck.id = i;
                            foreach (UserDeck item in decklist)
                            {
                                if (item.id == i)
                                {
                                    userDeck.SetCard(item.deck_order, item.card_serial);
                                }
                            }
                            Singleton<UserData>.instance.userDecks.Add(userDeck);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces releaseCharacter with the m_partner_id values from index_0.partner, narrowing each
    /// long to int. An empty reply gives an empty list.
    /// </summary>
    public IEnumerator APIGetReleaseCharacter()
    {
        yield return StartCoroutine(
            Request(
                "GET_CARD_DATA_ADD_SCENARIO_CARD_DATA",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4001");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode partenerListNode = node["index_0"]["partner"];

                    Singleton<UserData>.instance.releaseCharacter = new List<int>();
                    if (partenerListNode != null && partenerListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in partenerListNode)
                        {
                            Singleton<UserData>.instance.releaseCharacter.Add((int)listnode["m_partner_id"].Get<long>());
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Saves one deck. n is sent as deck_id and m as member, both as strings prepared by the
    /// caller. No local deck state changes, so userDecks keeps its old contents until reloaded.
    /// </summary>
    public IEnumerator APISetDeckData(string n, string m)
    {
        yield return StartCoroutine(
            Request(
                "APISetDeckData2",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", n);
                    param.SetParameter("member", m);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Feeds material items to a card. The material ids go as an int array under m_item_id. The
    /// returned card is merged into the matching userCards entry by uniqueId, then items are
    /// rebuilt and mission counters updated.
    /// </summary>
    public IEnumerator APIMixItem(int card_serial, List<int> matrials)
    {
        yield return StartCoroutine(
            Request(
                "APIMixItem",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4030");
                    param.SetParameter("u_card_id", card_serial);
                    int[] array = matrials.ToArray();
                    param.SetParameter("m_item_id", array);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // mixResultSuccess is stored for the caller as the raw number from the reply.
                    Singleton<UserData>.instance.mixResultSuccess = (int)node["index_0"]["success"].Get<long>();

                    // 比較のためのカード一覧を作成
                    JsonNode cardNode = node["index_0"]["card"];
                    UserCard oneCard = new BL.UserCard(cardNode);

                    // 照合してマージする
                    foreach (UserCard card in Singleton<UserData>.instance.userCards)
                    {
                        // Only identity, experience, level, stats, skill level, rebirth count and
                        // partner id are copied; other fields keep their old values. If no owned
                        // card matches, nothing is merged.
                        if (oneCard.uniqueId == card.uniqueId)
                        {
                            // ユニークID
                            card.uniqueId = oneCard.uniqueId;
                            // M_CARD
                            card.cardId = oneCard.cardId;
                            // 経験値
                            card.exp = oneCard.exp;
                            // レベル
                            card.level = oneCard.level;
                            card.hp = oneCard.hp;
                            card.atk = oneCard.atk;
                            card.def = oneCard.def;
                            card.skillLevel = oneCard.skillLevel;
                            card.rebirthCount = oneCard.rebirthCount;
                            card.partnerId = oneCard.partnerId;
                        }
                    }

                    // user items

                    JsonNode itemNode = node["index_0"]["item"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }

                    SetMissionStatus(node["index_0"]);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Opens a cell of a card's tree. The card is looked up locally by card_serial, and a subset of
    /// fields is copied from the reply: level, stats, skill level, rebirth count, evolution, the
    /// tree stat bonuses and tree_open. Items and mission counters follow.
    /// </summary>
    public IEnumerator APIOpenTree(int card_serial, int tree_order, int item_type = 0)
    {
        yield return StartCoroutine(
            Request(
                "APIOpenTree",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4040");
                    param.SetParameter("u_card_id", card_serial);
                    param.SetParameter("tree_order", tree_order);
                    param.SetParameter("item_type", item_type);
                    // 0: 通常
                    // 1: 成長の素
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode cardNode = node["index_0"]["card"];
                    BL.UserCard customCard = new BL.UserCard(cardNode);
                    // カードをマージ
                    BL.UserCard targetCard = Singleton<UserData>.instance.GetCardkById(card_serial);
                    // 値を一部更新
                    targetCard.level = customCard.level;
                    targetCard.hp = customCard.hp;
                    targetCard.atk = customCard.atk;
                    targetCard.def = customCard.def;
                    targetCard.skillLevel = customCard.skillLevel;
                    targetCard.rebirthCount = customCard.rebirthCount;
                    targetCard.evolution = customCard.evolution;
                    // 加算値
                    targetCard.addTreeAtk = customCard.addTreeAtk;
                    targetCard.addTreeDef = customCard.addTreeDef;
                    targetCard.addTreeHp = customCard.addTreeHp;
                    targetCard.tree_open = customCard.tree_open;

                    JsonNode itemNode = node["index_0"]["item"];

                    Singleton<UserData>.instance.userItems = new List<UserItem>();
                    if (itemNode != null && itemNode.Count > 0)
                    {
                        foreach (JsonNode listnode in itemNode)
                        {
                            BL.UserItem item = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(item);
                        }
                    }

                    JsonNode treeNode = node["index_0"]["tree"];
                    SetMissionStatus(node["index_0"]);
                }
            ,
                error: (APIErrorCode error) =>
                {
                    Debug.Log("error:" + error);
                    // ERROR__PARTNER_TREE_FAIL gets its own dialog text; every other code gets a
                    // generic message that includes the code.
                    switch (error)
                    {
                        case APIErrorCode.ERROR__PARTNER_TREE_FAIL:
                            IXVEBEXManager.instance.CreateOkDialog("解放失敗", "このマスはすでに解放済みです。\nもう一方のマスを選択して下さい。");
                            break;
                        default:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", error));
                            break;
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces treeuserInfo with the tree state of one card. tree is iterated without a null
    /// guard, so the reply must include it.
    /// </summary>
    public IEnumerator APIUserTree(int card_serial)
    {
        yield return StartCoroutine(
            Request(
                "APIUserTree",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4041");
                    param.SetParameter("u_card_id", card_serial);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode treeNode = node["index_0"]["tree"];
                    Singleton<UserData>.instance.treeuserInfo = new List<BL.MD.TreeUserInfo>();
                    foreach (JsonNode listnode in treeNode)
                    {
                        BL.MD.TreeUserInfo treeUserInfo = new BL.MD.TreeUserInfo(listnode);
                        Singleton<UserData>.instance.treeuserInfo.Add(treeUserInfo);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Replaces userPatners with partner affinity data read from the reply key "sensitvity",
    /// spelled that way; the key must match the server exactly.
    /// </summary>
    public IEnumerator APIGetPartnerSensitivity()
    {
        yield return StartCoroutine(
            Request(
                "APIGetPartnerSensitivity",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4050");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode sensitivityNode = node["index_0"]["sensitvity"];

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    Singleton<UserData>.instance.userPatners = new List<UserPartner>();
                    if (sensitivityNode != null && sensitivityNode.Count > 0)
                    {
                        foreach (JsonNode listnode in sensitivityNode)
                        {
                            BL.UserPartner sensitivity = new BL.UserPartner(listnode);
                            Singleton<UserData>.instance.userPatners.Add(sensitivity);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Raises a card's level cap by consuming another card, sent as u_card_unuse_id. The base card
    /// is merged into userCards with the same field subset as APIMixItem, and the consumed card is
    /// not removed from the local list here.
    /// </summary>
    public IEnumerator APIUpdateCardLevelCap(int basecard, int resourcecard)
    {
        yield return StartCoroutine(
            Request(
                "APIUpdateCardLevelCap",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4060");
                    param.SetParameter("u_card_id", basecard);
                    param.SetParameter("u_card_unuse_id", resourcecard);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // 比較のためのカード一覧を作成
                    JsonNode cardNode = node["index_0"]["card"];
                    UserCard oneCard = new BL.UserCard(cardNode);

                    // 照合してマージする
                    foreach (UserCard card in Singleton<UserData>.instance.userCards)
                    {
                        if (oneCard.uniqueId == card.uniqueId)
                        {
                            // ユニークID
                            card.uniqueId = oneCard.uniqueId;
                            // M_CARD
                            card.cardId = oneCard.cardId;
                            // 経験値
                            card.exp = oneCard.exp;
                            // レベル
                            card.level = oneCard.level;
                            card.hp = oneCard.hp;
                            card.atk = oneCard.atk;
                            card.def = oneCard.def;
                            card.skillLevel = oneCard.skillLevel;
                            card.rebirthCount = oneCard.rebirthCount;
                            card.partnerId = oneCard.partnerId;
                        }
                    }

                    // Mission counters are updated from index_0 last, once the card merge is done.
                    SetMissionStatus(node["index_0"]);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Overload that converts a spare card into limit-break items, using a different api id from
    /// the item-for-card APIExchangeCard. limitbreakitem is cleared in place and refilled from
    /// index_0.exchange, which must be present.
    /// </summary>
    public IEnumerator APIExchangeCard(int resourcecard)
    {
        yield return StartCoroutine(
            Request(
                "APIExchangeCard",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4070");
                    param.SetParameter("u_card_unuse_id", resourcecard);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode exchangeNode = node["index_0"]["exchange"];
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    Singleton<OtherData>.instance.limitbreakitem.Clear();
                    foreach (JsonNode listnode in exchangeNode)
                    {
                        BL.MD.LimitBreakItemData limitbreakitemdata = new BL.MD.LimitBreakItemData(listnode);
                        Singleton<OtherData>.instance.limitbreakitem.Add(limitbreakitemdata);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // プール一覧
    public IEnumerator APIGetPoolCard(int cardid)
    {
        // Lists pooled copies of a master card into OtherData.poolcards, which is cleared in place
        // first. The card node is iterated without a guard.
        yield return StartCoroutine(
            Request(
                "APIGetPoolCard",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4080");
                    param.SetParameter("m_card_id", cardid);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode cardNode = node["index_0"]["card"];
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    Singleton<OtherData>.instance.poolcards.Clear();
                    foreach (JsonNode listnode in cardNode)
                    {
                        BL.MD.GetPoolCard getpoolcard = new BL.MD.GetPoolCard(listnode);
                        Singleton<OtherData>.instance.poolcards.Add(getpoolcard);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 遠征開始
    public IEnumerator APIGetExpeditionDestinationData()
    {
        // Replaces userExpeditions with the available destinations. An empty reply gives an empty
        // list.
        yield return StartCoroutine(
            Request(
                "APIGetExpeditionDestinationData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4100");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode expeditionlistNode = node["index_0"]["expedition_list"];
                    SetServerTime(node);
                    SetPlayerInfo(node);
                    Singleton<UserData>.instance.userExpeditions = new List<UserExpedition>();
                    if (expeditionlistNode != null && expeditionlistNode.Count > 0)
                    {
                        // APIサーバーから取得した情報を保存する
                        foreach (JsonNode listnode in expeditionlistNode)
                        {
                            BL.UserExpedition userExpedition = new BL.UserExpedition(listnode);
                            Singleton<UserData>.instance.userExpeditions.Add(userExpedition);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 遠征開始2
    public IEnumerator APIGetExpeditionData()
    {
        // Loads running expeditions for the player's open_unique_id into userExpeditionProgresses.
        // APIHomeStart batches the same api id and fills the same list, so either call refreshes
        // it.
        yield return StartCoroutine(
            Request(
                "APIGetExpeditionData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4101");
                    // game_id is set explicitly here, although CommonRequestHeader already writes
                    // open_unique_id under the same key.
                    param.SetParameter("game_id", Singleton<UserData>.instance.open_unique_id);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode expeditionNode = node["index_0"]["expedition"];
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    Singleton<UserData>.instance.userExpeditionProgresses = new List<UserExpeditionProgress>();
                    if (expeditionNode != null && expeditionNode.Count > 0)
                    {
                        // APIサーバーから取得した情報を保存する
                        foreach (JsonNode listnode in expeditionNode)
                        {
                            BL.UserExpeditionProgress userExpedition = new BL.UserExpeditionProgress(listnode, false);
                            Singleton<UserData>.instance.userExpeditionProgresses.Add(userExpedition);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 遠征出撃
    public IEnumerator APISetExpedition(int stageId, int serial1, int serial2, int slot)
    {
        // Starts an expedition with two cards in a slot and schedules a local return notification.
        // The delay is back_time minus the adjusted server time: a back_time of 12:30 with server
        // now at 12:00 gives 1800 seconds.
        yield return StartCoroutine(
            Request(
                "APISetExpedition",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4102");
                    param.SetParameter("stage_id", stageId);
                    param.SetParameter("slot", slot);
                    // The two card serials go as one int array under u_card_id.
                    int[] array = { serial1, serial2 };
                    param.SetParameter("u_card_id", array);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode expedition = node["index_0"]["expedition"];

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    if (expedition != null && expedition.Count > 0)
                    {
                        // No notification is set unless the reply carries both slot and back_time.
                        if (expedition.ContainsKey("slot") && expedition.ContainsKey("back_time"))
                        {
                            DateTime back_time = BL.Utility.Time.GetDateTimeByString(expedition["back_time"].Get<string>());
                            int slot_no = (int)expedition["slot"].Get<long>();
                            TimeSpan relative = back_time - BL.Utility.ServerTime.Now;

                            // Both serials must resolve to owned cards, and their partner ids to
                            // master characters, since the names are read without null checks.
                            int aPartnerId = Singleton<UserData>.instance.GetCardkById(serial1).partnerId;
                            int bPartnerId = Singleton<UserData>.instance.GetCardkById(serial2).partnerId;
                            string nameA = Singleton<MasterData>.instance.GetCharacterById(aPartnerId).GetFullName();
                            string nameB = Singleton<MasterData>.instance.GetCharacterById(bPartnerId).GetFullName();

                            string message = string.Format("❏{0}と{1}が探索から帰還しました❏紫「帰ってきたみたいだな。……おかえり」", nameA, nameB);
                            // Slots 1 to 3 map to their own notification flags. Any other slot
                            // number schedules nothing.
                            if (slot_no == 1)
                            {
                                BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_1, relative.TotalSeconds, message);
                            }
                            else if (slot_no == 2)
                            {
                                BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_2, relative.TotalSeconds, message);
                            }
                            else if (slot_no == 3)
                            {
                                BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_3, relative.TotalSeconds, message);
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 遠征帰還
    public IEnumerator APISetExpeditionReturn(int serial, int slot)
    {
        // Finishes an expedition. It rebuilds partner affinity, items when present and the
        // expedition result, then updates mission counters and calls SetPush with zero and an
        // empty message for the slot the caller passed.
        yield return StartCoroutine(
            Request(
                "APISetExpeditionReturn",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4103");
                    param.SetParameter("expedition_id", serial);
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    JsonNode sensitivityNode = node["index_0"]["sensitivity"];
                    JsonNode itemLlistNode = node["index_0"]["item_list"];
                    JsonNode resultNode = node["index_0"]["reward"];

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    // userPatners is reset on every success, while userItems is replaced only when
                    // items are returned.
                    Singleton<UserData>.instance.userPatners = new List<UserPartner>();
                    if (sensitivityNode != null && sensitivityNode.Count > 0)
                    {
                        // APIサーバーから取得した情報を保存する
                        foreach (JsonNode listnode in sensitivityNode)
                        {
                            BL.UserPartner userPatners = new BL.UserPartner(listnode);
                            Singleton<UserData>.instance.userPatners.Add(userPatners);
                        }
                    }

                    if (itemLlistNode != null && itemLlistNode.Count > 0)
                    {
                        // APIサーバーから取得した情報を保存する
                        Singleton<UserData>.instance.userItems = new List<UserItem>();
                        foreach (JsonNode listnode in itemLlistNode)
                        {
                            BL.UserItem userItem = new BL.UserItem(listnode);
                            Singleton<UserData>.instance.userItems.Add(userItem);
                        }
                    }
                    Singleton<UserData>.instance.userExpeditionResult = new BL.UserExpeditionResult();
                    if (resultNode != null)
                    {
                        // The result is reset to a default, then rebuilt from index_0.result
                        // together with reward only when reward exists.
                        Singleton<UserData>.instance.userExpeditionResult = new BL.UserExpeditionResult(node["index_0"]["result"], resultNode);
                    }
                    SetMissionStatus(node["index_0"]);

                    // キャンセル処理
                    if (slot == 1)
                    {
                        // The slot used here is the caller's argument, not a value from the reply.
                        BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_1, 0, string.Empty);
                    }
                    else if (slot == 2)
                    {
                        BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_2, 0, string.Empty);
                    }
                    else if (slot == 3)
                    {
                        BL.Utility.SetPush(BL.PushNotificationFlag.EXPEDITION_3, 0, string.Empty);
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 8. アカウント連携可否判定
    public IEnumerator APIAccountLink(string game_id, string game_link_id, string specialURL = "")
    {
        // Checks whether account linking is possible for the given ids. device is read once before
        // the request starts. setup returns the single table, so Request's Func<Hashtable>
        // overload runs, and a non-empty specialURL replaces BaseURL in createRequest.
        string device = Define.DEVICE_TYPE;
        yield return StartCoroutine(
            Request(
                "APIAccountLinkCheck",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX6000");
                    param.SetParameter("game_id", game_id);
                    param.SetParameter("game_link_id", game_link_id);
                    param.SetParameter("device", device);
                    dic.Add("0", param.Parameter);

                    return param.Parameter;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    // Unlike most handlers, this one checks info.status rather than an index_0
                    // value and does not touch the clock or player info.
                    int status = (int)node["info"]["status"].Get<long>();

                    if (status == 0)
                    {
                        // SET 連携ステータスをセット
                        if (node["index_0"].ContainsKey("lock_status"))
                        {
                            Singleton<UserData>.instance.link_status = (int)node["index_0"]["lock_status"].Get<long>();
                        }

                        // The player data is written and saved whenever status is 0, even when
                        // lock_status was absent, in which case the previous link_status is saved.
                        IXVEBEXManager.instance.playerData.lock_status = Singleton<UserData>.instance.link_status;
                        IXVEBEXManager.instance.SavePlayerData();
                    }
                },
                error: (APIErrorCode error) =>
                {
                    Debug.Log("error:" + error);
                    // REQUEST_DATA_INVALID has its own dialog text; other codes show a generic
                    // message that includes the code.
                    switch (error)
                    {
                        case APIErrorCode.REQUEST_DATA_INVALID:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "入力データが不正です\n再度パスワードを設定してください");
                            break;
                        default:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", error));
                            break;
                    }
                }
                , indicator: Loading.IndicatorType.Center
                , specialURL: specialURL
            )
        );
    }

    // ９．アカウント連携申請
    public IEnumerator APIAccountLinkApplication(string game_id, string game_link_id, string password, string specialURL = "")
    {
        // Applies for a link with a password. The status from index_0 is kept in responce_status
        // for the caller.
        string device = Define.DEVICE_TYPE;
        yield return StartCoroutine(
            Request(
                "APIAccountLinkApplication",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX6001");
                    param.SetParameter("game_id", game_id);
                    param.SetParameter("game_link_id", game_link_id);
                    param.SetParameter("link_password", password);
                    param.SetParameter("device", device);
                    dic.Add("0", param.Parameter);

                    return param.Parameter;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    Singleton<UserData>.instance.responce_status = (int)node["index_0"]["status"].Get<long>();

                    // On 0, limit_time is stored if present, and the current UserData.link_id, not
                    // a reply value, is saved into the player data.
                    if (Singleton<UserData>.instance.responce_status == 0)
                    {
                        // SET 連携有効期間
                        if (node["index_0"].ContainsKey("limit_time"))
                        {
                            Singleton<UserData>.instance.limit_time = node["index_0"]["limit_time"].Get<string>();
                        }
                        IXVEBEXManager.instance.playerData.link_id = Singleton<UserData>.instance.link_id;
                        IXVEBEXManager.instance.SavePlayerData();
                    }
                },
                error: (APIErrorCode error) =>
                {
                    Debug.Log("error:" + error);
                    // MAINTENANCE, VALIDATION, CONSISTENCY and DB_DATA_UPDATE each get a dedicated
                    // dialog. REQUEST_DATA_INVALID and DB_DATA_NOTHING share one, and anything
                    // else shows a generic message with the code.
                    switch (error)
                    {
                        case APIErrorCode.MAINTENANCE:
                            IXVEBEXManager.instance.CreateOkDialog("メンテナンス", "現在メンテナンス中です\n終了までお待ちください");
                            break;
                        case APIErrorCode.VALIDATION:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "入力データが不正です");
                            break;
                        case APIErrorCode.CONSISTENCY:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "パスワードに禁止文字が入っています。\nID・パスワードを確認してください");
                            break;
                        case APIErrorCode.DB_DATA_UPDATE:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "データが更新されました\nゲームを再起動してください");
                            break;
                        case APIErrorCode.REQUEST_DATA_INVALID:
                        case APIErrorCode.DB_DATA_NOTHING:
                            IXVEBEXManager.instance.CreateOkDialog("認証失敗", "入力したパスワードが不正です\n再度パスワードを入力してください");
                            break;
                        default:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", error));
                            break;
                    }
                }
                , indicator: Loading.IndicatorType.Center
                , specialURL: specialURL
            )
        );
    }

    // ○．リクエスト用データ取得
    public IEnumerator APIRequestUserDataAcquisition(string game_id, string game_link_id, string link_id, string link_password, string specialURL = "")
    {
        // Fetches data for both the current and the linked account. On status 0, the own account's
        // rank, paid cash, stage names and cards go to UserData, and the linked account's go to
        // LinkUserData.
        string device = Define.DEVICE_TYPE;
        yield return StartCoroutine(
            Request(
                "APIRequestUserDataAcquisition",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX6002");
                    param.SetParameter("game_id", game_id);
                    param.SetParameter("game_link_id", game_link_id);
                    param.SetParameter("link_id", link_id);
                    param.SetParameter("link_password", link_password);
                    param.SetParameter("device", device);
                    dic.Add("0", param.Parameter);

                    return param.Parameter;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    Singleton<UserData>.instance.responce_status = (int)node["index_0"]["status"].Get<long>();

                    if (Singleton<UserData>.instance.responce_status == 0)
                    {
                        // my data
                        if (node["index_0"]["player"]["player_info"].ContainsKey("rank"))
                        {
                            // rank and buy_cash are parsed with int.TryParse from ToString(false).
                            // When parsing fails the old value stays, and buy_cash is read only
                            // when the rank key exists.
                            string rankstring = node["index_0"]["player"]["player_info"]["rank"].ToString(false);
                            int rank = 0;
                            if (int.TryParse(rankstring, out rank))
                            {
                                Singleton<UserData>.instance.level = rank;
                            }

                            string cashstring = node["index_0"]["player"]["player_info"]["buy_cash"].ToString(false);
                            int cash = 0;
                            if (int.TryParse(cashstring, out cash))
                            {
                                Singleton<UserData>.instance.buy_cash = cash;
                            }
                        }
                        if (node["index_0"]["player"].ContainsKey("stage"))
                        {
                            Singleton<UserData>.instance.m_battle_area_name = node["index_0"]["player"]["stage"]["m_battle_area_name"].Get<string>();
                            Singleton<UserData>.instance.m_battle_block_name = node["index_0"]["player"]["stage"]["m_battle_block_name"].Get<string>();
                        }

                        // my card
                        if (node["index_0"].ContainsKey("player"))
                        {
                            // userCards is replaced with the own account's cards, so the current
                            // inventory is overwritten by this call.
                            JsonNode cardNode = node["index_0"]["player"]["card"];

                            Singleton<UserData>.instance.userCards = new List<UserCard>();
                            if (cardNode != null && cardNode.Count > 0)
                            {
                                foreach (JsonNode listnode in cardNode)
                                {
                                    BL.UserCard card = new BL.UserCard(listnode);
                                    Singleton<UserData>.instance.userCards.Add(card);
                                }
                            }
                        }

                        // link data
                        if (node["index_0"]["link_player"].ContainsKey("player_info"))
                        {
                            // Same TryParse pattern for the linked account, guarded by the
                            // presence of player_info.
                            string rankstring = node["index_0"]["link_player"]["player_info"]["rank"].ToString(false);
                            int rank = 0;
                            if (int.TryParse(rankstring, out rank))
                            {
                                Singleton<LinkUserData>.instance.level = rank;
                            }
                            string cashstring = node["index_0"]["link_player"]["player_info"]["buy_cash"].ToString(false);
                            int cash = 0;
                            if (int.TryParse(cashstring, out cash))
                            {
                                Singleton<LinkUserData>.instance.buy_cash = cash;
                            }
                        }
                        if (node["index_0"]["link_player"].ContainsKey("stage"))
                        {
                            Singleton<LinkUserData>.instance.m_battle_area_name = node["index_0"]["link_player"]["stage"]["m_battle_area_name"].Get<string>();
                            Singleton<LinkUserData>.instance.m_battle_block_name = node["index_0"]["link_player"]["stage"]["m_battle_block_name"].Get<string>();
                        }

                        // link card
                        if (node["index_0"].ContainsKey("link_player"))
                        {
                            JsonNode cardNode = node["index_0"]["link_player"]["card"];

                            // The linked cards go to LinkUserData.linkUserCards, a separate list
                            // from userCards.
                            Singleton<LinkUserData>.instance.linkUserCards = new List<UserCard>();
                            if (cardNode != null && cardNode.Count > 0)
                            {
                                foreach (JsonNode listnode in cardNode)
                                {
                                    BL.UserCard card = new BL.UserCard(listnode);
                                    Singleton<LinkUserData>.instance.linkUserCards.Add(card);
                                }
                            }
                        }
                    }
                },
                error: (APIErrorCode error) =>
                {
                    Debug.Log("error:" + error);
                    switch (error)
                    {
                        case APIErrorCode.MAINTENANCE:
                            IXVEBEXManager.instance.CreateOkDialog("メンテナンス", "現在メンテナンス中です\n終了までお待ちください");
                            break;
                        case APIErrorCode.VALIDATION:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "入力データが不正です");
                            break;
                        case APIErrorCode.CONSISTENCY:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "パスワードに禁止文字が入っています。\nID・パスワードを確認してください");
                            break;
                        case APIErrorCode.DB_DATA_UPDATE:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "データが更新されました\nゲームを再起動してください");
                            break;
                        case APIErrorCode.REQUEST_DATA_INVALID:
                        case APIErrorCode.DB_DATA_NOTHING:
                            IXVEBEXManager.instance.CreateOkDialog("認証失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
                            break;
                        default:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", error));
                            break;
                    }
                }
                , indicator: Loading.IndicatorType.Center
                , specialURL: specialURL
            )
        );
    }

    // ○．アカウント連携実行
    public IEnumerator APIDataLink(string game_id, string game_link_id, string link_id, string link_password, string specialURL = "")
    {
        // Performs the link. On status 0, the new open_unique_id, link_id and link_status are
        // taken from the reply when present and saved to the player data with SavePlayerData.
        // Absent keys leave the old UserData values, which are saved as they are.
        string device = Define.DEVICE_TYPE;
        yield return StartCoroutine(
            Request(
                "APIDataLink",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX6010");
                    param.SetParameter("game_id", game_id);
                    param.SetParameter("game_link_id", game_link_id);
                    param.SetParameter("link_id", link_id);
                    param.SetParameter("link_password", link_password);
                    param.SetParameter("device", device);
                    dic.Add("0", param.Parameter);

                    return param.Parameter;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    Singleton<UserData>.instance.responce_status = (int)node["index_0"]["status"].Get<long>();
                    // 新規、連携済みユーザ

                    if (Singleton<UserData>.instance.responce_status == 0)
                    {
                        // SET 新たなゲームID
                        if (node["index_0"].ContainsKey("open_unique_id"))
                        {
                            // CommonRequestHeader sends open_unique_id as game_id, so requests
                            // built after this point carry the new value.
                            Singleton<UserData>.instance.open_unique_id = node["index_0"]["open_unique_id"].Get<string>();
                        }

                        // SET 連携後の切り替えキー
                        if (node["index_0"].ContainsKey("link_id"))
                        {
                            Singleton<UserData>.instance.link_id = node["index_0"]["link_id"].Get<string>();
                        }

                        // SET 連携ステータスをセット
                        if (node["index_0"].ContainsKey("link_status"))
                        {
                            Singleton<UserData>.instance.link_status = (int)node["index_0"]["link_status"].Get<long>();
                        }

                        // DMM ID SAVE
                        IXVEBEXManager.instance.playerData.uid = Singleton<UserData>.instance.open_unique_id;
                        IXVEBEXManager.instance.playerData.link_id = Singleton<UserData>.instance.link_id;
                        IXVEBEXManager.instance.playerData.lock_status = Singleton<UserData>.instance.link_status;
                        IXVEBEXManager.instance.SavePlayerData();
                    }
                },
                error: (APIErrorCode error) =>
                {
                    Debug.Log("error:" + error);
                    switch (error)
                    {
                        case APIErrorCode.MAINTENANCE:
                            IXVEBEXManager.instance.CreateOkDialog("メンテナンス", "現在メンテナンス中です\n終了までお待ちください");
                            break;
                        case APIErrorCode.VALIDATION:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "入力データが不正です");
                            break;
                        case APIErrorCode.CONSISTENCY:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "パスワードに禁止文字が入っています。\nID・パスワードを確認してください");
                            break;
                        case APIErrorCode.DB_DATA_UPDATE:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", "データが更新されました\nゲームを再起動してください");
                            break;
                        case APIErrorCode.REQUEST_DATA_INVALID:
                        case APIErrorCode.DB_DATA_NOTHING:
                            IXVEBEXManager.instance.CreateOkDialog("認証失敗", "IDまたはパスワードが間違っています\nID・パスワードを確認してください");
                            break;
                        default:
                            IXVEBEXManager.instance.CreateOkDialog("失敗", string.Format("通信エラーが発生しました。\nERROR:{0})", error));
                            break;
                    }
                }
                , indicator: Loading.IndicatorType.Center
                , specialURL: specialURL
            )
        );
    }

    // デバッグシナリオ用
    public IEnumerator APIDebugScenario()
    {
        // Debug call that sends a single api id and refreshes the clock and player status.
        yield return StartCoroutine(
            Request(
                "APIRaidStage",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX9050");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    // 多言語
    public IEnumerator APIGetLocalizeData(BL.OtherData.LocalizeCountry country = BL.OtherData.LocalizeCountry.JP)
    {
        // Loads localized text for a country and replaces OtherData.localize. Each of the four
        // enum values maps to a two-letter code. A value outside them sends no code parameter.
        yield return StartCoroutine(
            Request(
                "APIGetLocalizeData",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX2000");

                    switch (country)
                    {
                        case BL.OtherData.LocalizeCountry.JP:
                            param.SetParameter("code", "jp");
                            break;
                        case BL.OtherData.LocalizeCountry.EN:
                            param.SetParameter("code", "en");
                            break;
                        case BL.OtherData.LocalizeCountry.CS:
                            param.SetParameter("code", "cs");
                            break;
                        case BL.OtherData.LocalizeCountry.CT:
                            param.SetParameter("code", "ct");
                            break;
                        default:
                            break;
                    }
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    JsonNode localize = node["index_0"];
                    // The whole index_0 node is handed to Localize. Player info is not read in
                    // this handler.
                    Singleton<OtherData>.instance.localize = new BL.Localize(localize);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Starts a battle. battleId from the reply is kept in UserData and is what APIBattleResult
    /// sends, so a start must succeed before its result is posted.
    /// </summary>
    public IEnumerator APIBattleStart(int deck_id, int stage_id)
    {
        yield return StartCoroutine(
            Request(
                "APIBattleStart",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX3100");
                    param.SetParameter("stage_id", stage_id);
                    param.SetParameter("deck_id", deck_id);

                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode resultNode = node["index_0"];
                    Singleton<UserData>.instance.battleId = (int)resultNode["battle_id"].Get<long>();
                    // The wave data is rebuilt, and its stageId is then overwritten with the value
                    // from the reply.
                    Singleton<UserData>.instance.battleWave = new BattleWave(resultNode);
                    Singleton<UserData>.instance.battleWave.stageId = (int)resultNode["stage_id"].Get<long>();

                    // raidTotalDamage changes only when boss_damage is present.
                    if (resultNode.ContainsKey("boss_damage"))
                    {
                        Singleton<UserData>.instance.raidTotalDamage = (int)resultNode["boss_damage"].Get<long>();
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    /// <summary>
    /// Posts a battle outcome with the stored battleId. When battle_result is 1 it builds
    /// BattleResult for the selected deck and replaces cards and items. In every case it then
    /// refreshes player info and calls SetPush for AP and BP with zero and an empty message.
    /// </summary>
    public IEnumerator APIBattleResult(int battle_result, List<int> mutationCardSerials, int _change, int _skill, int _dead, int nowDamage = 0)
    {
        yield return StartCoroutine(
            Request(
                "APIBattleResult",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX3101");
                    param.SetParameter("battle_result", battle_result);
                    param.SetParameter("battle_id", Singleton<UserData>.instance.battleId);
                    // Card serials are converted to an int array under mutation.
                    int[] array = mutationCardSerials.ToArray();
                    param.SetParameter("mutation", array);
                    param.SetParameter("change", _change);
                    param.SetParameter("skill", _skill);
                    param.SetParameter("dead", _dead);
                    param.SetParameter("damage", nowDamage);

                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    if (battle_result == 1)
                    {
                        JsonNode resultNode = node["index_0"];
                        BL.UserDeck userdeck = new BL.UserDeck();
                        // selectdeck is zero-based while deck ids start at 1, so selectdeck 0
                        // selects deck 1.
                        userdeck = Singleton<UserData>.instance.GetDeckById(Singleton<UserData>.instance.selectdeck + 1);

                        // BattleResult is built before SetPlayerInfo runs at the end of this
                        // handler.
                        Singleton<UserData>.instance.battleResult = new BL.BattleResult(resultNode, node["info"]["player_info"], mutationCardSerials, userdeck);

                        // user cards
                        JsonNode cardNode = node["index_0"]["card"];

                        Singleton<UserData>.instance.userCards = new List<UserCard>();
                        if (cardNode != null && cardNode.Count > 0)
                        {
                            foreach (JsonNode listnode in cardNode)
                            {
                                BL.UserCard card = new BL.UserCard(listnode);
                                Singleton<UserData>.instance.userCards.Add(card);
                            }
                        }

                        // user items

                        JsonNode itemNode = node["index_0"]["item_list"];

                        Singleton<UserData>.instance.userItems = new List<UserItem>();
                        if (itemNode != null && itemNode.Count > 0)
                        {
                            foreach (JsonNode listnode in itemNode)
                            {
                                BL.UserItem item = new BL.UserItem(listnode);
                                Singleton<UserData>.instance.userItems.Add(item);
                            }
                        }

                        // raidResultEnemyHp changes only when boss_hp is present.
                        if (resultNode.ContainsKey("boss_hp"))
                        {
                            Singleton<UserData>.instance.raidResultEnemyHp = (int)resultNode["boss_hp"].Get<long>();
                        }
                    }

                    // SetPlayerInfo sits outside the battle_result check, so it also runs for any
                    // other battle_result.
                    SetPlayerInfo(node);

                    BL.Utility.SetPush(BL.PushNotificationFlag.AP, 0, string.Empty);
                    BL.Utility.SetPush(BL.PushNotificationFlag.BP, 0, string.Empty);
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }

    public IEnumerator APIHomeStart()
    {
        // Home-screen batch: banners (key 0, from APIMasterBannerGet), the latest news id and
        // running expeditions. The max id goes only into ResponseNewsMaxId, not PlayerPrefs as in
        // APINewsListGet.
        yield return StartCoroutine(
            Request(
                "APIHomeStart",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();

                    dic.Add("0", APIMasterBannerGet());

                    RequestParameter param;
                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX1100");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    // This entry carries no explicit game_id; the common header already sends
                    // open_unique_id under that key.
                    param.SetParameter("api_id", "IXVEBEX4101");
                    dic.Add("2", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;
                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode masterBannerNodes = node["index_0"]["banner"];
                    Singleton<MasterData>.instance.banners = new List<BL.MD.Banner>();
                    if (masterBannerNodes != null && masterBannerNodes.Count > 0)
                    {
                        foreach (JsonNode listnode in masterBannerNodes)
                        {
                            BL.MD.Banner masterbanner = new BL.MD.Banner(listnode);
                            Singleton<MasterData>.instance.banners.Add(masterbanner);
                        }
                    }

                    JsonNode maxIDNode = node["index_1"]["max_id"]["id"];
                    ResponseNewsMaxId = (int)maxIDNode.Get<long>();

                    JsonNode userExpeditionNode = node["index_2"]["expedition"];
                    Singleton<UserData>.instance.userExpeditionProgresses = new List<UserExpeditionProgress>();
                    if (userExpeditionNode != null && userExpeditionNode.Count > 0)
                    {
                        // APIサーバーから取得した情報を保存する
                        foreach (JsonNode listnode in userExpeditionNode)
                        {
                            BL.UserExpeditionProgress userExpedition = new BL.UserExpeditionProgress(listnode, false);
                            Singleton<UserData>.instance.userExpeditionProgresses.Add(userExpedition);
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }
    public IEnumerator APIGetHomeCharacter()
    {
        // Loads home characters. When a display schedule exists, it builds each character's voice
        // list: one talk path per other character, followed by that character's time-based lines.
        yield return StartCoroutine(
            Request(
                "APIGetHomeCharacter",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0500");
                    dic.Add("0", param.Parameter);

                    return dic;
                },
                success: (object obj) =>
                {
                    JsonNode node = obj as JsonNode;

                    SetServerTime(node);
                    SetPlayerInfo(node);

                    JsonNode partnerListNode = node["index_0"]["partner"];
                    JsonNode displayNode = node["index_0"]["home_display"];

                    Singleton<UserData>.instance.userHomeCharacter = new List<UserHomeCharacter>();
                    // The character list is reset before its guard, so an empty reply leaves no
                    // home characters.
                    if (partnerListNode != null && partnerListNode.Count > 0)
                    {
                        foreach (JsonNode listnode in partnerListNode)
                        {
                            BL.UserHomeCharacter character = new BL.UserHomeCharacter(listnode);
                            Singleton<UserData>.instance.userHomeCharacter.Add(character);
                        }
                    }

                    if (displayNode != null && displayNode.Count > 0)
                    {
                        // With three characters, each gets two talk entries plus its time lines.
                        // Without home_display the voice lists are not built.
                        Singleton<UserData>.instance.userHomeSchedule = new BL.MD.HomeSchedule(displayNode);

                        foreach (UserHomeCharacter character in Singleton<UserData>.instance.userHomeCharacter)
                        {
                            //対象キャラ一人に付き、自身以外とのトーク、自身だけ置くセリフをセットする
                            character.voiceList = new List<string>();

                            //対象キャラ一人に付き、自身以外とのトークをセットする
                            foreach (UserHomeCharacter character2 in Singleton<UserData>.instance.userHomeCharacter)
                            {
                                // Pairs are ordered, so A-with-B and B-with-A produce separate
                                // paths, one in each character's list.
                                if (character.partner_id != character2.partner_id)
                                {
                                    string passPattern = SoundManager.instance.CreatePass(SoundManager.VOICETYPE.TALK, character.partner_id, character2.partner_id);
                                    character.voiceList.Add((string.Format(passPattern)));
                                }
                            }

                            //対象キャラ一人に付き、自身だけ置くセリフをセットする
                            List<string> selfSpeaks = new List<string>();
                            selfSpeaks = SoundManager.instance.TimeVoice(character.partner_id);
                            foreach (string clip in selfSpeaks)
                            {
                                character.voiceList.Add(clip.ToString());
                            }
                        }
                    }
                }
                , indicator: Loading.IndicatorType.Center
            )
        );
    }
    #endregion
}
