/*
 * Shows the player's raid rank. When master data has a reward for that rank, it also adds one
 * reward icon whose click runs the supplied action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class PlayerRanking : MonoBehaviour
    {
        [SerializeField]
        private Text mTextRanking;

        [SerializeField]
        private Transform mItems;

        [SerializeField]
        private GameObject mItem;

        public void SetUp(int rank, Action action = null)
        {
            // A rank of zero or below shows --位 and adds no reward icon.
            if (rank > 0)
            {
                mTextRanking.text = string.Format("{0}位", rank.ToString());
            }
            else
            {
                mTextRanking.text = "--位";
                return;
            }

            if (Singleton<MasterData>.instance.battleSubjugationReward == null)
            {
                return;
            }

            var reward = Singleton<MasterData>.instance.GetSubjugationRewardsByMyRank(rank);
            if (reward == null)
            {
                return;
            }
            var item = Utility.Instantiate(mItem, mItems, true, string.Empty);
            

            item.transform.Find("Item").GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(reward.item_id, (Utility.ItemType)reward.item_type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
            item.transform.Find("Text").GetComponent<Text>().text = reward.item_count.ToString();

            // Clearing listeners first leaves exactly one click handler on the icon.
            // QuestRaidBattleSelect passes OnViewRanking here, so the click switches to the
            // ranking-reward view.
            item.transform.GetComponent<Button>().onClick.RemoveAllListeners();
            item.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                action();
            });
        }
    }
}
