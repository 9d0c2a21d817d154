/*
 * Fills one raid stage row with name, BP cost, event-point reward, remaining HP text and an HP
 * slider value. When damage is nonzero it also shows the timer area. It then spawns a RaidTimer
 * under the given timerContent, which counts down to resetTime in this row's mTextLimit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class BattleRaidSelect : MonoBehaviour
    {
        public Text mTextRaidName;

        public Text mTextBp;

        public Text mTextRaidHp;

        public Text mTextGetPoint;

        public Text mTextLimit;

        public Slider mHpSlider;

        public GameObject mRaidTime;

        [SerializeField]
        private GameObject mRaidTimer;

        public void RaidSetUp(Transform timerContent, BL.MD.BattleStage stage, int maxHp, DateTime resetTime, int damage = 0)
        {
            // Example: maxHp 1000 and damage 250 give restHp 750, shown as 750/1000 with a slider
            // value of 75. With damage 0 the percent stays 100 and no timer is created, so
            // resetTime is ignored.
            var restHp = maxHp - damage;

            mTextRaidName.text = stage.name;
            mTextBp.text = string.Format("BP {0}", stage.bp.ToString());

            mTextGetPoint.text = stage.reward_event_point.ToString();
            float percent = 100;

            //ダメージが発生している場合はタイマー表示
            if (damage != 0)
            {
                mRaidTime.SetActive(true);
                percent = (float)restHp / (float)maxHp * 100;
                var timer = Utility.Instantiate(mRaidTimer, timerContent.transform, true, string.Empty);
                timer.GetComponent<RaidTimer>().TimerSetUp(resetTime, mTextLimit);
            }

            mTextRaidHp.text = string.Format("<color=#{2}><size=22>{0}</size></color>/{1}", restHp.ToString(), maxHp.ToString(), ColorType.RED.ObtainStatus());

            mHpSlider.value = percent;
        }
    }
}
