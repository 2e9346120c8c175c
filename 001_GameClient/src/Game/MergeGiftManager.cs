/*
 * Decides whether selecting a merge item should pop up a merge gift pack, and tracks gift state in
 * two lists. IDs already shown live in Client.Ins.Game.MergeGiftShownList, and IDs whose pack is
 * currently open live in this singleton's own list. CheckShowMergeGift classifies the item's type
 * code and applies unlock, ID, build and level gates. It also skips items whose pack is marked
 * open, then instantiates the pack prefab and calls its Init through SendMessage. Both setters add
 * an ID only when absent and remove it only when present.
 */
using System.Collections.Generic;
using GameClient;
using UI;
using UnityEngine;
using Util;

namespace Game
{
    public class MergeGiftManager : Singleton<MergeGiftManager>
    {
        /// <summary>
        /// Holds the IDs of packs that are currently open. CheckShowMergeGift only reads this list;
        /// entries are added and removed through SetShowingGiftState.
        /// </summary>
        private readonly List<int> _isShowingGiftList = new List<int>();
        /// <summary>
        /// 获取礼包是否菜刀显示过
        /// </summary>
        /// <param name="giftID">礼包索引</param>
        /// <returns>true：显示过，false：没有显示过</returns>
        public bool IsShownGift(int giftID)
        {
            return Client.Ins.Game.MergeGiftShownList.Contains(giftID);
        }

        /// <summary>
        /// 设置Gift已显示
        /// </summary>
        /// <param name="giftID"></param>
        public void SetGiftShown(int giftID)
        {
            bool contain = Client.Ins.Game.MergeGiftShownList.Contains(giftID);
            if (!contain)
            {
                Client.Ins.Game.MergeGiftShownList.Add(giftID);
            }
        }

        /// <summary>
        /// 获取 对应的礼包和对应的Item 是否打开显示
        /// </summary>
        /// <param name="giftID">物品ID</param>
        /// <returns></returns>
        public bool IsShowingGift(int giftID)
        {
            return _isShowingGiftList.Contains(giftID);
        }

        /// <summary>
        /// 设置 对应的礼包和对应的Item 打开显示的状态 
        /// </summary>
        /// <param name="giftID"></param>
        /// <param name="isShowing"></param>
        public void SetShowingGiftState(int giftID, bool isShowing)
        {
            if (isShowing)
            {
                if (!_isShowingGiftList.Contains(giftID))
                {
                    _isShowingGiftList.Add(giftID);
                }
            }
            else
            {
                if (_isShowingGiftList.Contains(giftID))
                {
                    _isShowingGiftList.Remove(giftID);
                }
            }
        }

        /// <summary>
        /// 检查是否显示合成礼包
        /// </summary>
        /// <param name="selectedItem">物品 属性</param>
        public void CheckShowMergeGift(Item selectedItem)
        {
            MergeGiftType GiftType;
            var itemType = (int)selectedItem.gameItemInfo.Type;
            // Classification uses the decimal text of the type code. Exactly 1001 is Coin, text
            // starting with "80" (for example 8012) is Token, and text starting with "83" is
            // Building. Anything else shows no gift.
            if (itemType == 1001)
            {
                GiftType = MergeGiftType.Coin;
            }
            else if (itemType.ToString().IndexOf("80") == 0)
            {
                GiftType = MergeGiftType.Token;
            }
            else if (itemType.ToString().IndexOf("83") == 0)
            {
                GiftType = MergeGiftType.Building;
            }
            else
            {
                return;
            }

            if (GiftType == MergeGiftType.Building)
            {
                // Reads the sprite-map entry for key 830201 and stops while it is locked. Items
                // with an ID below that key, or whose goods have not finished building, are
                // skipped as well.
                Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(830201, out var value);
                if (value.IsUnLock == false)
                {
                    return;
                }
                
                if (selectedItem.gameItemInfo.ID < 830201)
                {
                    return;
                }
                
                if (!selectedItem.gameItemInfo.goodsInfo.IsBuildFinish)
                {
                    return;
                }
            }
            if(GiftType == MergeGiftType.Token)
            {
                // Token items pass the same kind of gate, using key 800201 for both the unlock
                // check and the minimum ID, with no build check.
                Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(800201, out var value);
                if (value.IsUnLock == false)
                {
                    return;
                }
                
                if (selectedItem.gameItemInfo.ID < 800201)
                {
                    return;
                }
            }

            // 获取这个物品对应的礼包是不是正在显示
            if (IsShowingGift(selectedItem.gameItemInfo.ID))
            {
                return;
            }

            var itemLevel = selectedItem.gameItemInfo.Level;

            // Building needs level ≥ maxLevel-1 and Token needs level ≥ maxLevel-2. With maxLevel
            // 8, Building passes at 7 and 8 and Token at 6, 7 and 8; Coin passes only at levels 4,
            // 5 or 6.
            if (GiftType == MergeGiftType.Building && itemLevel < selectedItem.maxLevel -1)
            {
                return;
            }
            
            if (GiftType  == MergeGiftType.Token && itemLevel < selectedItem.maxLevel -2){
                return;
            }
            
            if (GiftType == MergeGiftType.Coin && itemLevel != 4 
                && itemLevel != 5 && itemLevel != 6
                ){
                return;
            }

            // The pack is created under the selected item's parent from a prefab looked up by
            // HotUpdateUIManager. Its component type is resolved by name through
            // GALTAVIOUtil.GetType, and Init receives the item through SendMessage rather than a
            // typed call.
            var MergeGiftPack = Object.Instantiate(HotUpdateUIManager.GetPrefab("MergeGiftPack", 3),
                selectedItem.transform.parent);
            var type1 = GALTAVIOUtil.GetType("Game", "MergeGiftPack");
            if (type1 != null)
            {
                var comp = MergeGiftPack.GetComponent(type1);
                if (comp != null)
                {
                    comp.SendMessage("Init", selectedItem);
                }
                else
                {
                    Debug.LogError("MergeGiftPack->Component 为空");
                }
            }
            else
            {
                Debug.LogError("MergeGiftPack->Type 为空");
            }
        }
    }
}
