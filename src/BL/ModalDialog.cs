/*
 * Builds and runs one pop-up dialog. Setup fills the title and shows the message as text, a web
 * page or a downloaded image, depending on ViewType. It then wires the buttons for the chosen
 * DialogType and scales the panel in. Each button ends in closeAction or CloseDialog, which hide
 * the web view, shrink over 0.2 seconds and destroy the whole GameObject, so an instance serves
 * one showing. closeAction also clears UserData.IsDialog and runs the caller's callback once the
 * shrink ends. SetButton and SetWindowHeight are optional adjustments made after Setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    /* 
     *  ModalDialog
     *  
     *  モーダルダイアログ用スクリプト
     *  
     *  SerializeFieldにROOTを配置しているので、
     *  
     *  baseImage       BGAlphaの下にあるBaseにRenderModeをScreenSpaceCameraにした際のCanvasを配置
     *  titleLabel      BaseのImageにあるTextにTitle用Textを配置
     *  messageLabel    BaseのImageにあるTextにMessage用Textを配置
     *  yesButtonLabel  BaseのImageの子にあるButtonの下にあるTextにYESButton用Textを配置
     *  noButtonLabel   BaseのImageの子にあるButtonの下にあるTextにNoButton用Textを配置
     *  yesButton       BaseのImageの下にあるButtonにYESButtonを配置
     *  noButton        BaseのImageの下にあるButtonにNoButtonを配置
     *  
     *  一般的な使用方法は、IXVEBEXManagerクラスのCreateDialog系メソッドを確認してもらうことを想定してます。
     *  
     */

    public class ModalDialog : MonoBehaviour {

        /// <summary>
        /// The panel that the open and close tweens scale, and whose height SetWindowHeight and the
        /// IMAGE_URL_RESIZE path change.
        /// </summary>
        [SerializeField]
        private Image baseImage;

        [SerializeField]
        private Text titleLabel;

        [SerializeField]
        private Text messageLabel;

        [SerializeField]
        private Text yesButtonLabel;

        [SerializeField]
        private Text noButtonLabel;

        [SerializeField]
        private Text okButtonLabel;

        [SerializeField]
        private Button yesButton;

        [SerializeField]
        private Button noButton;

        [SerializeField]
        private Button okButton;

        /// <summary>
        /// Kept visible only in YESNOCLOSE; it closes through CloseDialog and runs no caller
        /// callback.
        /// </summary>
        [SerializeField]
        private Button closeButton;

        /// <summary>
        /// Target for the IMAGE_URL view types; if unassigned, those types show nothing and
        /// SetButton does nothing.
        /// </summary>
        [SerializeField]
        private RawImage imageUrl;

        [SerializeField]
        private UniWebView _uniWebView;

        private Action OnPositive;

        private Action OnNegative;

        /// <summary>
        /// Set by the first closeAction call, so repeated taps or a second button during the shrink
        /// can't run another callback or start another destroy.
        /// </summary>
        private bool isClosing;

        public enum DialogType
        {
            YESNO = 0
          , OK
          , YESNOCLOSE
        }

        /// <summary>
        /// Chooses how Setup reads the message argument: as text, as a page address for the web
        /// view, or as an image address; the _RESIZE variants also adjust layout to the content.
        /// </summary>
        public enum ViewType
        {
            TEXT = 0
          , WEBVIEW
          , IMAGE_URL
          , IMAGE_URL_RESIZE
          , WEBVIEW_RESIZE
        }

        /// <summary>
        /// Listeners are added, not replaced, so a second call on the same instance gives each
        /// button two handlers. For OK dialogs, yes and yesAction drive the OK button, and no and
        /// noAction are not read. A null or empty button text keeps the label the prefab already
        /// shows; textAnchor is applied only for TEXT.
        /// </summary>
        public void Setup(DialogType dialogType, string title, string message, string yes, Action yesAction, string no, Action noAction, ViewType viewType = ViewType.TEXT, TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);
            titleLabel.text = title;
            switch (viewType)
            {
                case ViewType.TEXT:
                    messageLabel.alignment = textAnchor;
                    messageLabel.text = message;
                    break;

                case ViewType.WEBVIEW:
                    Debug.Log("URL:" + message);
                    float screenScale = 1f / UniWebViewHelper.screenScale;
                    Debug.Log("Helper.screenHeight" + UniWebViewHelper.screenHeight + "  Helper.screenWidth" + UniWebViewHelper.screenWidth + "  Helper.screenScale" + UniWebViewHelper.screenScale);

                    // Scale factors against a 1280x720 layout; the smaller one is used for both
                    // axes, and the spare space on the other axis is split into two equal bars.
                    float heightScale = (float)UniWebViewHelper.screenHeight / 720f;
                    float widthScale = (float)UniWebViewHelper.screenWidth / 1280f;
                    Debug.Log("heightScale" + heightScale + "  widthScale" + widthScale);
                    int blackHeight = 0;
                    int blackWidth = 0;
                    // Example at 2436x1125: heightScale 1.5625 and widthScale 1.903125, so the
                    // else branch runs, blackWidth = (2436 - 2000) / 2 = 218 and widthScale
                    // becomes 1.5625. With equal scales neither branch runs and both bars stay 0.
                    if (heightScale > widthScale)
                    {
                        blackHeight = UniWebViewHelper.screenHeight - (int)(720f * widthScale);
                        blackHeight = blackHeight / 2;
                        Debug.Log("blackHeight:" + blackHeight);
                        heightScale = widthScale;
                    }
                    else if (heightScale < widthScale)
                    {
                        blackWidth = UniWebViewHelper.screenWidth - (int)(1280f * heightScale);
                        blackWidth = blackWidth / 2;
                        Debug.Log("blackWidth:" + blackWidth);
                        widthScale = heightScale;
                    }

                    int top = 0;
                    int leht = 0;
                    int bottom = 0;
                    int right = 0;
                    // Base insets of 160, 160, 180 and 160 in the 1280x720 layout, scaled and then
                    // widened by the bars; in the 2436x1125 example this gives top 250, left 468,
                    // bottom 281, right 468.
                    top = (int)(160 * heightScale) + blackHeight;
                    leht = (int)(160 * widthScale) + blackWidth;
                    bottom = (int)(180 * heightScale) + blackHeight;
                    right = (int)(160 * widthScale) + blackWidth;
                    Debug.Log("top:" + top + "  leht:" + leht + "  bottom:" + bottom + "  right:" + right);

                    _uniWebView.insets = new UniWebViewEdgeInsets(top, leht, bottom, right);//160 160 180 160/160 160 180 160
                    _uniWebView.Load(message);
                    // Only logs the outcome; success or failure changes nothing about the dialog,
                    // which still closes through its buttons.
                    _uniWebView.OnLoadComplete += delegate (UniWebView view, bool success, string errorMessage) {
                        if (success)
                        {
                            Debug.Log("Load");
                        }
                        else
                        {
                            Debug.Log("errorMessage:" + errorMessage);
                        }
                    };

                    break;

                case ViewType.IMAGE_URL:
                case ViewType.IMAGE_URL_RESIZE:
                    if (imageUrl != null)
                    {
                        // Sizing runs in the callback handed to Utility.SetRawImage, not at once,
                        // so the panel grows later; a height set earlier with SetWindowHeight is
                        // the base that growth adds to.
                        StartCoroutine(Utility.SetRawImage(imageUrl, message, true, () =>
                        {
                            imageUrl.SetNativeSize();

                            if (viewType == ViewType.IMAGE_URL_RESIZE)
                            {
                                // sizeDelta is a struct copy, so the clamps change only the value
                                // used for growth, not the image. Height is capped at 520 and
                                // anything above 200 is added to the panel: a 400 high image adds
                                // 200, a 700 high one adds 320, and 200 or less adds nothing.
                                Vector2 nativeSize = imageUrl.GetComponent<RectTransform>().sizeDelta;
                                Debug.Log("sd.y:" + nativeSize.y);
                                Vector2 baseSize = baseImage.GetComponent<RectTransform>().sizeDelta;
                                if (nativeSize.x > 1020f)
                                {
                                    nativeSize.x = 1020f;
                                }
                                if (nativeSize.y > 520f)
                                {
                                    nativeSize.y = 520f;
                                }
                                if (nativeSize.y > 200f)
                                {
                                    baseSize.y += nativeSize.y - 200f;
                                }

                                baseImage.GetComponent<RectTransform>().sizeDelta = baseSize;
                            }
                        }));
                    }
                    break;

                // Same inset math as WEBVIEW; it differs only in the two page layout settings
                // turned on before Load.
                case ViewType.WEBVIEW_RESIZE:
                    Debug.Log("URL:" + message);
                    screenScale = 1f / UniWebViewHelper.screenScale;
                    Debug.Log("Helper.screenHeight" + UniWebViewHelper.screenHeight + "  Helper.screenWidth" + UniWebViewHelper.screenWidth + "  Helper.screenScale" + UniWebViewHelper.screenScale);

                    heightScale = (float)UniWebViewHelper.screenHeight / 720f;
                    widthScale = (float)UniWebViewHelper.screenWidth / 1280f;
                    Debug.Log("heightScale" + heightScale + "  widthScale" + widthScale);
                    blackHeight = 0;
                    blackWidth = 0;
                    if (heightScale > widthScale)
                    {
                        blackHeight = UniWebViewHelper.screenHeight - (int)(720f * widthScale);
                        blackHeight = blackHeight / 2;
                        Debug.Log("blackHeight:" + blackHeight);
                        heightScale = widthScale;
                    }
                    else if (heightScale < widthScale)
                    {
                        blackWidth = UniWebViewHelper.screenWidth - (int)(1280f * heightScale);
                        blackWidth = blackWidth / 2;
                        Debug.Log("blackWidth:" + blackWidth);
                        widthScale = heightScale;
                    }

                    top = 0;
                    leht = 0;
                    bottom = 0;
                    right = 0;
                    top = (int)(160 * heightScale) + blackHeight;
                    leht = (int)(160 * widthScale) + blackWidth;
                    bottom = (int)(180 * heightScale) + blackHeight;
                    right = (int)(160 * widthScale) + blackWidth;
                    Debug.Log("top:" + top + "  leht:" + leht + "  bottom:" + bottom + "  right:" + right);

                    _uniWebView.LoadWithOverviewMode(true);
                    _uniWebView.SetUseWideViewPort(true);
                    _uniWebView.insets = new UniWebViewEdgeInsets(top, leht, bottom, right);//160 160 180 160/160 160 180 160
                    _uniWebView.Load(message);
                    _uniWebView.OnLoadComplete += delegate (UniWebView view, bool success, string errorMessage) {
                        if (success)
                        {
                            Debug.Log("Load");
                        }
                        else
                        {
                            Debug.Log("errorMessage:" + errorMessage);
                        }
                    };

                    break;

                default:
                    break;
            }

            // YESNO: the yes and no buttons close with their own callbacks; the OK and close
            // buttons are hidden.
            if (dialogType == DialogType.YESNO)
            {
                if (!string.IsNullOrEmpty(yes))
                {
                    yesButtonLabel.text = yes;
                }
                // Going through closeAction means the callback runs only after the shrink
                // finishes, and only for the first button pressed.
                yesButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER);
                    closeAction(yesAction);
                });

                if (!string.IsNullOrEmpty(no))
                {
                    noButtonLabel.text = no;
                }
                noButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.CANCEL);
                    closeAction(noAction);
                });
                okButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
            }
            else if (dialogType == DialogType.YESNOCLOSE)
            {
                // YESNOCLOSE: as YESNO, plus the close button, which shuts the dialog without
                // running yesAction or noAction; only OK is hidden.
                if (!string.IsNullOrEmpty(yes))
                {
                    yesButtonLabel.text = yes;
                }
                yesButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER);
                    closeAction(yesAction);
                });

                if (!string.IsNullOrEmpty(no))
                {
                    noButtonLabel.text = no;
                }
                noButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.CANCEL);
                    closeAction(noAction);
                });

                // CloseDialog skips the isClosing guard and leaves UserData.IsDialog as it is.
                closeButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.CANCEL);
                    CloseDialog();
                });
                okButton.gameObject.SetActive(false);
            }
            else
            {
                // Any other type is OK: the single button takes the yes text and yesAction, and
                // yes, no and close are hidden.
                if (!string.IsNullOrEmpty(yes))
                {
                    okButtonLabel.text = yes;
                }
                okButton.onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER);
                    closeAction(yesAction);
                });
                yesButton.gameObject.SetActive(false);
                noButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
            }

            RectTransform rt = baseImage.GetComponent<RectTransform>();

            // Zeroing the scale after creating the tween still gives a grow-from-zero pop, because
            // DOTween reads the start value when the tween first updates.
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        /// <summary>
        /// Shared close path for the yes, no and OK buttons; once one call has started, later calls
        /// return at once.
        /// </summary>
        private void closeAction(Action action)
        {
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            // The web view is a native overlay that the scale tween doesn't touch, so it is hidden
            // before the shrink.
            if (_uniWebView != null)
            {
                _uniWebView.Hide();
            }
            RectTransform rt = baseImage.GetComponent<RectTransform>();

            // In the completion the flag is cleared, then the callback runs, then Destroy, which
            // only takes effect at frame end, so the callback can still use this object.
            rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() => {
                Singleton<UserData>.instance.IsDialog = false;
                if (action != null)
                {
                    action();
                }
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Close path for the close button; it scales this GameObject's own RectTransform rather
        /// than the panel, and runs no callback.
        /// </summary>
        private void CloseDialog()
        {
            if (_uniWebView != null)
            {
                _uniWebView.Hide();
            }
            RectTransform rt = GetComponent<RectTransform>();

            rt.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Makes the image clickable by adding a Button to it; nothing happens if the image isn't
        /// assigned or action is null, and the click doesn't close the dialog.
        /// </summary>
        public void SetButton(Action action)
        {
            if (imageUrl != null && action != null)
            {
                imageUrl.gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    action();
                });
            }
        }

        /// <summary>
        /// Replaces only the panel height; with IMAGE_URL_RESIZE the image callback may later add
        /// to the height set here.
        /// </summary>
        public void SetWindowHeight(float height)
        {
            Vector2 sd = baseImage.GetComponent<RectTransform>().sizeDelta;
            sd.y = height;
            baseImage.GetComponent<RectTransform>().sizeDelta = sd;
        }
    }
}
