/*
 * Holds the data behind one decoration cell and draws that cell in the star decorate board.
 * StarDecorateCellInfo pairs a bag entry with its table data, packs style indexes into a bitmask
 * and orders VIP items against non-VIP ones. StarDecorateItemCell picks a rarity background and
 * shows the thumbnail, style icons, selection and used/total count. On tap it places the item at
 * the board's current decorate position, provided that position is in the item's SupplyPos list.
 */
using System;
using UnityEngine;
using OSA;
using UnityEngine.UI;
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Layout   = Com.TheFallenGames.OSA.Core.Layout;
using BaseItemViewsHolder    = Com.TheFallenGames.OSA.Core.BaseItemViewsHolder;

namespace UI
{
    public class StarDecorateCellInfo
    {
        public DecorateItemBagInfo ItemBagInfo;
        public DecorateItemData ItemData; //道具的表格数据
        public int styleBit;  //道具的风格 bit表示
        public bool isRecommend;
        public int RecommendValue;

        public StarDecorateCellInfo(DecorateItemBagInfo bagInfo)
        {
            ItemBagInfo = bagInfo;
            ItemData = Client.Ins.Home.GetDecorateItemData(ItemBagInfo.DecorateItemID);
            styleBit = 0;
            if(ItemData.Style != null)
            {
                for(int i = 0; i < ItemData.Style.Count; i++)
                {
                    // Each style index sets one bit, e.g. styles 0 and 2 give 1 | 4 = 5; a null
                    // Style list leaves 0.
                    styleBit |= 1 << ItemData.Style[i];
                }
            }
        }

        /// <summary>
        /// True only when cell1 is VIP and cell2 is not. Two VIP or two non-VIP items give false
        /// both ways, so these operators split items into two tiers only.
        /// </summary>
        public static bool operator <(StarDecorateCellInfo cell1, StarDecorateCellInfo cell2)
        {
            if(cell1.ItemData.IsVIP > 0 && cell2.ItemData.IsVIP == 0)
            {
                return true;
            }
            return false;
        }

        public static bool operator >(StarDecorateCellInfo cell1, StarDecorateCellInfo cell2)
        {
            if(cell1.ItemData.IsVIP == 0 && cell2.ItemData.IsVIP > 0)
            {
                return true;
            }
            return false;
        }
    }

    public class StarDecorateItemCell : SimpleCellView
    {
        public Image BGNormal;
        public Image BGRare;
        public Image BGVIP;
        public Image img_Decorate;
        public GameObject ObjChoose;
        public GameObject StyleObj;
        public Image[] StyleImg;
        public Vector2 ItemImageMaxSize = new Vector2(170f, 160f);
        private float iconOriginPosX;
        public Text txtBagNum; //道具仓库数量

        protected StarDecorateCellInfo _StarDecorateCellInfo;
        protected IHomeStarDesignModule module => Client.Ins.HomeDesign;

        private void Awake()
        {
            // Captured once, before any UpdateCell moves the image to x 0 for items without
            // styles, so recycled cells can move it back.
            iconOriginPosX = img_Decorate.transform.localPosition.x;
        }

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            _StarDecorateCellInfo = (StarDecorateCellInfo)data;

            // VIP wins over BelongsBox == 1, which wins over normal; exactly one background shows,
            // and the count text takes the matching board color.
            if (_StarDecorateCellInfo.ItemData.IsVIP > 0)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(true);
                txtBagNum.color = HomeStarDecorateBoard.Ins.txtColorVIP;
            }
            else if (_StarDecorateCellInfo.ItemData.BelongsBox == 1)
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

            img_Decorate.gameObject.SetActive(true);
            img_Decorate.sprite = _StarDecorateCellInfo.ItemData.GetThumbnail();
            img_Decorate.GetComponent<RectTransform>().sizeDelta =
                ImageScaleHelper.GetImageSizeWithLimit(img_Decorate.sprite, ItemImageMaxSize, true);

            // With no style list, the style row is hidden and the thumbnail is centred at x 0.
            if (_StarDecorateCellInfo.ItemData.Style == null)
            {
                StyleObj.SetActive(false);
                img_Decorate.transform.SetLocalPositionX(0f);
            }
            else
            {
                StyleObj.SetActive(true);
                img_Decorate.transform.SetLocalPositionX(iconOriginPosX);

                for (int i = 0; i < StyleImg.Length; i++)
                {
                    // Slots beyond the item's style count are hidden, e.g. 2 styles with 4 slots
                    // shows slots 0 and 1; each style value indexes the board's SpriteStyle.
                    if (i < _StarDecorateCellInfo.ItemData.Style.Count)
                    {
                        StyleImg[i].gameObject.SetActive(true);
                        StyleImg[i].sprite = HomeStarDecorateBoard.Ins.SpriteStyle[_StarDecorateCellInfo.ItemData.Style[i]];
                    }
                    else
                    {
                        StyleImg[i].gameObject.SetActive(false);
                    }
                }
            }

            ObjChoose.SetActive(HomeStarDecorateBoard.Ins.GetCurPageDecoratePosInfo().DecorateItemID
                == _StarDecorateCellInfo.ItemData.ID);

            txtBagNum.gameObject.SetActive(true);
            // Shows used over total, e.g. TotalNum 5 and LeftNum 2 reads 3/5.
            txtBagNum.text = (_StarDecorateCellInfo.ItemBagInfo.TotalNum - _StarDecorateCellInfo.ItemBagInfo.LeftNum).ToString()
                + "/" + _StarDecorateCellInfo.ItemBagInfo.TotalNum.ToString();
        }

        public virtual void OnBtnChangeDecorateClick()
        {
            // Ignores a tap on the item already placed at the current position, then refuses when
            // no copies are left.
            if(HomeStarDecorateBoard.Ins.GetCurPageDecoratePosInfo().DecorateItemID
                == _StarDecorateCellInfo.ItemData.ID)
            {
                Debug.Log("重复选择");
                return;
            }
            if(_StarDecorateCellInfo.ItemBagInfo.LeftNum <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"));
                return;
            }

            int decoratePosID = HomeStarDecorateBoard.Ins.GetCurPageDecoratePosInfo().DecoratePosID;
            // Acts only if the current position appears in SupplyPos, otherwise the tap does
            // nothing; break stops after the first match.
            foreach(var supplyPosID in _StarDecorateCellInfo.ItemData.SupplyPos)
            {
                if(supplyPosID == decoratePosID)
                {
                    Game.DecoratePos pos = Game.HomeStarDesignManager.Ins.curRoom.GetDecoratePos(supplyPosID);
                    // The module change is made between RefreshImage and ChangeDecorate on the
                    // scene pos; keep this order.
                    pos.RefreshImage();
                    module.ChangeDecoratePosItem(supplyPosID, _StarDecorateCellInfo.ItemBagInfo.DecorateItemID);
                    pos.ChangeDecorate();

                    // The camera moves only when the pos falls outside the bounds passed to
                    // IsPosInCameraCenter.
                    if(!Game.CameraManager.Ins.IsPosInCameraCenter(pos.transform.position, 0.1667f, 0.8333f, 0.3333f, 1f))
                    {
                        Game.CameraManager.Ins.MoveToTargetPos(pos.transform.position, 0.5f, 0.6667f);
                    }
                    // Redraws the scroller so selection and counts reflect the new placement, then
                    // notifies room-change listeners.
                    HomeStarDecorateBoard.Ins.RefreshScrollDecorate();
                    HomeModel.EventOnRoomChange?.Trigger();
                    break;
                }
            }
        }
    }
}
