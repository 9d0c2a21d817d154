/*
 * Sets up the game when the scene starts by loading the player's save, the master data and manga,
 * the setDummyData contents of UserData and OtherData, and the Japanese localisation, and then
 * stays reachable as a singleton. The dialog builders each pick a prefab, instantiate it through
 * Create under a fallback parent, and pass the caller's text and callbacks to that dialog's setup
 * method. Methods in the JsLibrary region take one string each and either store it in a public
 * field for other code to read or set flags on APIManager. Player data lives in two files, a
 * primary and a backup, which LoadPlayerData keeps in step.
 */
namespace BL
{
    using Ionic.Zip;
    using LitJson;
    using System;
    using UnityEngine;
    using Utage;
    using UnityEngine.UI;

    public class IXVEBEXManager : SingletonMonoBehaviour<IXVEBEXManager>
    {
        public Camera mainCamera;

        // Pop-up
        [SerializeField] private ModalDialog prefabDialog;
        [SerializeField] private ModalDialog prefabDialogLarge;
        [SerializeField] private ShopDialog prefabShopDialog;
        [SerializeField] private APHealDialog prefabApHealDialog;
        [SerializeField] private ModalDialog prefabOsDialog;
        [SerializeField] private ItemDetail prefabItemDetail;
        [SerializeField] private ModalDialog prefabWebViewDialog;
        [SerializeField] private ModalDialog prefabImageDialog;
        /// <summary>
        /// Used by CreateDialog to choose the prefab and the view type. BROWSER, LARGE and OS show
        /// text, each with its own prefab. IMAGE_URL and IMAGE_URL_RESIZE share the image prefab,
        /// and WEBVIEW and WEBVIEW_RESIZE share the web view prefab; within each pair, only the
        /// view type passed to Setup differs.
        /// </summary>
        public enum ModalDialogType { BROWSER, LARGE, OS, WEBVIEW, IMAGE_URL,IMAGE_URL_RESIZE,WEBVIEW_RESIZE }

        public AdvEngine advEngine;
        public AdvEngineStarter advEngineStarter;
        public chapterLoader chapterLoader;
        public bool advResourceLoaded = false;

        public Canvas screenRootCanvas;
        public GraphicRaycaster graphicRaycaster;
        public GraphicRaycaster battleTopGraphicRaycaster;

        /// <summary> save data </summary>
        [NonSerialized]
        public PlayerData playerData;

        /// <summary>
        /// Because this field is public and serialized, the value saved on the scene object
        /// overrides this initializer.
        /// </summary>
        public string WEBGL_VERSION = "1.0.0";
        /// <summary>
        /// Each of these fields holds the latest raw string that its JsLibrary method received.
        /// NonSerialized keeps them out of the scene, so every run starts empty, and each new call
        /// overwrites the earlier value instead of queueing it.
        /// </summary>
        [NonSerialized]
        public string textFromJs = string.Empty;
        [NonSerialized]
        public string paymentFromJs = string.Empty;
        [NonSerialized]
        public string checkDmmUserJs = string.Empty;
        [NonSerialized]
        public string createLinkJs = string.Empty;
        [NonSerialized]
        public string linkUserDataJs = string.Empty;
        [NonSerialized]
        public string dataLinkJs = string.Empty;

        [SerializeField] GameObject NavigationDrawer;
        [SerializeField] private GameObject purchaseManager;

        void Awake()
        {
            // The navigation drawer starts hidden, however it was saved in the scene.
            NavigationDrawer.SetActive(false);

            //Debug log temporary
            if (!UnityEngine.Debug.isDebugBuild)
            {
                // In non-debug builds the Unity logger is switched off, so the Debug.Log calls in
                // this class produce no output there.
                UnityEngine.Debug.logger.logEnabled = false;
            }
        }

        void Start()
        {
            // Player data loads first, then master data and manga, then the setDummyData calls on
            // UserData and OtherData, and last the Japanese localisation table.
            LoadPlayerData();

            Singleton<MasterData>.instance.LoadData();

            Singleton<MasterData>.instance.LoadManga();

            Singleton<UserData>.instance.setDummyData();

            Singleton<OtherData>.instance.setDummyData();

            Singleton<BL.MD.Localize>.instance.setData(BL.MD.LANGUAGE.JP);
        }

        #region Modal Dialog
        /// <summary>
        /// One-button shorthand: no second label or action is passed, and the single button runs
        /// onClickButton.
        /// </summary>
        public ModalDialog CreateOkDialog(string title, string text, string buttonTitle = "OK", Action onClickButton = null, ModalDialogType modalDialogType = ModalDialogType.BROWSER, Transform parent = null, TextAnchor textAlignment = TextAnchor.MiddleCenter)
        {
            return CreateDialog(ModalDialog.DialogType.OK, title, text, buttonTitle, onClickButton, null, null, modalDialogType, parent, textAlignment);
        }

        /// <summary>
        /// Two-button variant. The no label and noAction may stay null; how the dialog handles that
        /// is up to ModalDialog.Setup.
        /// </summary>
        public ModalDialog CreateYesNoDialog(string title, string message, string yes, Action yesAction, string no = null, Action noAction = null, ModalDialogType type = ModalDialogType.BROWSER, Transform parent = null, TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            return CreateDialog(ModalDialog.DialogType.YESNO, title, message, yes, yesAction, no, noAction, type, parent, textAnchor);
        }

        /// <summary>
        /// Builds a dialog in two steps: the type picks the prefab and the view type, and then
        /// Setup fills in the content. When parent is null, the dialog goes under ScreenManager's
        /// DialogBase, not under the ScreenRoot base transform that Create falls back to. For
        /// example, IMAGE_URL_RESIZE instantiates prefabImageDialog and passes
        /// ViewType.IMAGE_URL_RESIZE, while LARGE keeps ViewType.TEXT.
        /// </summary>
        public ModalDialog CreateDialog(ModalDialog.DialogType dialogType, string title, string message, string yes, Action yesAction, string no = null, Action noAction = null, ModalDialogType type = ModalDialogType.BROWSER, Transform parent = null, TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            var instance = new ModalDialog();
            // Stays TEXT for BROWSER, LARGE and OS, because those cases set no view type of their
            // own.
            ModalDialog.ViewType viewTypeData = ModalDialog.ViewType.TEXT;

            switch (type)
            {
                case ModalDialogType.BROWSER:
                    instance = Create(prefabDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    break;
                case ModalDialogType.LARGE:
                    instance = Create(prefabDialogLarge, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    break;
                case ModalDialogType.OS:
                    instance = Create(prefabOsDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    break;
                case ModalDialogType.WEBVIEW:
                    instance = Create(prefabWebViewDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    viewTypeData = ModalDialog.ViewType.WEBVIEW;
                    break;
                case ModalDialogType.IMAGE_URL:
                    instance = Create(prefabImageDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    viewTypeData = ModalDialog.ViewType.IMAGE_URL;
                    break;
                case ModalDialogType.IMAGE_URL_RESIZE:
                    instance = Create(prefabImageDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    viewTypeData = ModalDialog.ViewType.IMAGE_URL_RESIZE;
                    break;
                case ModalDialogType.WEBVIEW_RESIZE:
                    instance = Create(prefabWebViewDialog, parent != null ? parent : SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
                    viewTypeData = ModalDialog.ViewType.WEBVIEW_RESIZE;
                    break;
            }

            // Setup runs after the instance has been parented, so the dialog is already in the
            // hierarchy when it receives its text and callbacks.
            instance.Setup(dialogType, title, message, yes, yesAction, no, noAction, viewTypeData, textAnchor);

            return instance;
        }

        /// <summary> 
        /// item detail
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="itemType"></param>
        public void CreateItemDetail(int itemID, Utility.ItemType itemType, ItemDetail.DialogType type)
        {
            // Item detail, shop and AP/BP dialogs go under ScreenRoot's modalTransform instead of
            // the DialogBase that CreateDialog uses.
            ItemDetail itemDetail = Create(prefabItemDetail, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            itemDetail.SetInfromation(itemID,itemType, type);
        }

        public void CreateShopDialog(string title, string close, Action buyAfterAction, Action closeAction)
        {
            ShopDialog shopDialog = Create(prefabShopDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            shopDialog.Setup(title, close, buyAfterAction, closeAction);
        }

        public void CreateApHealDialog(int requireAp)
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            // AP and BP dialogs share one prefab. The PointType and the item type passed here
            // (STAMINA for AP, BP for BP) are what set the two apart.
            apHealDialog.SetUp(PointType.AP, BL.MD.Item.Type.STAMINA, requireAp);
        }

        /// <summary>
        /// Create AP will over dialog
        /// </summary>
        /// <param name="requireAp"></param>
        public void CreateApOverDialog(int requireAp)
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            // SetOver takes only the amount and the point type, with no item type, unlike SetUp.
            apHealDialog.SetOver(requireAp, PointType.AP);
        }

        /// <summary>
        /// Create full AP tank Dialog
        /// </summary>
        public void CreateApFullTankDialog()
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            apHealDialog.SetUpFullTank(PointType.AP);
        }

        public void CreateBpHealDialog(int requireAp)
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            apHealDialog.SetUp(PointType.BP, BL.MD.Item.Type.BP, requireAp);
        }
        /// <summary>
        /// Create BP will over dialog
        /// </summary>
        /// <param name="requireAp"></param>
        public void CreateBpOverDialog(int requireAp)
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            apHealDialog.SetOver(requireAp, PointType.BP);
        }

        /// <summary>
        /// Create full BP tank Dialog
        /// </summary>
        public void CreateBpFullTankDialog()
        {
            APHealDialog apHealDialog = Create(prefabApHealDialog, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform);
            apHealDialog.SetUpFullTank(PointType.BP);
        }


        public void CreateYesNoCLOSEDialog(string title, string message, string yes, Action yesAction, string no = null, Action noAction = null)
        {
            // Always uses the BROWSER prefab under DialogBase and, unlike the other dialog
            // builders, does not return the dialog.
            CreateDialog(ModalDialog.DialogType.YESNOCLOSE, title, message, yes, yesAction, no, noAction, ModalDialogType.BROWSER);
        }

        /// <summary>
        /// The type parameter is named Type, so inside this method Type means the component type,
        /// not System.Type. When parentTransform is null, the object goes under ScreenRoot's
        /// baseTransform.
        /// </summary>
        public static Type Create<Type>(Type prefabModel, Transform parentTransform = null) where Type : MonoBehaviour
        {
            var obj = Instantiate(prefabModel) as Type;

            if (parentTransform == null)
            {
                obj.transform.SetParent(SingletonMonoBehaviour<ScreenRoot>.instance.baseTransform);
            }
            else
            {
                obj.transform.SetParent(parentTransform);
            }

            // By default SetParent keeps the world position and scale, which changes the local
            // values under the new parent. Resetting localPosition centres the object on its
            // parent, and copying the prefab's localScale undoes the scale change.
            obj.transform.localPosition = Vector3.zero;

            obj.transform.localScale = prefabModel.transform.localScale;
            return obj;
        }
        #endregion

        #region JsLibrary
        /// <summary>
        /// Logs the raw value and stores it with no parsing or checks.
        /// </summary>
        public void FromJSData(string val)
        {
            Debug.Log("FromJSData:" + val);
            textFromJs = val;            

        }

        public void FromJSR18(string val)
        {
            Debug.Log("FromJSR18:" + val);

			// Only the exact, case-sensitive string r18 turns the flag on; any other value turns
			// it off.
			if (val == "r18")
			{
				SingletonMonoBehaviour<APIManager>.instance.isR18 = true;
			}
			else
			{
				SingletonMonoBehaviour<APIManager>.instance.isR18 = false;
			}
		}

		public void FromJSRServer(string val)
		{
			Debug.Log("FromJSRServer:" + val);
			// All four flags are cleared first, so at most one is true after the call. For
			// example, staging sets only isStagingURL, while master or an unrecognised value
			// leaves all four false.
			SingletonMonoBehaviour<APIManager>.instance.isPlannerURL = false;
			SingletonMonoBehaviour<APIManager>.instance.isClientURL = false;
			SingletonMonoBehaviour<APIManager>.instance.isDevelopURL = false;
			SingletonMonoBehaviour<APIManager>.instance.isStagingURL = false;
			switch (val)
			{
				case "planner":SingletonMonoBehaviour<APIManager>.instance.isPlannerURL = true; break;
				case "client": SingletonMonoBehaviour<APIManager>.instance.isClientURL = true; break;
				case "develop": SingletonMonoBehaviour<APIManager>.instance.isDevelopURL = true; break;
				case "staging":  SingletonMonoBehaviour<APIManager>.instance.isStagingURL = true; break;
				case "master": break;
				default:
					break;
			}
		}

		/// <summary>
		/// Like the other Response methods, this only stores the value for code that later reads
		/// checkDmmUserJs.
		/// </summary>
		public void ResponseCheckDMMUser(string val)
        {
            Debug.Log("ResponseCheckDMMUser:" + val);
            this.checkDmmUserJs = val;
        }

        public void ResponseCreateLink(string val)
        {
            Debug.Log("ResponseCreateLink:" + val);
            this.createLinkJs = val;
        }

        public void ResponseLinkUser(string val)
        {
            Debug.Log("LinkUserInfo:" + val);
            this.linkUserDataJs = val;
        }

        public void ResponseDataLink(string val)
        {
            Debug.Log("ResponseDataLink:" + val);
            this.dataLinkJs = val;
        }

        public void FromJSUrl(string val)
        {
            Debug.Log("FromJSUrl:" + val);
            // Unlike the storing methods above, this pushes the value straight into
            // APIManager.JSURL.
            SingletonMonoBehaviour<APIManager>.instance.JSURL = val;

        }

        public void FromJSPayment(string val)
        {
            Debug.Log("FromJSPayment:" + val);
            paymentFromJs = val;
        }
        #endregion

        #region Nora Story
        /// <summary>
        /// End NoraStory
        /// </summary>
        public void AdvEnd()
        {
            // The scenario is ended only while its main thread is playing, so calling this when
            // nothing is playing does nothing.
            if (advEngine.ScenarioPlayer.MainThread.IsPlaying)
            {
                advEngine.ScenarioPlayer.EndScenario();

            }
        }
        #endregion

        #region Saving System
        /// <summary>
        /// Load player data
        /// </summary>
        /// <returns></returns>
        public bool LoadPlayerData()
        {
            Debug.Log("LoadPlayerData() LoadStart");

            playerData = new PlayerData();

            // Slot 1 is the primary and slot 2 the backup. If the primary loads, it is copied over
            // the backup and the method returns true. If not, the primary is deleted and the
            // backup is tried; a good backup is copied back to the primary. If both fail, both
            // files are deleted and first-time data is built in memory, and the method returns
            // false.
            string[] filePath = { Define.FILE_SAVEDATA_1, Define.FILE_SAVEDATA_2 };

            playerData = FileIO.Load<PlayerData>(filePath[0]);

            // A null result from FileIO.Load is how this method detects a missing or unreadable
            // file.
            if (playerData == null)
            {
                Debug.Log("The primary player data is missing or damaged. Load the secondary data.");

                //If the first is damaged, delete it.
                FileIO.DeleteFile(filePath[0]);

                playerData = FileIO.Load<PlayerData>(filePath[1]);

                if (playerData == null)
                {
                    Debug.Log("Secondary player data is missing or damaged. Another restoration is impossible.");

                    FileIO.DeleteFile(filePath[1]);
                    playerData = null;

                    playerData = new PlayerData();
                    playerData.FirstPlayerData();
                    // The fresh data is not written to disk here; it reaches disk only when
                    // SavePlayerData runs.
                    return false;
                }
                else
                {
                    Debug.Log("It started on the secondary player data.");

                    // Restores the primary from the backup, so the next load finds a primary
                    // again.
                    FileIO.CopyFile(filePath[1], filePath[0]);
                    Debug.Log("LoadPlayerData() Successfully loaded 2");
                    return true;
                }
            }
            else
            {
                FileIO.CopyFile(filePath[0], filePath[1]);
                Debug.Log("LoadPlayerData() Successfully loaded 1");
                return true;
            }
        }

        /// <summary>
        /// Save player data
        /// </summary>
        public void SavePlayerData()
        {
            // Writes only slot 1. Slot 2 keeps the older save until LoadPlayerData next copies the
            // primary over it.
            string filePath = Define.FILE_SAVEDATA_1;

            FileIO.Save<PlayerData>(filePath, playerData);
        }
        
        /// <summary>
        /// Create New PlayerData
        /// </summary>
        public void NewPlayerData()
        {
            //Delete old player data
            FileIO.DeleteFile(Define.FILE_SAVEDATA_1);
            FileIO.DeleteFile(Define.FILE_SAVEDATA_2);

            playerData = null;

            //Create new playerData
            playerData = new PlayerData();

            // As with the fallback in LoadPlayerData, the new data exists only in memory until
            // SavePlayerData is called.
            playerData.FirstPlayerData();
        }

        /// <summary>
        /// Save when the game is paused.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            // Unity passes true when the application pauses and false when it resumes; only the
            // pause triggers a save.
            if (pauseStatus)
            {
                SavePlayerData();
            }
        }
        #endregion

        #region purchase Data System

        public void SetPurchaseManager(bool active)
        {
            // Switches the purchase manager object on or off; no other code in this class touches
            // that object.
            purchaseManager.SetActive(active);
        }
        #endregion
    }
}
