/*
 * `TrimCellInfo` describes one trim grid cell in one of three states: owned (bag and config data),
 * not owned (config only) or locked (an unlock number only). Its operators order cells by state,
 * with VIP first among owned cells. `TrimItemCell` fills a grid cell view for each state, using
 * colors and materials from `HomeDecorateBoard.Ins` and a space check from `HomeManager`. The fit
 * results it caches there are what `OnBtnUseTrimClick` checks before handing the trim ID to
 * `HomeDecorateBoard.UseTrim`.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using FX;
using Game;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    /// <summary>
    /// 装饰材质格子的 数据类
    /// </summary>
    public class TrimCellInfo
    {
        public TrimCellType CellType = TrimCellType.HaveGet;           //这个格子里面装饰的状态
        public TrimBagInfo ItemBagInfo;                //格子中物品数据之一：装饰物的背包数据
        public TrimData ItemData;                      //格子中物品数据之一：装饰物的配置表数据

        /// <summary>
        /// Set only by the lock constructor, and read only for the lock tip.
        /// </summary>
        public int nextLevelUnlockNum;      //格子中物品是 TrimLock 时，提供解锁需求文案中显示的均房等级

        public TrimCellInfo(TrimBagInfo bagInfo)
        {
            CellType = TrimCellType.HaveGet;
            ItemBagInfo = bagInfo;
            //此构建方式 由于没有传入trimData 需要额外查询
            ItemData = Client.Ins.Home.GetTrimData(ItemBagInfo.TrimID);
        }


        public TrimCellInfo(TrimBagInfo bagInfo, TrimData itemData)
        {
            CellType = TrimCellType.HaveGet;
            ItemBagInfo = bagInfo;
            ItemData = itemData;
        }

        /// <summary>
        /// `ItemBagInfo` stays null here, so code for `NotGet` cells must not read bag data.
        /// </summary>
        public TrimCellInfo(TrimData itemData)
        {
            CellType = TrimCellType.NotGet;
            ItemData = itemData;
        }

        /// <summary>
        /// Both `ItemBagInfo` and `ItemData` stay null for locked cells.
        /// </summary>
        public TrimCellInfo(int UnlockNum)
        {
            CellType = TrimCellType.Lock;
            nextLevelUnlockNum = UnlockNum;
        }

        /// <summary>
        /// When both cells are `HaveGet`, only VIP before non-VIP is smaller. Otherwise cells
        /// compare by the integer value of `CellType`. Equal states outside `HaveGet` compare false
        /// both ways.
        /// </summary>
        public static bool operator <(TrimCellInfo cell1, TrimCellInfo cell2)
        {
            if (cell1.CellType == cell2.CellType && cell1.CellType == TrimCellType.HaveGet)
            {
                if (cell1.ItemData.IsVIP > 0 && cell2.ItemData.IsVIP == 0)
                {
                    return true;
                }
                return false;
            }
            return (int)cell1.CellType < (int)cell2.CellType;
        }

        public static bool operator >(TrimCellInfo cell1, TrimCellInfo cell2)
        {
            if (cell1.CellType == cell2.CellType && cell1.CellType == TrimCellType.HaveGet)
            {
                if (cell1.ItemData.IsVIP == 0 && cell2.ItemData.IsVIP > 0)
                {
                    return true;
                }
                return false;
            }
            return (int)cell1.CellType > (int)cell2.CellType;
        }
    }

    public class TrimItemCell : SimpleCellView
    {
        public Vector2 ItemImageMaxSize = new Vector2(240, 200);
        public Image BGNormal;
        public Image BGRare;
        public Image BGVIP;
        public Image BGGray;
        public Image img_Trim;
        public GameObject NewTag;


        public GameObject ObjLock;


        public GameObject ObjSize;
        public Image img_SizeXY;
        public Text txt_SizeXY;
        public Image img_SizeZ;
        public Text txt_SizeZ;
        /// <summary>
        /// Filled by `CanSpacePutTrim` only for `HaveGet` cells, and read only in the `HaveGet`
        /// branch of the click handler.
        /// </summary>
        private bool isEnough_XY;
        private bool isEnough_Z;

        public Text txtBagNum;    //中央文本·显示装饰的拥有数量or已拥有/显示木地板"未拥有"


        TrimCellInfo _trimCellInfo;


        /// <summary>
        /// Lets `SetGrayState` skip redundant material swaps. Because it starts false, a first call
        /// with false leaves the prefab's materials as they are.
        /// </summary>
        bool isItemGray;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);

            //1.数据format
            _trimCellInfo = (TrimCellInfo)data;

            //2.具体格子内容填充
            if (_trimCellInfo.CellType == TrimCellType.HaveGet)
            {
                BGGray.gameObject.SetActive(false);

                // VIP takes priority over `BelongsBox` 1, which takes priority over normal.
                if (_trimCellInfo.ItemData.IsVIP > 0)
                {
                    BGNormal.gameObject.SetActive(false);
                    BGRare.gameObject.SetActive(false);
                    BGVIP.gameObject.SetActive(true);
                    txtBagNum.color = HomeDecorateBoard.Ins.txtColorVIP;
                }
                else if (_trimCellInfo.ItemData.BelongsBox == 1)
                {
                    BGNormal.gameObject.SetActive(false);
                    BGRare.gameObject.SetActive(true);
                    BGVIP.gameObject.SetActive(false);
                    txtBagNum.color = HomeDecorateBoard.Ins.txtColorRare;
                }
                else
                {
                    BGNormal.gameObject.SetActive(true);
                    BGRare.gameObject.SetActive(false);
                    BGVIP.gameObject.SetActive(false);
                    txtBagNum.color = HomeDecorateBoard.Ins.txtColorNormal;
                }

                SetGrayState(false);
                img_Trim.gameObject.SetActive(true);
                img_Trim.sprite = _trimCellInfo.ItemData.GetResourceSprite(0, false, "UI");
                img_Trim.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img_Trim.sprite, ItemImageMaxSize, true);

                ObjSize.SetActive(true);
                txt_SizeXY.text = _trimCellInfo.ItemData.SizeX.ToString() + "X" + _trimCellInfo.ItemData.SizeY.ToString();
                txt_SizeZ.text = _trimCellInfo.ItemData.Height.ToString();
                // The `ref` arguments receive whether the trim fits the trim type being edited,
                // horizontally and in height. A size that does not fit is shown in the overflow
                // color.
                Singleton<HomeManager>.Ins.CanSpacePutTrim(HomeDecorateBoard.Ins.GetCurEditTrimType(), _trimCellInfo.ItemData, ref isEnough_XY, ref isEnough_Z);
                txt_SizeXY.color = isEnough_XY ? HomeDecorateBoard.Ins.txtSizeColorNormal : HomeDecorateBoard.Ins.txtSizeColorOverflow;
                txt_SizeZ.color = isEnough_Z ? HomeDecorateBoard.Ins.txtSizeColorNormal : HomeDecorateBoard.Ins.txtSizeColorOverflow;

                NewTag.SetActive(_trimCellInfo.ItemBagInfo.NewTag);

                ObjLock.SetActive(false);

                txtBagNum.gameObject.SetActive(true);
                // Shows placed copies over total. For example, `TotalNum` 3 with `LeftNum` 1 shows
                // "2/3".
                txtBagNum.text = (_trimCellInfo.ItemBagInfo.TotalNum - _trimCellInfo.ItemBagInfo.LeftNum).ToString() + "/" + _trimCellInfo.ItemBagInfo.TotalNum.ToString();

            }
            else if (_trimCellInfo.CellType == TrimCellType.NotGet)
            {
                //图片和文字都灰
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);
                BGGray.gameObject.SetActive(true);
                // Gives the trim image and both size icons the gray material.
                SetGrayState(true);
                img_Trim.gameObject.SetActive(true);
                img_Trim.sprite = _trimCellInfo.ItemData.GetResourceSprite(0, false, "UI");
                img_Trim.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img_Trim.sprite, ItemImageMaxSize, true);

                ObjSize.SetActive(true);
                txt_SizeXY.text = _trimCellInfo.ItemData.SizeX.ToString() + "X" + _trimCellInfo.ItemData.SizeY.ToString();
                txt_SizeZ.text = _trimCellInfo.ItemData.Height.ToString();
                txt_SizeXY.color = HomeDecorateBoard.Ins.txtSizeColorGray;
                txt_SizeZ.color = HomeDecorateBoard.Ins.txtSizeColorGray;

                NewTag.SetActive(false);

                ObjLock.SetActive(false);

                txtBagNum.color = HomeDecorateBoard.Ins.txtColorGray;
                txtBagNum.gameObject.SetActive(true);
                txtBagNum.text = LocalizedUtil.T("HomeDecorate_Text_NotGet");
            }
            else if (_trimCellInfo.CellType == TrimCellType.Lock)
            {
                //图片隐藏，显示锁，灰色底图
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);
                BGGray.gameObject.SetActive(true);

                // The sprite is hidden, so the gray state is not touched for locked cells.
                img_Trim.gameObject.SetActive(false);

                ObjSize.SetActive(false);

                NewTag.SetActive(false);

                ObjLock.SetActive(true);

                txtBagNum.gameObject.SetActive(false);
            }
        }
        public void SetGrayState(bool isGray)
        {
            if (isItemGray == isGray)
            {
                return;
            }
            isItemGray = isGray;
            Material curMaterial = isGray ? HomeDecorateBoard.Ins.MaterialGray : HomeDecorateBoard.Ins.MaterialDefault;
            img_Trim.material = curMaterial;
            img_SizeXY.material = curMaterial;
            img_SizeZ.material = curMaterial;
        }
        public void OnBtnUseTrimClick()
        {
            if (_trimCellInfo.CellType == TrimCellType.Lock)
            {
                // The tip is filled with the next home level and `nextLevelUnlockNum`.
                CommonTip.Show(string.Format(LocalizedUtil.T("HomeDecorate_Lock"), Client.Ins.Home.Vo.Level + 1, _trimCellInfo.nextLevelUnlockNum), false);
            }
            else
            {
                // Any non-locked cell first needs the placement position unlocked. Otherwise the
                // jump dialog opens, told whether `changeRooms` is non-empty and which position
                // must be unlocked.
                if (!HomeDecorateBoard.Ins.IsTrimPutPosUnlock)
                {
                    HomeDecorateExitAndJumpDialog.Show(Singleton<HomeManager>.Ins.changeRooms.Count > 0, Singleton<HomeManager>.Ins.GetTrimPutNeedUnlockDecoratePos(HomeDecorateBoard.Ins.GetCurEditTrimType()));
                    return;
                }

                if (_trimCellInfo.CellType == TrimCellType.HaveGet)
                {
                    // Checks run in order: no copies left, then too large for the space. Either
                    // one shows a tip and stops.
                    if (_trimCellInfo.ItemBagInfo.LeftNum <= 0)
                    {
                        CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"), false);
                        return;
                    }
                    if (isEnough_XY == false || isEnough_Z == false)
                    {
                        CommonTip.Show(LocalizedUtil.T("HomeDecorate_TooLarge"), false);
                        return;
                    }

                    // The new tag is cleared the first time the trim is used, and the board's tag
                    // count drops by one.
                    if (_trimCellInfo.ItemBagInfo.NewTag == true)
                    {
                        _trimCellInfo.ItemBagInfo.NewTag = false;
                        NewTag.SetActive(false);
                        HomeDecorateBoard.Ins.RemoveOneTrimTag();
                    }

                    HomeDecorateBoard.Ins.UseTrim(_trimCellInfo.ItemBagInfo.TrimID);
                    //引导
                    if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8 && BlackTipMask.Ins)
                    {
                        BlackTipMask.Ins.CloseDialog();
                    }
                }
                else if (_trimCellInfo.CellType == TrimCellType.NotGet)
                {
                    // The same text is shown, passing 1 for trims with `BelongsBox` 1 and 0 for
                    // all others.
                    if (_trimCellInfo.ItemData.BelongsBox == 1)
                    {
                        CommonTip_Box.Show(LocalizedUtil.T("HomeDecorate_NotGet"), 1);
                    }
                    else
                    {
                        CommonTip_Box.Show(LocalizedUtil.T("HomeDecorate_NotGet"), 0);
                    }
                }
            }
        }
    }

}
