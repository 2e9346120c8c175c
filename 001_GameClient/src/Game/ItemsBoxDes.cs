/*
 * Fills a reward-preview panel for one box. It sums the probability weights of all rewards, spawns
 * one child entry per reward under content and hands each the total so it can show its share. It
 * then sizes this panel and places the content and banner from the reward count. Last, it sets the
 * banner text from the box's title type and reward range, and the banner sprite when a picture id
 * is given.
 */
using GameClient;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace Game
{
	/// <summary>
	/// Describe:宝箱物品展示帮助类
	/// CreateData:2025/08/30 10:02:54
	/// </summary>
	public class ItemsBoxDes : UIBehaviour {
    public GameObject content;
    public GameObject bannerSp;
    public Text bannerName;
    public GameObject itemsBoxDesSmallItemsPre;
    public void BindData(List<RewardData> rewardDatas,BoxRewardData rewardID)
    {
      // Each entry receives this sum and shows its own weight as a percentage of it.
      int allProbility = 0;
      for (int i = 0; i < rewardDatas.Count; i++)
      {
        allProbility += rewardDatas[i].Probability;
      }

      for (int i = 0; i < rewardDatas.Count; i++)
      {
        var item = Instantiate(itemsBoxDesSmallItemsPre, content.transform);
        item.transform.GetComponent<ItemsBoxDesSmallItems>().BindData(rewardDatas[i],allProbility);
      }

      int rowNums = 0;
      // Counts rows beyond the first at seven entries per row: 7 rewards give 0, 8 give 1, 14 give
      // 1, 15 give 2.
      if (rewardDatas.Count % 7 == 0)
      {
        rowNums = (rewardDatas.Count/7)-1;
      }
      else
      {
        rowNums = rewardDatas.Count/7;
      }

      // Each extra row adds 130 to a base height of 190, so 8 rewards give 1*130+190 = 320.
      int contentHeight = rowNums * (100+30)  + 190;
      //设置本体大小
      float rewardTxtHeight = bannerName.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
      gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, contentHeight + rewardTxtHeight/2 + 20);
      //设置item整体高度
      float offsetY = ((contentHeight + rewardTxtHeight/2)/2) - rewardTxtHeight/2;
      // With contentHeight 320 and a banner height of 40, offsetY is (320+20)/2-20 = 150, and the
      // content and the banner parent both move to it.
      content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, offsetY);
      //设置宝箱奖励提示高度
      bannerName.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, offsetY);
      // A TitleId that matches none of the cases leaves name empty in the banner text.
      var type = (RewardType)(rewardID.TitleId);
      string name = "";
      switch (type)
      {
        case RewardType.Crop:
          name = LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA"); 
          break;
        case RewardType.Fruit:
          name = LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_1");
          break;
        case RewardType.Common:
          name = LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_2");
          break;
        case RewardType.Role:
          name = LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_3");
          break;
        case RewardType.Build:
          name = LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_4");
          break;

      }

      // Equal bounds use the single-amount format, and different bounds use the min–max format.
      if (rewardID.RewardMax == rewardID.RewardMin)
      {
        bannerName.text = string.Format(LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_5"),name, (rewardID.RewardMax));
      }
      else
      { 
        bannerName.text = string.Format(LocalizedUtil.T("GAME_ITEMSBOXDES_BINDDATA_6"), name, (rewardID.RewardMin), (rewardID.RewardMax));
      }

      // A negative picture id keeps whatever sprite the banner already has.
      if (rewardID.TitlePicId < 0)
      {
        return;
      }

      bannerSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(rewardID.TitlePicId);
      // Resizes the banner image to the pixel size of the new sprite.
      bannerSp.GetComponent<Image>().SetNativeSize();
    }
  }
}
