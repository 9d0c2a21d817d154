/*
 * Widens the camera's field of view on screens narrower than 16:9.
 */
using UnityEngine;

// スマートフォンの画面サイズを考慮して適切な視野に調整する
// iPhoneXでの正解が基準縦横比16:9になっているため、
// それ以下の縦横比だった場合に対応
[RequireComponent(typeof(Camera))]
public class CameraScreenAutoFix : MonoBehaviour
{
    void Awake()
    {
        Camera camera = GetComponent<Camera>();
        float fieldOfView = camera.fieldOfView;
        // 1920x1080 gives a ratio of 1, so nothing changes. 1440x1080 gives 1.7778/1.3333 = 1.333,
        // which scales the field of view by a third.
        float fieldOfViewRatio = 1.7777778f / (1f * Screen.width / Screen.height);
        if (fieldOfViewRatio < 1f) fieldOfViewRatio = 1f;
        camera.fieldOfView = fieldOfView * fieldOfViewRatio;
    }
}
