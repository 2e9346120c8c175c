/*
 * Draws one trim cell in the star decorate board and handles using it. UpdateCell shows the rarity
 * background, thumbnail, style icons, size and used/total count. It also asks the design manager
 * whether the trim fits the board's current edit trim type and keeps the two fit flags in fields.
 * OnBtnUseTrimClick reuses those flags, so it reflects the last UpdateCell, and calls UseTrim only
 * after the stock, size and board limit checks pass.
 */
using System;
using UnityEngine;
using OSA;
using UnityEngine.UI;
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Layout = Com.TheFallenGames.OSA.Core.Layout;
using BaseItemViewsHolder = Com.TheFallenGames.OSA.Core.BaseItemViewsHolder;

namespace UI
{
    public class StarTrimItemCell : SimpleCellView
    {
        public Image BGNormal;
        public Image BGRare;
        public Image BGVIP;

        public Image img_Trim;
        public Image[] StyleImg;

        public GameObject ObjSize; //尺寸相关的信息
        public Image img_SizeXY;
        public Text txt_SizeXY;
        public Image img_SizeZ;
        public Text txt_SizeZ;
        public Text txtBagNum; //道具仓库数量

        protected StarTrimCellInfo _StarTrimCellInfo;
        /// <summary>
        /// Filled by ref from CanSpacePutTrim in UpdateCell and read by OnBtnUseTrimClick.
        /// </summary>
        protected bool isEnough_XY;
        protected bool isEnough_Z;

        public Vector2 ItemImageMaxSize = new Vector2(170f, 140f);

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            _StarTrimCellInfo = (StarTrimCellInfo)data;

            // VIP beats BelongsBox == 1, which beats normal; one background shows, and the count
            // text takes its color.
            if (_StarTrimCellInfo.ItemData.IsVIP > 0)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(true);
                txtBagNum.color = HomeStarDecorateBoard.Ins.txtColorVIP;
            }
            else if (_StarTrimCellInfo.ItemData.BelongsBox == 1)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(true);
                BGVIP.gameObject.SetActive(false);
                txtBagNum.color = HomeStarDecorateBoard.Ins.txtColorRare;
            }
            else
            {
                BGNormal.gameObject.SetActive(true);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);
                txtBagNum.color = HomeStarDecorateBoard.Ins.txtColorNormal;
            }

            img_Trim.gameObject.SetActive(true);
            img_Trim.sprite = _StarTrimCellInfo.ItemData.GetResourceSprite(0, false, "UI");
            img_Trim.GetComponent<RectTransform>().sizeDelta =
                ImageScaleHelper.GetImageSizeWithLimit(img_Trim.sprite, ItemImageMaxSize, true);

            for (int i = 0; i < StyleImg.Length; i++)
            {
                // Style values index the board's SpriteStyle; slots past the style count are
                // hidden.
                if (i < _StarTrimCellInfo.ItemData.Style.Count)
                {
                    StyleImg[i].gameObject.SetActive(true);
                    StyleImg[i].sprite = HomeStarDecorateBoard.Ins.SpriteStyle[_StarTrimCellInfo.ItemData.Style[i]];
                }
                else
                {
                    StyleImg[i].gameObject.SetActive(false);
                }
            }

            //尺寸相关的信息
            ObjSize.SetActive(true);
            // Footprint shown as SizeX, "X", SizeY, e.g. 2X3, with Height in its own text.
            txt_SizeXY.text = _StarTrimCellInfo.ItemData.SizeX.ToString() + "X" + _StarTrimCellInfo.ItemData.SizeY.ToString();
            txt_SizeZ.text = _StarTrimCellInfo.ItemData.Height.ToString();

            // Writes both fit flags for the current edit trim type; each size text turns to the
            // overflow color when its flag is false.
            Game.HomeStarDesignManager.Ins.CanSpacePutTrim(HomeStarDecorateBoard.Ins.GetCurEditTrimType(),
                                                        _StarTrimCellInfo.ItemData, ref isEnough_XY, ref isEnough_Z);

            txt_SizeXY.color = isEnough_XY ? HomeStarDecorateBoard.Ins.txtSizeColorNormal : HomeStarDecorateBoard.Ins.txtSizeColorOverflow;
            txt_SizeZ.color = isEnough_Z ? HomeStarDecorateBoard.Ins.txtSizeColorNormal : HomeStarDecorateBoard.Ins.txtSizeColorOverflow;

            txtBagNum.gameObject.SetActive(true);
            // Used over total, e.g. TotalNum 4 and LeftNum 1 reads 3/4.
            txtBagNum.text = (_StarTrimCellInfo.ItemBagInfo.TotalNum - _StarTrimCellInfo.ItemBagInfo.LeftNum).ToString()
                + "/" + _StarTrimCellInfo.ItemBagInfo.TotalNum.ToString();
        }

        public virtual void OnBtnUseTrimClick()
        {
            // Checks run in order, each showing its own tip and stopping: no copies left, too
            // large in footprint or height, then the board's placement limit.
            if (_StarTrimCellInfo.ItemBagInfo.LeftNum <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"));
                return;
            }
            if (!isEnough_XY || !isEnough_Z)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_TooLarge"));
                return;
            }

            if (!HomeStarDecorateBoard.Ins.CanPutTrimWithLimit())
            {
                CommonTip.Show(LocalizedUtil.T("HomeStarSeasonTip_1"));
                return;
            }

            // Placement itself is handed to the board with the trim ID.
            HomeStarDecorateBoard.Ins.UseTrim(_StarTrimCellInfo.ItemBagInfo.TrimID);
        }
    }
}
