/*
 * Button handlers on the battle failure guide. Each one first puts Time.timeScale back to 1,
 * because the scale is global and would otherwise carry over. It then resets the ScreenManager to
 * character growth selection, gacha or home.
 */
using UnityEngine;

namespace BL {

    public class FailureGaid : MonoBehaviour
    {
    	//パブリック関数

    	// 「育成する」ボタンを押した時のイベント
    	public void OnCharaGrow()
    	{
            Time.timeScale = 1.0f;  // 逃走ボタンで倍速にしていた場合元に戻してやる
            SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowCharaSelect);
    	}

    	// 「ガチャを引く」ボタンを押した時のイベント
    	public void OnGacha ()
    	{
            Time.timeScale = 1.0f;  // 逃走ボタンで倍速にしていた場合元に戻してやる
            SingletonMonoBehaviour<ScreenManager> .instance.Reset(ScreenName.Gacha);
    	}

    	// 「ホームに戻る」ボタンを押した時のイベント
    	public void OnHome	()
    	{
            Time.timeScale = 1.0f;  // 逃走ボタンで倍速にしていた場合元に戻してやる
            SingletonMonoBehaviour<ScreenManager> .instance.Reset (ScreenName.Home);
    	}
    }

}
