/*
 * Drives one row in a sprite-map progress strip: item sprite, caption, arrow to the next row, an
 * optional mark icon, and reward state. BindData serves character panels and BindDataOthers serves
 * the other map tabs. Both first set the arrow and mark, then pick sprite and caption by index,
 * category or series. They then gray or color the row by ownership and call the owning panel to
 * clear tips on earlier rows. IsGetRewards reads SpriteMap state to show either the item or a
 * claimable reward, and ClickGetReward claims it, adds coins and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;

namespace Game
{
    public class MapSmallItems : MonoBehaviour
    {
        public GameObject itemNode;
        public GameObject itemSp;
        /// <summary>
        /// Hidden on the last row by ArrowAndMark; given the GrayUI material while the row is
        /// grayed.
        /// </summary>
        public GameObject arrow;
        /// <summary>
        /// Icon picked from markSprite by MarkSetting; hidden while the reward is claimable.
        /// </summary>
        public GameObject mark;
        /// <summary>
        /// Visible while the reward is unclaimed; ClickGetReward does nothing unless it is active.
        /// </summary>
        public GameObject reward;
        /// <summary>
        /// Shown while the row is grayed; hidden once the row or a later row counts as collected.
        /// </summary>
        public GameObject tip;

        /// <summary>
        /// Anchor for the light effect played while a reward waits to be claimed.
        /// </summary>
        public GameObject Light;
        /// <summary>
        /// Turned on by ClickGetReward and turned off 0.5 s later by StopClickFX.
        /// </summary>
        public GameObject ClickFX;

        [Header("人物任务节点上的名字")]
        //人物任务节点上的名字
        public GameObject peoNameNode;

        [Header("特殊泡泡道具节点中的名字等其他\n相当于该节点下的那么default")]
        //特殊道具节点中的名字等其他
        public GameObject speNameNode;
        /// <summary>
        /// Shows typeSprite[SeriesIndex] and the item's CoinNum in SetCoinDiamodName.
        /// </summary>
        public GameObject speNameSp;
        public Text speNameCount;

        /// <summary>
        /// Indexed by SeriesIndex in SetCoinDiamodName, which is reached only for series 0 to 4.
        /// </summary>
        public Sprite[] typeSprite;
        /// <summary>
        /// Index 0 is Hammer, 1 is Hand, 2 is Basket, as used by MarkSetting.
        /// </summary>
        public Sprite[] markSprite;

        /// <summary>
        /// Applied to itemSp and arrow for rows not yet collected; null restores the default look.
        /// </summary>
        public Material GrayUI;

        /// <summary>
        /// Key passed to RecivedReward when the reward is claimed.
        /// </summary>
        private int ItemIDRew;

        /// <summary>
        /// Coin amount flown to the player after a successful claim.
        /// </summary>
        private int RewardCoins;

        /// <summary>
        /// Kept so ClickGetReward can restore the mark that IsGetRewards hid.
        /// </summary>
        private int markID;

        //SpriteMapData
        public void BindData(int CategoryID, int Level, int ItemID, int RewardNum, int MarkID, int index, bool peoIsUnLock, bool buildIsUnLock)
        {
            // Runs first, so the reward check below can still hide the mark.
            ArrowAndMark(Level, MarkID, index);

            RewardCoins = RewardNum;

            ItemIDRew = ItemID;

            //人物
            if (CategoryID == 899900) 
            {
                // For category 899900, every row shows its item sprite and the character's name,
                // with no graying; only the reward state is applied.
                itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(ItemID);
                List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;
                for (int i = 0; i < tokenHumanDatas.Count; i++)
                {
                    if (tokenHumanDatas[i].HumanID == CategoryID)
                    {
                        int nameID = tokenHumanDatas[i].NameID;
                        peoNameNode.GetComponent<Text>().text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(nameID));
                    }
                }

                IsGetRewards(ItemID);
                return;
            }


            //小关信物
            if (index == Level - 1)
            {
                // Last row (index Level-1). For 890000, ItemID is used directly as the picture
                // resource ID. For other categories, ItemID is a building key and its PicID is
                // used. The same ID also serves as the caption's localization ID.
                int PicIndex = 0;
                //解锁成功的表现要做一个表现
                if (CategoryID == 890000)//是道具ID
                {
                    PicIndex = ItemID;
                }
                else//是建筑ID
                {
                    TerrainBuildingData tbData;
                    Client.Ins.TerrainBuilding.TerrainBuildingDatas.TryGetValue(ItemID,out tbData);
                    PicIndex = tbData.PicID;
                }

                itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByResourcesID(PicIndex);

                peoNameNode.GetComponent<Text>().text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(PicIndex));

                // The last row is colored only when the building flag is true.
                GrayItems(CategoryID, buildIsUnLock ,index , ItemID);
                return;
            }
            //其他人可收集的人
            if (index == Level - 2)
            {
                // Second-to-last row: shows the character's small sprite and name, and is colored
                // only when the character is unlocked. Example: Level 5 gives row 4 as the last
                // row, row 3 as the character, and rows 0 to 2 as ordinary items.
                List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;
                for (int i = 0; i < tokenHumanDatas.Count; i++)
                {
                    if (tokenHumanDatas[i].HumanID == CategoryID)
                    {
                        int smallID = tokenHumanDatas[i].SmallID;

                        itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(smallID);

                        int nameID = tokenHumanDatas[i].NameID;
                        peoNameNode.GetComponent<Text>().text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(nameID));
                    }
                }

                GrayItems(CategoryID, peoIsUnLock, index , ItemID);
                return;     
            }

            //一般道具
            itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(ItemID);
            itemSp.GetComponent<Image>().SetNativeSize();

            peoNameNode.GetComponent<Text>().text = string.Format(LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATA"), (index + 1));

            // Ordinary rows are colored only when the item is already in HadGoodsItems.
            GrayItems(CategoryID, Client.Ins.Book.HadGoodsItems.ContainsKey(ItemID), index, ItemID);
        }


        /// <summary>
        /// Row for non-character tabs. The caption is chosen by tab type, and for currency tabs by
        /// series and index. Color depends only on whether ItemID is in HadGoodsItems.
        /// </summary>
        public void BindDataOthers(SpriteMapTagType type, int Level, int ItemID, int RewardNum, int MarkID, int index, int SeriesIndex)
        {
            ArrowAndMark(Level, MarkID, index);

            RewardCoins = RewardNum;

            ItemIDRew = ItemID;

            itemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByID(ItemID);
            itemSp.GetComponent<Image>().SetNativeSize();

            // Both caption nodes start hidden; each case turns on the one it fills, so types not
            // listed show no caption.
            peoNameNode.SetActive(false);
            speNameNode.SetActive(false);

            var text = peoNameNode.GetComponent<Text>();
            switch (type)
            {
                case SpriteMapTagType.MaterialMap:
                    peoNameNode.SetActive(true);
                    // On a material tab, the last row is captioned by its own ItemID.
                    if (index == Level - 1)
                    {
                        peoNameNode.GetComponent<Text>().text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(ItemID));
                    }
                    else
                    {
                        text.text = string.Format(LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATA"), (index + 1));
                    }
                    break;
                case SpriteMapTagType.BuildMap:
                    peoNameNode.SetActive(true);
                    text.text = string.Format(LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATA"), (index + 1));
                    break;
                case SpriteMapTagType.BoxMap:
                    peoNameNode.SetActive(true);
                    text.text = string.Format(LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATA"), (index + 1));
                    break;
                case SpriteMapTagType.ResourcesMap:
                    {
                        peoNameNode.SetActive(true);
                        // Indexes 0 to 5 each have their own key; a higher index keeps the node
                        // active without setting new text.
                        switch (index)
                        {
                            case 0:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS");
                                }
                                break;
                            case 1:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_1");
                                }
                                break;
                            case 2:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_2");
                                }
                                break;
                            case 3:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_3");
                                }
                                break;
                            case 4:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_4");
                                }
                                break;
                            case 5:
                                {
                                    text.text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_5");
                                }
                                break;
                        }
                    }
                    break;
                case SpriteMapTagType.CurrentyMap:
                    {
                        // Currency tabs: series 0, 3 and 4 show coin captions. Series 1 and 2 give
                        // row 0 a fixed caption and coin captions after that. Series 5 uses the
                        // item's own name, and above 5 the row number.
                        switch (SeriesIndex)
                        {
                            case 0:
                                {
                                    SetCoinDiamodName(SeriesIndex, ItemID);
                                }
                                break;
                            case 1:     //第一章的各种宝箱与银币钻石蛋糕名称，后面的宝箱都为银币钻石，只是名字前面加Lv
                                {
                                    if (index == 0)
                                    {
                                        peoNameNode.SetActive(true);
                                        peoNameNode.GetComponent<Text>().text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_6");
                                    }
                                    else
                                    {
                                        SetCoinDiamodName(SeriesIndex, ItemID);
                                    }
                                }
                                break;
                            case 2: //第二章与1一样，只是多一个蛋糕的名字
                                {
                                    if (index == 0)
                                    {
                                        peoNameNode.SetActive(true);
                                        peoNameNode.GetComponent<Text>().text = LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATAOTHERS_7");
                                    }
                                    else
                                    {
                                        SetCoinDiamodName(SeriesIndex, ItemID);
                                    }
                                }
                                break;
                            case 3:
                            case 4:
                                {
                                    SetCoinDiamodName(SeriesIndex, ItemID);
                                }
                                break;
                            case 5:
                                {
                                    peoNameNode.SetActive(true);
                                    peoNameNode.GetComponent<Text>().text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(ItemID));
                                }
                                break;
                            default:
                                {
                                    // A negative SeriesIndex leaves both caption nodes hidden.
                                    if (SeriesIndex > 5)
                                    {
                                        peoNameNode.SetActive(true);
                                        peoNameNode.GetComponent<Text>().text = string.Format(LocalizedUtil.T("GAME_MAPSMALLITEMS_BINDDATA"), (index + 1));
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }

            //获得页面上，就是索引为0的小格子，
            //如果服务器中存储的ItemsIDRew和小格子的ItemIDRew一样，那么就是true，变成彩色
            if (Client.Ins.Book.HadGoodsItems.ContainsKey(ItemID))
            {
                itemSp.GetComponent<Image>().material = null;
                arrow.GetComponent<Image>().material = null;
                tip.SetActive(false);
                //inBagItems是背包里面的所有的nonecounteritems的类型，外面的就是显示的所有关卡的nonecounteritems的类型
                MapBigItems.Ins.ResumeItemsArrowGray(index);//都灰色，要变成彩色的

                IsGetRewards(ItemID);
            }
            else
            {
                //显示黑白组件
                itemSp.GetComponent<Image>().material = GrayUI;
                arrow.GetComponent<Image>().material = GrayUI;
                tip.SetActive(true);
            }
        }

        /// <summary>
        /// Fills the special caption with the series icon and the item's CoinNum; typeSprite needs
        /// an entry at SeriesIndex.
        /// </summary>
        private void SetCoinDiamodName(int SeriesIndex, int ItemID)
        {
            speNameNode.SetActive(true);
            speNameSp.GetComponent<Image>().sprite = typeSprite[SeriesIndex];

            MergeForestItemData mergeForestItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(ItemID);
            speNameCount.text = mergeForestItemData.CoinNum.ToString();
        }

        private void ArrowAndMark(int Level, int MarkID, int index)
        {
            // The arrow is shown on every row but the last.
            arrow.SetActive(!(index == Level - 1));

            markID = MarkID;

            MarkSetting(MarkID);
        }

        private void MarkSetting(int MarkID)
        {
            // Unknown values match no case and leave the mark as it is, as NUll does.
            var markEnum = (SpriteMapMarkType)System.Enum.ToObject(typeof(SpriteMapMarkType), MarkID);

            switch (markEnum)
            {
                case SpriteMapMarkType.NUll:
                    return;
                case SpriteMapMarkType.Hammer:
                    mark.SetActive(true);
                    mark.GetComponent<Image>().sprite = markSprite[0];
                    return;
                case SpriteMapMarkType.Hand:
                    mark.SetActive(true);
                    mark.GetComponent<Image>().sprite = markSprite[1];
                    return;
                case SpriteMapMarkType.Basket:
                    mark.SetActive(true);
                    mark.GetComponent<Image>().sprite = markSprite[2];
                    return;
            }
        }

        //置灰的方式
        private void GrayItems(int CategoryID,bool isNeedGray ,int index , int ItemID)
        {
            // Category 890000 skips graying entirely; only the reward state is applied.
            if (CategoryID != 890000)
            {
                if (!isNeedGray)//需要灰色
                {
                    itemSp.GetComponent<Image>().material = GrayUI;
                    arrow.GetComponent<Image>().material = GrayUI;
                    tip.SetActive(true);
                }
                else
                {
                    //inBagItems是背包里面的所有的nonecounteritems的类型，外面的就是显示的所有关卡的nonecounteritems的类型
                    itemSp.GetComponent<Image>().material = null;
                    arrow.GetComponent<Image>().material = null;
                    tip.SetActive(false);
                    MapPeoBigItems.Ins.ResumeItemsArrowGray(index);//都灰色，要变成彩色的

                    //判断是否领取过
                    IsGetRewards(ItemID);
                }
            }
            else  
            {
                //直接判定是否领取过，没有的话置灰,而且都不需要进行箭头判定，因为上一关就需要得到该奖励
                IsGetRewards(ItemID);              
            }
        }

        private void IsGetRewards(int ItemID)
        {
            var spriteMapInfos = Client.Ins.SpriteMap.SpriteMapInfos;
            // Items with no SpriteMap entry keep their current nodes.
            if (!spriteMapInfos.ContainsKey(ItemID)) return;

            SpriteMapInfo spriteMapInfo;
            //通过小格子的ID去找到前端保存的信息（即是否领取过奖励）
            spriteMapInfos.TryGetValue(ItemID, out spriteMapInfo);
            //领取过
            itemNode.SetActive(spriteMapInfo.IsGetReward);
            reward.SetActive(!spriteMapInfo.IsGetReward);
            if (reward.activeSelf)
            {
                mark.SetActive(false);
            }

            // Every bind of a row with an entry sets IsUnLock on the fetched info.
            spriteMapInfo.IsUnLock = true;

            if(!spriteMapInfo.IsGetReward)
            {
                // The light effect plays only while the reward is unclaimed.
                FX.EffectManager.Ins.LightAction(Light.transform);
            }

        }

        public void ResumeGray()
        {
            tip.SetActive(false);
        }

        public void HiddenTip()
        {
            tip.SetActive(false);
        }

        //根据SpriteMapData中的uiAssetID，去MergeForest表中查找到id对应的数据的spriteName（也就是图片名字），然后去getPicbyName中查找对应的图片
        private string GetPicNameString(int id)
        {
            MergeForestSpriteData mergeForestSpriteData;
            Client.Ins.MergeForest.SpriteDatas.TryGetValue(id, out mergeForestSpriteData);
            return mergeForestSpriteData.spriteName;
        }

        public void HiddenArrow()
        {
            // Hides the arrow only; materials and tip are left as they are.
            arrow.SetActive(false);
        }

        public void ClickGetReward()
        {
            // Only a row showing a claimable reward can be claimed.
            if (!reward.activeSelf) return;//没有reward就不执行方法

            ClickFX.SetActive(true);

            StartCoroutine(StopClickFX());

            // The display switches to claimed and the mark is restored before RecivedReward is
            // asked.
            itemNode.SetActive(true);
            reward.SetActive(false);

            MarkSetting(markID);

            // When the claim is refused, coins, the red-dot refresh and saving are all skipped.
            if (!Client.Ins.SpriteMap.RecivedReward(ItemIDRew))
            {
                return;
            }

            // Coins fly from this row's transform.
            Client.Ins.Player.AddCoinFly(RewardCoins, transform != null, transform);

            // Refreshes the dialog's tag red dots, then saves local game data.
            SingleUiBehaviour<SpriteMapDialog>.Ins.TagRedState();
            Client.Ins.SaveLocalGameData(false);
        }

        IEnumerator StopClickFX()
        {
            // Waits 0.5 s so the click effect can play before it is hidden.
            yield return new WaitForSeconds(0.5f);
            ClickFX.SetActive(false);
        }
    } 
}
