/*
 * Holds the UI for VIP islands. VipAreaLockDialog opens with an area number and, for Area990 only,
 * offers a free unlock at VIP level 6 or above and a diamond purchase below it. A successful
 * unlock adds the area to the unlocked fog list, and closing the dialog raises InitVIPMapLandEvent
 * so MapVipLandManager applies the change to the map. Its AreaData method counts the area's
 * sundries by item id and opens VipAreaHadItemsDialog, which shows one VipSmallItems row per id
 * with its count and a tip button when the id is also a box in the box reward data.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using Spine;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace Game
{
    /// <summary>
    /// 被隐藏在云里的区域
    /// </summary>
    public class VipAreaHadItemsDialog : SingleUiBehaviour<VipAreaHadItemsDialog>
    {
        public Transform Main;
        public Image Mask;
        public GameObject itemSmall;
        public GameObject content;

        /// <summary>
        /// Takes a map from item id to how many of that item the area holds, passed through Overlay
        /// as the first show argument.
        /// </summary>
        public static void Show(Dictionary<int, int> vipHadItemsList)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/VipArea/VipAreaHadItemsDialog" }, new object[] { vipHadItemsList });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask, null);
            var itemsList = (Dictionary<int, int>)args[0];
            InitItems(itemsList);
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            // Camera following is switched off again whenever this dialog returns to the top.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }

        private void InitItems(Dictionary<int, int> vipHadItemsList)
        {
            foreach (var itemDic in vipHadItemsList)
            {
                // One row is instantiated under content for each dictionary entry.
                var item = Instantiate(itemSmall, content.transform);
                var itemS = item.GetComponent<VipSmallItems>();
                itemS.BindData(itemDic.Key, itemDic.Value);
            }
        }

        public void CloseClick()
        {
            // The dialog is popped only after the close animation finishes; camera movement is not
            // re-enabled here.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                UIMod<ModMenu>.Ins.Back(true);
            });
        }
    }

    /// <summary>
    /// vip岛屿解锁弹框
    /// </summary>
    public class VipAreaLockDialog : SingleUiBehaviour<VipAreaLockDialog>
    {
        public Transform Main;
        public Image Mask;

        private GridArea _area;
        /// <summary>
        /// Diamond price of unlocking Area990 when the player's VIP level is below 6.
        /// </summary>
        private int _areaVip990Price = 768;

        public GameObject _btnDiamond;
        public GameObject _btnMoney;
        public GameObject _btnVip;
        public Text TxtVipBuy;
        public GameObject ObjTxtVip;
        public RectTransform Btn_RightUpper;

        public static void Show(int area)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/VipArea/VipAreaLockDialog" }, new object[] { area });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask, null);
            // The button slides down 100 over 0.4 s, then up 50 over 0.1 s, ending 50 below where
            // it started. CloseClick later moves it down 30 and then up 280.
            Btn_RightUpper.DOAnchorPosY(Btn_RightUpper.anchoredPosition.y - 100, 0.4f).OnComplete(() =>
            {
                Btn_RightUpper.DOAnchorPosY(Btn_RightUpper.anchoredPosition.y + 50, 0.1f);
            });
            // Show passes an int, which is cast here to GridArea.
            _area = (GridArea)args[0];
            ObjTxtVip.SetActive(false);
            ShowBtnState(_area);
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }

        /// <summary>
        /// All purchase buttons start hidden and only Area990 gets one, so other areas show no
        /// purchase option. VIP level 6 and up gets the free VIP button; lower levels get the
        /// diamond button plus the VIP hint.
        /// </summary>
        private void ShowBtnState(GridArea area)
        {
            _btnDiamond.SetActive(false);
            _btnMoney.SetActive(false);
            _btnVip.SetActive(false);
            if (area == GridArea.Area990)
            {
                if (Client.Ins.Player.Me.VipLevel.Level >= 6)
                {
                    _btnVip.SetActive(true);
                    TxtVipBuy.text = "VIP 6 " + LocalizedUtil.T("DrawCardDialog_Content_BtnFree_TxtFree");
                }
                else
                {
                    ObjTxtVip.SetActive(true);
                    _btnDiamond.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Tallies the area's sundries entries by item id, so ids 5, 5, 8 give {5: 2, 8: 1}, then
        /// opens the items dialog with the result.
        /// </summary>
        public void AreaData(int area)
        {
            var sundriesDatas = Client.Ins.MergeForest.SundriesDataMap;
            Dictionary<int, int> itemDatas = new Dictionary<int, int>();
            for (int i = 0; i < sundriesDatas.Count; i++)
            {
                if ((int)sundriesDatas[i].area == area)
                {
                    var id = sundriesDatas[i].id;
                    if (!itemDatas.ContainsKey(id))
                    {
                        itemDatas.Add(id, 1);
                    }
                    else
                    {
                        itemDatas[id] += 1;
                    }
                }
            }

            VipAreaHadItemsDialog.Show(itemDatas);
        }

        /// <summary>
        /// Only Area990 can be bought. Whether the VIP button is active, as set by ShowBtnState,
        /// chooses between the free path and the diamond path.
        /// </summary>
        public void BuyClick(int area)
        {
            var vipArea = (GridArea)area;
            if (vipArea != GridArea.Area990) return;
            if (_btnVip.activeSelf)
            {
                // The area is added only if absent, so this code adds no duplicate. The dialog
                // then closes and the success stat is sent.
                if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area990))
                {
                    Client.Ins.MergeForest.allUnlockFogArea.Add(GridArea.Area990);
                    CloseClick();

                    //添加埋点  vip解锁成功（岛屿id） 
                    StatEvent.Island_Vip_Buy_Success?.Trigger("island_success_id", GridArea.Area990);
                }
            }
            else
            {
                // The result of SpendDiamond gates the unlock, so nothing is added when it returns
                // false.
                if (Client.Ins.Player.SpendDiamond(_areaVip990Price))
                {
                    if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area990))
                    {
                        Client.Ins.MergeForest.allUnlockFogArea.Add(GridArea.Area990);
                        CloseClick();

                        //添加埋点  vip解锁成功（岛屿id） 
                        StatEvent.Island_Vip_Buy_Success?.Trigger("island_success_id", GridArea.Area990);
                    }
                }
            }
        }

        /// <summary>
        /// After the close animation the dialog is popped and camera movement restored.
        /// InitVIPMapLandEvent is then raised, which is how MapVipLandManager applies a new unlock
        /// to the map.
        /// </summary>
        public void CloseClick()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                UIMod<ModMenu>.Ins.Back(true);
                Singleton<SmoothFollow>.Ins.IsCanMove = true;
                MapLockCondModule.InitVIPMapLandEvent?.Trigger();
            });
            Btn_RightUpper.DOAnchorPosY(Btn_RightUpper.anchoredPosition.y - 30, 0.1f).OnComplete(() =>
            {
                Btn_RightUpper.DOAnchorPosY(Btn_RightUpper.anchoredPosition.y + 280, 0.3f);
            });
        }
    }

    /// <summary>
    /// b被隐藏的item单个样式
    /// </summary>
    public class VipSmallItems : MonoBehaviour
    {
        public Image itemSp;
        public Text itemCount;
        public GameObject itemTip;
        private int itemId;

        public void BindData(int itemID, int itemCounts)
        {
            // The id is kept for ClickItemTip. The tip object is shown only when the id appears as
            // a BoxID in the box reward data.
            itemId = itemID;
            itemSp.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteByID(itemID);
            itemCount.text = itemCounts.ToString();
            List<BoxData> boxDatas = Client.Ins.Box.BoxRewardDatas;
            itemTip.SetActive(IsHadReward(boxDatas, itemID));
        }

        private bool IsHadReward(List<BoxData> boxDatas, int itemID)
        {
            for (int i = 0; i < boxDatas.Count; i++)
            {
                if (boxDatas[i].BoxID == itemID)
                {
                    return true;
                }
            }

            return false;
        }

        public void ClickItemTip()
        {
            ShopItemsDesDialog.Show(itemId, false);
        }
    }
}
