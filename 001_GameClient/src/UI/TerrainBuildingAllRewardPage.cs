/*
 * Holds inspector references for a reward list page: scroll content, probability items and a count
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingAllRewardPage : MonoBehaviour
    {
        public GameObject scroller_Content;
        public List<TerrainBuildingRewardItemWithProbability> _RewardItems;

        public Text txt_RewardNum;

    }
}
