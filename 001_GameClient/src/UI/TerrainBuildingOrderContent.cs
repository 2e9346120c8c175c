/*
 * Runs the order panel: three order slots, a list of required materials with bag counts, a reward
 * preview, and the refresh and commit buttons. Init loads the order list once, selects slot 0 and
 * calls Refresh. Refresh pushes each order to its slot and redraws the material list, the reward
 * list and both buttons. Selection goes through SelectIndex, whose setter also restyles the slots.
 * Committing checks bag amounts, removes the materials, rolls a reward count, adds reward items,
 * then loads new orders and redraws everything. infos must be loaded before curOrderInfo or any
 * refresh helper is used.
 */
using GameClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingOrderContent : MonoBehaviour
    {
        public Sprite SelectSprite;
        public Sprite NoSelectSprte;

        public TerrainBuildingOrderItem[] OrderItems;
        public Transform trRefresh;
        public Text TxtAdNum;
        public Text TxtRandomNum;
        public Transform trItemContent;
        public GameObject prefabItem;
        public Transform trRewardContent;
        public GameObject prefabItemReward;
        public GameObject GoBtnCommit;
        public GameObject GoBtnCommitGrey;
        private TerrainBuildingModule terrainBuilding
        {
            get
            {
                return Client.Ins.TerrainBuilding;
            }
        }

        private TerrainBuildingOrderInfo curOrderInfo
        {
            get
            {
                // Indexes infos by the current selection, so it throws if infos is still unset.
                return infos[SelectIndex];
            }
        }

        /// <summary>
        /// Starts at -1 so that Init's first assignment of 0 is not treated as unchanged, and the
        /// styling loop runs.
        /// </summary>
        int _selectIndex = -1;
        private int SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            set
            {
                // An out-of-range index is ignored and the previous selection is kept.
                if (value >= OrderItems.Length || value < 0)
                {
                    return;
                }
                if(_selectIndex == value)
                {
                    return;
                }
                _selectIndex = value;
                for (int i = 0; i < OrderItems.Length; i++)
                {
                    var item = OrderItems[i];
                    if (i == value)
                    {
                        item.ImgBg.sprite = SelectSprite;
                        item.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        item.ImgBg.sprite = NoSelectSprte;
                        // The selected slot gets the highlight sprite at full scale; every other
                        // slot is shown at 0.8 scale.
                        item.transform.localScale = Vector3.one * 0.8f;
                    }
                }
            }
        }

        List<TerrainBuildingOrderInfo> infos;
        bool isInited = false;
        List<GameObject> items = new List<GameObject>();//需求4个+1个剩余物品
        List<GameObject> rewards = new List<GameObject>();//奖励5个物品

        public void Init()
        {
            if (isInited)
            {
                return;
            }
            // The guide flag is passed into GetOrderInfos. isInited is set only after Refresh, so
            // Init does nothing on later calls.
            infos = terrainBuilding.GetOrderInfos(Client.Ins.Guide.Guide29.IsStayGuide());
            SelectIndex = 0;
            Refresh();
            isInited = true;
        }

        public void OnSelectIndex(int index)
        {
            SelectIndex = index;
            // The lists and the commit button are redrawn even when the index did not change.
            RefreshAllItem();
            RefreshBtnCommit();
            if (Client.Ins.Guide.Guide29.IsStayGuide())
            {
                Client.Ins.Guide.Guide29.NextGuide();
            }
        }

        public void OnBtnAdRefresh()
        {
            // The first three refreshes are paid by rewarded video, and the counter rises only
            // inside the completion callback. After that each refresh costs 99 diamonds, and
            // nothing happens if SpendDiamond returns false.
            if (Client.Ins.TerrainBuilding.RefreshOrderADCount < 3)
            {
                Utility.Ads_ShowVideo(() =>
                {
                    Client.Ins.TerrainBuilding.RefreshOrderADCount++;
                    infos = terrainBuilding.GetRefreshOrderInfos();
                    Refresh();
                }, "", null);
            }
            else
            {
                if (Client.Ins.Player.SpendDiamond(99))
                {
                    infos = terrainBuilding.GetRefreshOrderInfos();
                    Refresh();
                }
            }
        }

        public void OnBtnCommit()
        {
            if (Client.Ins.Guide.Guide29.IsStayGuide(12))
            {
                Client.Ins.Guide.Guide29.CloseOtherPage();
            }

            // Checks bag amounts again at press time, because they may have changed since the
            // button state was drawn.
            if (!GetCanCommit(SelectIndex))
            {
                CommonTip.Show(LocalizedUtil.T("BUILDOUTPUTDIALOG_ONPRODUCTDRAGEND"), false);
                return;
            }
            TaskEvent.EventOnUpgradeRewardGet.Trigger();
            var orderInfo = curOrderInfo;
            //消耗物品
            foreach (var item in orderInfo.MaterialData)
            {
                // Removes each material by its full required amount.
                Client.Ins.Bag.AcquireItemInfo(item.Key).ChangeAmount(-item.Value);
            }
            //获得奖励
            TerrainBuildingOrderData data = orderInfo.data;
            int rewardID = data.RewardID[orderInfo.RewardIndex];
            // Random.Range with ints excludes its upper bound, so the +1 makes Max reachable. For
            // example, Min 2 and Max 4 yields 2, 3 or 4.
            int num = UnityEngine.Random.Range(data.Min, data.Max + 1);
            List<int> chopReward = Client.Ins.Reward.GetChopRewards(num, rewardID);
            foreach (int id in chopReward)
            {
                // Each returned ID is added as one bubble item, so a repeated ID gives repeated
                // items.
                Client.Ins.MergeForest.AddBubbleItem(id, 1);
            }
            Game.ShowGetRewardInShopDialog.Show(chopReward, null);
            //刷新订单
            infos = terrainBuilding.GetRefreshOrderInfos();
            Refresh();
        }
        #region 刷新
        public void Refresh()
        {
            for (int i = 0; i < OrderItems.Length; i++)
            {
                // Assumes infos holds at least as many entries as OrderItems.
                OrderItems[i].SetData(infos[i], GetCanCommit(i));
            }
            RefreshAllItem();
            RefreshBtnRefreshState();
            RefreshBtnCommit();
        }

        private void RefreshBtnCommit()
        {
            var isOk = GetCanCommit(SelectIndex);
            GoBtnCommit.SetActive(isOk);
            GoBtnCommitGrey.SetActive(!isOk);
        }

        private void RefreshAllItem()
        {
            var orderInfo = curOrderInfo;
            // The five material slots are created once, when the container is empty. Later calls
            // hide all of them and re-enable only the ones in use.
            if (trItemContent.childCount == 0)
            {
                items.Clear();
                for (int i = 0; i < 5; i++)//需求最多4个，第五个留作剩余数量显示
                {
                    var item = UnityEngine.Object.Instantiate(prefabItem, trItemContent);
                    items.Add(item);
                }
            }
            else
            {
                foreach (var item in items)
                {
                    item.SetActive(false);
                }
            }
            int index = 0;
            foreach (var item in orderInfo.MaterialData)
            {
                // Materials fill the slots in order. Any entry past the fifth is skipped, and
                // index stops advancing.
                if (index < 5)
                {
                    items[index].SetActive(true);
                    RefreshItem(items[index].transform, item.Key, item.Value);
                    index++;
                }
            }
            TerrainBuildingOrderData data = orderInfo.data;
            //奖励提示
            int rewardID = data.RewardID[orderInfo.RewardIndex];
            // The random reward count range is shown with the order's own Min and Max.
            TxtRandomNum.text = LocalizedUtil.T("TerrainBuildingProcessingDialog_Random", data.Min, data.Max);
            if (trRewardContent.childCount == 0)
            {
                rewards.Clear();
                for (int i = 0; i < 5; i++)
                {
                    var item = UnityEngine.Object.Instantiate(prefabItemReward, trRewardContent);
                    rewards.Add(item);
                }
            }
            else
            {
                foreach (var item in rewards)
                {
                    item.SetActive(false);
                }
            }
            // The preview lists the reward entries for the selected reward ID. It shows at most
            // five icons and shows no counts.
            var rewardsData = Client.Ins.Reward.GetRewadsData(rewardID);
            index = 0;
            foreach (var item in rewardsData)
            {
                if (index < 5)
                {
                    rewards[index].SetActive(true);
                    RefreshReward(rewards[index].transform, item.ItemID);
                    index++;
                }
            }
        }

        private void RefreshItem(Transform item, int key, int value)
        {
            // The prefab's child 1 must hold the icon Image and child 2 the count Text.
            Image imgIcon = item.GetChild(1).GetComponent<Image>();
            Text txtNum = item.GetChild(2).GetComponent<Text>();
            imgIcon.sprite = XUI.SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.GetItemSprite(key);
            int nowNum = (int)Client.Ins.Bag.AcquireItemInfo(key).Amount;
            // The owned count is red when it is short of the requirement. For example, owning 3 of
            // 5 renders a red "3" followed by "/5".
            string colorType = nowNum < value ? "red" : "green";
            txtNum.text = $"<color={colorType}>{nowNum}</color>/{value}";
        }

        private void RefreshReward(Transform item, int key)
        {
            Image imgIcon = item.GetChild(0).GetComponent<Image>();
            imgIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(key);
            imgIcon.rectTransform.sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgIcon.sprite, 80f * Vector2.one, false);
        }
        #endregion

        /// <summary>
        /// index为订单索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool GetCanCommit(int index)
        {
            // Only indexes 0 to 2 are accepted, whatever the length of OrderItems.
            if (index < 0 || index > 2)
            {
                return false;
            }
            TerrainBuildingOrderInfo orderInfo = infos[index];
            bool canCommit = true;
            foreach (var item in orderInfo.MaterialData)
            {
                // Every material must be covered, and the loop stops at the first shortfall.
                if ((int)Client.Ins.Bag.AcquireItemInfo(item.Key).Amount < item.Value)
                {
                    canCommit = false;
                    break;
                }
            }
            return canCommit;
        }

        private void RefreshBtnRefreshState()
        {
            // trRefresh's child 1 is the ad state and child 2 the diamond state.
            Transform adState = trRefresh.GetChild(1);
            Transform needDiamondState = trRefresh.GetChild(2);
            int count = Client.Ins.TerrainBuilding.RefreshOrderADCount;
            if (count < 3)
            {
                adState.gameObject.SetActive(true);
                needDiamondState.gameObject.SetActive(false);
                // Shows the ad refreshes left. For example, a count of 1 displays "2/3".
                TxtAdNum.text = (3 - count).ToString() + "/3";
            }
            else
            {
                adState.gameObject.SetActive(false);
                needDiamondState.gameObject.SetActive(true);
            }
        }
    }
}
