/*
 * Grid cell for one rank reward entry. A range covering a single rank shows a badge sprite, and a
 * wider range shows localized text built from its min and max. The reward holder is then emptied
 * and refilled with one reward prefab per reward ID, each bound to its ID and count.
 */
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using OSA;

namespace UI
{
    public class DescRankRewardItem : SimpleCellView
    {
        public GameObject rankCount;
        public Sprite[] rankListSp;

        public Text rankMore;

        public GameObject content;

        public GameObject ItemRewardPre;

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder,data);

            StarRankRewardData eachData = (StarRankRewardData)data;
            int rankCountMin = eachData.RankRangeMin;
            int rankCountMax = eachData.RankRangeMax;

            rankCount.gameObject.SetActive(rankCountMin == rankCountMax);
            rankMore.gameObject.SetActive(rankCountMin != rankCountMax);
            if (rankCountMin == rankCountMax)
            {
                // Ranks are 1-based: rank 1 uses rankListSp[0], so rankListSp needs an entry for
                // every single rank that appears.
                rankCount.transform.GetComponent<Image>().sprite = rankListSp[rankCountMin - 1];
            }
            else
            {
                rankMore.text = string.Format(LocalizedUtil.T("HomeStarDescRankMore"), rankCountMin, rankCountMax);
            }

            CleanContent();
            // RewardID and RewardCount are paired by index, so RewardCount must be at least as
            // long as RewardID.
            for (int i= 0; i < eachData.RewardID.Count; i++)
            {
                var itemGO = Instantiate(ItemRewardPre, content.transform);

                itemGO.transform.GetComponent<RankItemSmall>().BindData(eachData.RewardID[i], eachData.RewardCount[i]);
            }
        }

        private void CleanContent()
        {
            // Destroy is deferred to the end of the frame, so childCount stays the same during
            // this loop and every old child is visited.
            for (int i = 0; i < content.transform.childCount; i++)
            {
                Destroy(content.transform.GetChild(i).gameObject);
            }
        }
    }
}
