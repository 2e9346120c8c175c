/*
 * Shows one reward entry: its sprite is looked up from the item id after TokenChangeType, and its
 * weight is shown as a rounded percentage of the box total.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace Game
{
  /// <summary>
  /// Describe:宝箱物品展示内部帮助类
  /// CreateData:2025/08/30 10:03:43
  /// </summary>
  public class ItemsBoxDesSmallItems : UIBehaviour
  {
    public GameObject itemSp;
    public Text pre;
    public void BindData(RewardData rewardData,int allProbility)
    {
      itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID((Client.Ins.MergeForest.TokenChangeType(rewardData.ItemID)));
      // A weight of 1 out of a total of 3 gives 33.33, which rounds to 33%.
      pre.text = Mathf.Round((float)rewardData.Probability / allProbility * 100) + "%"; 
    }
  }
}
