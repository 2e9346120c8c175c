/*
 * Runs the first tutorial as a numbered step machine: each call to CheckGuide reads Step, rebuilds
 * the main-board button layout for that step, then sets up that step's highlight mask, hand or
 * arrow hints, camera move or dialogue. Steps end in one of three ways: they advance straight away
 * with UpStep and CheckGuide, they advance inside a camera or scene callback, or they wait for an
 * outside UpStep and CheckGuide call. Board cells come from one twelve-cell block (736 to 888,
 * rows 50 apart). CheckGuideMissingItem respawns any tutorial item that has vanished before a step
 * points at it. EndGuide undoes the locks that the steps put in place.
 */
using Game;
using UnityEngine;
using UI;
using System.Collections.Generic;
using System;
using XUI;

namespace GameClient
{
    public class Guide1 : BaseGuide
    {
        public static string GuideName
        {
            get
            {
                return "1";
            }
        }

        /// <summary>
        /// 显示特殊订单移动镜头期间点击冰雪不会消失
        /// </summary>
        public bool MoveCameraCantClickSnow;

        /// <summary>
        /// Whitelist of main-board buttons that stay visible for the current step; HideAllMainBtns
        /// clears and refills it on every call.
        /// </summary>
        List<GameObject> btnsNeedShow = new List<GameObject>();
        /// <summary>
        /// Scratch list used only inside HideAllBtns: it starts as every main button and ends as
        /// the buttons to hide.
        /// </summary>
        List<GameObject> ArrBtns = new List<GameObject>();
        /// <summary>
        /// Registers under key "1", the same value GuideName returns.
        /// </summary>
        public Guide1()
        {
            GuideKey = GuideName;
        }
        /// <summary>
        /// Advances only when exactly one level-1 FruitCandy is on the map. With two it stays on
        /// the current step. In every case it then clears the arrow tip left on the level-4
        /// CropCandy.
        /// </summary>
        public void GetFruitCount() 
        {
            var lst = Client.Ins.Book.GetFromMapCount(MergeForestItemType.FruitCandy, 1, false, false);
            if (lst.Count == 1)
            {
                UpStep();
                CheckGuide();
            }

            Client.Ins.Book.GetFromMap(MergeForestItemType.CropCandy, 4, false, false).item.mHUDDisplay.DespawnArrowTips();
        }

        /// <summary>
        /// Entry point, called again after every step change; the switch below decides what each
        /// step shows.
        /// </summary>
        public override void CheckGuide()
        {
            IsActive = true;
            // Steps 11 to 14 run on the home board (see the HomeMainBoard checks below), so the
            // main-board button layout is left alone for them.
            if (!new List<int>() { 11, 12, 13, 14 }.Contains(Step))
            {
                HideAllMainBtns(Step);
            }

            // From step 15 on, home entry is switched off on every call; only EndGuide switches it
            // back on.
            if (Step >= 15)
            {
                HomeTileManager.Ins?.home.isCanGoinHome(false);
            }

            // Steps 25 and 26 are re-chosen from the special order's live state. For example, a
            // resume at 26 while the order is still Produce runs step 25. Any other state keeps
            // the stored step.
            if (Step == 25 || Step == 26)
            {
                if (Client.Ins.Order.SpecialOrderCharacter.OrderState == OrderCharacterState.Produce)
                {
                    Step = 25;
                }
                else if (Client.Ins.Order.SpecialOrderCharacter.OrderState == OrderCharacterState.Finish)
                {
                    Step = 26;
                }
            }

            switch (Step)
            {
                case 0:
                    HideAllGridItems();
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 0);
                    index = 0;
                    CheckTalkGuideStep(true);
                    break;
                case 1:
                    // The three cells must each hold a level-1 SnowWhiteToken; any empty or
                    // foreign cell gets a new one before the hint is drawn.
                    int[] grid = new int[] { 786, 837, 887 };
                    CheckGuideMissingItem(grid, MergeForestItemType.SnowWhiteToken, 1);

                    // The tutorial cells go through HideOtherItems with true, and the other nine
                    // cells of the block go through it with false.
                    GameManager.Ins.HideOtherItems(grid, true);
                    GameManager.Ins.HideOtherItems(new int[] { 736, 737, 738, 787, 788, 836, 838, 886, 888 }, false);
                    // Only the item in 786 may be dragged during this step.
                    GameManager.Ins.SetItemMoveStateInGuide(786, new int[] { 786 });
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 786, 837, 887 });
                    SmoothFollow.Ins.SetGuideMaskActive(true);
                    SmoothFollow.Ins.IsCanMove = false;
                    SmoothFollow.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.1f, 0.12f, 0);
                    GuideTalkTip.Show(0);
                    // Cell centres are in map-camera space and go through
                    // GetPos_MapCameraToMainCamera before the hand is drawn from 786 to 837.
                    Vector3 startPos = GetPos_MapCameraToMainCamera(GameManager.Ins.AllGridItems[786].centerPos);
                    Vector3 pos2 = GetPos_MapCameraToMainCamera(GameManager.Ins.AllGridItems[837].centerPos);
                    GuideHand.Show(startPos, pos2);
                    break;
                case 2:
                    GameManager.Ins.HideOtherItems(new int[] { 736, 737, 738, 787, 788, 836, 838, 886, 888 }, false);
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 1);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 3:
                    GameManager.Ins.HideOtherItems(new int[] { 736, 737, 738, 787, 788, 836, 838, 886, 888 }, false);
                    GuideTalkTip.Show(1);
                    // Needs the level-2 SnowWhite. If none is on the map, one is spawned into the
                    // first bad cell of 837 and 887 only (isUnique), and then looked up again.
                    var useBirdItem = Client.Ins.Book.GetFromMap(MergeForestItemType.SnowWhite, 2, false, false);
                    if (useBirdItem == null)
                    {
                        var girds = new int[] { 837, 887 };
                        CheckGuideMissingItem(girds, MergeForestItemType.SnowWhite, 2, true);
                        useBirdItem = Client.Ins.Book.GetFromMap(MergeForestItemType.SnowWhite, 2, false, false);
                    }

                    useBirdItem.item.SetItemMoveState(true);
                    Vector3 itemPos = useBirdItem.item.gameItemInfo.CurrentGridItem.centerPos;
                    // The camera targets a point 3 units right of the item at z -10. The hand from
                    // the item to the special building is drawn only after the move ends, and the
                    // positions are converted at that moment.
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(itemPos.x + 3, itemPos.y, -10), 1f, () =>
                    {
                        Vector3 charPos = TerrainBuildingManager.Ins.SpecialBuilding.transform.position;
                        itemPos = GetPos_MapCameraToMainCamera(itemPos);
                        charPos = GetPos_MapCameraToMainCamera(charPos);
                        GuideHand.Show(itemPos, charPos);
                    });
                    break;
                case 4:
                    // Nothing is set up here, so the guide only leaves step 4 through an UpStep
                    // and CheckGuide call made outside this switch.
                    break;
                case 5:
                    if (SmoothFollow.Ins != null)
                    {
                        SmoothFollow.Ins.IsCanMove = false;
                    }
                    HideAllGridItems();
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 2);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 6:
                    HideAllGridItems();
                    CartoonMotionDialog.Show();
                    // Opens the jump-guide UI for this guide at step 6; step 8 closes it again
                    // with BackTo.
                    JumpGuideGo.Show("Guide1", 6);
                    break;
                case 7:
                    // Pass-through step: it moves on to 8 in the same call.
                    UpStep();
                    CheckGuide();
                    break;
                case 8:

                    UIMod<ModJumpGuide>.Ins.BackTo();

                    HideAllGridItems();
                    if (SmoothFollow.Ins != null)
                    {
                        // The sweep value scales with screen height and canvas scale: a 1080-pixel
                        // screen at scale 1 gives 20, and 2160 gives 40. The step advances only in
                        // the callback, so if there is no SmoothFollow the guide stays on 8.
                        SmoothFollow.Ins.MoveToAllMapInGuide1(20f * Screen.height / 1080f / SUtility.GetCanvasScale(), () =>
                        {
                            UpStep();
                            CheckGuide();
                        });
                    }
                    break;
                case 9:
                    HideAllGridItems();
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 3);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 10:

                    HideAllGridItems();

                    // Home entry is unlocked but kept off while the camera travels to the go-home
                    // object. It is turned on and the mask is shown 20 units right of it only
                    // after arrival.
                    Client.Ins.Home.UnlockHomeFunction();
                    HomeTileManager.Ins?.home.isCanGoinHome(false);
                    var pos1 = HomeTileManager.Ins.home.obj_GoHome.transform.position;
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(pos1.x, pos1.y, -10), 1, () =>
                    {
                        HomeTileManager.Ins?.home.isCanGoinHome(true);
                        BlackTipMask.Show(new Vector3(pos1.x + 20, pos1.y));
                    });

                    break;
                case 11:
                    // If the home board is already up the step runs now; otherwise the home scene
                    // is loaded, and the step runs on a later CheckGuide once the board exists.
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step11();
                    }
                    else
                    {
                        GoingHome(11);
                    }
                    break;
                case 12:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step12();
                    }
                    else
                    {
                        GoingHome(12);
                    }
                    break;
                case 13:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step13();
                    }
                    else
                    {
                        GoingHome(13);
                    }
                    break;
                case 14:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step14();
                    }
                    else
                    {
                        GoingHome(14);
                    }
                    break;
                case 15:
                    // Advances to 16 and raises the tutorial event without calling CheckGuide, so
                    // step 16 waits for the next outside call.
                    UpStep();
                    TaskEvent.TutorialStep.Trigger("1");
                    Client.Ins.DialogQueue.gudieTask = true;
                    break;
                case 16:
                    int[] grid1 = new int[] { 736, 836, 886 };
                    // Cells 736, 836 and 886 must each hold a level-1 CropCandy; the hand then
                    // drags 736 onto 836.
                    CheckGuideMissingItem(grid1, MergeForestItemType.CropCandy, 1);

                    GameManager.Ins.HideOtherItems(new int[] { 736, 737, 738, 787, 788, 836, 838, 886, 888 }, true);
                    GameManager.Ins.SetItemMoveStateInGuide(736, new int[] { 736 });
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 736, 786, 836, 886 });
                    SmoothFollow.Ins.SetGuideMaskActive(true);
                    SmoothFollow.Ins.IsCanMove = false;
                    SmoothFollow.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.08f, 0.08f, 0);
                    GuideTalkTip.Show(2);
                    Vector3 itemPos1 = GameManager.Ins.AllGridItems[736].centerPos;
                    Vector3 itemPos2 = GameManager.Ins.AllGridItems[836].centerPos;
                    itemPos1 = GetPos_MapCameraToMainCamera(itemPos1);
                    itemPos2 = GetPos_MapCameraToMainCamera(itemPos2);
                    GuideHand.Show(itemPos1, itemPos2);
                    break;
                case 17:
                    // MergeItemIndex is the cell where the last merge left its result; that cell
                    // plus 838 and 888 must hold level-2 CropCandy.
                    int[] grid2 = new int[] { MergeItemIndex, 838, 888 };
                    CheckGuideMissingItem(grid2, MergeForestItemType.CropCandy, 2);

                    GameManager.Ins.SetItemMoveStateInGuide(MergeItemIndex, new int[] { MergeItemIndex });
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 836, 837, 838, 886, 887, 888 });
                    SmoothFollow.Ins.SetGuideMaskActive(true);
                    SmoothFollow.Ins.IsCanMove = false;
                    SmoothFollow.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.22f, 0.2f, 0);
                    GuideTalkTip.Show(3);
                    Vector3 itemPos3 = GameManager.Ins.AllGridItems[MergeItemIndex].centerPos;
                    Vector3 itemPos4 = GameManager.Ins.AllGridItems[838].centerPos;
                    itemPos3 = GetPos_MapCameraToMainCamera(itemPos3);
                    itemPos4 = GetPos_MapCameraToMainCamera(itemPos4);
                    GuideHand.Show(itemPos3, itemPos4);
                    break;
                case 18:
                    int[] grid3 = new int[] { MergeItemIndex, 737, 787 };
                    // Level 3 this time, in MergeItemIndex, 737 and 787. The mask covers the whole
                    // block, and the mask root keeps the offset set in step 17.
                    CheckGuideMissingItem(grid3, MergeForestItemType.CropCandy, 3);

                    GameManager.Ins.SetItemMoveStateInGuide(MergeItemIndex, new int[] { MergeItemIndex });
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 736, 737, 738, 786, 787, 788, 836, 837, 838, 886, 887, 888 });
                    SmoothFollow.Ins.SetGuideMaskActive(true);
                    SmoothFollow.Ins.IsCanMove = false;
                    GuideTalkTip.Show(4);
                    Vector3 itemPos5 = GameManager.Ins.AllGridItems[MergeItemIndex].centerPos;
                    Vector3 itemPos6 = GameManager.Ins.AllGridItems[787].centerPos;
                    itemPos5 = GetPos_MapCameraToMainCamera(itemPos5);
                    itemPos6 = GetPos_MapCameraToMainCamera(itemPos6);
                    GuideHand.Show(itemPos5, itemPos6);
                    break;
                case 19:
                    // The board mask is turned off for this step; the single level-4 item at
                    // MergeItemIndex is respawned if absent, then made movable and marked with an
                    // arrow.
                    SmoothFollow.Ins.SetGuideMaskActive(false);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    var item = GameManager.Ins.AllGridItems[MergeItemIndex].gridInfo.CurrentItem;
                    if (item == null)
                    {
                        var grids = new int[] { MergeItemIndex };
                        CheckGuideMissingItem(grids, MergeForestItemType.CropCandy, 4);
                        item = GameManager.Ins.AllGridItems[MergeItemIndex].gridInfo.CurrentItem;
                    }
                    // Checked again because the respawn may still leave the cell empty; in that
                    // case only the talk tip is shown.
                    if (item != null)
                    {
                        item.SetItemMoveState(true);
                        UpItemArrows(item, 8, 1, -1.5f);
                    }
                    GuideTalkTip.Show(5);
                    break;
                case 20:
                    // Removes the step-19 arrow, then marks every level-1 FruitCandy on the map
                    // with an upward-offset arrow and makes it movable.
                    var p = Client.Ins.Book.GetFromMap(MergeForestItemType.CropCandy, 4, false, false);
                    p.item.mHUDDisplay.DespawnArrowTips();
                    var item2 = Client.Ins.Book.GetFromMapCount(MergeForestItemType.FruitCandy, 1, false, false);
                    foreach (var item5 in item2)
                    {
                        UpItemArrows(item5.item, 2, 0, 0.8f);
                        item5.item.SetItemMoveState(true);
                    }

                    GuideTalkTip.Show(6);
                    break;
                case 21:
                    if (SingleUiBehaviour<GuideTalkTip>.Ins)
                    {
                        SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                    }
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 5);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 22:
                    UpStep();
                    // Advances to 23 and raises the piece-created event with its fixed id;
                    // CheckGuide is not called here.
                    TaskEvent.EventOnCreatPiece.Trigger(110104);
                    Client.Ins.DialogQueue.gudieTask = true;
                    break;
                case 23:
                    Transform role = OrderManager.Ins.OrderCharacterArr[0].orderBubble.transform;
                    // Clicks on snow are blocked until the camera reaches the first order
                    // character's bubble; the callback clears the flag after the mask and arrow
                    // are placed.
                    MoveCameraCantClickSnow = true;
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(role.position.x, role.position.y, -10), 1f, () =>
                    {
                        BlackTipMask.Show(GetWorldToScreenPos(role.gameObject));
                        Transform tr = XUI.SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
                        TipsManager.Ins.InitArrowUI(tr, 2, 0, false, 0, -250, null);
                        MoveCameraCantClickSnow = false;
                    });
                    break;
                case 24:
                    if (TipsManager.Ins)
                    {
                        TipsManager.Ins.DespawnUITip();
                    }
                    // Steps 24, 25 and 26 share this body. The order dialog is opened only if it
                    // is not already open, and PointTips then masks its button node.
                    if (!SingleUiBehaviour<OrderDialog>.Ins)
                    {
                        OrderDialog.Show();
                    }
                    PointTips();
                    break;
                case 25:
                    if (TipsManager.Ins)
                    {
                        TipsManager.Ins.DespawnUITip();
                    }
                    if (!SingleUiBehaviour<OrderDialog>.Ins)
                    {
                        OrderDialog.Show();
                    }
                    PointTips();
                    break;
                case 26:
                    if (TipsManager.Ins)
                    {
                        TipsManager.Ins.DespawnUITip();
                    }
                    if (!SingleUiBehaviour<OrderDialog>.Ins)
                    {
                        OrderDialog.Show();
                    }
                    PointTips();
                    break;
                case 27:
                    if (TipsManager.Ins)
                    {
                        TipsManager.Ins.DespawnUITip();
                    }
                    // The mask, talk tip 7 and arrow wait until the camera reaches the main
                    // character, and they point at its first finish tip.
                    OrderManager.Ins.MoveToMainCharacter(new CallBack(() =>
                    {
                        var finishTip = OrderManager.Ins.mainCharacter.FinishTips[0];
                        BlackTipMask.Show(GetWorldToScreenPos(finishTip.gameObject));
                        GuideTalkTip.Show(7);
                        Transform tr = SingleUiBehaviour<BlackTipMask>.Ins.maskNode.transform;
                        TipsManager.Ins.InitArrowUI(tr, 2, 0, false, -10, -200, null);
                    }));
                    break;
                case 28:
                    if (TipsManager.Ins)
                    {
                        TipsManager.Ins.DespawnUITip();
                    }
                    if (SingleUiBehaviour<BlackTipMask>.Ins)
                    {
                        SingleUiBehaviour<BlackTipMask>.Ins.CloseDialogToMain();
                    }
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 6);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 29:
                    UpStep();
                    // Advances to 30 and raises the order-complete event with "-1"; the next step
                    // waits for an outside CheckGuide.
                    TaskEvent.EventOnCompleteOrder.Trigger("-1");

                    Client.Ins.DialogQueue.gudieTask = true;
                    break;
                case 30:
                    // Key clicks stay off until the camera reaches the level-1 RemainsCoin. If no
                    // coin exists even after trying to spawn one at 738, they stay off.
                    Client.Ins.Guide.canClickKey = false;
                    var meatPanGood = Client.Ins.Book.GetFromMap(MergeForestItemType.RemainsCoin, 1, false, false);
                    if (meatPanGood == null)
                    {
                        var grids = new int[] { 738 };
                        CheckGuideMissingItem(grids, MergeForestItemType.RemainsCoin, 1);
                        meatPanGood = Client.Ins.Book.GetFromMap(MergeForestItemType.RemainsCoin, 1, false, false);
                    }

                    if (meatPanGood != null)
                    {
                        Vector3 pos = meatPanGood.item.gameItemInfo.CurrentGridItem.centerPos;
                        SmoothFollow.Ins.MoveToDropArea(new Vector3(pos.x, pos.y, -10), 1f, () =>
                        {
                            SmoothFollow.Ins.IsCanMove = false;
                            UpItemArrows(meatPanGood.item, 2, 0, 0.5f);
                            Client.Ins.Guide.canClickKey = true;
                            meatPanGood.item.SetItemMoveState(true);
                        });
                    }

                    break;
                case 31:
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 7);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 32:
                    // Marks both stumps and falls through to 33 in the same call, which marks them
                    // again.
                    TreeStumpUpArrow();

                    UpStep();
                    CheckGuide();
                    break;
                case 33:
                    TreeStumpUpArrow();
                    // The camera goes to the stump in cell 933. Dialogue (1, 8) starts at once,
                    // without waiting for the move to end.
                    var item4 = GameManager.Ins.AllGridItems[933].gridInfo.CurrentItem.transform;

                    SmoothFollow.Ins.MoveToDropArea(new Vector3(item4.position.x, item4.position.y, -10), 1f, () =>
                    {
                        SmoothFollow.Ins.IsCanMove = false;
                    });
                    guideData = Client.Ins.Guide.GetGuideDataByID(1, 8);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 34:
                    TreeStumpUpArrow();
                    // Raises tutorial event "3", then advances to 35, where the same call chain
                    // ends the guide.
                    TaskEvent.TutorialStep.Trigger("3");
                    Client.Ins.DialogQueue.gudieTask = true;
                    UpStep();
                    CheckGuide();
                    break;
                case 35:
                    EndGuide();
                    break;
                default:
                    // Any step outside 0 to 35, including a negative one, ends the guide.
                    EndGuide();
                    break;
            }
        }

        /// <summary>
        /// Runs the base shutdown first, then marks the guide inactive and ended. It then releases
        /// the item-move, home-entry and camera locks the steps set, and lets the dialog queue show
        /// its next entry.
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            GameManager.Ins.ClearItemMoveStateInGuide(true);
            HomeTileManager.Ins?.home.isCanGoinHome(true);
            SmoothFollow.Ins.IsCanMove = true;
            Client.Ins.DialogQueue.TryDequeue();
        }

        private void TreeStumpUpArrow()
        {
            // Arrows go on whatever item currently sits in cells 882 and 933.
            var stump1 = GameManager.Ins.AllGridItems[882].gridInfo.CurrentItem;
            UpItemArrows(stump1, 2, 0, 0.8f);

            var stump2 = GameManager.Ins.AllGridItems[933].gridInfo.CurrentItem;
            UpItemArrows(stump2, 2, 0, 0.8f);
        }
        /// <summary>
        /// Wraps the HUD arrow call with a fixed 0 argument and a do-nothing callback; direction
        /// and offsets come from the caller, for example 2 with (0, 0.8) for stumps.
        /// </summary>
        public void UpItemArrows(Item item, int direction, float posX = 0, float posY = 0)
        {
            item.mHUDDisplay.InitArrowTips(item.transform, item, direction, 0, posX, posY, new CallBack(() => { }));
        }
        public void PointTips()
        {
            // The button node's local position goes through WorldToScreenPoint on the game camera
            // and then back through ScreenToWorldPoint. The mask gets the world x and y with the
            // screen point's z, and it appears after a 0.3-second delay.
            var node = SingleUiBehaviour<OrderDialog>.Ins.GetBtnPointNode();
            var posWorld = (Vector3)RectTransformUtility.WorldToScreenPoint(GameManager.Ins.gameCamera, node.transform.localPosition);
            Vector3 ptWorld = GameManager.Ins.gameCamera.ScreenToWorldPoint(posWorld);
            Utility.Ins.Delay(() =>
            {
                BlackTipMask.Show(new Vector3(ptWorld.x, ptWorld.y, posWorld.z));
            }, 0.3f);
        }
        private void HideAllGridItems()
        {
            // Passes every cell of the twelve-cell tutorial block to HideOtherItems with false.
            GameManager.Ins.HideOtherItems(new int[] { 736, 737, 738, 786, 787, 788, 836, 837, 838, 886, 887, 888 }, false);
        }

        /// <summary>
        /// A cell counts as missing when it is empty, or when its item reports a nowIndex other
        /// than that cell. Each missing cell gets its own spawn of the given type and level, and an
        /// error is logged. With isUnique, the loop stops after the first spawn: for {837, 887}
        /// with 837 empty, only 837 is filled. If anything was spawned, the area (default 0) is
        /// unlocked and its fog refreshed.
        /// </summary>
        public static void CheckGuideMissingItem(int[] allGuideGrid, MergeForestItemType type, int level = 1, bool isUnique = false, int area = 0)
        {
            bool IsMissing = false;
            foreach (int id in allGuideGrid)
            {
                if (GameManager.Ins.AllGridItems[id].gridInfo.CurrentItem == null || GameManager.Ins.AllGridItems[id].gridInfo.CurrentItem.gameItemInfo.nowIndex != id)
                {
                    IsMissing = true;
                    List<GridItem> grids = new List<GridItem>();
                    GridItem grid = GameManager.Ins.GetGridByIndex(id);
                    grids.Add(grid);
                    GameManager.Ins.SpawnItem(type, level, grids);
                    Debug.LogError("检测到引导物品缺失，重新生成" + type.ToString() + "，格子：" + id);
                    if (isUnique) break;
                }
            }

            if (IsMissing)
            {
                MergeForestGameModule.EventOnUnlockArea?.Trigger(area);
                MergeForestGameModule.EventOnRefreshFogArea?.Trigger(area);
            }
        }

        private void GoingHome(int step)
        {
            // Leaves the menu mod and loads HomeScene behind the loading dialog. The load callback
            // does nothing, so the step passed in is not used here.
            UIMod<ModMenu>.Ins.BackTo();
            LoadingDialog.OnShow();
            XUI.SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, (isSuccess) =>
            {
            });
        }

        private void Step11()
        {
            // Locks the home camera until Step14 frees it, and masks the unlock button of
            // decoration 1801001 at scale 0.6.
            CameraManager.Ins.canMove = false;
            var item = HomeManager.Ins.GetDecoratePos(1801001).obj_BtnUnlock;
            BlackTipMask.Show(GetUGUIPos_Home(item), 0.6f);
            GuideTalkTip.Show(16);

            JumpGuideGo.Show("Guide1", 11);
        }

        private void Step12()
        {
            // Closes the jump guide, mask and talk tip left by Step11, then moves straight on to
            // step 13.
            UIMod<ModJumpGuide>.Ins.BackTo();
            if (SingleUiBehaviour<BlackTipMask>.Ins)
            {
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (SingleUiBehaviour<GuideTalkTip>.Ins)
            {
                SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
            }

            UpStep();
            CheckGuide();
        }
        private void Step13()
        {
            // Starts dialogue set (1, 4); the step advances once that dialogue finishes.
            guideData = Client.Ins.Guide.GetGuideDataByID(1, 4);
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step14()
        {
            // Forces the back-to-main button visible before masking it and adding a direction-7
            // arrow under it; the home camera is then free to move again.
            SingleUiBehaviour<HomeMainBoard>.Ins.btnBackMain.SetActive(true);

            var item = SingleUiBehaviour<HomeMainBoard>.Ins.btnBackMain;
            BlackTipMask.Show(GetUGUIPos(item), 0.6f);
            TipsManager.Ins.InitArrowUI(item.transform, 7, 0, false, -10, -150, null);

            if (CameraManager.Ins != null)
            {
                CameraManager.Ins.canMove = true;
            }
        }

        /// <summary>
        /// 隐藏不需要的主界面按钮
        /// </summary>
        /// <param name="step"></param>
        private void HideAllMainBtns(int step)
        {
            // Cleared first so that one step's whitelist never carries into the next.
            btnsNeedShow.Clear();
            switch (step)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    // Steps 0 to 14 and 23 to 27 pass an empty whitelist, so every main button is
                    // hidden. Cases 11 to 14 are not reached from CheckGuide, which skips those
                    // steps.
                    HideAllBtns(btnsNeedShow);
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                    HideAllBtns(btnsNeedShow);
                    break;
                case 15:
                    // From here the whitelist grows with the tutorial. The kept buttons are
                    // visible but set non-clickable, and step 20 keeps only the order button.
                    var btns1 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin, SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Task };
                    btnsNeedShow.AddRange(btns1);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns1, false);
                    break;
                case 16:
                case 17:
                case 18:
                case 19:
                    var btns2 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin };
                    btnsNeedShow.AddRange(btns2);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns2, false);
                    break;
                case 20:
                    var btns3 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Order };
                    btnsNeedShow.AddRange(btns3);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns3, false);
                    break;
                case 21:
                case 22:
                    var btns4 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin, SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Task, SingleUiBehaviour<MainDialog>.Ins.guide_Order };
                    btnsNeedShow.AddRange(btns4);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns4, false);
                    break;
                case 23:
                case 24:
                case 25:
                case 26:
                case 27:
                    HideAllBtns(btnsNeedShow);
                    break;
                case 28:
                case 29:
                case 30:
                    var btns5 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin, SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Task, SingleUiBehaviour<MainDialog>.Ins.guide_Key, SingleUiBehaviour<MainDialog>.Ins.guide_Order };
                    btnsNeedShow.AddRange(btns5);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns5, false);
                    break;
                case 31:
                case 32:
                    var btns6 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin, SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Task, SingleUiBehaviour<MainDialog>.Ins.guide_Key, SingleUiBehaviour<MainDialog>.Ins.guide_Order, SingleUiBehaviour<MainDialog>.Ins.guide_Energy, SingleUiBehaviour<MainDialog>.Ins.guide_Options };
                    btnsNeedShow.AddRange(btns6);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns6, false);
                    break;
                case 33:
                case 34:
                    var btns7 = new GameObject[] { SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Coin, SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Task, SingleUiBehaviour<MainDialog>.Ins.guide_Key, SingleUiBehaviour<MainDialog>.Ins.guide_Order, SingleUiBehaviour<MainDialog>.Ins.guide_Energy, SingleUiBehaviour<MainDialog>.Ins.guide_Options, SingleUiBehaviour<MainDialog>.Ins.guide_Woker };
                    btnsNeedShow.AddRange(btns7);
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(btns7, false);
                    break;
                case 35:
                    // At step 35 every button stays visible and clickable, and the Collection
                    // button component is re-enabled.
                    btnsNeedShow.AddRange(GetAllMainBtn());
                    HideAllBtns(btnsNeedShow);
                    FobidClickBtns(GetAllMainBtn(), true);
                    SingleUiBehaviour<MainDialog>.Ins.Collection.GetComponent<UnityEngine.UI.Button>().enabled = true;
                    break;
                default:
                    break;
            }
        }

        private void HideAllBtns(List<GameObject> btnsNeedShow)
        {
            // First shows all twelve main buttons, then removes the whitelisted ones and hides the
            // rest. At step 20 the order button is kept and the other eleven are hidden.
            ArrBtns.Clear();
            ArrBtns.AddRange(GetAllMainBtn());
            foreach (var item in ArrBtns)
            {
                item.SetActive(true);
            }
            if (btnsNeedShow.Count > 0)
            {
                ArrBtns.RemoveAll(it => btnsNeedShow.Contains(it));
            }
            if (ArrBtns.Count <= 0) return;
            foreach (var item in ArrBtns)
            {
                item.SetActive(false);
            }
        }

        private GameObject[] GetAllMainBtn()
        {
            // Builds a new array of the twelve main-board buttons on each call.
            var btns = new GameObject[] {
              SingleUiBehaviour<MainDialog>.Ins.guide_Experience, SingleUiBehaviour<MainDialog>.Ins.guide_Level, SingleUiBehaviour<MainDialog>.Ins.guide_Woker, SingleUiBehaviour<MainDialog>.Ins.guide_Energy, SingleUiBehaviour<MainDialog>.Ins.guide_Key,SingleUiBehaviour<MainDialog>.Ins.guide_Coin,
              SingleUiBehaviour<MainDialog>.Ins.guide_Diamond, SingleUiBehaviour<MainDialog>.Ins.guide_Options, SingleUiBehaviour<MainDialog>.Ins.guide_Order, SingleUiBehaviour<MainDialog>.Ins.guide_Atlas, SingleUiBehaviour<MainDialog>.Ins.guide_Task, SingleUiBehaviour<MainDialog>.Ins.guide_Shovel
           };
            return btns;
        }

        private void FobidClickBtns(GameObject[] btns, bool isCanClick)
        {
            // Only objects that carry a Button have their interactable flag set. The Collection
            // button always follows the same flag, and RefreshBtnWho runs after the change.
            foreach (var item in btns)
            {
                if (item.GetComponent<UnityEngine.UI.Button>())
                {
                    item.GetComponent<UnityEngine.UI.Button>().interactable = isCanClick;
                }
            }

            SingleUiBehaviour<MainDialog>.Ins.Collection.GetComponent<UnityEngine.UI.Button>().interactable = isCanClick;
            SingleUiBehaviour<MainDialog>.Ins.RefreshBtnWho();
        }
    }
}
