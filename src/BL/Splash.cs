/*
 * Runs the startup sequence. Awake fixes the Adjust environment, may show an environment label,
 * then starts a coroutine. The coroutine starts Adjust in store builds, hides the loading group
 * after one second, waits up to one more second for Unity's splash screen, and loads the Start
 * scene asynchronously while a slider tracks its progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using com.adjust.sdk;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace BL
{
    public class Splash : MonoBehaviour
    {
        //ロゴコンポーネント
        [SerializeField] CanvasGroup logoCanvasGroup;
        //ロード中コンポーネント
        [SerializeField] CanvasGroup loadingCanvasGroup;
        //Adjust用のコンポーネント
        [SerializeField] Adjust adjust;

        //ロードが終わったかどうかを判定
        AsyncOperation async;

        //シーンの遷移の部分
        [SerializeField] Slider slider;

        /// <summary>
        /// Order matters: the environment is set before CautionAjdustAccessPoint reads it, and both
        /// run before the coroutine starts Adjust.
        /// </summary>
        void Awake()
        {
            Debug.Log("Google用処理を記述してください:");
            //Adjustの環境を設定する
            SetAdjustAccessPoint();
            //本番環境でない場合、開発環境を表示する
            CautionAjdustAccessPoint();
            StartCoroutine(coSplash());
        }

        IEnumerator coSplash()
        {
            //ストア版の場合のみAdjustを開始する
            if(Define.IsStore())
            {
                adjust.AdjustStart();
            }

            yield return new WaitForSeconds(1f);
            loadingCanvasGroup.gameObject.SetActive(false);
            // Each frame below subtracts Time.deltaTime, so at 60 fps the wait lasts about 60
            // frames unless SplashScreen.isFinished turns true first.
            float waitTime = 1f;//1秒で制限をかける

            //スプラッシュスクリーンが終わるまで、時間上限内で待つ
            while (!SplashScreen.isFinished && waitTime > 0)
            {
                Debug.Log("splash Wait.");
                waitTime -= Time.deltaTime;
                yield return null;
            }
            //読み込みを行うScene名を指定し、Startシーンの読み込みを開始。シーン変更していない
            async = SceneManager.LoadSceneAsync("Start");
            //シーン読み込みが終わっても、変更しない StartのSceneに存在するスクリプト処理動かない
            async.allowSceneActivation = false;

            //取得した読み込み中のscene.Progressは、90% オリジナル制作では100％ にせず90%にする
            while(async.progress < 0.9f)
            {
                Debug.Log(async.progress*100 + "%");
                async.allowSceneActivation = true;
                // While loading, progress stays below 0.9, so the slider ends this loop short of
                // full; after the loop it is set to 1.
                slider.value = async.progress;

                yield return null;
            }
            Debug.Log("Scene Loaded");
            slider.value = 1f;
            //シーンの読み込みが終わった
            yield return async;
        }

        /// <summary>
        /// Adjustの環境をハードコードしておく
        /// </summary>
        void SetAdjustAccessPoint()
        {
            adjust.environment = AdjustEnvironment.Production;
        }

        [SerializeField] GameObject mAdjustEnvironment;
        [SerializeField] Text mAdjustEnvironmentText;

        void CautionAjdustAccessPoint()
        {
            // Awake sets Production just before this call, so it returns here. A non-production
            // store build would show a label like "Adjust::Sandbox", because the format adds a
            // second colon.
            if(adjust.environment == AdjustEnvironment.Production)
            {
                return;
            }
            if(Define.IsStore())
            {                
                mAdjustEnvironment.SetActive(true);
                mAdjustEnvironmentText.text = string.Format("{0}:{1}", "Adjust:", adjust.environment.ToString());
            }           
        }
    }
}
