// Stand-in for the UniWebView 2.x web view plug-in (UniWebView, UniWebViewEdgeInsets, UniWebViewHelper):
// no web view is shown; it logs what was asked, and a Load reports OnLoadComplete on the next frame.
using UnityEngine;

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override string ToString()
    {
        return string.Format("[{0}, {1}, {2}, {3}]", top, left, bottom, right);
    }
}

public static class UniWebViewHelper
{
    public static int screenHeight { get { return Screen.height; } }
    public static int screenWidth { get { return Screen.width; } }
    /// <summary>
    /// Fixed at 1 in this stub, unlike UniWebView, which gives the device's screen scale.
    /// </summary>
    public static float screenScale { get { return 1f; } }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public event LoadCompleteDelegate OnLoadComplete;

    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    string url;

    bool loading;

    public void Load(string aUrl)
    {
        url = aUrl;
        loading = true;
        Debug.Log("[UniWebView] Load " + aUrl + " insets " + insets);
    }

    /// <summary>
    /// Empty in this stub, unlike UniWebView, which passes this setting to the Android web view.
    /// </summary>
    public void LoadWithOverviewMode(bool overview)
    {
    }

    public void SetUseWideViewPort(bool use)
    {
    }

    public void Hide()
    {
        Debug.Log("[UniWebView] Hide " + url);
    }

    void Update()
    {
        if (!loading) return;
        loading = false;
        if (OnLoadComplete != null) OnLoadComplete(this, true, null);
    }
}
