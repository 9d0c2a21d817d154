/*
 * Runs once this object wakes: it waits a second, hides the loading group, waits briefly for
 * Unity's splash screen, then loads the "Start" scene asynchronously while the slider tracks its
 * progress.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Splash  : MonoBehaviour {
    [SerializeField]  CanvasGroup logoCanvasGroup;
    [SerializeField]  CanvasGroup loadingCanvasGroup;
    [SerializeField]  Slider slider;

    [SerializeField]  com.adjust.sdk.Adjust adjust;

    AsyncOperation async;

    // Use this for initialization
    void Awake()
    {
        //初期化
        Debug.Log("Google用処理を記述してください:");
        StartCoroutine(coSplash());
    }

    IEnumerator coSplash()
    {
        // AdjustStart is called only when BL.Define.IsStore() returns true.
        if (BL.Define.IsStore()){
            adjust.AdjustStart();
        }

 
        yield return new WaitForSeconds (1f);
        //非表示
        loadingCanvasGroup.gameObject.SetActive (false);

        //スプラッシュの表示待ち(1秒以内に表示されなかったらおかしいので)
        float waitTime = 1f;
        // Ends when the splash finishes or after about one second of frame time, so a splash that
        // never reports finished cannot stall loading.
        while (!SplashScreen.isFinished && waitTime> 0.0f) {
            Debug.Log ("splash Wait.");
            waitTime -= Time.deltaTime;
            yield return null;
        }

        //非同期にてシーンを読み込み
        async = SceneManager.LoadSceneAsync ("Start");
        async.allowSceneActivation = false;

        //読み込み中
        while (async.progress < 0.9f) {
            Debug.Log(async.progress * 100f + "%");
            async.allowSceneActivation = true;
            slider.value = async.progress;
            yield return null;
        }

        Debug.Log("Scene Loaded");
        slider.value = 1f;
        // The coroutine resumes only after the scene operation is done.
        yield return async;
    }
}
