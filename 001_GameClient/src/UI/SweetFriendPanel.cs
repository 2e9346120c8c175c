/*
 * A help panel listing the player's base bag items and friends' wanted items. InitUI fills the bag
 * list at once. The friend list is filled directly while guide 26 is active, otherwise only after
 * GetFriendRequest reports success. While the panel is enabled, the RefreshRecordItems event
 * rebuilds the bag list. During the guide, the friend scroll is hidden and ObjGuideFriendGift is
 * shown in its place.
 */
using System;
using System.Collections.Generic;
using GameClient;
using OSA;
using UnityEngine;

namespace UI
{
    public class SweetFriendPanel : SweetBaseHelpPanel
    {
        public SimpleScroller BaseItemScroll;
        public SimpleScroller FriendScroll;
        public GameObject ObjGuideFriendGift;
        

        public override void InitUI()
        {
            // Init only records that InitUI has run; the refreshes below happen on every call.
            if (!Init)
            {
                Init = true;
            }
            OnRefreshBagUI();
            // Stays hidden until OnRefreshFriendUI runs. If the friend request fails, it stays
            // hidden and FriendScroll keeps its previous state.
            ObjGuideFriendGift.SetActive(false);
            if (Client.Ins.Guide.Guide26.IsStayGuide())
            {
                OnRefreshFriendUI();
            }
            else
            {
                Client.Ins.SweetInvention.GetFriendRequest(ret =>
                 {
                     if (ret)
                     {
                         OnRefreshFriendUI();
                     }
                 });
            }
        }



        private void OnEnable()
        {
            // Registration is undone in OnDisable, so only an enabled panel reacts to refreshes.
            InventionModule.RefreshRecordItems?.Register(RefreshRecordItems);
        }

        private void OnDisable()
        {
            InventionModule.RefreshRecordItems?.Remove(RefreshRecordItems);
        }

        public void RefreshRecordItems(ClientEvent clientEvent, object[] args)
        {
            OnRefreshBagUI();
        }

        public void OnRefreshBagUI()
        {
            var itemBags = Client.Ins.SweetInvention.GetItemBagListByBase();
            BaseItemScroll.SetDatas(itemBags);
        }

        private void OnRefreshFriendUI()
        {
            if (Client.Ins.Guide.Guide26.IsStayGuide())
            {
                FriendScroll.gameObject.SetActive(false);
                ObjGuideFriendGift.SetActive(true);
            }
            else
            {
                FriendScroll.gameObject.SetActive(true);
                ObjGuideFriendGift.SetActive(false);
            }

            var list = Client.Ins.SweetInvention.WantInfo;
            // When no friend has wanted items, SetDatas is skipped and FriendScroll keeps whatever
            // data it had before.
            if (list.Count <= 0)
            {
                return;
            }
            var listData = ShowFriendHelpList(list);
            if (listData.Count <= 0)
            {
                return;
            }
            FriendScroll.SetDatas(listData);
        }

        /// <summary>
        /// Keeps only friends with at least one wanted item, in their original order.
        /// </summary>
        private List<SweetFriendWantInfo> ShowFriendHelpList(List<SweetFriendWantInfo> sweetFriendWantInfos)
        {
            List<SweetFriendWantInfo> sweetFriendWantInfo = new List<SweetFriendWantInfo>();
            foreach (var info in sweetFriendWantInfos )
            {
                if (info.Items.Count > 0)
                {
                    sweetFriendWantInfo.Add(info);
                }
            }
            return sweetFriendWantInfo;
        }
    }
}
