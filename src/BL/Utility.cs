/*
 * Static helpers shared across the game. They cover Unity object creation and lookup, UI text
 * setting, weighted random picks, clock offsets, reward labels and icons, runtime Spine skeleton
 * assembly, local push scheduling, and analytics events. Most methods are independent: they read
 * master data through Singleton<MasterData> and load assets through AssetBundleManger or
 * Resources. Time is one shared state. ServerTime derives its clock from LocalTime, so both
 * offsets feed every ServerTime.Now read, including the push delays in SetPush. Sprite helpers in
 * the nested AssetBundle class resolve a card's image name first, then fetch it, downloading the
 * bundle in coSetSprite when needed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using BL.MD;
using com.adjust.sdk;
using Spine.Unity;
using Spine;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

using MiniJSON;
using GREE.Zeus.CrossPlatform.DeviceAndNetwork.UniVersionManager;

namespace BL{

/// <summary>
/// Holds only static members and nested types; nothing here needs an instance.
/// </summary>
public class Utility
{
    /// <summary>
    /// GameObjectを生成し、PositionとRotationとScaleを設定する.
    /// </summary>
    public static GameObject Instantiate(GameObject _go, Vector3 localPosition, Vector3 localRotation, Vector3 localScale, Transform parent, bool active = true, string name = "")
    {
        // Instantiating with a parent keeps the clone in the parent's local space, so the local
        // position, rotation and scale set below are relative to that parent.
        GameObject go = GameObject.Instantiate(_go, parent) as GameObject;
        go.transform.localPosition = localPosition;
        // Rotation is given as Euler angles in degrees and converted here, so callers pass, for
        // example, (0, 0, 90) for a quarter turn about z.
        go.transform.localRotation = Quaternion.Euler(localRotation);
        go.transform.localScale = localScale;
        // An empty name keeps the default name Unity gives the clone.
        if (name != string.Empty)
        {
            go.name = name;
        }
        // Activation comes last, so any components woken by SetActive(true) already see the final
        // transform and name.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// GameObjectを生成し、親オブジェクトを設定する.
    /// </summary>
    public static GameObject Instantiate(GameObject _go, Transform parent, bool active = true, string name = "")
    {
        // Places the clone at the parent's origin with no rotation and unit scale.
        return Instantiate(_go, Vector3.zero, Vector3.zero, Vector3.one, parent, active, name);
    }

    /// <summary>
    /// テクスチャを取得
    /// </summary>
    /// <returns></returns>
    public static Sprite GetSprite(string fileName, string spriteName)
    {
        // Loads every sprite stored under one Resources path, such as a sliced sheet, on each
        // call. It then returns the first sprite whose name matches exactly, or null when none
        // does.
        Sprite[] sprites = Resources.LoadAll<Sprite>(fileName);

        return Array.Find(sprites, sprite => sprite.name.Equals(spriteName));
    }

    /// <summary>
    /// Rolls a uniform float in [0, 100] and succeeds when percent is above it. Passing 30 succeeds
    /// about 30% of the time, and 0 or less never succeeds.
    /// </summary>
    public static bool Random100(float percent)
    {
        float probability = UnityEngine.Random.Range(0f, 100f);
        if (percent > probability)
        {
            return true;
        }
        return false;
    }
  
    public static Sprite GetSprite(string path)
    {
        // Resources.Load returns null when nothing is stored at the path, so callers get null
        // rather than an exception.
        Sprite sprite = Resources.Load<Sprite>(path);
        return sprite;
    }

    /// <summary>
    /// Projects a world point to screen pixels through the world camera, then maps those pixels
    /// into the canvas rect's local space through the UI camera. The result can be assigned as the
    /// anchored or local position of a child of that canvas.
    /// </summary>
    public static Vector3 WorldPosToUiPos_ScreenSpaceCamera(Camera uiCamera, Camera worldCamera, RectTransform canvasRect, Vector3 worldPos)
    {
        Vector2 localPos = Vector2.zero;
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(worldCamera, worldPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, uiCamera, out localPos);
        // The Vector2 widens to a Vector3 with z set to 0.
        return localPos;
    }

    /// <summary>
    /// Reward kinds used by GetItemNameAndNum and AssetBundle.GetSprite. MEDAL shares the value 6
    /// with COIN, so the two can't be told apart at run time and always take the COIN branches.
    /// </summary>
    public enum ItemType
    {
        CP = 1,
        WP = 2,
        ITEM = 3,
        CARD = 4,
        CARD_SCENARIO = 5,
        COIN = 6,
        EVENT_POINT = 7,//イベントポイントは別マスタで管理してるよ
        MEDAL = COIN,
        FRIENDPOINT = 8
    }

    /// <summary>
    /// Picks which size column of a card's image names GetAssetBundleName reads: the s_, t_, l_ or
    /// m_ prefixed fields.
    /// </summary>
    public enum CardType
    {
        SMALL = 1,
        TALL = 2,
        LARGE = 3,
        MIDDLE = 4
    }

    /// <summary>
    /// The STAGE_ members are aliases with the same values as the SKILL_ members, so GetSpriteCutin
    /// loads the skill cut-in images for them.
    /// </summary>
    public enum CutinType
    {
        DAMAGE = 1,
        MUTATION = 2,
        SKILL_NORMAL = 3,
        SKILL_MUTATION = 4,
        STAGE_ATTACK_SKILL = SKILL_NORMAL,
        STAGE_DELAY_SKILL = SKILL_MUTATION
    }

    /// <summary>
    /// Game clock built from a server timestamp. Until SetAdjust has run, Now and Today return
    /// default(DateTime) rather than the device time.
    /// </summary>
    public static class ServerTime
    {
        public const int GMT = 0;//日本の時間はGMT+9_JST
        public static DateTime serverTime;

        public static TimeSpan serverTimeSpan;
        public static bool isRecieved = false;
        /// <summary>
        /// Adds the stored offset to LocalTime.Now, not to DateTime.Now, so any later LocalTime
        /// adjustment or Reset also moves this clock.
        /// </summary>
        public static DateTime Now { get { return (isRecieved) ? LocalTime.Now + serverTimeSpan : new DateTime(); }}
        public static DateTime Today
        {
            get
            {
                if (isRecieved)
                {
                    DateTime now = LocalTime.Now + serverTimeSpan;
                    // Keeps only the calendar date of the adjusted time, with the time of day set
                    // to midnight.
                    return new DateTime(now.Year, now.Month, now.Day);
                }
                return new DateTime();
            }
        }

        /// <summary>
        /// Stores the offset from the local clock to the server timestamp. If LocalTime.Now is
        /// 10:00 and dateTime is 10:05, the offset is +5 minutes, and an hour later Now reads
        /// 11:05.
        /// </summary>
        public static TimeSpan SetAdjust(DateTime dateTime)
        {
            isRecieved = true;
            serverTime = dateTime;
            serverTimeSpan = -(LocalTime.Now - dateTime);
            // Adds GMT hours on top of the measured offset; with GMT at 0 this adds nothing.
            serverTimeSpan += new System.TimeSpan(0, GMT, 0, 0);
            return serverTimeSpan;
        }
    }

    /// <summary>
    /// Device clock that can be shifted by a fixed offset. Until SetAdjust is called, it reads the
    /// plain system time.
    /// </summary>
    public static class LocalTime
    {
        public static DateTime localTime;
        public static TimeSpan localTimeSpan;

        public static bool isChanged = false;
        /// <summary>
        /// Reads the system clock on every call and adds the fixed shift, so the shifted clock
        /// keeps running at normal speed.
        /// </summary>
        public static DateTime Now { get { return (isChanged) ? DateTime.Now + localTimeSpan : DateTime.Now; } }
        public static DateTime Today
        {
            get
            {
                if (isChanged)
                {
                    DateTime now = DateTime.Now + localTimeSpan;
                    return new DateTime(now.Year, now.Month, now.Day);
                }
                return DateTime.Today;
            }
        }

        /// <summary>
        /// Makes Now equal dateTime at the moment of the call. If the device reads 09:00 and
        /// dateTime is 12:00, the shift is +3 hours from then on.
        /// </summary>
        public static TimeSpan SetAdjust(DateTime dateTime)
        {
            isChanged = true;
            localTime = dateTime;
            localTimeSpan = -(DateTime.Now - dateTime);
            return localTimeSpan;
        }

        /// <summary>
        /// Clears the shift so Now reads the device time again; localTime itself is left as it was.
        /// </summary>
        public static void Reset()
        {
            isChanged = false;
            localTimeSpan = new TimeSpan();
        }
    }

    #region STRING処理
    /// <summary>
    /// Writes only when the text changes or the component is disabled, so unchanged labels are not
    /// marked dirty. A null Text is ignored, and a written label is always enabled.
    /// </summary>
    public static void setText(Text text, string str)
    {
        // 文字列に変更があった場合のみ
        if (text != null)
            if ((text.text != str) || !text.enabled)
            {
                // 文字列を設定
                if (str == null)
                    Debug.Log("888888888888888888888888888");

                text.text = str;

                // 有効化
                text.enabled = true;
            }
    }

    /// <summary>
    /// Looks the string up through MD.Localize by id, then applies the same change-only write.
    /// </summary>
    public static void setText(Text text, TEXT id)
    {
        setText(text, MD.Localize.getText(id));
    }

    public static void setText(Text[] texts, TEXT[] ids)
    {
        // Stops at the shorter of the two arrays, so extra labels or extra ids are left untouched.
        for (int i = 0; i < texts.Length && i < ids.Length; i++)
            setText(texts[i], ids[i]);
    }

    public static void setText(GameObject gobj, string path, string str)
    {
        if (gobj != null)
        {
            {
                // The path is resolved relative to gobj with Transform.Find. A missing child, or a
                // child without a Text component, makes the call do nothing.
                gobj = find(gobj, path);
                if (gobj != null)
                    setText(gobj.GetComponent<Text>(), str);
            }
        }
    }
    public static void setText(GameObject gobj, string str)
    {
        if (gobj != null)
        {
            setText(gobj.GetComponent<Text>(), str);
        }
    }

    public static void setText(GameObject gobj, string path, TEXT id)
    {
        setText(gobj, path, MD.Localize.getText(id));
    }

    public static void setText(GameObject[] gobjs, string path, TEXT[] ids)
    {
        // Loops over gobjs only, so ids must be at least as long as gobjs; every object uses the
        // same child path.
        for (int i = 0; i < gobjs.Length; i++)
            setText(gobjs[i], path, ids[i]);
    }

    #endregion


    public static T getObject<T>(GameObject gobj, string path = null) where T : class
    {
        return getObject<T>(gobj.transform, path);
    }

    public static T getObject<T>(Transform trns, string path = null) where T : class
    {
        // A null or empty path returns the component on trns itself; otherwise the child at the
        // path is searched, and null comes back when it doesn't exist.
        if (string.IsNullOrEmpty(path))
        {
            return trns.GetComponent<T>();
        }
        else
        {
            trns = trns.Find(path);
            return (trns == null ? null : trns.GetComponent<T>());
        }
    }

    public static GameObject find(GameObject gobj, int id)
    {
        // Looks up a direct child named by the decimal id, so 3 searches for a child named "3".
        return find(gobj, id.ToString());
    }

    public static GameObject find(GameObject gobj, string path)
    {
        // Transform.Find matches names or slash-separated paths below gobj and returns null when
        // nothing matches. The null check turns that into a null GameObject.
        Transform tmp = gobj.transform.Find(path);
        return (tmp == null ? null : tmp.gameObject);
    }

    public static GameObject find(Transform trns, int id)
    {
        return find(trns, id.ToString());
    }

    public static GameObject find(Transform trns, string path)
    {
        trns = trns.Find(path);
        return (trns == null ? null : trns.gameObject);
    }

    public static void OpenLink(string url)
    {
        Application.OpenURL(url);
    }


    /// <summary> 
    /// HTMLカラーコードから、RGBAカラーを取得 
    /// </summary> 
    public static Color GetRgbColor(string htmlString)
    {
        // TryParseHtmlString accepts forms such as "#FF0000" or "red". On failure, the default
        // Color, transparent black with all channels 0, comes back instead of an error.
        Color rgbColor = new Color();
        if (ColorUtility.TryParseHtmlString(htmlString, out rgbColor))
        {
            return rgbColor;
        }
        else
        {
            return new Color();
        }
    }

    /// <summary>
    /// ドロップアイテムの数と名前を取得
    /// </summary>
    /// <param name="type"></param>
    /// <param name="itemId"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public static string GetItemNameAndNum(ItemType type, int itemId, int num)
    {
        // Types without a case, such as FRIENDPOINT, fall through and return an empty string.
        string val = string.Empty;
        switch (type)
        {
            case ItemType.CP:
                val = string.Format("{0}マニー",num);
                break;
            case ItemType.WP:
                val = string.Format("{0}ルビー", num);
                break;
            case ItemType.ITEM:
                // The item and card lookups use the master-data result without a null check, so
                // the id must exist in master data for those types.
                Item _item = Singleton<MasterData>.instance.GetItemById(itemId);
                val = string.Format("{0}・{1}個", _item.name, num);
                break;
            case ItemType.CARD:
                BL.MD.Card _card = Singleton<MasterData>.instance.GetCardById(itemId);
                val = string.Format("{0}・{1}枚", _card.name, num);
                break;
            case ItemType.CARD_SCENARIO:
                BL.MD.StoryScenario story = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(itemId);
                string _t = story.title;
                // Scenario rewards show only the scenario title; the count is not part of the
                // text.
                val = string.Format("{0}", _t, num);
                break;
            case ItemType.COIN:
                val = string.Format("{0}メダル", num);
                break;
            case ItemType.EVENT_POINT:
                val = string.Format("{0}イベントポイント", num);
                break;
            default:
                break;
        }

        return val;
    }
    


    /// <summary>  
    /// Android端末の空き容量を表示する  
    /// </summary>  
    public static int AvailableStorageMB
    {
        get
        {
            // Builds an Android StatFs object over the app's temporary cache path, so the figure
            // describes free space on that storage volume. The AndroidJavaObject calls only work
            // on an Android device.
            AndroidJavaObject stat = new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath);
            long blocks = stat.Call<long>("getAvailableBlocksLong");
            long blockSize = stat.Call<long>("getBlockSizeLong");
            // Multiplies available blocks by block size in long arithmetic, then divides down to
            // whole megabytes. For example, 2,000,000 blocks of 4096 bytes give 8,192,000,000
            // bytes, which truncates to 7812.
            long availableSize = blocks * blockSize;
            return (int)(availableSize / 1024 / 1024);
        }
    }

    /// <summary>
    /// Copies the integer weights into a float dictionary and delegates, so both overloads share
    /// one drawing routine.
    /// </summary>
    public static T DetermineFromDict<T>(Dictionary<T, int> targetDict)
    {
        Dictionary<T, float> floatDict = new Dictionary<T, float>();
        foreach (KeyValuePair<T, int> pair in targetDict)
        {
            floatDict.Add(pair.Key, (float)pair.Value);
        }
        return DetermineFromDict<T>(floatDict);
    }

    /// <summary>
    /// Weighted random pick: each key's chance is its weight over the sum of all weights.
    /// </summary>
    public static T DetermineFromDict<T>(Dictionary<T, float> targetDict)
    {
        float total = 0f;
        foreach (float weight in targetDict.Values)
        {
            total += weight;
        }

        // Random.Range on floats includes both ends, so randomPoint can equal total.
        float randomPoint = UnityEngine.Random.Range(0f, total);
        foreach (KeyValuePair<T, float> pair in targetDict)
        {
            // Walks the keys in dictionary order and subtracts each weight until the remainder
            // reaches zero. With {A:30, B:70} and a roll of 45, A leaves 15 and B takes it to -55,
            // so B is returned.
            randomPoint -= pair.Value;
            if (randomPoint <= 0f)
            {
                return pair.Key;
            }
        }

        // Reached only if no pick was made, which can happen when float rounding leaves a tiny
        // positive remainder. The fallback returns the first key, and an empty dictionary throws
        // here. When all weights are 0 the roll is 0, so the first key is picked above.
        Debug.LogError("抽選ができませんでした");
        return new List<T>(targetDict.Keys)[0];
    }

    public static void OpenMailer(string address, string _id)
    {
        string _userID = _id;
        string subject = "Bloody Chain お問い合わせ";
        string body = string.Empty;

        // Builds a fixed Japanese inquiry form ending with automatically filled environment lines:
        // user id, OS, device model and app version.
        body += "◆お問い合わせ内容を下記より選択してください。\n払い戻し申請／その他\n";
        body += "\n";
        body += "◆払い戻し申請の場合、下記の項目をご記入ください。\n";
        body += "\n";
        body += "氏名                ：\n";
        body += "フリガナ            ：\n";
        body += "電話番号            ：\n";
        body += "メールアドレス      ：\n";
        body += "銀行名              ：\n";
        body += "支店名              ：\n";
        body += "種別（普通／当座）  ：\n";
        body += "口座番号            ：\n";
        body += "口座名義（カタカナ）：\n";
        body += "\n";
        body += "◆ご利用環境（自動入力）\n";
        body += "ID   : " + _userID + "\n";
        body += "OS   : " + SystemInfo.operatingSystem + "\n";
        body += "端末 : " + SystemInfo.deviceModel + "\n";
        body += "Ver  : " + UniVersionManager.GetVersion() + "\n";
        body += "\n";
        body += "◆その他\n";
        
        // Percent-encodes the body and subject so newlines and non-ASCII text survive inside the
        // mailto URI. The address is inserted as given.
        body = System.Uri.EscapeDataString(body);
        subject = System.Uri.EscapeDataString(subject);

        Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
    }
    
    /// <summary>
    /// Coroutine that downloads an image from url and shows it in rawImage; it must be run with
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator SetRawImage(RawImage rawImage, string url, bool active = true, Action action = null)
    {
        WWW www = new WWW(url);
        yield return www;
        // On a download error it logs and stops, leaving the image untouched and never calling
        // action.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("SetRawImage:" + www.error);
            yield break;
        }
        Debug.Log("url:" + url);
        // textureNonReadable gives a GPU-only texture, so its pixels cannot be read back from
        // script.
        rawImage.texture = www.textureNonReadable;
        rawImage.gameObject.SetActive(active);

        if (action != null)
        {
            Debug.Log("action");
            action();
        }
    }

    public static SkeletonDataAsset GetPlayerSpineSkeletonDataAsset(int characterId, bool isMutation)
    {
        // Converts the character id by subtracting Define.CONVERTION_CHAR_ID, then pads it to two
        // digits. A result of 7 becomes "07", while 12 stays "12".
        int _charaId = characterId - Define.CONVERTION_CHAR_ID;
        string idStr = _charaId < 10 ? string.Format("0{0}", _charaId) : _charaId.ToString();
        // Both folder and file prefix use the padded id. For "07", the normal prefix is
        // spine/character/normal/07/07_ and the assets are 07_character.atlas, 07_character_json
        // and 07_character.
        string path = string.Format("spine/character/normal/{0}/{0}_", idStr);
        if (isMutation == true)
        {//変身後
            path = string.Format("spine/character/mutation/{0}/{0}_mu_", idStr);
        }
        // The atlas, the skeleton JSON and the texture all come from downloaded asset bundles, so
        // the bundles for this path must already be available.
        TextAsset _atlasAsset = AssetBundleManger.instance.GetTextAssetPlusAtlasFromAssetBundle(path + "character.atlas");
        TextAsset _jsonText = AssetBundleManger.instance.GetTextAssetFromAssetBundle(path + "character_json");
        Texture _texture = AssetBundleManger.instance.GetTextureFromAssetBundle(path + "character");
        var skeletonDataAsset = CreateSkeletonDataAsset(_atlasAsset, _jsonText, _texture);
        return skeletonDataAsset;
    }

    /// <summary>
    /// Builds Spine runtime assets from loose atlas text, skeleton JSON and one texture. Each call
    /// creates a new Material, AtlasAsset and SkeletonDataAsset, with nothing cached, so repeated
    /// calls allocate new objects each time.
    /// </summary>
    public static SkeletonDataAsset CreateSkeletonDataAsset(TextAsset atlasText, TextAsset jsonText, Texture texture)
    {
        // Shader.Find only returns shaders included in the build, so the Spine/Skeleton shader
        // must be packaged with the player.
        Material skeletonAnimMaterial = new Material(Shader.Find("Spine/Skeleton"));
        skeletonAnimMaterial.mainTexture = texture;

        // Spine AtlasAsset and SkeletonDataAsset (Usually via editor)
        AtlasAsset atlasAsset = ScriptableObject.CreateInstance<AtlasAsset>();
        atlasAsset.atlasFile = atlasText;
        // The atlas gets exactly one material, which matches a skeleton whose atlas uses a single
        // texture page.
        atlasAsset.materials = new Material[1];
        atlasAsset.materials[0] = skeletonAnimMaterial;

        SkeletonDataAsset skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        skeletonDataAsset.atlasAssets = new AtlasAsset[1];
        skeletonDataAsset.atlasAssets[0] = atlasAsset;
        skeletonDataAsset.skeletonJSON = jsonText;
        // Sets the default crossfade time, in seconds, between animations that have no specific
        // mix set.
        skeletonDataAsset.defaultMix = 0.2f;

        return skeletonDataAsset;
    }

    public static SkeletonDataAsset GetEnemySpineSkeletonDataAsset(Wave wave)
    {
        // The enemy folder and file prefix both come from the wave image's file name without
        // directory or extension. An image field ending in boss.png gives spine/monster/boss/boss,
        // then .atlas, _json and the bare path for the texture.
        string enemyName = Path.GetFileNameWithoutExtension(wave.image);
        string path = string.Format("spine/monster/{0}/{1}", enemyName, enemyName);
        TextAsset _atlasAsset = AssetBundleManger.instance.GetTextAssetPlusAtlasFromAssetBundle(path + ".atlas");
        TextAsset _jsonText = AssetBundleManger.instance.GetTextAssetFromAssetBundle(path + "_json");
        Texture _texture = AssetBundleManger.instance.GetTextureFromAssetBundle(path);
        var skeletonDataAsset = CreateSkeletonDataAsset(_atlasAsset, _jsonText, _texture);
        return skeletonDataAsset;
    }

    /// <summary>
    /// ポイント名を取得
    /// </summary>
    /// <param name="areaType"></param>
    /// <returns></returns>
    public static string GetPointNameByAreaType(AreaType areaType)
    {
        // Area types without a case return an empty string.
        string _pointName = string.Empty;
        switch (areaType)
        {
            case AreaType.NORMAL:
                _pointName = "ポイント";
                break;
            case AreaType.EVENT:
                _pointName = "イベントポイント";
                break;
            case AreaType.EVENT_GACHA:
                _pointName = "イベントポイント";
                break;
            case AreaType.TIME:
                _pointName = "ポイント";
                break;
            case AreaType.RAID:
                _pointName = "討伐ポイント";
                break;
            default:
                break;
        }

        return _pointName;
    }

    /// <summary>
    /// プッシュ通知セット
    /// </summary>
    public static void SetPush(PushNotificationFlag flag,double second = 0, string message= "")
    {
        // Only store builds register local notifications; other builds return before anything is
        // cancelled.
        if (!Define.IsStore()) { return; }

        // The user's notification settings are a bit mask saved in PlayerPrefs, and the default 63
        // has the six lowest bits set.
        PushNotificationFlag notificationSetting = (PushNotificationFlag)PlayerPrefs.GetInt(Define.PLAYERPREFS_PUSH_NOTIFICATION, 63);

        // The call proceeds only when every bit of flag is enabled in the saved mask.
        if (flag != (notificationSetting & flag)) { return; }//プッシュ通知設定に引っかからないときは通知を登録しない。

        //一旦すでに登録済みの通知はキャンセル
        UniLocalNotification.Cancel(flag);
        switch (flag)
        {
            case PushNotificationFlag.SERVER:
                break;
            case PushNotificationFlag.AP:
                // The AP and BP cases ignore the passed delay and message. They compute the
                // seconds left until recovery from the user data against ServerTime.Now, so the
                // server clock must be set first.
                second = (Singleton<UserData>.instance.apRecoveryTime - Utility.ServerTime.Now).TotalSeconds;
                message = "❏APが全回復しました❏星川 伊月「僕の歌のパワーで、回復したみたいだね★」空木 笹雪「それは何とも非科学的ですね」";
                break;
            case PushNotificationFlag.BP:
                second = (Singleton<UserData>.instance.BpRecoveryTime - Utility.ServerTime.Now).TotalSeconds;
                message = "❏BPが全回復しました❏鬼塚 機正「大型のオーグルが現れた……行くぞ！」西園寺 烈「腕が鳴るぜ！」";
                break;
            case PushNotificationFlag.EXPEDITION_1:
            case PushNotificationFlag.EXPEDITION_2:
            case PushNotificationFlag.EXPEDITION_3:
                // Expedition notifications keep a caller-supplied message and only fall back to a
                // default text when none is given.
                if (string.IsNullOrEmpty(message))
                {
                    message = "探索から帰還しました";
                }
                break;
            case PushNotificationFlag.All:
                break;
            default:
                break;
        }

        // A delay of zero or less registers nothing. The delay is cast to int, which drops
        // fractions of a second, so 90.7 schedules at 90.
        if(second > 0)
        {
            UniLocalNotification.Register((int)second, message, "Bloody Chain",flag);
        }
    }






    /// <summary>
    /// Sends Adjust analytics events, and only in store builds.
    /// </summary>
    public class Adjust
    {
        public static void SetAdjust(string token)
        {
            if (!Define.IsStore()) { return;}
            Debug.Log("token:" + token);
            AdjustEvent adjustEvent = new AdjustEvent(token);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }

        /// <summary>
        /// Only clear counts that are multiples of 25, from 25 up to 225, map to an event token.
        /// Every other stage id sends nothing.
        /// </summary>
        public static void SetAdjustStageClear(int stageId)
        {
            string token = string.Empty;
            switch (stageId)
            {
                case 25:
                    token = "ADJUST_EVENT_TOKEN_STAGE_25";
                    break;
                case 50:
                    token = "ADJUST_EVENT_TOKEN_STAGE_50";
                    break;
                case 75:
                    token = "ADJUST_EVENT_TOKEN_STAGE_75";
                    break;
                case 100:
                    token = "ADJUST_EVENT_TOKEN_STAGE_100";
                    break;
                case 125:
                    token = "ADJUST_EVENT_TOKEN_STAGE_125";
                    break;
                case 150:
                    token = "ADJUST_EVENT_TOKEN_STAGE_150";
                    break;
                case 175:
                    token = "ADJUST_EVENT_TOKEN_STAGE_175";
                    break;
                case 200:
                    token = "ADJUST_EVENT_TOKEN_STAGE_200";
                    break;
                case 225:
                    token = "ADJUST_EVENT_TOKEN_STAGE_225";
                    break;
                default:
                    break;
            }

            if(!string.IsNullOrEmpty(token))
            {
                SetAdjust(token);
            }
        }
    }

    private const string NEW_LINE_STRING = "\n";
    /// <summary>
    /// Sprite lookups that resolve master-data ids to Resources paths or asset bundle names.
    /// </summary>
    public class AssetBundle
    {
        public static Sprite GetSprite(int itemId, ItemType type, CardType cardType = CardType.SMALL, EVOLUTION evolution = EVOLUTION.NORMAL)
        {
            Sprite sprite = null;
            switch (type)
            {
                case ItemType.CP:
                    // Currency and coin icons are bundled in Resources. Item and card art comes
                    // from asset bundles, which must already be downloaded for the lookup to
                    // return a sprite.
                    sprite = Utility.GetSprite("Textures/Icon/icon_cp");
                    break;
                case ItemType.WP:
                    sprite = Utility.GetSprite("Textures/Icon/icon_wp");
                    break;
                case ItemType.ITEM:
                    Item _item = Singleton<MasterData>.instance.GetItemById(itemId);
                    if (_item != null)
                    {
                        sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(_item.image);
                    }
                    else
                    {
                        sprite = null;
                    }
                    break;
                case ItemType.CARD:
                    BL.MD.Card _card = Singleton<MasterData>.instance.GetCardById(itemId);
                    if (_card != null)
                    {
                        // Card art is resolved by name through GetAssetBundleName for the
                        // requested size and evolution. An unknown card leaves the sprite null.
                        string assetBundleName = AssetBundle.GetAssetBundleName(itemId, cardType, evolution);
                        sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(assetBundleName);
                    }
                        break;
                case ItemType.CARD_SCENARIO:
                    BL.MD.StoryScenario story = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(itemId);
                    // Scenario icons depend on the scenario type, with SUB, BATTLE and CARD
                    // sharing one icon. An unknown type or a missing scenario falls back to the
                    // main icon.
                    if (story != null)
                    {
                        switch (story.type)
                        {
                            case Scenario.Type.MAIN:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_main");
                                break;
                            case Scenario.Type.SUB:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_sub");
                                break;
                            case Scenario.Type.BATTLE:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_sub");
                                break;
                            case Scenario.Type.EVENT:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_event");
                                break;
                            case Scenario.Type.CARD:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_sub");
                                break;
                            default:
                                sprite = Utility.GetSprite("Textures/Icon/icon_scenario_main");
                                break;
                        }
                    }
                    else
                    {
                        sprite = Utility.GetSprite("Textures/Icon/icon_scenario_main");
                    }
                    break;
                case ItemType.COIN:
                    sprite = Utility.GetSprite("Textures/Icon/icon_mileage");
                    break;
                case ItemType.EVENT_POINT:
                    // Event points, and types with no case such as FRIENDPOINT, return null, so
                    // callers must handle a missing icon.
                    sprite = null;
                    break;
                default:
                    break;
            }

            return sprite;
        }

        /// <summary>
        /// ユーザ用立ち絵を取得(表情用)
        /// </summary>
        /// <param name="partnerId"></param>
        /// <param name="isMutation"></param>
        /// <returns></returns>
        public static Sprite GetSpriteFace(int partnerId, bool isMutation)
        {
            Sprite sprite = null;
            // The transformed face uses the same name with an _m suffix, so partner 12 loads
            // chara_face_12_m instead of chara_face_12.
            if(isMutation)
            {
                sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/face/chara_face_{0}_m", partnerId));
            }
            else
            {
                sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/face/chara_face_{0}", partnerId));
            }
            return sprite;
        }

        /// <summary>
        /// ユーザ用立ち絵を取得
        /// </summary>
        /// <param name="partnerId"></param>
        /// <returns></returns>
        public static Sprite GetSpriteStand(int partnerId)
        {
            Sprite sprite = null;
            sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/stand/chara_stand_{0}", partnerId));
            return sprite;
        }

        /// <summary>
        /// 変身・スキルカットインを取得
        /// </summary>
        /// <param name="partnerId"></param>
        /// <returns></returns>
        public static Sprite GetSpriteCutin(int partnerId,CutinType cutinType)
        {
            Sprite sprite = null;
            // Each cut-in kind reads a different bundle folder and file prefix. The STAGE_ aliases
            // land in the skill cases because they share those values.
            switch (cutinType)
            {
                case CutinType.DAMAGE:
                    sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/damagecutin/chara_cutin_damage_{0}", partnerId));
                    break;
                case CutinType.MUTATION:
                    sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/mutationcutin/chara_cutin_mutation_{0}", partnerId));
                    break;
                case CutinType.SKILL_NORMAL:
                    sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/skillcutin/chara_cutin_{0}", partnerId));
                    break;
                case CutinType.SKILL_MUTATION:
                    sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(string.Format("partner/skillcutin/chara_cutin_mutation_skill_{0}", partnerId));
                    break;
                default:
                    break;
            }
            return sprite;
        }

        public static string GetAssetBundleName(int itemId, CardType cardType = CardType.SMALL, EVOLUTION evolution = EVOLUTION.NORMAL)
        {
            // A card id missing from master data returns an empty string rather than null.
            Card card = Singleton<MasterData>.instance.GetCardById(itemId);
            if(card != null)
            {
                string image = string.Empty;
                // Evolution picks the column family: UKE reads the evo2 fields, SEME evo1, FRIEND
                // evo3, and NORMAL, SEME_BEFORE and UKE_BEFORE the normal fields. Card type then
                // picks the size prefix, so SEME with TALL returns t_evo1.
                switch (evolution)
                {
                    case EVOLUTION.UKE:
                        switch (cardType)
                        {
                            case Utility.CardType.SMALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).s_evo2;
                                break;
                            case Utility.CardType.TALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).t_evo2;
                                break;
                            case Utility.CardType.LARGE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).l_evo2;
                                break;
                            case Utility.CardType.MIDDLE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).m_evo2;
                                break;
                            default:
                                break;
                        }
                        break;
                    case EVOLUTION.SEME:
                        switch (cardType)
                        {
                            case Utility.CardType.SMALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).s_evo1;
                                break;
                            case Utility.CardType.TALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).t_evo1;
                                break;
                            case Utility.CardType.LARGE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).l_evo1;
                                break;
                            case Utility.CardType.MIDDLE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).m_evo1;
                                break;
                            default:
                                break;
                        }
                        break;
                    case EVOLUTION.FRIEND:
                        switch (cardType)
                        {
                            case Utility.CardType.SMALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).s_evo3;
                                break;
                            case Utility.CardType.TALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).t_evo3;
                                break;
                            case Utility.CardType.LARGE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).l_evo3;
                                break;
                            case Utility.CardType.MIDDLE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).m_evo3;
                                break;
                            default:
                                break;
                        }
                        break;
                    case EVOLUTION.SEME_BEFORE:
                    case EVOLUTION.UKE_BEFORE:
                    case EVOLUTION.NORMAL:
                        switch (cardType)
                        {
                            case Utility.CardType.SMALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).s_normal;
                                break;
                            case Utility.CardType.TALL:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).t_normal;
                                break;
                            case Utility.CardType.LARGE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).l_normal;
                                break;
                            case Utility.CardType.MIDDLE:
                                image = Singleton<MasterData>.instance.GetCardById(itemId).m_normal;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
                return image;
            }
            return string.Empty;
        }

        /// <summary>
        /// スプライトをセットして
        /// </summary>
        /// <param name="_image"></param>
        /// <returns></returns>
        public static IEnumerator coSetSprite(Image _image, int itemId, CardType cardType = CardType.SMALL, EVOLUTION evolution = EVOLUTION.NORMAL)
        {
            // The image is hidden first, so it never shows the old sprite while the new one loads.
            _image.enabled = false;

            // The card art resolved here is always the LARGE variant, both for the download check
            // and for the sprite lookup.
            string assetBundleName = AssetBundle.GetAssetBundleName(itemId, Utility.CardType.LARGE, evolution);

            if (AssetBundleManger.instance.IsAlreadyDownload(assetBundleName))
            {//ダウンロード済み
                _image.sprite = AssetBundle.GetSprite(itemId, ItemType.CARD, Utility.CardType.LARGE, evolution);
            }
            else
            {//アセットバンドルをダウンロード
                // Waits for the bundle download coroutine to finish before the sprite lookup,
                // because GetSprite only reads bundles that are already present.
                yield return AssetBundleManger.instance.coAssetBundleDownload(assetBundleName, null);

                _image.sprite = AssetBundle.GetSprite(itemId, ItemType.CARD, Utility.CardType.LARGE, evolution);
            }

            // The image is shown again only when a sprite was found, so a failed download or
            // lookup leaves it hidden.
            if (_image.sprite != null)
            {
                _image.enabled = true;
            }

            yield break;
        }
    }

    public class Time
    {
        public static DateTime GetDateTimeByUnixTime(long timestamp)
        {
           // Counts seconds from midnight at the Unix epoch, so 86400 gives one day after it. The
           // result's Kind is Unspecified and no time-zone conversion is done.
           return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestamp);
        }

        public static DateTime GetDateTimeByString(string timestamp)
        {
            // An all-zero date string, which would fail to parse, is mapped to DateTime.MinValue.
            if (timestamp == "0000-00-00 00:00:00")
            {
               return DateTime.MinValue;
            }

            // Formats are tried with invariant culture, with or without separators and down to
            // date only. A "yyyyMMddHH" string parses with minutes and seconds set to zero.
            string[] formats = { "yyyy/MM/dd HH:mm:ss", "yyyyMMddHHmmss", "yyyyMMddHHmm","yyyyMMddHH", "yyyyMMdd",
                             "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH", "yyyy-MM-dd"};
        
            DateTime _dt;

            bool _result = DateTime.TryParseExact(timestamp, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.NoCurrentDateDefault, out _dt);

            if(_result == false)
            {
                // Unparseable text falls back to the device's local date at midnight, not the
                // server clock.
                return DateTime.Today;
            }

            return _dt;
        }

        public static TimeSpan GetTimeSpanByString(string timespan)
        {
            TimeSpan _t;
             
            // TimeSpan.TryParse uses the current culture and accepts forms such as "01:30:00",
            // which is 90 minutes. Invalid text returns a zero span instead of throwing.
            if (!TimeSpan.TryParse(timespan,out _t))
            {
                return new TimeSpan(0, 0, 0);
            }

            return _t;
        }
    }
}
}
