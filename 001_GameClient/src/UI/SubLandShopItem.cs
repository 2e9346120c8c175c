/*
 * One row of the exchange shop: it spawns an ExchangeSmallItem for each required ingredient, shows
 * the reward, and switches between the exchange and exchanged buttons. ClickExchange re-checks the
 * stored row, the bubble limit and the held amounts. It then marks the row as exchanged, spends
 * each ingredient, has SubisLandShopDialog rebuild the list, grants the reward, plays a
 * fly-to-target effect and saves. Ingredient entries are read as [currencyId, amount], and reward
 * entries as [type, idOrAmount, count], where type 2 means energy.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SubLandShopItem : MonoBehaviour
    {
        public GameObject contentScroll;
        public GameObject content;
        public GameObject Content;
        public GameObject ExchangeSmallItem;
        public GameObject ExchangBtn;
        public GameObject ExchangedBtn;

        public GameObject Reward;

        public Text PowerCount;

        private List<List<int>> CanchangeItems = new List<List<int>>();
        private List<int> ChangeReward = new List<int>();
        private bool IsExchange;
        /// <summary>
        /// Row index: the key into SubExItemInfos, and also what picks the stats tag after an
        /// exchange.
        /// </summary>
        private int RowData;// 第几个交换数据
        private SubIslandShopOpenType openType;
        public void BandData(List<List<int>> canchangeItems, List<int> changeReward, bool isExchange,int index,GameObject bigContent,SubIslandShopOpenType type)
        {
            CanchangeItems = canchangeItems;
            ChangeReward = changeReward;
            IsExchange = isExchange;
            RowData = index;
            openType = type;
            InitSmallItems();
            RefreshBtn(isExchange);
            ChangeRewardSp(index);
            
            // Each BandData call adds another DragDispatch, which passes horizontal drags to the
            // ingredient list's parent and vertical drags to the shop list's parent.
            var type1 = contentScroll.AddComponent<DragDispatch>();
            type1.HDragGo = content.transform.parent.gameObject;
            type1.VDragGo = bigContent.transform.parent.gameObject;
        }

        private void InitSmallItems()
        {
            // Destroy is deferred to the end of the frame, so the children stay attached while
            // this index loop runs.
            for (int i = 0; i < Content.transform.childCount; i++)
            {
                Content.transform.GetChild(i).GetComponent<ExchangeSmallItem>().DestroyItems();
            }
            for (int i = 0; i < CanchangeItems.Count; i++)
            {
                GameObject smallItem = Instantiate(ExchangeSmallItem, Content.transform);
                smallItem.transform.GetComponent<ExchangeSmallItem>().BandData(CanchangeItems[i],openType);
            }
        }

        private void ChangeRewardSp(int index)
        {
            // Row 0 shows ChangeReward[1] as a text amount; other rows treat ChangeReward[1] as an
            // item id and show its sprite.
            if (index == 0)
            {
                PowerCount.gameObject.SetActive(true);
                PowerCount.text = "X" + ChangeReward[1].ToString();
            }
            else
            {
                PowerCount.gameObject.SetActive(false);
                int itemID = ChangeReward[1];
                Reward.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByUnknownType(itemID);
            }
        }

        public void ClickRewardBox()
        {
            // The description popup opens only for non-energy rewards whose count,
            // ChangeReward[2], is exactly 1.
            if (ChangeReward[0] == 2) return;
            if (ChangeReward[2] != 1) return;
            Game.ShopItemsDesDialog.Show(ChangeReward[1], true);
        }

        private void RefreshBtn(bool isExchange)
        {
            ExchangBtn.SetActive(!isExchange);
            ExchangedBtn.SetActive(isExchange);
        }

        public void ClickExchange()
        {
            // Reads the shared stored row instead of the fields copied in BandData, so it sees the
            // exchanged flag that the dialog keeps and saves.
            Client.Ins.SubExShopItem.SubExItemInfos.TryGetValue(RowData, out var sub);
            // 防止重复 ：是否已经交换过
            if (sub.IsExchange)
            {
                global::CommonTip.Show(LocalizedUtil.T("SubExchangeShop_HadEx"),false);
                return;
            }
            // 判断是否已经达到库存上限
            if (Client.Ins.MergeForest.BubbleList.Count + 1 > 50)
            {
                global::CommonTip.Show(LocalizedUtil.T("GAME_SHOPITEMS_CLICKBUY"),false);
                return;
            }

            if (!IsCanExchange())
            {
                global::CommonTip.Show(LocalizedUtil.T("SubExchangeShop_NoItems"),false);
                return;
            }

            // 考虑到可能会出现并发问题 ：吧这次交换过滤掉
            sub.IsExchange = true;
            // 把Item数据扣掉
            for (int i = 0; i < CanchangeItems.Count; i++)
            {
                List<int> list = CanchangeItems[i];
                Client.Ins.SubPlayer.CommonSpendGoods((SubCurrency)list[0],list[1]);
            }

            // Rebuilds every row, so this row's object is destroyed at the end of the frame; the
            // rest of this call still runs on the current instance. The rebuilt row reads the
            // exchanged flag set above.
            XUI.SingleUiBehaviour<SubisLandShopDialog>.Ins.CreateContentItem();
            InitSmallItems();
            RefreshBtn(true);
            TaskEvent.EventCompleteAdventureExchange.Trigger();
            // A pooled copy of the reward image is spawned at the reward's position to serve as
            // the flying icon, with its material cleared.
            GameObject rewardTemp = Singleton<EffectManager>.Ins.UIPool.Spawn(Reward);
            rewardTemp.transform.position = Reward.transform.position;
            rewardTemp.GetComponent<Image>().material = null;
            if (sub.ChangeReward[0] == 2)//2 代表体力类型
            {
                //1、飞走体力
                Client.Ins.Player.AddEnergyFly(sub.ChangeReward[1], false, null, true);
                // The pair (4, amount) is passed as the second list argument of
                // GetItemDialog.Show, alongside the energy fly started above.
                List<ValueTuple<int, int>> addItem = new List<ValueTuple<int, int>>(){new ValueTuple<int, int>(4,sub.ChangeReward[1])};
                GetItemDialog.Show(null,addItem,null,false, () =>
                {
                    ItemFly(rewardTemp.transform, XUI.SingleUiBehaviour<SubisLandShopDialog>.Ins.energyFlyTarget);
                });
                
                GameClient.StatEvent.SubExShop_Buy.Trigger("type", SubItem.SubExShopItemType.Stamina.ToString());
            }
            else //1 代表道具类型
            {
                //2、飞走-放箱子-奖励
                for (int n = 0; n < sub.ChangeReward[2]; n++)
                {
                    Client.Ins.MergeForest.AddBubbleItem(sub.ChangeReward[1],1);
                }
                    
                List<ValueTuple<int, int>> addItem =
                    new List<ValueTuple<int, int>>()
                        {new ValueTuple<int, int>(sub.ChangeReward[1], sub.ChangeReward[2])};
                GetItemDialog.Show(null,null,addItem,false, () =>
                {
                    ItemFly(rewardTemp.transform, XUI.SingleUiBehaviour<SubisLandShopDialog>.Ins.rewardBox.transform,true);
                });

                // Only rows 1 to 3 log a stats tag for an item reward; row 0 logs none here.
                if (RowData == 1)
                    GameClient.StatEvent.SubExShop_Buy.Trigger("type", SubItem.SubExShopItemType.Basic.ToString());
                else if (RowData == 2)
                    GameClient.StatEvent.SubExShop_Buy.Trigger("type", SubItem.SubExShopItemType.Standard.ToString());
                else if (RowData == 3)
                    GameClient.StatEvent.SubExShop_Buy.Trigger("type", SubItem.SubExShopItemType.Premium.ToString());
            }
            Client.Ins.SaveDataSub();
        }

        private void ItemFly(Transform flyTrans, Transform targetTrans, bool showBox = false)
        {
            // Raises the effect pool canvas to sorting order 50 for the flight. When the flight
            // ends, it sets the order back to 10 and destroys the flying copy. Only item rewards
            // then refresh the reward box.
            Singleton<EffectManager>.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 50;
            Singleton<EffectManager>.Ins.DOBackForward(flyTrans.transform, targetTrans, () =>
            {
                Destroy(flyTrans.gameObject);
                Singleton<EffectManager>.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 10;
                    
                if (showBox)
                {
                    XUI.SingleUiBehaviour<SubisLandShopDialog>.Ins.UpRewardBox();
                }
            });
        }

        //判断是否可以交换
        private bool IsCanExchange()
        {
            // Returns false at the first ingredient whose held amount is below its need; an empty
            // ingredient list gives true.
            for (int i = 0; i < CanchangeItems.Count; i++)
            {
                List<int> list = CanchangeItems[i];
                if (Client.Ins.SubItem.FindItemByType((SubCurrency)list[0]).NowAmount < list[1])
                {
                    return false;
                }
            }

            return true;
        }

        public void DestroyItems()
        {
            Destroy(this.gameObject);
        }
    }
}
