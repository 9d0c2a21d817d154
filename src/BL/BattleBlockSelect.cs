/*
 * Fills in one entry of a block list: name, trophy percentage, completion markers, "new" badge and
 * an optional countdown. Update runs the countdown each frame and resets to the timed
 * battle-select screen when it reaches zero. A tap stores the block in UserData, plus the schedule
 * group for TIME areas, then runs the callback or moves on to the battle-select screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BL;

namespace BL
{
	public class BattleBlockSelect : MonoBehaviour {

		[SerializeField]
		private Text mBlockName;
		[SerializeField]
		private Image mImageReward;
		[SerializeField]
		private Text mTrophyPercent;
		[SerializeField]
		private GameObject mSpriteTrophy;
		[SerializeField]
		private GameObject mRewardReceived;
		[SerializeField]
		private GameObject mSpriteTrophy100;
		[SerializeField]
		private GameObject mSpriteTrophy100Text;
		[SerializeField]
		private GameObject mTimeLimit;
		[SerializeField]
		private Text mTextTimeLimit;
		[SerializeField]
		private GameObject mNew;

		private int groupId;
        private MD.AreaType areaType;
		private int blockId = 1;
		/// <summary>
		/// Seconds left, kept as a float so Update can subtract frame time; 0 means the block has
		/// no time limit.
		/// </summary>
		private float limitEnd = 0;
		private System.Action action;


		public void SetBattleBlockSelect(MD.BattleBlock battleBlock, string name, System.Action _action = null, int _limitEnd = 0, int _groupId = 0) {
			limitEnd = _limitEnd;
            areaType = battleBlock.areaType;
			groupId = _groupId;
			Debug.Log ("groupId:" + groupId);

			blockId = battleBlock.id;
			mBlockName.text = name;


			// At 1% or more the trophy icon shows. At 100% the received and 100% markers show, and
			// the numeric text is swapped for the 100% text object.
			int trophypercent = Singleton<UserData>.instance.GetTrophyPercentByBlockId(battleBlock.areaId,battleBlock.id,battleBlock.areaType);

			mTrophyPercent.text = string.Format("{0}%", trophypercent);
			mSpriteTrophy.SetActive (trophypercent >= 1);
			mRewardReceived.SetActive(trophypercent >= 100);
			mSpriteTrophy100.SetActive (trophypercent >= 100);
			mSpriteTrophy100.SetActive (trophypercent >= 100);
			if (trophypercent >= 100) {
				mTrophyPercent.gameObject.SetActive (false);
				mSpriteTrophy100Text.SetActive (true);
			}
			if (Singleton<UserData>.instance.IsBlockNew (battleBlock.areaId, battleBlock.id, battleBlock.areaType)) {
				mNew.SetActive (true);
			} else {
				mNew.SetActive (false);
			}

			// The countdown panel is shown only for a positive limit.
			mTimeLimit.SetActive(_limitEnd > 0);
			if (_limitEnd > 0) {
				SetTimeText (_limitEnd);
			}
			action = _action;
		}


		/// <summary>
		/// Picks the largest unit strictly below the remaining seconds and truncates with integer
		/// division. For example, 90000 gives 1 day, exactly 86400 gives 24 hours, 61 gives 1
		/// minute, and 60 gives 60 seconds.
		/// </summary>
		private void SetTimeText(int timeText) 
		{
			if (timeText > 86400) {
				mTextTimeLimit.text = string.Format ("終了まで：あと<color=#efedaa>{0}</color>日", timeText / 86400) ;
			} else if (timeText > 3600) {
				mTextTimeLimit.text = string.Format ("終了まで：あと<color=#efedaa>{0}</color>時間", timeText / 3600) ;
			} else if (timeText > 60) {
				mTextTimeLimit.text = string.Format ("終了まで：あと<color=#efedaa>{0}</color>分", timeText / 60) ;
			} else {
				mTextTimeLimit.text = string.Format ("終了まで：あと<color=#efedaa>{0}</color>秒", timeText) ;
			}
		}

		/// <summary>
		/// When the count first drops to zero or below, the screen reset fires once; after that
		/// limitEnd is no longer positive, so this branch stops running.
		/// </summary>
		void Update()
		{
			if (limitEnd > 0) {
				limitEnd -= Time.deltaTime;

				if (limitEnd <= 0) {
					ScreenManager.instance.Reset( ScreenName.QuestTimeBattleSelect, null);
				} else {
					SetTimeText ((int)limitEnd);
				}
			}
		}

        public void OnNextScreenButton()
        {
            SoundManager.instance.playSe(SE.ENTER, 0, false);
            // NORMAL and any other type both write selectBlockId. Only TIME writes the separate
            // timed block id together with the schedule group id.
            switch (areaType)
            {
                case MD.AreaType.NORMAL:
                    Singleton<UserData>.instance.selectBlockId = blockId;

                    break;
                case MD.AreaType.TIME:
                    Singleton<UserData>.instance.selectTimeBlockId = blockId;
                    Singleton<UserData>.instance.selectScheduleGroupId = groupId;

                    break;
                default:
                    Singleton<UserData>.instance.selectBlockId = blockId;
                    break;
            }
            Debug.Log("BlockId:" + blockId);

            // With no callback, the default is to go to the battle-select screen.
            if (action == null)
            {
                ScreenManager.instance.Next(ScreenName.QuestBattleSelect, null, null);
            }
            else
            {
                action.Invoke();
            }
        }

    }
}
