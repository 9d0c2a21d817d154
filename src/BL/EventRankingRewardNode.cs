/*
 * Builds one row of the ranking-reward list. The row gets a rank label, a background sprite chosen
 * by its position, and one clickable icon per reward item that opens that item's detail dialog.
 * QuestRaidBattleSelect creates one row per rank bracket and passes the bracket's bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class EventRankingRewardNode : MonoBehaviour
    {
        [SerializeField]
        private Text mTextRank;

        [SerializeField]
        private Transform mItems;

        [SerializeField]
        private GameObject mItem;

        [SerializeField]
        private GameObject mRankRange;

        [SerializeField]
        private Text mTextRankMin;

        [SerializeField]
        private Text mTextRankMax;

        [SerializeField]
        private Image mImageNode;

        [SerializeField]
        private Sprite[] mSpriteRanking;

        public void SetUp(int count, List<MD.BattleSubjugationReward> rewards = null, int RankMax = 0, int RankMin = 0)
        {
            // There are three label cases. Equal bounds show a single rank. RankMin below RankMax
            // shows a range, with mTextRankMax holding the lower rank plus a trailing ～ and
            // mTextRankMin the upper rank. RankMax below RankMin shows only the open-ended start.
            // Example: 4 and 10 give 4位～ and 10位.
            if (RankMax == RankMin)
            {
                mTextRank.text = string.Format("{0}位", RankMin.ToString());
                mTextRank.gameObject.SetActive(true);
            }
            else if (RankMin < RankMax)
            {
                mTextRankMax.text = string.Format("{0}位～", RankMin.ToString());
                mTextRankMin.text = string.Format("{0}位", RankMax.ToString());
                mRankRange.SetActive(true);
            }
            else
            {
                mTextRankMax.text = string.Format("{0}位～", RankMin.ToString());
                mRankRange.SetActive(true);
            }

            // Positions 1 to 3 get their own sprites and every other count uses the fourth, so
            // mSpriteRanking needs at least four entries.
            switch (count)
            {
                case 1:
                    mImageNode.sprite = mSpriteRanking[0];
                    break;
                case 2:
                    mImageNode.sprite = mSpriteRanking[1];
                    break;
                case 3:
                    mImageNode.sprite = mSpriteRanking[2];
                    break;
                default:
                    mImageNode.sprite = mSpriteRanking[3];
                    break;
            }
            foreach (var reward in rewards)
            {
                var item = Utility.Instantiate(mItem, mItems, true, string.Empty);

                item.transform.Find("Item").GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(reward.item_id, (Utility.ItemType)reward.item_type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
                item.transform.Find("Text").GetComponent<Text>().text = reward.item_count.ToString();

                // The foreach variable is fresh on each pass, so each button's handler opens the
                // detail of its own reward.
                item.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(reward.item_id, (Utility.ItemType)reward.item_type, ItemDetail.DialogType.OS);
                });
            }
        }
    }
}
