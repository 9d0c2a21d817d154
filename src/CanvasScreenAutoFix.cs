/*
 * Sets the canvas scaler's width/height match from the screen's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

// スマートフォンの画面サイズを考慮してiPhoneSEのサイズでMatchする
[RequireComponent(typeof(CanvasScaler))]
public class CanvasScreenAutoFix : MonoBehaviour
{
    void Awake()
    {
        // 0.5625 is 9/16. 1080x1920 gives 1.78, which matches width; 1920x1080 gives exactly
        // 0.5625, which matches height.
        if (1f * Screen.height / Screen.width > 0.5625f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0f;
        }
        else
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
        }
    }
}
