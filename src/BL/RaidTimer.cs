/*
 * Counts down to a raid stage's reset time, writing mm:ss into the given Text every 0.1 seconds.
 * Once that time has passed it stops and shows a timeout dialog whose OK returns to the raid
 * battle-select screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class RaidTimer : MonoBehaviour
    {
        public void TimerSetUp(DateTime resetTime, Text mTextLimit)
        {
            StartCoroutine(coResetTime(resetTime, mTextLimit));
        }

        private IEnumerator coResetTime(DateTime resetTime, Text timer)
        {
            while (true)
            {
                var ud = Singleton<UserData>.instance;

                // The check runs before any text is written, so a reset time already past shows
                // the dialog at once and leaves the text unchanged.
                if(resetTime < Utility.ServerTime.Now)
                {
                    break;
                }

                var nowTime = Utility.ServerTime.Now;
                var rt = resetTime - nowTime;
                var totalSecond = rt.TotalSeconds;

                //秒数
                int second = (int)(totalSecond) % 60;

                //分数を２桁表示-秒数を２桁表示
                var str = string.Format("{0:D2}:{1:D2}", (int)(totalSecond) / 60, second % 60);

                // Minutes are not capped: 3725.4 seconds left gives 62:05.
                timer.text = string.Format("{0}", str);

                yield return new WaitForSeconds(0.1f);
            }

            //バトル終了
            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog
            (
                "時間切れ",
                "逃走されました",
                "OK",
                () => SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.QuestRaidBattleSelect),
                IXVEBEXManager.ModalDialogType.OS
            );
        }
    }
}
