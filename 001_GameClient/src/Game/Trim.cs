/*
 * Places, moves, rotates and removes one decoration sprite on a room wall or table grid, and keeps
 * its saved placement, the grid occupancy and the bag counts in step. A trim comes from the bag,
 * from CreateTrim or AutoCreateTrim, or from saved data, through InitTrimOnWall.
 * OnBtnDecorateClick or the create path then puts it in editor state, where pointer drags snap it
 * to the nearest grid cell. Confirm, cancel or take-in end the edit through ExitEditorState. PosX,
 * PosY, isRotate and curWall hold the working placement while editing, and curTrimInfo holds the
 * committed one that cancel falls back to. TrimEditorButton supplies the button strip, and its
 * Init must run before the sprite is refreshed, because RefreshTrimImage moves that strip.
 */
using System;
using DG.Tweening;
using FX;
using UI;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;

namespace Game
{
    /// <summary>
    /// 装饰实例,一般不用单独控制,由装饰模块自动控制
    /// </summary>
    public class Trim : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler,IShine
    {
        /// <summary>
        /// Home-star design module, used only for bag counts in the HomeStarDesignScene.
        /// </summary>
        protected IHomeStarDesignModule module => Client.Ins.HomeDesign;
        
        /// <summary>
        /// Committed placement (cell, rotation, wall flag, parent id). Confirm writes it; cancel
        /// and re-edit read it back.
        /// </summary>
        public TrimInfo curTrimInfo;
        /// <summary>
        /// Static configuration for this trim id: size, rotation rules, sprites and offsets per
        /// wall type.
        /// </summary>
        public TrimData curTrimData;
        public SpriteRenderer imgTrim;
        /// <summary>
        /// Layers of a table-top trim that HomeManager.SetTrimOrder sorts: the building over it, its
        /// cloth and its background (in front of the cabinet only when the trim stands on one).
        /// </summary>
        public SpriteRenderer OutBuilding;
        public SpriteRenderer Cloth;
        public SpriteRenderer BackGround;
        public int historySortingOrder;    //编辑之前记录,用于恢复
        /// <summary>
        /// Collider added to the image while editing and destroyed on exit, so a trim is
        /// hit-testable only during an edit.
        /// </summary>
        private PolygonCollider2D trimPolygon;
        /// <summary>
        /// World-space gap between the touch point and the trim at drag start, so the grabbed spot
        /// stays under the finger.
        /// </summary>
        private Vector3 dragOffset = Vector3.zero;
        /// <summary>
        /// Wall-type image index of the sprite now shown. Starting at -1 makes the first
        /// RefreshTrimImage load a sprite unless GetWallTypeIndex itself returns -1.
        /// </summary>
        private int targetWallImageIndex = -1;
        public GameObject obj_BtnDecorate;                //装饰按钮
        public TrimEditorButton EditorButtons;
        /// <summary>
        /// Gates all three drag handlers; drags are ignored outside editor state.
        /// </summary>
        protected bool isInEditorState;
        public const int ImageEditorSortingOrder = 32000; //编辑装饰时,将其SortingOrder调到一个较大的数,用于编辑时不被地板挡住

        #region 状态

        [HideInInspector] public bool isFromBag;                        //背包中put out, 确认时创建一个新装饰,        type = 2
        /// <summary>
        /// PosX and PosY are the grid cell of the trim's (0,0) cell on curWall, in the working
        /// placement.
        /// </summary>
        [HideInInspector] public int PosX;
        [HideInInspector] public int PosY;
        [HideInInspector] public bool isOnWall;      
        [HideInInspector] public bool isRotate;
        [HideInInspector] public Wall curWall;      //当前所在Wall
        /// <summary>
        /// Read by Confirm, CreateTempTrim and OnEndDrag to decide whether the current cell is
        /// placeable.
        /// </summary>
        [HideInInspector] public bool CanPutOntoWall;
        #endregion


        /// <summary>
        /// One running scale sequence shared by ShowAnim and HideAnim; each kills the previous one
        /// before starting.
        /// </summary>
        public Sequence AnimScale = null;
        /// <summary>
        /// True while a scale sequence runs, so SetBtnDecorateState keeps the decorate button
        /// hidden until it ends.
        /// </summary>
        private bool isScaleAnim;
        private bool isBtnDecorateShow;
        /// <summary>
        /// Created on the first Shine call and reused afterwards.
        /// </summary>
        private Material shineMat;
        /// <summary>
        /// 将从背包中放入Trim
        /// </summary>
        /// <param name="curWall"></param>
        /// <param name="TrimID"></param>
        public void CreateTrim(int TrimID,Wall curWall,Vector2 Grid00Pos)
        {
            // Marks the trim as not yet placed, so cancel destroys it and Confirm takes one from
            // the bag.
            isFromBag = true;
            curTrimInfo = new TrimInfo(TrimID);
            curTrimData = Client.Ins.Home.GetTrimData(TrimID);

            obj_BtnDecorate.SetActive(false);

            this.curWall = curWall;
            // Anything but a table counts as a wall; this flag later selects FindNearGrid versus
            // FindNearGridOnTable while dragging.
            isOnWall = curWall.wallType != WallType.Table;
            isRotate = false; 

            PosX = (int)Grid00Pos.x;
            PosY = (int)Grid00Pos.y;
            transform.localPosition = curWall.GetTrimLocalPos(PosX, PosY, curTrimData,isRotate);

            // EditorButtons must be initialised before RefreshTrimImage, which positions the
            // button strip relative to defaultPosX.
            EditorButtons.Init (this);
            RefreshBtnDecoratePos();
            RefreshTrimImage(false);
            EditorButtons.gameObject.SetActive(false);

            HideGridsAndCollider();
            Singleton<EffectManager3D>.Ins.PlayEffect("FX/DecorationsSmoke", imgTrim.transform.position, 1f, transform);

            // Editing starts only after the pop-in finishes, so the trim is not draggable while it
            // scales up from zero.
            ShowAnim(() =>
            {
                EnterEditorState();

                // Advances the tutorial steps when the trim is placed during the guided flow, and
                // only at the specific small steps tested here.
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8) //处在引导状态下
                {
                    int sm = Client.Ins.Guide.NowGuidingSmallStep(8);
                    if (sm == 6 || sm == 25) //放置装饰品
                    {
                        Client.Ins.Guide.Guide9.UpStep(1); //放置
                        Client.Ins.Guide.Guide9.CheckGuide();
                        
                    }
                }
                else if(Client.Ins.Guide.Guide28.IsStayGuide(08)) //事件引导
                {
                    Client.Ins.Guide.Guide28.NextGuide(); //引导放置
                }
            });
        }

        /// <summary>
        /// 将从背包中放入临时装饰
        /// </summary>
        /// <param name="curWall"></param>
        /// <param name="TrimID"></param>
        public void AutoCreateTrim(int TrimID, Wall curWall, Vector2 Grid00Pos)
        {
            // Same set-up as CreateTrim, but it enters editor state at once, with no pop-in
            // animation and no tutorial step.
            isFromBag = true;
            curTrimInfo = new TrimInfo(TrimID);
            curTrimData = Client.Ins.Home.GetTrimData(TrimID);

            obj_BtnDecorate.SetActive(false);

            this.curWall = curWall;
            isOnWall = curWall.wallType != WallType.Table;
            isRotate = false;

            PosX = (int)Grid00Pos.x;
            PosY = (int)Grid00Pos.y;
            transform.localPosition = curWall.GetTrimLocalPos(PosX, PosY, curTrimData, isRotate);

            EditorButtons.Init(this);
            RefreshBtnDecoratePos();
            RefreshTrimImage(false);
            EditorButtons.gameObject.SetActive(false);

            HideGridsAndCollider();
            Singleton<EffectManager3D>.Ins.PlayEffect("FX/DecorationsSmoke", imgTrim.transform.position, 1f, transform);

            EnterEditorState();
        }
        
        /// <summary>
        /// 创建一个临时的装修
        /// </summary>
        /// <param name="TrimID"></param>
        /// <param name="curWall"></param>
        public Vector2 CreateTempTrim(int TrimID, Wall curWall,int maxX,int maxY)
        {
            curTrimInfo = new TrimInfo(TrimID);
            curTrimData = Client.Ins.Home.GetTrimData(TrimID);
            
            this.curWall = curWall;
            isOnWall = curWall.wallType != WallType.Table;
            isRotate = false;
            gameObject.SetActive(false);
            
            Vector2 pos = new Vector2();
            for (int i = 0; i < maxX; i++)
            {
                for (int j = 0; j < maxY; j++)
                {
                    PosX = i;
                    PosY = j;
                    // CanPutOntoWall is read straight after RefreshGrids for each trial cell, so
                    // its value must reflect the cell just set.
                    RefreshGrids();
                    if (CanPutOntoWall)
                    {
                        pos.x = i;
                        pos.y = j;
                        break;
                    }
                }

                // Breaks the outer loop too, so the first fitting cell wins. For example, with
                // maxX 3 and maxY 2, (0,1) is tried before (1,0).
                if (CanPutOntoWall)
                    break;
            }
            
            return pos;
        }

        /// <summary>
        /// 将背景中已存在的装饰放入墙中
        /// </summary>
        /// <param name="trimInfo"></param>
        /// <param name="fatherWall"></param>
        public void InitTrimOnWall(TrimInfo trimInfo, Wall fatherWall)
        {
            this.curTrimInfo = trimInfo;
            curTrimData = Client.Ins.Home.GetTrimData(trimInfo.TrimID);

            obj_BtnDecorate.SetActive(false);

            curWall = fatherWall;
            isOnWall = curWall.wallType != WallType.Table;
            // Position is not set here; only the sprite, rotation and buttons are prepared from
            // the saved info.
            isRotate = curTrimInfo.IsRotate;

            EditorButtons.Init (this);
            RefreshBtnDecoratePos();
            RefreshTrimImage(false);
            HideGridsAndCollider();
            
            EditorButtons.gameObject.SetActive(false);
        }

        /// <summary>
        /// 刷新按钮的位置,鼠标装上一个立体物品比较特殊(Wall装饰物,宽度为0,高度不为0)
        /// </summary>
        public void RefreshBtnDecoratePos()
        {
            // A flat wall decoration (Height 0) keeps its button nearer the wall, at z -0.5;
            // everything else sits at z -1.
            if (curWall.wallType == WallType.Wall && curTrimData.Height == 0)  //墙面装饰物  深度设置为小点
            {
                obj_BtnDecorate.transform.SetLocalPositionZ(-0.5f);
            }
            else
            {
                obj_BtnDecorate.transform.SetLocalPositionZ(-1);
            }
        }

        public void SetBtnDecorateState(bool isShow)
        {
            isBtnDecorateShow = isShow;
            // The button stays hidden during a scale animation, but the wish is kept in
            // isBtnDecorateShow for RefreshBtnDecorateState.
            obj_BtnDecorate.SetActive(isShow && !isScaleAnim);
        }

        public void RefreshBtnDecorateState()
        {
            obj_BtnDecorate.SetActive(isBtnDecorateShow);
        }

        /// <summary>
        /// Resolves the wall the committed placement belongs to, by FatherID: a wall id when on a
        /// wall, a decorate-position id (its table) otherwise. It returns null for any scene other
        /// than the two handled.
        /// </summary>
        private Wall GetOriginWall()
        {
            if(EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                if (isOnWall)
                {
                    return Singleton<HomeManager>.Ins.GetCurrentRoom().GetWall(curTrimInfo.FatherID);
                }
                return Singleton<HomeManager>.Ins.GetCurrentRoom().GetDecoratePos(curTrimInfo.FatherID).wallTable;
            }
            else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
            {
                if (isOnWall)
                {
                    return HomeStarDesignManager.Ins.curRoom.GetWall(curTrimInfo.FatherID);
                }
                return HomeStarDesignManager.Ins.curRoom.GetDecoratePos(curTrimInfo.FatherID).wallTable;
            }
            return null;
        }

        /// <summary>
        /// 点击装饰btn,放下某个装饰,放置装饰的编辑状态
        /// </summary>
        public void OnBtnDecorateClick()
        {
            Client.Ins.Guide.Guide30.NextGuide(); //主线引导,点击装修

            isFromBag = false;
            obj_BtnDecorate.SetActive(false);
            isOnWall = curTrimInfo.IsOnWall;
            // Reads the parent wall back from saved info rather than trusting the current curWall,
            // which dragging may have changed.
            curWall = GetOriginWall();      //种种因素,有可能上一个墙的墙面放置了家具,之后墙被拆除,之后某个装饰放置上去,再度编辑,这个时候它之前所属的墙面就不存在了. 由此可见,FatherWallID目前不再准确
            isRotate = curTrimInfo.IsRotate;
            PosX = curTrimInfo.PosX;
            PosY = curTrimInfo.PosY;
            transform.localPosition = curWall.GetTrimLocalPos(PosX,PosY,curTrimData,isRotate);
            // Frees the cells the trim occupies, so its own old footprint does not block it while
            // it is being moved. Cancel and Confirm occupy cells again.
            curWall.CancelOccupy(PosX, PosY, curTrimData, isRotate);

            RefreshTrimImage(false);
            EnterEditorState();
            
            //处理回调,弹窗
            if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                XUI.SingleUiBehaviour<UI.HomeDecorateBoard>.Ins.EnterTrimState();
            }
            else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
            {
                HomeStarDecorateBoard.Ins.EnterTrimState();
            }
        }
        

        /// <summary>
        /// 进入编辑状态,编辑状态下,不看之前处于那个位置,不显示装饰btn,显示编辑icon
        /// </summary>
        public void EnterEditorState()
        {
            EditorButtons.SetRotateButtonState(curTrimData.CanRotate>0);
            EditorButtons.gameObject.SetActive(true);
            isInEditorState = true;
            RefreshGrids();
            RefreshCollider();
            // The current order is saved before it is raised to 32000; OnBtnCancelClick restores
            // it from here. A second call before exit would save 32000 instead.
            historySortingOrder = imgTrim.sortingOrder;
            imgTrim.sortingOrder = ImageEditorSortingOrder;
            ResetImgPolygonCollider();
        }

        /// <summary>
        /// 退出编辑状态
        /// </summary>
        public void ExitEditorState()
        {
            //处理回调,弹窗
            if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                XUI.SingleUiBehaviour<UI.HomeDecorateBoard>.Ins.ExitTrimState();
            }
            else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
            {
                HomeStarDecorateBoard.Ins.ExitTrimState();
            }
            
            EditorButtons.gameObject.SetActive(false);
            isInEditorState = false;
            HideGridsAndCollider();
            if (trimPolygon != null)
            {
                // Removes the edit-time collider so the placed trim no longer catches input.
                Destroy(trimPolygon);
            }
        }

        /// <summary>
        /// 重建多边形碰撞体
        /// </summary>
        public void ResetImgPolygonCollider()
        {
            if (trimPolygon != null)
            {
                Destroy(trimPolygon);
            }

            // Rebuilt from the current sprite each time, so the collider shape follows rotation
            // and wall-type image changes.
            trimPolygon = imgTrim.gameObject.AddComponent<PolygonCollider2D>();
        }

        /// <summary>
        /// 旋转装饰
        /// </summary>
        public void OnBtnRotateClick()
        {
            Debug.Log("旋转");
            isRotate = !isRotate;
            transform.localPosition = curWall.GetTrimLocalPos(PosX, PosY, curTrimData, isRotate);
            // Forced refresh because rotation changes the sprite, mirroring and offset even when
            // the wall type is unchanged.
            RefreshTrimImage(true);
            RefreshGrids();
            ResetImgPolygonCollider();
            RefreshCollider();
        }

        /// <summary>
        /// 取消编辑,收回此Trim
        /// </summary>
        public void OnBtnCancelClick()
        {
            // A trim taken from the bag has no committed placement to return to, so cancelling
            // only shrinks it away and destroys it.
            if (isFromBag)      //取消放置,销毁
            {
                ExitEditorState();
                HideAnim(() => 
                {
                    Singleton<EffectManager3D>.Ins.PlayEffect("FX/DecorationsSmoke", imgTrim.transform.position, 1f);
                    Destroy(gameObject);
                });
                return;
            }

            // Restores the working placement from the committed one, undoing any drag or rotation
            // made during the edit.
            isOnWall = curTrimInfo.IsOnWall;
            curWall = GetOriginWall();
            isRotate = curTrimInfo.IsRotate;
            PosX = curTrimInfo.PosX;
            PosY = curTrimInfo.PosY;
            transform.SetParent(curWall.TrimRoot); //之前由于取出直接将父节点设置到了canvas下, 此时需要挂载到之前的墙上
            curWall.SetOccupy(PosX, PosY, curTrimData, isRotate); //之前由于取出的时候注销占用,所以需要重新登记一下
            ExitEditorState();

            //位置回归,占用取消
            obj_BtnDecorate.SetActive(false);
            HideAnim(() =>
            {
                // Position and sprite snap back only while the trim is scaled to zero, so the jump
                // is hidden between HideAnim and ShowAnim.
                transform.localPosition = curWall.GetTrimLocalPos(PosX, PosY, curTrimData, isRotate);
                imgTrim.sortingOrder = historySortingOrder;
                RefreshTrimImage(true);
                Singleton<EffectManager3D>.Ins.PlayEffect("FX/DecorationsSmoke", imgTrim.transform.position, 1f, transform);
                ShowAnim(() =>
                {
                    RefreshBtnDecorateState();
                });
            });
        }

        /// <summary>
        /// 收回编辑中的Trim
        /// </summary>
        public void OnBtnTakeInClick()
        {
            if (!isFromBag)
            {
                // Only an already placed trim is removed from its wall and returned to the bag; a
                // bag trim was never counted out.
                GetOriginWall().RemoveTrim(this);
                if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
                {
                    Client.Ins.Home.GetTrimBagInfo(curTrimInfo.TrimID).ChangeLeftNum(1); //背包数量+1
                }
                else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
                {
                    module.GetTrimItemBagInfo(curTrimInfo.TrimID).ChangeLeftNum(1); //背包数量+1
                    // Both counters move together in the design scene: bag +1 and use count -1,
                    // the mirror of Confirm.
                    HomeStarDecorateBoard.Ins.ChangeTrimUseNum(curTrimInfo.TrimID, -1);
                }
                HomeModel.EventOnRoomChange?.Trigger();
            }
            ExitEditorState();
            HideAnim(() =>
            {
                Singleton<EffectManager3D>.Ins.PlayEffect("FX/DecorationsSmoke", imgTrim.transform.position, 1f);
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// 确认Trim
        /// </summary>
        public void OnBtnConfirmClick()
        {
            // The room re-sorts its images only after a successful placement; a refused Confirm
            // leaves the editor open.
            bool canPut = Confirm();
            if (canPut)
            {
                curWall._Room.ResetImageSortingOrder();
            }
        }
        
        /// <summary>
        /// Commits the working placement and returns false without any change when the cell is not
        /// placeable. On success the old wall entry is removed, bag counts change for a new trim,
        /// curTrimInfo is written, the trim joins the new wall and takes its cells, and editing
        /// ends.
        /// </summary>
        public bool Confirm()
        {
            if (!CanPutOntoWall)
            {
                Debug.Log("不能放置");
                return false;
            }
            
            Debug.Log("放置");
            PutDownAnim();
            if (!isFromBag)
            {
                // Removed from the origin wall before AddTrim on curWall, so a trim moved between
                // walls is not listed on both.
                GetOriginWall().RemoveTrim(this);
            }
            else
            {
                if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
                {
                    Client.Ins.Home.GetTrimBagInfo(curTrimInfo.TrimID).ChangeLeftNum(-1); //背包数量-1
                }
                else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
                {
                    module.GetTrimItemBagInfo(curTrimInfo.TrimID).ChangeLeftNum(-1); //背包数量-1
                    HomeStarDecorateBoard.Ins.ChangeTrimUseNum(curTrimInfo.TrimID, 1);
                }
            }

            curTrimInfo.PosX = PosX;                                                //记录装饰信息
            curTrimInfo.PosY = PosY;
            curTrimInfo.IsOnWall = isOnWall;
            curTrimInfo.IsRotate = isRotate;
            if (isOnWall)
            {
                curTrimInfo.FatherID = curWall.WallID;
            }
            else
            {
                // Table trims store the decorate-position id, which GetOriginWall later resolves
                // back to that position's table.
                curTrimInfo.FatherID = curWall.curDecoratePos.DecoratePosID;
            }

            curWall.AddTrim(this);
            curWall.SetOccupy(PosX, PosY, curTrimData, isRotate);

            HomeModel.EventOnRoomChange?.Trigger();
            ExitEditorState();
            return true;
        }

        public virtual void PutDownAnim()
        {
        }
        #region 拖拽移动

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!isInEditorState)
            {
                return;
            }

            Vector3 curPos = Singleton<CameraManager>.Ins.Camera_Main.ScreenToWorldPoint(eventData.position);
            // Offset is in world space, matching the ScreenToWorldPoint conversion that OnDrag
            // uses.
            dragOffset = curPos - transform.position;
            Singleton<CameraManager>.Ins.isDragTrim = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!isInEditorState)
            {
                return;
            }

            Debug.Log("结束拖拽:" + PosX.ToString() + "," + PosY.ToString());
            
            Singleton<CameraManager>.Ins.ClearMoveDir();
            Singleton<CameraManager>.Ins.isDragTrim = false;
            // The sprite may have changed during the drag, so the collider is rebuilt once the
            // drag ends rather than on every frame.
            ResetImgPolygonCollider();
            RefreshCollider(); //装饰多边形碰撞体重建

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (CanPutOntoWall)
                {
                    Client.Ins.Guide.Guide9.UpStep(1); //放置
                    Client.Ins.Guide.Guide9.CheckGuide();
                }
            }
            else if(Client.Ins.Guide.Guide28.IsStayGuide(9))
            {
                if (CanPutOntoWall)
                {
                    Client.Ins.Guide.Guide28.NextGuide(); //引导放置
                }
            }
        }

        /// <summary>
        /// Converts the pointer to world space, minus the grab offset, and asks the room for the
        /// nearest fitting cell. That call also picks the wall. The trim is then reparented to that
        /// wall and snapped to the cell.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!isInEditorState)
            {
                return;
            }

            Room curRoom = null;
            if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                curRoom = Singleton<HomeManager>.Ins.GetCurrentRoom(); //找到当前房间
            }
            else if (EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
            {
                curRoom = HomeStarDesignManager.Ins.curRoom;
            }
            else if (EffectManager.Ins.sceneType == LoadingScene.HomeCallForIdeasScene)
            {
                curRoom = HomeCallForIdeasManager.Ins.curRoom;
            }
            
            Vector3 curPos = Singleton<CameraManager>.Ins.Camera_Main.ScreenToWorldPoint(eventData.position)-dragOffset;     //当前触点的绝对位置
            Vector2 pos;                                            //盒子的Gird0,0位置
            //找到触点最近的墙面
            if (isOnWall)
            {
                // Replaces curWall through the out parameter, so dragging can carry a trim onto
                // another wall of the room.
                pos = curRoom.FindNearGrid(curPos, curTrimData, isRotate, out curWall);
            }
            else
            {
                pos = curRoom.FindNearGridOnTable(curPos, curTrimData, isRotate, out curWall);
            }
           
            PosX = (int)pos.x;
            PosY = (int)pos.y;
            transform.SetParent(curWall.TrimRoot);
            transform.localPosition = curWall.GetTrimLocalPos(PosX, PosY, curTrimData,isRotate);
            // Not forced: the sprite is reloaded only when the new wall's type index differs from
            // the one shown.
            RefreshTrimImage();
            
            Singleton<CameraManager>.Ins.SetMoveDir();
        }

        #endregion

        public void AutoPlace()
        {
            
        }

        #region 虚接口,子类需要知道哪些格子被占用

        public virtual void RefreshGrids()
        {
        }

        public virtual void HideGridsAndCollider()
        {
        }

        public virtual void RefreshCollider()
        {
        }

        #endregion

        //刷新Trim的图片
        public void RefreshTrimImage(bool forceRefresh = false)
        {
            // Swaps in the sprite, mirroring and offset for the current wall type and rotation,
            // then places the button strip just past the sprite's far edge.
            int wallTypeIndex = curTrimData.GetWallTypeIndex((int)curWall.wallType);

            if (!forceRefresh && wallTypeIndex == targetWallImageIndex) //墙类型不变,不刷新图片,但是XY左边坐标发生变化了,刷新按钮位置,旋转不刷新按钮位置
            {
                return;
            }

            targetWallImageIndex = wallTypeIndex;
            imgTrim.sprite = curTrimData.GetResourceSprite(targetWallImageIndex, isRotate);

            if (isRotate)
            {
                // Scale x of -1 mirrors the sprite; rotated and unrotated images each have their
                // own mirror flag.
                imgTrim.transform.SetLocalScaleX(curTrimData.IsRotateMirror(targetWallImageIndex) ? -1 : 1);
            }
            else
            {
                imgTrim.transform.SetLocalScaleX(curTrimData.IsImageMirror(targetWallImageIndex) ? -1 : 1);
            }

            imgTrim.transform.localPosition = curTrimData.GetImageOffset(targetWallImageIndex, isRotate);

            float u = 0;
            // u is the share of the sprite width from the pivot to the edge on the unmirrored
            // side. For example, a pivot x of 25 in a 100-pixel-wide sprite gives u 0.75 when not
            // mirrored and 0.25 when mirrored.
            if (imgTrim.transform.localScale.x > 0) //图片未翻转
            {
                u = 1 - imgTrim.sprite.pivot.x / imgTrim.sprite.rect.width;
            }
            else
            {
                u = imgTrim.sprite.pivot.x / imgTrim.sprite.rect.width;
            }

            // Image offset plus bounds width times u gives the far edge.
            // TrimEditorButton.SetLocalPosX never lets the strip go left of its initial x.
            var posX = imgTrim.transform.localPosition.x + imgTrim.bounds.size.x * u;
            EditorButtons.SetLocalPosX(posX + TrimEditorButton.PosXOffset);
        }

        public void ShowAnim(Action cb = null)
        {
            // Mirror state is read before scale is zeroed; after zeroing, the sign of scale x
            // would be lost.
            bool isImgFilpX = imgTrim.transform.localScale.x < 0;
            AnimScale.Kill(false);
            AnimScale = DOTween.Sequence();
            isScaleAnim = true;
            imgTrim.transform.localScale = Vector3.zero;
            if (isImgFilpX)
            {
                // Grows to 1.15 in 0.18 s, then settles to 1 in 0.08 s. The x sign is kept so a
                // mirrored sprite stays mirrored.
                AnimScale.Append(imgTrim.transform.DOScale(new Vector3(-1.15f, 1.15f, 1.15f), 0.18f).SetEase(Ease.InQuart))
                    .Append(imgTrim.transform.DOScale(new Vector3(-1f, 1f, 1f), 0.08f))
                    .OnComplete(() =>
                    {
                        isScaleAnim = false;
                        cb?.Invoke();
                    });
            }
            else
            {
                AnimScale.Append(imgTrim.transform.DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.18f).SetEase(Ease.InQuart))
                    .Append(imgTrim.transform.DOScale(new Vector3(1f, 1f, 1f), 0.08f))
                    .OnComplete(() =>
                    {
                        isScaleAnim = false;
                        cb?.Invoke();
                    });
            }
        }

        /// <summary>
        /// Mirror image of ShowAnim: swells to 1.15 in 0.08 s, then shrinks to zero in 0.18 s, and
        /// runs the callback, usually a destroy or a reposition, once hidden.
        /// </summary>
        public void HideAnim(Action cb = null)
        {
            bool isImgFilpX = imgTrim.transform.localScale.x < 0;
            AnimScale.Kill(false);
            AnimScale = DOTween.Sequence();
            isScaleAnim = true;
            if (isImgFilpX)
            {
                AnimScale.Append(imgTrim.transform.DOScale(new Vector3(-1.15f, 1.15f, 1.15f), 0.08f))
                    .Append(imgTrim.transform.DOScale(Vector3.zero, 0.18f))
                    .OnComplete(() =>
                    {
                        isScaleAnim = false;
                        cb?.Invoke();
                    });
            }
            else
            {
                AnimScale.Append(imgTrim.transform.DOScale(new Vector3(1.15f, 1.15f, 1.15f),0.08f))
                    .Append(imgTrim.transform.DOScale(Vector3.zero, 0.18f))
                    .OnComplete(() =>
                    {
                        isScaleAnim = false;
                        cb?.Invoke();
                    });
            }
        }

        /// <summary>
        /// After delayTime, brightness rises from 1 to 1.5 over half of shineTime, then falls back
        /// to 1 over the other half. A shineTime of 0.6 gives 0.3 s each way. The score popup
        /// spawns as the rise starts, and only when needNumber is set.
        /// </summary>
        public void Shine(float shineTime, float delayTime, ShineType shineType, float score, bool needNumber)
        {
            if (shineMat == null)
            {
                shineMat = new Material(HomeStarDesignManager.Ins.ShaderShine);
            }
            imgTrim.material = shineMat;
            imgTrim.material.SetFloat("_Brightness", 1);
            imgTrim.material.DOFloat(1.5f, "_Brightness", shineTime / 2).OnStart(()=>
            {
                if(needNumber)
                    Singleton<EffectManager3D>.Ins.HomeSDAddScore(transform.position, (int)score, shineType, null, HomeStarDesignManager.Ins.CanvasWorld.transform);
            }).OnComplete(() =>
            {
                imgTrim.material.DOFloat(1, "_Brightness", shineTime / 2);
            }).SetDelay(delayTime);
        }
    }
}
