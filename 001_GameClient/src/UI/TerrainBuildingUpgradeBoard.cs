/*
 * A single-instance board for unlocking or upgrading one terrain building. Show covers it with the
 * building ID. OnUIShow loads the building info, clears any earlier small-map grid, fills the
 * material, stars, reward, next level and order images, and then sets the count and buttons. In
 * the Unlock state the material is an NPC and the action is rebuild; in HaveNPC the material is an
 * upgrade item chosen by star and the action is upgrade. The add button moves one matching goods
 * off the board into the building. The map button builds a collection grid with an arrow at the
 * needed material.
 */
using DG.Tweening;
using GameClient;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using XUI;
using Game;

namespace UI
{
    public class TerrainBuildingUpgradeBoard : SingleUiBehaviour<TerrainBuildingUpgradeBoard>
    {
        private int BuildingID;
        private TerrainBuildingInfo BuildingInfo;
        /// <summary>
        /// Goods ID of the material needed now. RefreshRawMaterialData sets it, and the count
        /// refresh, the add button and the small map all read it, so the data refresh must run
        /// first.
        /// </summary>
        private int RawMaterialGoodsID;
        public Text txt_Title;
        public GameObject obj_Stars;
        public Star[] star_Left;
        public Star[] star_Right;
        public Image img_Order;
        public GameObject obj_NextLevelReward;
        public Image img_NextReward;
        public Sprite[] SpriteRewards;

        public Image img_RawMaterial;

        public Text txt_RawMaterialNum;
        public Image img_BuildingNextLevel;
        public GameObject obj_BtnAddGray;
        public GameObject obj_BtnAdd;
        public GameObject obj_BtnRebuildGray;
        public GameObject obj_BtnRebuild;
        public GameObject obj_BtnUpgradeGray;
        public GameObject obj_Btnpgrade;
        /// <summary>
        /// These three sizes are the boxes that ImageScaleHelper fits the order, material and
        /// building sprites into.
        /// </summary>
        public Vector2 OrderMaxSize = new Vector2(80, 94);

        public Vector2 RawMaterialImageMaxSize = new Vector2(100, 100);

        public Vector2 BuildingImageMaxSize = new Vector2(100, 100);

        //小地块需要多少个材料
        public GameObject buildNeedMeterial;

        /// <summary>
        /// Holds the group that Cover returned for the latest Show.
        /// </summary>
        private static UIGroup uiGroup;


        public static void Show( int BuildingID)
        {
            uiGroup = UIMod<ModMenu>.Ins.Cover(new string[] { "UI/TerrainBuildingUpgradeBoard" }, false, BuildingID);
        }

        //小图鉴显示的材料数
        public const int MAPCOLNUM = 6;    //右侧图鉴每行6个 
        public static readonly Vector2 MapItemMaxSize = new Vector2(96, 96);
        /// <summary>
        /// The arrow sits 60 units above the centre of the cell that SetArrowParent attaches it to.
        /// </summary>
        public static readonly Vector3 MapArrowOffset = new Vector3(0, 60, 0);

        [Header("小图鉴")]
        public GameObject content_Map;
        //小图鉴地块数据
        public RectTransform obj_SmallMapBottom;
        public RectTransform obj_SmallMapLayout;
        public GameObject Prefab_SmallMapItem;
        public GameObject obj_SmallMapArrow;
        /// <summary>
        /// Null until the map is first opened after OnUIShow; once it is non-null, the grid is
        /// already built.
        /// </summary>
        private List<SmallMapItem> smallMapItemList;
        private Sequence anim_SmallMap;  //小图鉴显示和关闭的动画
        private bool isSmallMapAnimMoving;    //小图鉴显示和关闭及地块切换时间隔

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            {
                // args[0] must be the int building ID passed by Show.
                BuildingID = (int) args[0];
                BuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(BuildingID);
            }

            content_Map.SetActive(false);
            // An instance that is shown again still has the old grid. The arrow is moved back
            // under obj_SmallMapBottom before the cells are destroyed, so it is not destroyed
            // along with its parent cell.
            if (smallMapItemList != null)
            {
                obj_SmallMapArrow.transform.SetParent(obj_SmallMapBottom, false);
                foreach (var mapItem in smallMapItemList)
                {
                    Destroy(mapItem.gameObject);
                }
                smallMapItemList = null;
            }

            //放置材料id
            RefreshRawMaterialData();
            RefreshRawMaterialNum();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
        }

        public void RefreshRawMaterialData()
        {
            TerrainBuildingData data = Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
            txt_Title.text = LocalizedUtil.T("ITEM_" + data.PicID);

            // Index into SpriteLv and UnlockOrderID. It is 0 for Unlock and for any other state,
            // and Star + 1 for HaveNPC, so at star 2 the board shows entry 3.
            int BuildingSpriteIndex = 0;
            if (BuildingInfo.BuildingState == TerrainBuildingState.Unlock)
            {
                //解锁材料为NPC(锁数据中的NPC的ID)
                RawMaterialGoodsID = data.HumanID;
                // The NPC icon comes from its human data's AvatarID, not from the item ID.
                var humanData = Client.Ins.MergeForest.GetHumanDataByItemID(RawMaterialGoodsID);
                Sprite rawMaterialSprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(humanData.AvatarID);
                img_RawMaterial.sprite = rawMaterialSprite;
                img_RawMaterial.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(rawMaterialSprite, RawMaterialImageMaxSize, false);
                //解锁材料ui不需要等级显示
                obj_Stars.SetActive(false);
                obj_NextLevelReward.SetActive(false);
            }
            else if (BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
            {
                //升级材料为锁数据中附加材料
                RawMaterialGoodsID = data.UpgradeMaterial[BuildingInfo.Star];
                Sprite rawMaterialSprite = Singleton<Utility>.Ins.GetSpriteByID(RawMaterialGoodsID);
                img_RawMaterial.sprite = rawMaterialSprite;
                img_RawMaterial.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(rawMaterialSprite, RawMaterialImageMaxSize, false);

                //材料ui需要等级显示
                obj_Stars.SetActive(true);
                // The left row shows the current level: at Star = 2, stars 0 and 1 light. The
                // right row shows the next level, where i <= Star lights stars 0, 1 and 2.
                for (int i = 0; i < star_Left.Length; i++)
                {
                    star_Left[i].SetStarLigthState(i < BuildingInfo.Star);
                }
                for (int i = 0; i < star_Right.Length; i++)
                {
                    star_Right[i].SetStarLigthState(i <= BuildingInfo.Star);
                }
                obj_NextLevelReward.SetActive(true);
                // The reward for the next level is indexed by the current star, so Star must be
                // within SpriteRewards.
                img_NextReward.sprite = SpriteRewards[BuildingInfo.Star];
                img_NextReward.SetNativeSize();

                BuildingSpriteIndex = BuildingInfo.Star + 1;
            }

            Sprite BuildingSprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(data.SpriteLv[BuildingSpriteIndex]);
            img_BuildingNextLevel.sprite = BuildingSprite;
            img_BuildingNextLevel.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(BuildingSprite, BuildingImageMaxSize, false);

            // The order unlocked at the level shown; its icon comes from that order's SpriteID.
            int SOrderID = data.UnlockOrderID[BuildingSpriteIndex];
            int OrderIconIndex = Client.Ins.Order.GetOrderData(SOrderID).SpriteID;
            Sprite OrderSprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(OrderIconIndex);
            img_Order.sprite = OrderSprite;
            img_Order.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(OrderSprite, OrderMaxSize, false);
        }

        public void RefreshRawMaterialNum()
        {
            int curNum = BuildingInfo.RawMaterialNum;
            // Exactly one material is needed in either state, so the text reads 0/1 or 1/1.
            int neededNum = 1;
            txt_RawMaterialNum.text = curNum + "/" + neededNum;

            //加材料按钮
            if (curNum < neededNum)
            {
                // The add button is live only when the material is missing and GetFromMap finds a
                // goods of the same type and level. The last flag is true only in the HaveNPC
                // state.
                MergeForestItemData item = Client.Ins.MergeForest.GetItemDataForStr(RawMaterialGoodsID);
                //如果处于棋盘中则直接从棋盘中获取
                BaseGoods goods = Client.Ins.Book.GetFromMap(item.itemType, item.level, false, BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC);
                //找不到棋盘中的材料
                if (goods == null)
                {
                    obj_BtnAddGray.SetActive(true);
                    obj_BtnAdd.SetActive(false);
                }
                else
                {
                    obj_BtnAddGray.SetActive(false);
                    obj_BtnAdd.SetActive(true);
                }
            }
            else
            {
                obj_BtnAddGray.SetActive(true);
                obj_BtnAdd.SetActive(false);
            }

            //升级、重建按钮
            //重建
            if (BuildingInfo.BuildingState == TerrainBuildingState.Unlock)
            {
                //升级按钮置灰
                obj_BtnUpgradeGray.SetActive(false);
                obj_Btnpgrade.SetActive(false);

                // The action button turns live once the count reaches the one needed.
                if (curNum < neededNum)
                {
                    obj_BtnRebuildGray.SetActive(true);
                    obj_BtnRebuild.SetActive(false);
                }
                else
                {
                    obj_BtnRebuildGray.SetActive(false);
                    obj_BtnRebuild.SetActive(true);
                }
            }
            //升级
            else if (BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
            {
                //重建按钮置灰
                obj_BtnRebuildGray.SetActive(false);
                obj_BtnRebuild.SetActive(false);

                if (curNum < neededNum)
                {
                    obj_BtnUpgradeGray.SetActive(true);
                    obj_Btnpgrade.SetActive(false);
                }
                else
                {
                    obj_BtnUpgradeGray.SetActive(false);
                    obj_Btnpgrade.SetActive(true);
                }
            }
        }

        #region 按钮点击
        public void OnBtnCloseClick()
        {
            // Only this close path advances the dialog queue; rebuild and upgrade close the board
            // without dequeuing.
            CloseBoard();
            Client.Ins.DialogQueue.TryDequeue();
        }

        public void CloseBoard()
        {
            Singleton<Game.SmoothFollow>.Ins.BackFromTerrainBuilding();
            Singleton<Game.SmoothFollow>.Ins.SetTipsHideState(true);
            UIMod<ModMenu>.Ins.Back(true);
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();

            // Touches count as on the UI for 0.3s after closing, so the tap that closed the board
            // is not also handled by the scene.
            Singleton<InputManager>.Ins.IsTouchOnUI = true;
            Singleton<Utility>.Ins.Delay(() =>
            {
                Singleton<InputManager>.Ins.IsTouchOnUI = false;
            }, 0.3f);
        }

        public void OnBtnInfoClick()
        {
            // Any other state opens no explanation.
            if (BuildingInfo.BuildingState == TerrainBuildingState.Unlock)
            {
                PutNPCExplainDialog.Show(null);
            }
            else if (BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
            {
                PutWoodExplainDialog.Show(null);
            }
        }

        //找寻材料
        public void OnBtnRawMaterialClick()
        {
            // The map panel is shown first on every click; the branch below decides whether the
            // grid must be built.
            content_Map.SetActive(true);

            // The grid is built once per open and reused. Later clicks only replay the pop-in animation.
            if (smallMapItemList != null)
            {
                ShowSmallMapAnim();
                return;
            }

            smallMapItemList = new List<SmallMapItem>();
            List<Sprite> GoodsSprites = new List<Sprite>();  //解锁可视的材料的sprites
            //hard code 处理统一的id数值
            var SpriteMapItemsState = Client.Ins.SpriteMap.GetSpriteMapItemsState(RawMaterialGoodsID);
            int index = 0;

            int currentIndex = 0;
            // Stays -1 when nothing is unlocked, and then i > lastUnlockIndex puts a question mark
            // on every cell.
            int lastUnlockIndex = -1;
            foreach (var item in SpriteMapItemsState)
            {
                // currentIndex marks the needed material and stays 0 if it is not among the keys.
                if (item.Key == RawMaterialGoodsID)
                {
                    currentIndex = index;
                }
                if (item.Value.IsUnLock)
                {
                    lastUnlockIndex = index;
                }


                Sprite goodsSprite;
                SmallMapItem smallMapItem;
                // In the Unlock state the last two entries are special. With 8 entries, index 6 is
                // the NPC and becomes the current cell, and index 7 is a building drawn from its
                // terrain data PicID. Neither is added to GoodsSprites.
                if (BuildingInfo.BuildingState == TerrainBuildingState.Unlock && index >= SpriteMapItemsState.Count - 2)
                {
                    //在解锁阶段，由于这个要显示NPC，所以先把服务器的resId查出来
                    if (index == SpriteMapItemsState.Count - 2)
                    {
                        currentIndex = index;
                        goodsSprite = Singleton<Utility>.Ins.GetSpriteByID(item.Key);
                    }
                    else
                    {
                        var BuildingData1 = Client.Ins.TerrainBuilding.GetTerrainBuildingData(item.Key);
                        goodsSprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(BuildingData1.PicID);
                    }
                }
                else
                {
                    //正常处理
                    goodsSprite = Singleton<Utility>.Ins.GetSpriteByID(item.Key);
                    GoodsSprites.Add(goodsSprite);
                }
                GameObject smallMapItem_Obj = Instantiate(Prefab_SmallMapItem, obj_SmallMapLayout);
                smallMapItem = smallMapItem_Obj.GetComponent<SmallMapItem>();
                // index % 6 != 0 hides the left arrow on the first cell of each row of six, at
                // indexes 0, 6, 12 and so on.
                smallMapItem.Init(goodsSprite, item.Value.IsUnLock, item.Value.SpriteMapMarkType, index % 6 != 0);
                smallMapItemList.Add(smallMapItem);
                index++;
            }

            SetArrowParent(currentIndex);

            //处理材料图片按规定大小变化
            var Sizes = ImageScaleHelper.GetImagesSizeWithLimit(GoodsSprites, MapItemMaxSize, false);
            for (int i = 0; i < smallMapItemList.Count; i++)
            {
                //海星的图片，并不会出现在小图鉴中，所以只用处理GoodsSprites
                if (i < Sizes.Count)
                {
                    smallMapItemList[i].imgItem.GetComponent<RectTransform>().sizeDelta = Sizes[i];
                }
                else
                {
                    Vector2 OrderSize = ImageScaleHelper.GetImageSizeWithLimit(smallMapItemList[i].imgItem.sprite, MapItemMaxSize, false);
                    smallMapItemList[i].imgItem.GetComponent<RectTransform>().sizeDelta = OrderSize;
                }

                //处理尖端，原来判断是否为图鉴中最后一个，现在判断是否为最后解锁的一个
                if (i > 0)
                {
                    smallMapItemList[i].SetArrowAndQuestionState(smallMapItemList[i - 1].isUnlock, i > lastUnlockIndex);
                }
                else
                {
                    smallMapItemList[i].SetArrowAndQuestionState(false, i > lastUnlockIndex);
                }
            }

            ShowSmallMapAnim();
        }

        //显示小图鉴的动画
        public void ShowSmallMapAnim()
        {
            // A click while any map sequence is playing, open or close, is ignored.
            if (anim_SmallMap != null && anim_SmallMap.IsPlaying())
            {
                Debug.Log("正在放动画");
                return;
            }
            anim_SmallMap = DOTween.Sequence();
            // The panel starts at zero scale, overshoots to 1.1 and settles at 1 over 0.4s.
            obj_SmallMapBottom.localScale = Vector3.zero;
            //放大
            anim_SmallMap
                .Append(obj_SmallMapBottom.DOScale(1.1f, 0.3f))
                .Append(obj_SmallMapBottom.DOScale(1f, 0.1f));
        }

        //设置小图鉴&地块箭头
        public void SetArrowParent(int itemIndex)
        {
            //现在地块小指针与图片的位置关系变化，需要相对图片添加
            obj_SmallMapArrow.transform.SetParent(smallMapItemList[itemIndex].transform);
            obj_SmallMapArrow.transform.localPosition = MapArrowOffset;
        }

        public void OnBtnAddClick()
        {
            {
                //把棋盘中的和背包中的对象都删掉
                MergeForestItemData item = Client.Ins.MergeForest.GetItemDataForStr(RawMaterialGoodsID);

                //小图鉴增加材料时需要走地块是否解锁的检查
                BaseGoods goods = Client.Ins.Book.GetFromMap(item.itemType, item.level, false, BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC);
                //发生错误了，没有找到地块中的材料
                if (goods == null)
                {
                    Debug.LogError("原料不足，是否在其他地方删除了原料？");
                    return;
                }

                //先调用这个函数，否则会里删除棋盘，绘制、删除和跟服务器请求的锁不对应
                ItemHuman human = goods.item as ItemHuman;
                if (human != null)
                {
                    human.OnRemoveHumanInPutTerrain();
                }

                // The count goes up before the refresh, so the add button grays and rebuild or
                // upgrade becomes live.
                Client.Ins.TerrainBuilding.AddRawMaterialNum(BuildingInfo);
                RefreshRawMaterialNum();
                //显示红点
                Singleton<TerrainBuildingManager>.Ins.RefreshBuildLockState(BuildingID);

                //清除棋盘上的Item
                goods.item.DespawnItem();
                goods.item.ClearGridData();
                goods.item.ClearSelfData();
            }

            // During guide big step 7, the mask and tip are closed and Guide8 moves up one step
            // and rechecks.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 7)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }
                if (Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
                Client.Ins.Guide.Guide8.UpStep(1);
                Client.Ins.Guide.Guide8.CheckGuide();
            }
        }

        public void OnBtnAddGrayClick()
        {
            // The gray add button opens the small map instead of adding anything.
            OnBtnRawMaterialClick();
        }

        public void OnBtnReBuildClick()
        {
            // The board closes before the manager gets the building's rebuild call, and the dialog
            // queue is not advanced.
            CloseBoard();
            //将重建消息发给服务器
            Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(BuildingID).RebuildBuilding();
        }

        public void OnBtnUpgradeClick()
        {
            CloseBoard();
            Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(BuildingID).UpgradeBuilding();
        }

        //带动画的收起图鉴
        public void OnBtnHideMapClick()
        {
            // Same guard as ShowSmallMapAnim: a click during a running sequence is ignored.
            if (anim_SmallMap != null && anim_SmallMap.IsPlaying())
            {
                Debug.Log("正在放动画");
                return;
            }
            anim_SmallMap = DOTween.Sequence();
            //收起
            anim_SmallMap
                .Append(obj_SmallMapBottom.DOScale(1.1f, 0.1f))
                .Append(obj_SmallMapBottom.DOScale(0, 0.3f))
                .OnComplete(() =>
                {
                    content_Map.SetActive(false);
                })
                ;
        }
        #endregion
    }
}
