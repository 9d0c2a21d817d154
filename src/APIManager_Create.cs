/*
 * Shared helpers for the API methods. Reply parsers copy the server time, token, player status and
 * mission counts into UserData. CommonRequestHeader builds the common request header from the
 * values UserData holds when a request's parameters are built. APIStoreLogin stores the session
 * key, data version and ids that this header puts into each request, so requests built after it
 * carry those values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BL;

public partial class APIManager : SingletonMonoBehaviour<APIManager>
{
    /// <summary>
    /// Aligns the local server clock with info.system_time and adopts a new token. An empty or
    /// missing token keeps the previous one, which CommonRequestHeader goes on sending.
    /// </summary>
    static void SetServerTime(JsonNode node)
    {
        BL.Utility.ServerTime.SetAdjust(BL.Utility.Time.GetDateTimeByString(node["info"]["system_time"].Get<string>()));
        string t;
        t = node["info"]["token"].Get<string>();
        if (!string.IsNullOrEmpty(t))
        {
            Singleton<UserData>.instance.token = t;
        }
    }
    /// <summary>
    /// Copies info.player_info into UserData. Fourteen fields are read without presence checks.
    /// player_type, bp, max_bp and bp_recovery_time change only when present. Each long is narrowed
    /// by an unchecked int cast, so 2147483648 would become -2147483648.
    /// </summary>
    static void SetPlayerInfo(JsonNode node)
    {
        Singleton<UserData>.instance.free_cash = (int)node["info"]["player_info"]["free_cash"].Get<long>();
        Singleton<UserData>.instance.buy_cash = (int)node["info"]["player_info"]["buy_cash"].Get<long>();
        Singleton<UserData>.instance.gold = (int)node["info"]["player_info"]["coin"].Get<long>();
        Singleton<UserData>.instance.chip = (int)node["info"]["player_info"]["exchange_point"].Get<long>();
        Singleton<UserData>.instance.level = (int)node["info"]["player_info"]["rank"].Get<long>();
        Singleton<UserData>.instance.exp = (int)node["info"]["player_info"]["exp"].Get<long>();
        Singleton<UserData>.instance.stamina = (int)node["info"]["player_info"]["ap"].Get<long>();
        Singleton<UserData>.instance.maxStamina = (int)node["info"]["player_info"]["max_ap"].Get<long>();
        Singleton<UserData>.instance.apRecoveryTime = BL.Utility.Time.GetDateTimeByString(node["info"]["player_info"]["ap_recovery_time"].Get<string>());
        Singleton<UserData>.instance.maxSerialLogin = (int)node["info"]["player_info"]["max_serial_login"].Get<long>();
        Singleton<UserData>.instance.countLogin = (int)node["info"]["player_info"]["count_login"].Get<long>();
        Singleton<UserData>.instance.tutorialStep = (int)node["info"]["player_info"]["tutorial"].Get<long>();
        Singleton<UserData>.instance.age_type_update_time = BL.Utility.Time.GetDateTimeByString(node["info"]["player_info"]["age_type_update_time"].Get<string>());
        Singleton<UserData>.instance.age_type = (int)node["info"]["player_info"]["age_type"].Get<long>();

        if (node["info"]["player_info"].ContainsKey("player_type"))
        {
            Singleton<UserData>.instance.player_type = (int)node["info"]["player_info"]["player_type"].Get<long>();
        }

        if (node["info"]["player_info"].ContainsKey("bp"))
        {
            Singleton<UserData>.instance.bp = (int)node["info"]["player_info"]["bp"].Get<long>();
        }

        if (node["info"]["player_info"].ContainsKey("max_bp"))
        {
            Singleton<UserData>.instance.maxBp = (int)node["info"]["player_info"]["max_bp"].Get<long>();
        }

        if(node["info"]["player_info"].ContainsKey("bp_recovery_time"))
        {
            Singleton<UserData>.instance.BpRecoveryTime = BL.Utility.Time.GetDateTimeByString(node["info"]["player_info"]["bp_recovery_time"].Get<string>());
        }
    }

    /// <summary>
    /// Sends five deck-save calls for deck ids "1" to "5" in one batch, with no member parameter,
    /// unlike APISetDeckData. Only the clock and player status are read back.
    /// </summary>
    public IEnumerator APICreateTempDeck()
    {
        yield return StartCoroutine(
            Request(
                "APICreateTempDeck",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", "1");
                    dic.Add("0", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", "2");
                    dic.Add("1", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", "3");
                    dic.Add("2", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", "4");
                    dic.Add("3", param.Parameter);

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX4011");
                    param.SetParameter("deck_id", "5");
                    dic.Add("4", param.Parameter);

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
    /// Updates mission badge counts from a reply's mission_daily and mission_panel lists. A count
    /// is written only when positive, so zero leaves the old value.
    /// </summary>
    static void SetMissionStatus(JsonNode node)
    {
        List<BattleResultMissionDaily> dailyMissionResults = new List<BattleResultMissionDaily>();
        if (node["mission_daily"] != null && node["mission_daily"].Count > 0)
        {
            // DailyMissionList
            foreach (JsonNode listnode in node["mission_daily"])
            {
                BattleResultMissionDaily br = new BattleResultMissionDaily(listnode);
                dailyMissionResults.Add(br);
            }
        }

        List<BattleResultMissionPanel> panelMissionResults = new List<BattleResultMissionPanel>();

        if (node["mission_panel"] != null && node["mission_panel"].Count > 0)
        {
            // PanelMissionList
            foreach (JsonNode listnode in node["mission_panel"])
            {
                BattleResultMissionPanel br = new BattleResultMissionPanel(listnode);
                panelMissionResults.Add(br);
            }
        }

        // DailyMissionListから「…」を抜き出して現在の状態を数える
        if (dailyMissionResults.Count > 0)
            Singleton<UserData>.instance.missionDaily = dailyMissionResults.Count;
        // PanelMissionListから「Panel」を抜き出して現在の状態を数える
        int missionCountPanel = panelMissionResults.Count(elem => elem.type == 0);
        if (missionCountPanel > 0)
            Singleton<UserData>.instance.missionPanel = missionCountPanel;
        // PanelMissionListから「Mission_Event」を抜き出して現在の状態を数える
        int missionCountEvent = panelMissionResults.Count(elem => elem.type == 1);
        if (missionCountEvent > 0)
            Singleton<UserData>.instance.missionEvent = missionCountEvent;
    }

    /// <summary>
    /// Logs in with game ids and stores the session. session_key, data_ver and app_ver are
    /// required, while dmm_game_id, open_unique_id and link_id are copied only when present. The
    /// uid and link_id are then saved to the player data, with their old values when keys were
    /// absent.
    /// </summary>
    public IEnumerator APIStoreLogin(string game_id, string game_link_id, string specialURL = "")
    {
        yield return StartCoroutine(
            Request(
                "APIUserLogin",
                setup: () =>
                {
                    Dictionary<string, Hashtable> dic = new Dictionary<string, Hashtable>();
                    RequestParameter param;

                    param = new RequestParameter(APIManager.instance.UserRequestHeader());
                    param.SetParameter("api_id", "IXVEBEX0002");
                    param.SetParameter("game_id", game_id);
                    param.SetParameter("game_link_id", game_link_id);
                    Debug.Log("param.Parameter:" + param.Parameter);
                    dic.Add("0", param.Parameter);

                    // Single-table overload, sending the store login with api id IXVEBEX0002 and the
                    // game ids.
                    return param.Parameter;
                },
                success: (object obj) =>
            {
                JsonNode node = obj as JsonNode;
                SetServerTime(node);

                SetPlayerInfo(node);

                Singleton<UserData>.instance.session_key = node["index_0"]["session_key"].Get<string>();

                Singleton<UserData>.instance.data_ver = (int)node["index_0"]["data_ver"].Get<long>();

                Singleton<UserData>.instance.app_ver = node["index_0"]["app_ver"].Get<string>();

                JsonNode target = node["index_0"];

                if (target.ContainsKey("dmm_game_id"))
                {
                    Singleton<UserData>.instance.dmm_id = node["index_0"]["dmm_game_id"].Get<string>();
                }

                if (target.ContainsKey("open_unique_id"))
                {
                    Singleton<UserData>.instance.open_unique_id = node["index_0"]["open_unique_id"].Get<string>();
                }

                if (target.ContainsKey("link_id"))
                {
                    Singleton<UserData>.instance.link_id = node["index_0"]["link_id"].Get<string>();
                }


                // DMM ID SAVE
                IXVEBEXManager.instance.playerData.uid = Singleton<UserData>.instance.open_unique_id;
                IXVEBEXManager.instance.playerData.link_id = Singleton<UserData>.instance.link_id;

                IXVEBEXManager.instance.SavePlayerData();
            }
            , indicator: Loading.IndicatorType.Center
            , specialURL: specialURL
            )
        );
    }

    /// <summary>
    /// Serializes a parameter table to a JSON string with MiniJSON.
    /// </summary>
    public string GetJsonRequest(Hashtable hash)
    {
        string strJson = MiniJSON.Json.Serialize(hash);

        return strJson;
    }

    /// <summary>
    /// Fills the fields shared by all requests into hash, creating one when hash is null and
    /// overwriting any same-named keys. Values are read from UserData at call time, which is why
    /// the setup lambdas call it when they run. The dataVerCheck parameter is not read in this
    /// method.
    /// </summary>
    public Hashtable CommonRequestHeader(Hashtable hash = null, bool dataVerCheck = true)
    {
        if (hash == null) {
            hash = new Hashtable ();
        }

        //ハッシュテーブル制作
        hash ["data_ver"] = Singleton<UserData>.instance.data_ver;
        hash ["app_ver"] = UniVersionManager.GetVersion();
        hash ["app_id"] = Singleton<UserData>.instance.app_id;
        hash ["locale"] = "0";
        hash ["token"] = Singleton<UserData>.instance.token;
        hash ["session_key"] = Singleton<UserData>.instance.session_key;
        hash ["game_id"] = Singleton<UserData>.instance.open_unique_id;
        hash ["device"] = "1";

        // When Define.IsStore is true, app_id becomes "1" and os_type "1"; otherwise os_type is
        // "0" and app_id keeps the UserData value.
        if (Define.IsStore ())// Storeからの起動の場合は、app_idに店IDを代入
			hash ["app_id"] = "1";
			
		if (Define.IsStore ()) {// Storeからの起動の場合は、os_typeをGooglePlayにする
			hash ["os_type"] = "1";
		} else {
			hash ["os_type"] = "0";
		}

        return hash;
    }

    /// <summary>
    /// Both header helpers return CommonRequestHeader with its defaults, including dataVerCheck.
    /// </summary>
    public Hashtable UserAuthHeader(Hashtable hash = null)
    {
        hash = CommonRequestHeader(hash);
        return hash;
    }

    public Hashtable UserRequestHeader(Hashtable hash = null)
    {
        hash = CommonRequestHeader(hash);
        return hash;
    }

    /// <summary>
    /// Sets or overwrites one key and returns the same table, so calls can be chained.
    /// </summary>
    public Hashtable AddParam(Hashtable hash, string name, object value)
    {
        hash[name] = value;
        return hash;
    }
}
