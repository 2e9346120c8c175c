/*
 * Shows one ingredient an exchange row needs: its icon, a "held/needed" count, and an overlay
 * object (glass) that is turned on when the player holds too few. The held part of the count is
 * green when there is enough and red when there is not. Clicking the overlay closes the shop
 * dialog and then points the player to a source for the item. Where the shop was opened decides
 * how: the island view moves to a building, cell or position, or an event names the first stage
 * that drops the item. BandData must run before ClickGlassGuide, because it stores the item id and
 * open type that the click reads.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ExchangeSmallItem : MonoBehaviour
    {
        public GameObject glass;

        public Image itemSp;
        public Text count;
        private int ItemID;

        private SubIslandShopOpenType openType;
        /// <summary>
        /// listData is read as [itemId, neededAmount]; only its first two entries are used.
        /// </summary>
        public void BandData(List<int> listData,SubIslandShopOpenType type)
        {
            var itemId =  listData[0];
            var nedd = listData[1];
            ItemID = itemId;
            openType = type;
            // If SubItemDatas has no entry for the id, an error is logged and the icon, count and
            // overlay are left as they were.
            Client.Ins.SubItem.SubItemDatas.TryGetValue(itemId,out var sutD);
            if (sutD == null)
            {
                Debug.LogError("没有获取到副岛物品");
                return;
            }
            
            itemSp.sprite = Utility.Ins.GetSpriteSubIsLandByID(Client.Ins.SubItem[itemId].Img);
            var  itemon = Client.Ins.SubItem.FindItemByType((SubCurrency)itemId);
            int hadItems = itemon.NowAmount;
            
            // Example: holding 3 with 5 needed gives "<color=#FF0000>3</color>/5", so only the
            // held amount is coloured.
            count.text = SetCountColor(hadItems, nedd) + "/" + nedd;
            
            if (hadItems < nedd)
            {
                glass.SetActive(true);
            }
            else
            {
                glass.SetActive(false);
            }
        }

        private string SetCountColor(int hadItems, int itemNeed)
        {
            if (hadItems >= itemNeed)
            {
                return "<color=#00FF00>" + hadItems.ToString() + "</color>";
            }
            else
            {
                return "<color=#FF0000>" + hadItems.ToString() + "</color>";  
            }
        }

        public void ClickGlassGuide()
        {
            if (openType == SubIslandShopOpenType.MainScene)
            {
                SubExchangeShopSearchResult result = Client.Ins.SubIsland.FindBuildForShopDialog(ItemID);

                // The location step runs in the close callback, so it happens only after the shop
                // dialog's close animation and menu back step have finished.
                SubisLandShopDialog.Ins.CloseDialog(() => 
                {
                    switch (result.locType)
                    {
                        case SubExchangeShopSearchResult.LocType.UseCellId:
                            Client.Ins.SubIsland.LocBuild(result.targetCellId);
                            break;
                        case SubExchangeShopSearchResult.LocType.UseMapId:
                            // For a map target, an arrow tip is placed on the main dialog's level
                            // button, and a request to show that map's stage dialog is stored
                            // rather than opened here.
                            ArrowTips_UGUI.Show_UGUI(SubisLandMainDialog.Ins.ChooseLevelBtn, 6,5, false);
                            Client.Ins.SubExShopItem.SetShowStageDialog
                                (new ValueTuple<bool, int>(true, result.targetMapId),5);
                            break;
                        case SubExchangeShopSearchResult.LocType.UsePos:
                            Client.Ins.SubIsland.LocPos(result.targetLocPos);
                            break;
                    }
                });
            }
            else
            {
                // Outside the main scene nothing is located on the island; only FromMap[0] is
                // used, and an item with no source maps leaves the dialog open.
                SubItemData subItemData = Client.Ins.SubItem[ItemID];
                if (subItemData != null && subItemData.FromMap.Count > 0)
                {
                    SubisLandShopDialog.Ins.CloseDialog();
                    //通知主页签显示关卡弹窗
                    SubItem.SubExShopItemModule.PointCanGetTagsEvent.Trigger(subItemData.FromMap[0]);
                }
            }
        }

        //从列表中随机一关,必须是解锁了的
        private int GetRangeLevel(List<int> fromMap)
        {
            List<int> canGoStage = new List<int>();
            var curStage = Client.Ins.SubPlayer.PassedStage + 1;
            for (int i = 0; i < fromMap.Count; i++)
            {
                int levelStage = fromMap[i];
                if (levelStage <= curStage)
                {
                    canGoStage.Add(levelStage);
                }
            }

            System.Random random;
            int randomLevel;
            
                random = new System.Random();
                randomLevel = canGoStage[random.Next(canGoStage.Count)];
                
             
            return randomLevel;
        }
        public void DestroyItems()
        {
            Destroy(this.gameObject);
        }
    }
}
