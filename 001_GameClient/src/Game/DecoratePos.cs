/*
 * Drives one decoration slot in a home room. It reads the slot's unlock state and placed item from
 * Client.Ins.Home, or from the star-design module. It then shows either the broken object or the
 * unlocked sprites, and toggles the unlock, requirement and decorate buttons. Init or
 * InitStarDesign must run first, because they store the room and slot info that every refresh
 * reads. Unlocks and item changes play through the animator, whose halfway and finish callbacks
 * hide the broken object, swap sprites and stop the brush effect, and a completed unlock also
 * advances tutorial steps and fires task and stat events. The slot marks its grid cells as
 * occupied in the room and, through IShine, can flash its sprites with a score popup.
 */
using UnityEngine;
using GameClient;
using UI;
using FX;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Game
{
    /// <summary>
    /// 装饰位
    /// </summary>
    public class DecoratePos : MonoBehaviour, IShine
    {
        /// <summary>
        /// 装饰位ID
        /// </summary>
        public int DecoratePosID;

        /// <summary>
        /// 当前装饰位信息
        /// </summary>
        public DecoratePosInfo curDecoratePosInfo;

        /// <summary>
        /// 房间
        /// </summary>
        private Room _Room;

        #region 动画

        /// <summary>
        /// 动画
        /// </summary>
        [Header("动画")]
        public Animator animator;

        /// <summary>
        /// 动画类型
        /// </summary>
        public DecoratePosAnimType animType;

        /// <summary>
        /// 刷子特效
        /// </summary>
        public ParticleSystem FX_Brush;

        /// <summary>
        /// 刷子特效关闭
        /// </summary>
        private Coroutine FX_Brush_DelayClose;

        #endregion 动画

        #region 解锁和按钮

        /// <summary>
        /// 破损物体
        /// </summary>
        [Header("解锁和按钮")]
        public GameObject Obj_Broken;

        /// <summary>
        /// 解锁物体
        /// </summary>
        public GameObject Obj_Unlock;

        /// <summary>
        /// 破损物体图片
        /// </summary>
        public SpriteRenderer[] Imgs_Broken;

        /// <summary>
        /// 解锁物体图片
        /// </summary>
        public SpriteRenderer[] Imgs_Unlock;

        /// <summary>
        /// Obj All按钮
        /// </summary>
        public GameObject obj_AllButton;

        /// <summary>
        /// 解锁装饰位按钮
        /// </summary>
        public GameObject obj_BtnUnlock;

        /// <summary>
        /// 装饰按钮
        /// </summary>
        public GameObject obj_BtnDecorate;

        #endregion 解锁和按钮

        #region 解锁解锁

        /// <summary>
        /// Obj 解锁解锁
        /// </summary>
        [Header("解锁解锁")]
        public GameObject UnlockUnlock;

        /// <summary>
        /// 解锁数量
        /// </summary>
        public HomeUnlockUnlockButton UnlockUnlockLevel;

        /// <summary>
        /// 前置装饰位ID
        /// </summary>
        public int PreposeUnlockID;

        /// <summary>
        /// 解锁数量
        /// </summary>
        public HomeUnlockUnlockButton UnlockUnlockPrepose;

        /// <summary>
        /// 箭头效果
        /// </summary>
        private bool hasArrow;

        #endregion 解锁解锁

        #region 台面装饰物

        /// <summary>
        /// 是否有台面
        /// </summary>
        [Header("台面装饰物")]
        public bool HaveTable;

        /// <summary>
        /// 台面X方向大小
        /// </summary>
        public int TableSize_X;

        /// <summary>
        /// 台面Y方向大小
        /// </summary>
        public int TableSize_Y;

        /// <summary>
        /// 台面
        /// </summary>
        public Wall wallTable;

        #endregion

        /// <summary>
        /// Star-design data source: InitStarDesign and ReloadStarDecoratePos read slot info from
        /// here instead of Client.Ins.Home.
        /// </summary>
        protected IHomeStarDesignModule module => Client.Ins.HomeDesign;

        #region 模拟碰撞

        /// <summary>
        /// 碰撞体方向
        /// </summary>
        [Header("模拟碰撞")]
        public WallType ColliderDirection;

        /// <summary>
        /// 高度
        /// </summary>
        public int height;

        /// <summary>
        /// 碰撞格子的最小世界坐标
        /// </summary>
        public Vector2 ColliderPosMin;

        /// <summary>
        /// 碰撞大小
        /// </summary>
        public Vector2 ColliderSize;

        /// <summary>
        /// 碰撞格子
        /// </summary>
        public List<Vector2> ColliderGrids;

        #endregion
        void OnEnable()
        {
            // The guide handler is registered only while the object is enabled; the
            // null-conditional skips registration when the event object does not exist.
            GuideModule.EventUnLockFloorInGuide1?.Register(EventUnLockFloorInGuide1);
        }
        void OnDisable()
        {
            // Mirrors OnEnable so a disabled slot no longer reacts to the guide floor-unlock
            // event.
            GuideModule.EventUnLockFloorInGuide1?.Remove(EventUnLockFloorInGuide1);
        }
        void OnDestroy()
        {
            // Init subscribes to the prerequisite refresh event only when PreposeUnlockID is
            // positive, so removal uses the same condition.
            if (PreposeUnlockID > 0)
            {
                HomeModel.EventRefreshPreposeUnlockBtn.Remove(RefreshPreposeUnlockBtn);
            }
        }
        /// <summary>
        /// 初始化庄园装饰位
        /// </summary>
        public void Init(Room room)
        {
            _Room = room;
            // Slot info has to be loaded before any refresh below, since RefreshImage, RefreshBtn
            // and SetBtnDecorateState all read curDecoratePosInfo.
            curDecoratePosInfo = Client.Ins.Home.GetDecoratePosInfo(DecoratePosID);
            if (animType == DecoratePosAnimType.Brush && FX_Brush != null)
            {
                // The brush effect starts hidden; SetFXBrushState turns it on only while an unlock
                // or change animation plays.
                FX_Brush.gameObject.SetActive(false);
            }

            // With a prerequisite slot, RefreshPreposeUnlockBtn sets up the prerequisite button
            // and then calls RefreshUnlockState and RefreshBtn itself, so both branches end with
            // the same button refresh. The subscription keeps the buttons current when the
            // prerequisite changes, and OnDestroy removes it.
            if (PreposeUnlockID > 0)
            {
                RefreshPreposeUnlockBtn();
                HomeModel.EventRefreshPreposeUnlockBtn.Register(RefreshPreposeUnlockBtn);
            }
            else
            {
                RefreshUnlockState();
                RefreshBtn();
            }

            // Clears any arrow flag left from earlier use so ArrowAnim can play again after
            // re-initialization.
            hasArrow = false;
            RefreshRoomUnlockState();
            RefreshImage();
            SetAreaOccupy();

            if (HaveTable)
            {
                // TableSize_X and TableSize_Y are used only here, to size the table wall for this
                // slot.
                wallTable.Init(room, TableSize_X, TableSize_Y, this);
            }
        }

        /// <summary>
        /// 刷新装饰位图片
        /// </summary>
        public void ReloadDecoratePos()
        {
            // Re-reads the slot info because the unlock state or placed item may have changed
            // since Init; unlike Init it leaves the level and prerequisite buttons untouched.
            curDecoratePosInfo = Client.Ins.Home.GetDecoratePosInfo(DecoratePosID);
            RefreshImage();
            RefreshBtn();
            SetAreaOccupy();
            if (HaveTable)
            {
                wallTable.ReloadWall();
            }
        }

        /// <summary>
        /// 刷新装饰位图片
        /// </summary>
        public void RefreshImage()
        {
            if (curDecoratePosInfo.IsUnlock)
            {
                DecorateItemData decorateItemData = Client.Ins.Home.GetDecorateItemData(curDecoratePosInfo.DecorateItemID);
                Obj_Broken.gameObject.SetActive(false);
                Obj_Unlock.gameObject.SetActive(true);
                // The item data turns this slot ID into an index, and the same index selects both
                // the sprite offset and the sprite.
                int Index = decorateItemData.GetSupplyPosIndex(DecoratePosID);
                Obj_Unlock.transform.localPosition = decorateItemData.GetSpriteOffset(Index);

                // In brush mode only the first renderer shows the current item. The second is
                // reserved for the outgoing image during ChangeDecorate and is hidden otherwise,
                // so brush mode needs at least two entries in Imgs_Unlock.
                if (animType == DecoratePosAnimType.Brush)
                {
                    Imgs_Unlock[0].sprite = decorateItemData.GetResourceSprite(Index);
                    Imgs_Unlock[1].gameObject.SetActive(false);
                }
                else
                {
                    foreach (SpriteRenderer imgUnlock in Imgs_Unlock)
                    {
                        imgUnlock.sprite = decorateItemData.GetResourceSprite(Index);
                    }
                }
            }
            else
            {
                // A locked slot shows only the broken object.
                Obj_Broken.gameObject.SetActive(true);
                Obj_Unlock.gameObject.SetActive(false);
                if (animType == DecoratePosAnimType.Brush)
                {
                    Imgs_Unlock[1].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 刷新房间解锁状态
        /// </summary>
        public void RefreshRoomUnlockState()
        {
            // The whole button group follows the room's unlock state, so no slot button is
            // reachable in a locked room.
            obj_AllButton.SetActive(_Room.curRoomInfo.IsUnlock);
        }

        /// <summary>
        /// 刷新解锁数量或状态
        /// </summary>
        public void RefreshPreposeUnlockBtn(ClientEvent clientEvent = null, object[] args = null)
        {
            // The optional event parameters let this serve both as an event handler and as a
            // direct call. When visiting another player's home the prerequisite button is not set
            // up, but the refresh below still runs and hides the unlock buttons.
            if (!Client.Ins.Home.Vo.isNoMyHome)
            {
                DecoratePosInfo preposeUnlockPosInfo = Client.Ins.Home.GetDecoratePosInfo(PreposeUnlockID);
                UnlockUnlockPrepose.Init(this);
                UnlockUnlockPrepose.SetUnlockState(preposeUnlockPosInfo.IsUnlock);
            }
            RefreshUnlockState();
            RefreshBtn();
        }

        /// <summary>
        /// 刷新解锁等级要求的物品解锁状态
        /// </summary>
        public void RefreshUnlockState()
        {
            if (!Client.Ins.Home.Vo.isNoMyHome)
            {
                DecoratePosData posData = Client.Ins.Home.GetDecoratePosData(DecoratePosID);
                // The button shows the slot's required level and counts as met once the player's
                // current level reaches it: UnlockLevel 5 with NowLevel 5 is met, NowLevel 4 is
                // not.
                UnlockUnlockLevel.Init(this, posData.UnlockLevel);
                UnlockUnlockLevel.SetUnlockState(posData.UnlockLevel <= Client.Ins.Experience.NowLevel);
            }
        }

        /// <summary>
        /// 刷新按钮
        /// </summary>
        public void RefreshBtn()
        {
            if (Client.Ins.Home.Vo.isNoMyHome)//进别人家需要直接隐藏所有物品解锁按钮
            {
                UnlockUnlock.SetActive(false);
                obj_BtnUnlock.SetActive(false);
            }
            else
            {
                if (curDecoratePosInfo.IsUnlock)//已解锁
                {
                    UnlockUnlock.SetActive(false);
                    obj_BtnUnlock.SetActive(false);
                }
                else//未解锁
                {
                    // The unlock button appears only when every requirement holds: the level
                    // requirement and, when a prerequisite slot is configured and its button
                    // assigned, the prerequisite's state too. Example: level met but prerequisite
                    // still locked gives false, so the requirement panel shows instead.
                    bool isShowUnlockBtn = UnlockUnlockLevel.IsUnlockUnlockUnlock;
                    if (PreposeUnlockID > 0 && UnlockUnlockPrepose != null)
                    {
                        isShowUnlockBtn = isShowUnlockBtn && UnlockUnlockPrepose.IsUnlockUnlockUnlock;
                    }

                    if (isShowUnlockBtn)
                    {
                        UnlockUnlock.SetActive(false);
                        obj_BtnUnlock.SetActive(true);
                    }
                    else
                    {
                        UnlockUnlock.SetActive(true);
                        obj_BtnUnlock.SetActive(false);
                    }
                }
            }


            // The decorate button is always hidden here; only SetBtnDecorateState can show it
            // again.
            obj_BtnDecorate.SetActive(false);
        }

        /// <summary>
        /// 解锁装饰物
        /// </summary>
        public void UnlockDecorate()
        {
            // RefreshImage shows the unlocked sprites and hides the broken object. With an
            // animator both are reactivated so the Unlock animation can move between them, and
            // OnUnlockAnimHalf or OnUnlockAnimFinish_Brush hides the broken object later. Without
            // an animator the slot switches at once.
            RefreshImage();
            if (animator != null)
            {
                Obj_Broken.gameObject.SetActive(true);
                Obj_Unlock.gameObject.SetActive(true);
                animator.SetTrigger("Unlock");
                if (animType == DecoratePosAnimType.Brush)
                {
                    SetFXBrushState(true);
                }
            }
        }

        /// <summary>
        /// 解锁消失动作
        /// </summary>
        public void OnUnlockAnimHalf()
        {
            // Hides the broken object that UnlockDecorate left visible and plays a smoke effect at
            // each unlocked sprite, parented to this slot.
            Obj_Broken.gameObject.SetActive(false);
            foreach (SpriteRenderer imgUnlock in Imgs_Unlock)
            {
                EffectManager3D.Ins.PlayEffect("FX/DecorationsSmoke", imgUnlock.transform.position, 1f, transform, 1f, false);
            }
        }

        /// <summary>
        /// 解锁动作完成回调 刷子
        /// </summary>
        public void OnUnlockAnimFinish_Brush()
        {
            // Brush variant of the unlock finish: hides the broken object and schedules the brush
            // effect to close.
            Obj_Broken.gameObject.SetActive(false);
            SetFXBrushState(false);
        }

        /// <summary>
        /// 更换装饰物
        /// </summary>
        public void ChangeDecorate()
        {
            if (animator != null)
            {
                if (animType == DecoratePosAnimType.Brush)
                {
                    // The current sprite and position are copied to the second renderer before
                    // RefreshImage overwrites the first with the new item. The old image therefore
                    // stays visible under the brush until OnChangeAnimFinish_Brush hides it.
                    Imgs_Unlock[1].sprite = Imgs_Unlock[0].sprite;
                    Imgs_Unlock[1].transform.position = Imgs_Unlock[0].transform.position;
                    RefreshImage();
                    Imgs_Unlock[0].gameObject.SetActive(true);
                    Imgs_Unlock[1].gameObject.SetActive(true);
                    SetFXBrushState(true);
                }

                animator.SetTrigger("Change");
            }
            else
            {
                // Without an animator the new item appears immediately.
                RefreshImage();
            }
        }

        /// <summary>
        /// 更换动作消失动作
        /// </summary>
        public void OnChangeAnimHalf()
        {
            // For non-brush changes the sprite swap happens here, at the halfway point, under the
            // smoke effects.
            RefreshImage();
            foreach (SpriteRenderer imgUnlock in Imgs_Unlock)
            {
                EffectManager3D.Ins.PlayEffect("FX/DecorationsSmoke", imgUnlock.transform.position, 1f, transform, 1f, false);
            }
        }

        /// <summary>
        /// 更换动作完成回调 刷子
        /// </summary>
        public void OnChangeAnimFinish_Brush()
        {
            // Removes the outgoing copy made in ChangeDecorate and schedules the brush effect to
            // close.
            Imgs_Unlock[1].gameObject.SetActive(false);
            SetFXBrushState(false);
        }

        /// <summary>
        /// 设置刷子特效状态
        /// </summary>
        private void SetFXBrushState(bool isActive)
        {
            // With no effect assigned the method only logs and returns, so unlock and change still
            // proceed without the brush effect.
            if (FX_Brush == null)
            {
                Debug.Log("未找到云雾特效");
                return;
            }

            if (isActive)
            {
                // A pending delayed close from an earlier animation is stopped first; otherwise it
                // could hide the effect two seconds into this new animation.
                if (FX_Brush_DelayClose != null)
                {
                    StopCoroutine(FX_Brush_DelayClose);
                }
                FX_Brush.gameObject.SetActive(true);
                // Stop before Play restarts the particle system from the beginning even if it was
                // still running.
                FX_Brush.Stop();
                FX_Brush.Play();
            }
            else
            {
                // Closing waits two seconds in DelayCloseFXBrush; the stored handle lets a later
                // activation cancel it.
                FX_Brush_DelayClose = StartCoroutine(DelayCloseFXBrush());
            }
        }

        /// <summary>
        /// 延迟关闭刷子特效
        /// </summary>
        private IEnumerator DelayCloseFXBrush()
        {
            yield return new WaitForSeconds(2);
            FX_Brush.gameObject.SetActive(false);
        }

        /// <summary>
        /// 隐藏所有按钮
        /// </summary>
        public void HideAllBtn()
        {
            UnlockUnlock.SetActive(false);
            obj_BtnUnlock.SetActive(false);
            obj_BtnDecorate.SetActive(false);
        }

        /// <summary>
        /// 设置装饰按钮状态
        /// </summary>
        /// <param name="isShow"></param>
        public void SetBtnDecorateState(bool isShow)
        {
            // Shown only if requested and the slot is unlocked, so a locked slot never gets the
            // decorate button.
            obj_BtnDecorate.SetActive(isShow && curDecoratePosInfo.IsUnlock);
        }

        public void EventUnLockFloorInGuide1(ClientEvent clientEvent,object[] args)
        {
            // The guide event reaches every enabled slot, but only the slot with ID 1801001
            // reacts. Unlike OnBtnUnlockClick it does not check IsUnlock first, and its callback
            // repeats the same post-unlock steps.
            if (DecoratePosID != 1801001)
            {
                return;
            }
            Client.Ins.Home.UnlockDecoratePos(DecoratePosID, () =>
            {
                UnlockDecorate();
                RefreshBtn();

                //播放音效  解锁装饰位
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Clean);

                if (DecoratePosID == HomeModel.TerracePosID)
                {
                    Client.Ins.Home.Vo.curCakeNum = Client.Ins.Home.GetMaxCakeNum();
                    HomeManager.Ins.cake.Init();
                    HomeMainBoard.Ins.RefreshFriendActive();
                }
                ShowBtnLevelGuide();
                if (Client.Ins.Home.GetDecorateItemBagInfo(curDecoratePosInfo.DecorateItemID, true).TotalNum == 1)
                {
                    FX.EffectManager.Ins.ShowExpHomeEffect(obj_AllButton.transform,
                        Client.Ins.Home.GetDecorateItemData(curDecoratePosInfo.DecorateItemID).Exp, true,
                        () =>
                        {
                            // 房间升级的事件
                            HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                            ShowBtnLevel(false);
                        });
                }
                Debug.LogError("清扫装饰位");
                // Example: 1801001 % 100 is 1, so this slot takes the floor branch and raises
                // EventUnlockFloor. An ID ending in 02 raises EventUnlockWall, and any other ID
                // raises neither.
                if (DecoratePosID % 100 == 1)
                {
                    Debug.LogError("解锁地板");
                    //引导完成打点
                    if (LoadingDialog.IsNewDevice && Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
                    {
                        StatEvent.Novice_Guide_Clean_Floor.Trigger();
                    }
                    TaskEvent.EventUnlockFloor.Trigger(-1);
                }
                else if (DecoratePosID % 100 == 2)
                {
                    Debug.LogError("解锁墙壁");
                    TaskEvent.EventUnlockWall.Trigger(-1);
                }

                HideGuideDialogs();
                NextGuiding();
                if (!Client.Ins.HomeCallForIdeas.isUnLock)
                {
                    if (Client.Ins.Home.Config.DecoratePosID2RoomID[DecoratePosID] == 2)
                    {
                        Client.Ins.HomeCallForIdeas.CheckUnlock();
                        if (Client.Ins.HomeCallForIdeas.isUnLock)
                        {
                            HomeMainBoard.Ins.RefreshCallForIdeas();
                        }
                    }
                }
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
                {
                    StatEvent.Novice_Guide_Clean_Restaurant.Trigger();
                }
            });
        }
        #region 按钮事件

        /// <summary>
        /// 解锁装饰位按钮点击回调
        /// </summary>
        public void OnBtnUnlockClick()
        {
            // Clicks on an already unlocked slot stop here, so no unlock request is made for it.
            if (curDecoratePosInfo.IsUnlock)
            {
                Debug.Log("已经解锁");
                return;
            }
            // The steps below run in the callback passed to UnlockDecoratePos. Their order matters
            // for the guide: ShowBtnLevelGuide checks the current small step before NextGuiding
            // advances it.
            Client.Ins.Home.UnlockDecoratePos(DecoratePosID, () =>
            {
                UnlockDecorate();
                RefreshBtn();

                //播放音效  解锁装饰位
                AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Clean);

                if (DecoratePosID == HomeModel.TerracePosID)
                {
                    // Unlocking the terrace slot fills the cake count to its maximum and
                    // reinitializes the cake and the friend display.
                    Client.Ins.Home.Vo.curCakeNum = Client.Ins.Home.GetMaxCakeNum();
                    HomeManager.Ins.cake.Init();
                    HomeMainBoard.Ins.RefreshFriendActive();
                }
                ShowBtnLevelGuide();
                // The experience effect plays only when the bag total for this item is exactly 1.
                // Its completion triggers the level and experience refresh and hides the level
                // button shown for the guide.
                if (Client.Ins.Home.GetDecorateItemBagInfo(curDecoratePosInfo.DecorateItemID, true).TotalNum == 1)
                {
                    FX.EffectManager.Ins.ShowExpHomeEffect(obj_AllButton.transform,
                        Client.Ins.Home.GetDecorateItemData(curDecoratePosInfo.DecorateItemID).Exp, true,
                        () =>
                        {
                            // 房间升级的事件
                            HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                            ShowBtnLevel(false);
                        });
                }
                Debug.LogError("清扫装饰位");
                if (DecoratePosID % 100 == 1)
                {
                    Debug.LogError("解锁地板");
                    //引导完成打点
                    if (LoadingDialog.IsNewDevice && Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
                    {
                        // Counted only on a new device during big step 0 of the guide.
                        StatEvent.Novice_Guide_Clean_Floor.Trigger();
                    }
                    TaskEvent.EventUnlockFloor.Trigger(-1);
                }
                else if (DecoratePosID % 100 == 2)
                {
                    Debug.LogError("解锁墙壁");
                    TaskEvent.EventUnlockWall.Trigger(-1);
                }

                HideGuideDialogs();
                NextGuiding();
                if (!Client.Ins.HomeCallForIdeas.isUnLock)
                {
                    // Call-for-ideas is rechecked only while it is still locked, and only for
                    // slots the config maps to room 2. The dictionary indexer throws if this slot
                    // ID has no entry.
                    if (Client.Ins.Home.Config.DecoratePosID2RoomID[DecoratePosID] == 2)
                    {
                        Client.Ins.HomeCallForIdeas.CheckUnlock();
                        if (Client.Ins.HomeCallForIdeas.isUnLock)
                        {
                            HomeMainBoard.Ins.RefreshCallForIdeas();
                        }
                    }
                }
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
                {
                    StatEvent.Novice_Guide_Clean_Restaurant.Trigger();
                }
            });

        }

        /// <summary>
        /// 装饰按钮点击回调
        /// </summary>
        public void OnBtnDecorateClick()
        {
            // The Guide30 step is advanced on every click, before the scene checks and even when
            // the click is then rejected.
            Client.Ins.Guide.Guide30.NextGuide();
            if (FX.EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                // In the home scene, clicks count only while this slot's room is in decorate mode.
                if (!HomeManager.Ins.IsRoomInDecorateState(_Room.RoomID))
                {
                    Debug.Log("不在装修界面");
                    return;
                }

                HomeDecorateBoard.Ins.ClickDecoratePos(curDecoratePosInfo);
            }
            else if (FX.EffectManager.Ins.sceneType == LoadingScene.HomeStarDesignScene)
            {
                HomeStarDecorateBoard.Ins.ClickDecoratePos(curDecoratePosInfo);
            }
            Debug.Log("装潢按钮");
        }

        /// <summary>
        /// 解锁物品按钮点击回调
        /// </summary>
        public void OnBtnUnlockUnlockLevelClick()
        {
            DecoratePosData posData = Client.Ins.Home.GetDecoratePosData(DecoratePosID);
            CommonTip.Show(string.Format(LocalizedUtil.T("GAME_DECORATEPOS_ONBTNUNLOCKUNLOCKLEVELCLICK"), posData.UnlockLevel));
        }

        /// <summary>
        /// 解锁物品按钮点击回调
        /// </summary>
        public void OnBtnUnlockUnlockPreposeClick()
        {
            // Looks up the prerequisite slot in the scene, moves the camera to its unlock button
            // and points an arrow at it.
            DecoratePos preposeUnlockPos = HomeManager.Ins.GetDecoratePos(PreposeUnlockID);
            if (preposeUnlockPos == null)
            {
                Debug.LogError("未找到前置装饰位：" + PreposeUnlockID);
                return;
            }
            CameraManager.Ins.MoveToTargetPos(preposeUnlockPos.obj_BtnUnlock.transform.position);
            preposeUnlockPos.ArrowAnim();
        }

        /// <summary>
        /// 解锁物品箭头动画
        /// </summary>
        public void ArrowAnim()
        {
            // hasArrow blocks a second arrow until the current arrow's completion callback clears
            // it.
            if (hasArrow)
                return;

            hasArrow = true;
            Vector3 arrowPos = obj_BtnUnlock.transform.position;
            // The arrow goes one unit above whichever element is visible: the unlock button if it
            // is active, otherwise the requirement panel.
            if (obj_BtnUnlock.activeInHierarchy)
            {
                arrowPos.y += 1;
                EffectManager3D.Ins.ArrowEffect(arrowPos,0f,3f,
                    () =>
                    {
                        hasArrow = false;
                    }, obj_BtnUnlock.transform);
            }
            else
            {
                arrowPos = UnlockUnlock.transform.position + new Vector3(0, 1, 0);
                EffectManager3D.Ins.ArrowEffect(arrowPos, 0f, 3f,
                    () =>
                    {
                        hasArrow = false;
                    }, UnlockUnlock.transform);
            }
        }

        #endregion 按钮事件

        /// <summary>
        /// 设置装饰区域占用
        /// </summary>
        public void SetAreaOccupy()
        {
            // A height of 0 marks no cells, and a negative height marks none either because the
            // loops never run. ColliderGrids must be set whenever height is nonzero.
            if (height == 0) return;
            foreach (var item in ColliderGrids)
            {
                // Each grid cell is extended over height layers, with the axes permuted by
                // direction. Example with cell (3,5) and height 2: Floor marks (3,0,5) and
                // (3,1,5); WallFront marks (0,3,5) and (1,3,5); WallRight marks (5,3,0) and
                // (5,3,1).
                switch (ColliderDirection)
                {
                    case WallType.Floor:
                        for (int j = 0; j < height; j++)
                        {
                            _Room.SetAreaOccupy((int)item.x, j, (int)item.y, HomeCollisionLayer.Decorate);
                        }
                        break;
                    case WallType.WallFront:
                        for (int j = 0; j < height; j++)
                        {
                            _Room.SetAreaOccupy( j,(int)item.x, (int)item.y, HomeCollisionLayer.DecorateWall);
                        }
                        break;

                    case WallType.WallRight:
                        for (int j = 0; j < height; j++)
                        {
                            _Room.SetAreaOccupy((int)item.y, (int)item.x, j, HomeCollisionLayer.DecorateWall);
                        }
                        break;
                    default:
                        Debug.LogError("错误的固定装饰物碰撞类型");
                        break;
                }
            }
        }

        #region 装潢引导
        /// <summary>
        /// 隐藏引导界面
        /// </summary>
        private void HideGuideDialogs()
        {
            if (Client.Ins.Guide.IsGuiding && (Client.Ins.Guide.NowGuidingBigStep == 0) || (Client.Ins.Guide.NowGuidingBigStep == 20))
            {
                // Each singleton is checked before use, so the dialogs close only if those
                // managers exist in the scene.
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }

                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }
            }
        }

        /// <summary>
        /// 进行下一步引导
        /// </summary>
        private void NextGuiding()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                // Each guide flow advances one step and then rechecks, so the next tutorial prompt
                // can appear after the unlock.
                Client.Ins.Guide.Guide1.UpStep(1);
                Client.Ins.Guide.Guide1.CheckGuide();
            }
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                Client.Ins.Guide.Guide21.UpStep(1);
                Client.Ins.Guide.Guide21.CheckGuide();
            }
        }

        /// <summary>
        /// 显示经验按钮
        /// </summary>
        private void ShowBtnLevelGuide()
        {
            // Shows the level button only at small step 11 of big step 0.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 && Client.Ins.Guide.NowGuidingSmallStep(0) == 11)
            {
                ShowBtnLevel(true);
            }
        }

        /// <summary>
        /// 显示经验按钮
        /// </summary>
        private void ShowBtnLevel(bool isShow)
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                // With isShow true, upDataBtns is activated but every one of its children is
                // deactivated, and btnLevel is activated; false does the reverse.
                HomeMainBoard.Ins.upDataBtns.SetActive(isShow);
                for (int i = 0; i < HomeMainBoard.Ins.upDataBtns.transform.childCount; i++)
                {
                    HomeMainBoard.Ins.upDataBtns.transform.GetChild(i).gameObject.SetActive(!isShow);
                }

                HomeMainBoard.Ins.btnLevel.SetActive(isShow);
            }
        }
        #endregion


        #region 星星设计
        /// <summary>
        /// 初始化庄园
        /// </summary>
        public void InitStarDesign(Room room)
        {
            _Room = room;
            // Star-design setup reads slot info from module and refreshes only the sprites and
            // occupancy. It neither sets up the unlock buttons nor subscribes to the prerequisite
            // event.
            curDecoratePosInfo = module.GetDecoratePosInfo(DecoratePosID);
            if (animType == DecoratePosAnimType.Brush && FX_Brush != null)
            {
                FX_Brush.gameObject.SetActive(false);
            }

            RefreshImage();
            SetAreaOccupy();

            if (HaveTable)
            {
                wallTable.Init(room, TableSize_X, TableSize_Y, this);
            }
        }

        /// <summary>
        /// 刷新装饰位图片
        /// </summary>
        public void ReloadStarDecoratePos()
        {
            curDecoratePosInfo = module.GetDecoratePosInfo(DecoratePosID);
            RefreshImage();
            // RefreshBtn still reads Client.Ins.Home.Vo for the visiting check, even in star
            // design.
            RefreshBtn();
            SetAreaOccupy();
            if (HaveTable)
            {
                wallTable.ReloadWall();
            }
        }
        #endregion

        #region 星星闪光

        /// <summary>
        /// Created on the first Shine call from HomeStarDesignManager's shine shader, and then
        /// shared by every unlock renderer of this slot.
        /// </summary>
        Material shineMat;

        //闪烁耀动
        public void Shine(float shineTime, float delayTime, ShineType shineType, float score, bool needNumber)
        {
            Debug.Log(shineType.ToString() + score.ToString());

            if (shineMat == null)
            {
                shineMat = new Material(HomeStarDesignManager.Ins.ShaderShine);
            }
            if (animType == DecoratePosAnimType.Brush)
            {
                // Brush mode flashes only the first renderer, because the second is hidden outside
                // change animations.
                Imgs_Unlock[0].material = shineMat;
                Imgs_Unlock[0].material.SetFloat("_Brightness", 1f);
                // Brightness rises from 1 to 1.5 over half of shineTime after delayTime, then
                // falls back to 1 over the other half. With shineTime 1 that is 0.5 s up and 0.5 s
                // down, and the score popup appears when the rising tween starts.
                Imgs_Unlock[0].material.DOFloat(1.5f, "_Brightness", shineTime / 2f).OnStart(() =>

                {
                    EffectManager3D.Ins.HomeSDAddScore(obj_AllButton.transform.position, (int)score, shineType, null, HomeStarDesignManager.Ins.CanvasWorld.transform);
                }).OnComplete(() =>
                {
                    Imgs_Unlock[0].material.DOFloat(1f, "_Brightness", shineTime / 2f);
                }).SetDelay(delayTime);
            }
            else
            {
                for (int i = 0; i < Imgs_Unlock.Length; i++)
                {
                    // A per-iteration copy is needed because the tween callbacks run later and a
                    // C# for-loop variable is shared across iterations.
                    int index = i;
                    Imgs_Unlock[index].material = shineMat;
                    Imgs_Unlock[index].material.SetFloat("_Brightness", 1f);
                    Imgs_Unlock[index].material.DOFloat(1.5f, "_Brightness", shineTime / 2f).OnStart(() =>
                    {
                        // Only the first renderer raises the score popup, so it appears once per
                        // Shine however many renderers there are.
                        if (index == 0)
                        {
                            EffectManager3D.Ins.HomeSDAddScore(obj_AllButton.transform.position, (int)score, shineType, null, HomeStarDesignManager.Ins.CanvasWorld.transform);
                        }

                    }).OnComplete(() =>
                    {
                        Imgs_Unlock[index].material.DOFloat(1f, "_Brightness", shineTime / 2f);

                    }).SetDelay(delayTime);
                }
            }
        }

        #endregion
    }
}
