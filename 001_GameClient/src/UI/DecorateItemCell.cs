/*
 * Models and draws one entry of the home-decoration item grid, and handles taps on it. A
 * DecorateCellInfo is built in one of three states. An owned cell holds bag counts and the
 * looked-up item data, a not-yet-obtained cell holds item data only, and a locked cell holds only
 * the count needed to unlock. Its < and > operators order cells by state and put VIP items first
 * among owned ones. DecorateItemCell.UpdateCell receives each info from the grid and toggles
 * backgrounds, the gray material and labels to match. A tap either shows a tip or, for an owned
 * item with copies left, places it on the matching spot in the current room and refreshes the
 * HomeDecorateBoard.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using Game;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class DecorateCellInfo
    {
        public DecorateCellType CellType;
        public DecorateItemBagInfo ItemBagInfo;
        public DecorateItemData ItemData;
        /// <summary>
        /// Set only by the lock constructor; the other two constructors leave it at 0.
        /// </summary>
        public int nextLevelUnlockNum;

        /// <summary>
        /// Owned cell: the item data is resolved from the bag entry's item ID through the home
        /// data.
        /// </summary>
        public DecorateCellInfo(DecorateItemBagInfo bagInfo)
        {
            CellType = DecorateCellType.HaveGet;
            ItemBagInfo = bagInfo;
            ItemData = Client.Ins.Home.GetDecorateItemData(ItemBagInfo.DecorateItemID);
        }
        /// <summary>
        /// Not-obtained cell: ItemBagInfo stays null, so code that reads bag counts must check
        /// CellType first.
        /// </summary>
        public DecorateCellInfo(DecorateItemData itemData)
        {
            CellType = DecorateCellType.NotGet;
            ItemData = itemData;
        }
        /// <summary>
        /// Locked cell: ItemData and ItemBagInfo both stay null, and neither UpdateCell nor the
        /// click handler reads them in this state.
        /// </summary>
        public DecorateCellInfo(int UnlockNum)
        {
            CellType = DecorateCellType.Lock;
            nextLevelUnlockNum = UnlockNum;

        }

        /// <summary>
        /// VIP status matters only when both cells are owned. A VIP cell is then less than a
        /// non-VIP one, so an ascending sort lists VIP items first, and two owned cells with equal
        /// VIP status are neither less nor greater. Otherwise the enum order of CellType decides,
        /// and ItemData is never read, so null data on locked cells is not touched.
        /// </summary>
        public static bool operator <(DecorateCellInfo cell1, DecorateCellInfo cell2)
        {
            if (cell1.CellType == cell2.CellType && cell1.CellType == DecorateCellType.HaveGet)
            {
                if (cell1.ItemData.IsVIP > 0 && cell2.ItemData.IsVIP == 0)
                {
                    return true;
                }

                return false;
            }
            return cell1.CellType < cell2.CellType;
        }

        /// <summary>
        /// Mirror of the &lt; operator: a non-VIP owned cell is greater than a VIP one, so the two
        /// operators agree.
        /// </summary>
        public static bool operator >(DecorateCellInfo cell1, DecorateCellInfo cell2)
        {
            if (cell1.CellType == cell2.CellType && cell1.CellType == DecorateCellType.HaveGet)
            {
                if (cell1.ItemData.IsVIP == 0 && cell2.ItemData.IsVIP > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return cell1.CellType > cell2.CellType;
        }
    }
    public class DecorateItemCell : SimpleCellView
    {
        public Image BGNormal;
        public Image BGRare;
        public Image BGVIP;
        public Image BGGray;

        public Image img_Decorate;
        /// <summary>
        /// Passed to ImageScaleHelper as the size limit for the thumbnail's RectTransform.
        /// </summary>
        public Vector2 ItemImageMaxSize = new Vector2(240, 200); 

        public GameObject NewTag;
        public GameObject ObjChoose;
        public GameObject ObjLock;
        public Text txtBagNum;
        /// <summary>
        /// Remembers the material state that SetGrayState last applied; it starts false, matching a
        /// cell that has never been grayed.
        /// </summary>
        bool isItemGray = false;
        private DecorateCellInfo _decorateCellInfo;
      
        /// <summary>
        /// The grid reuses cells for different data, so every branch sets the visibility of each
        /// element itself rather than relying on what the previous item left.
        /// </summary>
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            _decorateCellInfo = (DecorateCellInfo)data;

            if (_decorateCellInfo.CellType == DecorateCellType.HaveGet)
            {
                BGGray.gameObject.SetActive(false);
                // The VIP check comes first, so a VIP item with BelongsBox 1 still gets the VIP
                // background and text color.
                if (_decorateCellInfo.ItemData.IsVIP > 0)
                {
                    BGNormal.gameObject.SetActive(false);
                    BGRare.gameObject.SetActive(false);
                    BGVIP.gameObject.SetActive(true);
                    txtBagNum.color = SingleUiBehaviour<HomeDecorateBoard>.Ins.txtColorVIP;
                }
                else if (_decorateCellInfo.ItemData.BelongsBox == 1)
                {
                    BGNormal.gameObject.SetActive(false);
                    BGRare.gameObject.SetActive(true);
                    BGVIP.gameObject.SetActive(false);
                    txtBagNum.color = SingleUiBehaviour<HomeDecorateBoard>.Ins.txtColorRare;
                }
                else
                {
                    BGNormal.gameObject.SetActive(true);
                    BGRare.gameObject.SetActive(false);
                    BGVIP.gameObject.SetActive(false);
                    txtBagNum.color = SingleUiBehaviour<HomeDecorateBoard>.Ins.txtColorNormal;
                }

                SetGrayState(false);
                img_Decorate.gameObject.SetActive(true);
                img_Decorate.sprite = _decorateCellInfo.ItemData.GetThumbnail();
                img_Decorate.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img_Decorate.sprite, ItemImageMaxSize);
                NewTag.SetActive(_decorateCellInfo.ItemBagInfo.NewTag);
                // Shows the selection mark only on the item already placed at the board's current
                // position.
                ObjChoose.SetActive(SingleUiBehaviour<HomeDecorateBoard>.Ins.GetCurPageDecoratePosInfo().DecorateItemID == _decorateCellInfo.ItemData.ID);

                ObjLock.SetActive(false);
                txtBagNum.gameObject.SetActive(true);
                // Shows used copies over total: with TotalNum 3 and LeftNum 1 the label reads 2/3.
                txtBagNum.text = (_decorateCellInfo.ItemBagInfo.TotalNum - _decorateCellInfo.ItemBagInfo.LeftNum).ToString() + "/" + _decorateCellInfo.ItemBagInfo.TotalNum.ToString();
            } 
            else if (_decorateCellInfo.CellType == DecorateCellType.NotGet)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);
                BGGray.gameObject.SetActive(true);
                SetGrayState(true);
                img_Decorate.gameObject.SetActive(true);
                img_Decorate.sprite = _decorateCellInfo.ItemData.GetThumbnail();
                img_Decorate.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img_Decorate.sprite, ItemImageMaxSize);
                NewTag.SetActive(false);
                ObjChoose.SetActive(false);
                ObjLock.SetActive(false);
                txtBagNum.color = SingleUiBehaviour<HomeDecorateBoard>.Ins.txtColorGray;
                txtBagNum.gameObject.SetActive(true);
                txtBagNum.text = LocalizedUtil.T("HomeDecorate_Text_NotGet");
            }
            else if (_decorateCellInfo.CellType==DecorateCellType.Lock)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);
                BGGray.gameObject.SetActive(true);
                // Locked slots show no thumbnail, so SetGrayState is not called here.
                img_Decorate.gameObject.SetActive(false);
                NewTag.SetActive(false);
                ObjChoose.SetActive(false);
                ObjLock.SetActive(true);
                txtBagNum.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Swaps the thumbnail between the board's gray and default materials. The early return
        /// skips the assignment when the state is unchanged, so a first call with false keeps the
        /// prefab's own material.
        /// </summary>
        public void SetGrayState(bool isGray)
        {
            if (isItemGray == isGray)
            {
                return;
            }
            isItemGray = isGray;
            Material mat = isGray ? SingleUiBehaviour<HomeDecorateBoard>.Ins.MaterialGray : SingleUiBehaviour<HomeDecorateBoard>.Ins.MaterialDefault;
            img_Decorate.material = mat;
        }

        public void OnBtnChangeDecorateClick()
        {
            if(_decorateCellInfo.CellType==DecorateCellType.Lock)
            {
                // The tip is formatted with the next home level and the unlock count stored in
                // this cell.
                CommonTip.Show(string.Format(LocalizedUtil.T("HomeDecorate_Lock"), Client.Ins.Home.Vo.Level+1, _decorateCellInfo.nextLevelUnlockNum));
                return;
            }
            // 弹出退出装饰的提示
            if (!SingleUiBehaviour<HomeDecorateBoard>.Ins.GetCurPageDecoratePosInfo().IsUnlock)
            {
                // No item can be placed while the board's current position is locked. The dialog
                // gets whether changeRooms has entries and the scene object of that position.
                HomeDecorateExitAndJumpDialog.Show(HomeManager.Ins.changeRooms.Count > 0,
                    HomeManager.Ins.GetDecoratePos(SingleUiBehaviour<HomeDecorateBoard>.Ins.GetCurPageDecoratePosInfo().DecoratePosID));
                return;
            }

            // 如果是可以摆放的装饰，直接更换摆放
            if (_decorateCellInfo.CellType == DecorateCellType.HaveGet)
            {
                // Picking the item already on this position does nothing.
                if (SingleUiBehaviour<HomeDecorateBoard>.Ins.GetCurPageDecoratePosInfo().DecorateItemID == _decorateCellInfo.ItemData.ID)
                {
                    Debug.Log("重复选择");
                    return;
                }
                // Every copy is already placed somewhere, so nothing changes.
                if (_decorateCellInfo.ItemBagInfo.LeftNum <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"));
                    return;
                }

                // 设置摆放位置物品
                foreach (var posID in _decorateCellInfo.ItemData.SupplyPos)
                {
                    if (Client.Ins.Home.Config.DecoratePosID2RoomID[posID] == HomeManager.Ins.currentRoomID)
                    {
                        DecoratePos decoratePos = HomeManager.Ins.GetDecoratePos(posID);
                        decoratePos.RefreshImage();
                        
                        Client.Ins.Home.ChangeDecoratePosItem(posID,_decorateCellInfo.ItemBagInfo.DecorateItemID);
                        decoratePos.ChangeDecorate();
                        
                        // The camera moves only when the spot is not already centered.
                        if (!CameraManager.Ins.IsPosInCameraCenter(decoratePos.transform.position))
                        {
                            CameraManager.Ins.MoveToTargetPos(decoratePos.transform.position);
                        }
                        // Clearing the new mark also lowers the board's count of new items, so
                        // this runs only once per item.
                        if (_decorateCellInfo.ItemBagInfo.NewTag)
                        {
                            _decorateCellInfo.ItemBagInfo.NewTag = false;
                            NewTag.SetActive(false);
                            SingleUiBehaviour<HomeDecorateBoard>.Ins.RemoveOneDecorateTag();
                        }
                        // Redraws the grid so the counts and the selection mark reflect the
                        // placement, then notifies room-change listeners.
                        SingleUiBehaviour<HomeDecorateBoard>.Ins.RefreshScrollDecorate();
                        HomeModel.EventOnRoomChange?.Trigger();
                        return;
                    }
                }
            }
            else if (_decorateCellInfo.CellType == DecorateCellType.NotGet)
            {
                //type:   0 暂时获得不了  ， 1 在武库中未获得
                if (_decorateCellInfo.ItemData.BelongsBox == 1)
                {
                    CommonTip_Box.Show(LocalizedUtil.T("HomeDecorate_NotGet"), 1);
                    return;
                }
                CommonTip_Box.Show(LocalizedUtil.T("HomeDecorate_NotGet"), 0);
            }
        }
    }
}
