/*
 * On each left-button press or tap, moves a particle system to the pressed screen point, offset by
 * the camera's forward vector scaled by moves, and emits one particle.
 */
using UnityEngine;
public class TapEffect : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem tapEffect = default;
    [SerializeField]
    private Camera _camera = default;
    public float moves = 10f;

    void Update()
    {
        //ゲーム画面をタッチ
        if (Input.GetMouseButtonDown(0))
        {
            //タッチ位置保存
            Vector3 screenPos = _camera.ScreenToWorldPoint(Input.mousePosition + (_camera.transform.forward * moves));
            //エフェクト位置にタッチした位置を設定し、エフェクト開始
            tapEffect.transform.position = screenPos;
            tapEffect.Emit(1);

        }
        }
}
