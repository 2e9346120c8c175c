/*
 * Runs a numbered tutorial in three stages: it highlights one board cell, then walks the player
 * through decorating, selling, shopping and rotating a wall piece in the home scene, and finally
 * loads the tile scene again. CheckGuide reads the inherited Step and dispatches on it. Steps 0 to
 * 2 act directly. Steps 3 to 33 run their StepN method while a HomeMainBoard exists, and otherwise
 * reload the home scene through GoingHome. Step 34, or any other unmatched value, ends the guide.
 * Many StepN methods first close the previous BlackTipMask and UI arrow, so each step clears what
 * the one before it left up. Talk steps load dialogue into guideData and reset index before
 * CheckTalkGuideStep, while steps 4, 7 and 33 advance Step themselves and call CheckGuide again.
 */
using DG.Tweening;
using Game;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    /// <summary>
    /// 9步引导
    /// </summary>
    public class Guide9 : BaseGuide
    {
        /// <summary>
        /// Holds the looping hand-drag sequence built in Step28 so that Step29 can kill it. It
        /// stays null until Step28 runs, which is why Step29 kills it through a null-conditional
        /// call.
        /// </summary>
        private Sequence twe;

        public static string GuideName
        {
            get
            {
                return "9";
            }
        }

        public Guide9() : base()
        {
            GuideKey = GuideName;
        }

        /// <summary>
        /// IsActive is set before dispatch, so the guide counts as running even on steps that only
        /// start a scene load. The method is re-entrant: Step4, Step7 and the Step33 load callback
        /// raise Step and call back in. For example, at Step 4, UpStep(1) makes it 5, and Step5
        /// then highlights the decorate button within the same call.
        /// </summary>
        public override void CheckGuide()
        {
            IsActive = true;
            // Steps 0, 1 and 2 pass false here. EndGuide makes the matching call with true.
            if (Step < 3)//前两步永久关闭底部按钮
            {
                FobidClickBtnsInGuide(false);
            }
            switch (Step)
            {
                case 0:
                    // This is a talk step. It loads group 4, entry 0 into the inherited guideData
                    // and resets index to 0, so CheckTalkGuideStep starts at the first line. Steps
                    // 3, 12, 19, 23, 26 and 32 repeat the same pattern with entries 1 to 6 in that
                    // order.
                    guideData = Client.Ins.Guide.GetGuideDataByID(4, 0);  //对话0
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 1://高亮框格子
                    // Only grid 434 is involved. The one-element array is the allowed set passed
                    // to both CheckGuideMissingItem and SetItemMoveStateInGuide.
                    int[] item = new int[] { 434 };
                    Guide1.CheckGuideMissingItem(item, MergeForestItemType.BoxAdornmentNormal, 4, true, 4);
                    Vector3 pos = Singleton<GameManager>.Ins.AllGridItems[434].centerPos;
                    // The camera glides to the cell centre over 1 second with z fixed at -10.
                    // Everything that needs the camera to have arrived waits in the completion
                    // callback.
                    Singleton<SmoothFollow>
                        .Ins.MoveToDropArea(new Vector3(pos.x, pos.y, -10), 1f, delegate
                        {
                            // Camera follow is switched off before the mask opens 20 units right
                            // of and 30 above the cell centre. The mask position is computed from
                            // the cell's world position, so this order matters.
                            Singleton<SmoothFollow>.Ins.IsCanMove = false;
                            Singleton<GameManager>.Ins.SetItemMoveStateInGuide(434, item);
                            BlackTipMask.Show(new Vector3(pos.x + 20, pos.y + 30, 0), 0.7f);
                            // The arrows go on the item in grid 434 with direction 2 and a y
                            // offset of 0.6.
                            UpItemArrows(Singleton<GameManager>.Ins.AllGridItems[item[0]].gridInfo.CurrentItem, 2, 0f, 0.6f);
                            // CurrentItem may be null, so the item's own move flag is set only
                            // when an item is present.
                            Item curItem = Singleton<GameManager>.Ins.AllGridItems[item[0]].gridInfo.CurrentItem;
                            if (curItem != null)
                            {
                                curItem.SetItemMoveState(true);
                            }
                        });
                    break;
                case 2://高亮旗杆
                    // Step 2 moves the camera to the go-home flag object. After the 1-second move,
                    // it opens the mask 20 units to the flag's right; no arrow is shown.
                    Vector3 goHomePos = Singleton<HomeTileManager>.Ins.home.obj_GoHome.transform.position;
                    Singleton<SmoothFollow>
                        .Ins
                        .MoveToDropArea(new Vector3(goHomePos.x, goHomePos.y, -10), 1f, delegate
                        {
                            BlackTipMask.Show(new Vector3(goHomePos.x + 20, goHomePos.y, 0), 1f);
                        });
                    break;
                case 3:
                    // Steps 3 to 33 share this shape. The StepN method runs only while a
                    // HomeMainBoard instance exists, because most of these steps read its buttons
                    // or home-scene objects. Otherwise GoingHome loads the home scene first.
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step3();
                    }
                    else
                    {
                        GoingHome(3);
                    }
                    break;
                case 4:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step4();
                    }
                    else
                    {
                        GoingHome(4);
                    }
                    break;
                case 5:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step5();
                    }
                    else
                    {
                        GoingHome(5);
                    }
                    break;
                case 6:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step6();
                    }
                    else
                    {
                        GoingHome(6);
                    }
                    break;
                case 7:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step7();
                    }
                    else
                    {
                        GoingHome(7);
                    }
                    break;
                case 8://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step8();
                    }
                    else
                    {
                        GoingHome(8);
                    }
                    break;
                case 9:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step9();
                    }
                    else
                    {
                        GoingHome(9);
                    }
                    break;
                case 10:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step10();
                    }
                    else
                    {
                        GoingHome(10);
                    }
                    break;
                case 11:  //家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step11();
                    }
                    else
                    {
                        GoingHome(11);
                    }
                    break;
                case 12:  //对话4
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
                case 15://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step15();
                    }
                    else
                    {
                        GoingHome(15);
                    }
                    break;
                case 16://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step16();
                    }
                    else
                    {
                        GoingHome(16);
                    }
                    break;
                case 17://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step17();
                    }
                    else
                    {
                        GoingHome(17);
                    }
                    break;
                case 18://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step18();
                    }
                    else
                    {
                        GoingHome(18);
                    }
                    break;
                case 19:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step19();
                    }
                    else
                    {
                        GoingHome(19);
                    }
                    break;
                case 20://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step20();
                    }
                    else
                    {
                        GoingHome(20);
                    }
                    break;
                case 21://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step21();
                    }
                    else
                    {
                        GoingHome(21);
                    }
                    break;
                case 22://家装引导
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step22();
                    }
                    else
                    {
                        GoingHome(22);
                    }
                    break;
                case 23:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step23();
                    }
                    else
                    {
                        GoingHome(23);
                    }
                    break;
                case 24://引导装修
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step24();
                    }
                    else
                    {
                        GoingHome(24);
                    }
                    break;
                case 25:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step25();
                    }
                    else
                    {
                        GoingHome(25);
                    }
                    break;
                case 26: //引导墙纸旋转tip
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step26();
                    }
                    else
                    {
                        GoingHome(26);
                    }
                    break;
                case 27: //引导点oseda旋转按钮
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step27();
                    }
                    else
                    {
                        GoingHome(27);
                    }
                    break;
                case 28://引导拖住屏幕
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step28();
                    }
                    else
                    {
                        GoingHome(28);
                    }
                    break;
                case 29:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step29();
                    }
                    else
                    {
                        GoingHome(29);
                    }
                    break;
                case 30:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step30();
                    }
                    else
                    {
                        GoingHome(30);
                    }
                    break;
                case 31:
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step31();
                    }
                    else
                    {
                        GoingHome(31);
                    }
                    break;
                case 32://兑换金币对话 7
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step32();
                    }
                    else
                    {
                        GoingHome(32);
                    }
                    break;
                case 33://回到进3消
                    if (XUI.SingleUiBehaviour<HomeMainBoard>.Ins)
                    {
                        Step33();
                    }
                    else
                    {
                        GoingHome(33);
                    }
                    break;
                case 34:
                    // Step 34 is reached through the Step33 load callback. The default branch ends
                    // the guide for any other unmatched Step, negative values included.
                    EndGuide();
                    break;
                default:
                    EndGuide();
                    break;
            }
        }

        /// <summary>
        /// base.EndGuide runs before the flags are set. The restrictions added during the guide are
        /// then lifted: button clicks, item movement, and camera movement. The CameraManager null
        /// check lets this run even when no CameraManager instance exists.
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            // Passing true mirrors the false call CheckGuide makes for steps 0 to 2. The next line
            // clears the guide move state that step 1 set through SetItemMoveStateInGuide.
            FobidClickBtnsInGuide(true);
            Singleton<GameManager>.Ins.ClearItemMoveStateInGuide(true);
            MainTask.IsRefreshComplete = true;
            if (Singleton<CameraManager>.Ins != null)
            {
                Singleton<CameraManager>.Ins.canMove = true;
            }
            Client.Ins.DialogQueue.TryDequeue();  //关闭完新手引导，触发一次队列弹窗检查
        }

        /// <summary>
        /// 木筏向上箭头
        /// </summary>
        /// <param name="item"></param>
        /// <param name="direction"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        public void UpItemArrows(Item item, int direction, float posX = 0, float posY = 0)
        {
            // item must not be null, since its HUD display is read directly. direction and the
            // offsets pass straight through with a fixed 0 in the fourth slot and an empty
            // callback. Step 1 calls this with direction 2 and y offset 0.6.
            item.mHUDDisplay.InitArrowTips(item.transform, item, direction, 0, posX, posY, delegate
            {
            });
        }

        /// <summary>
        /// Pops the menu UI back, shows the loading dialog and loads HomeScene. In the load
        /// callback, the floor and old-player checks run whatever isSuccess is. These are the same
        /// two checks Step3 runs when the board already exists.
        /// </summary>
        private void GoingHome(int step)
        {
            XUI.UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, delegate (bool isSuccess)
            {
                //如果船二楼未解锁
                JudgeFloorIsLock();

                JudgeIsOldPlayer();
            });
        }

        private void JudgeFloorIsLock()
        {
            // Looks up decorate position 1801001. If it is still locked, EventUnLockFloorInGuide1
            // is raised; the null-conditional skips the trigger when the event field is null.
            DecoratePosInfo _posInfo = Client.Ins.Home.GetDecoratePosInfo(1801001);
            if (!_posInfo.IsUnlock)
            {
                GuideModule.EventUnLockFloorInGuide1?.Trigger();
            }
        }

        /// <summary>
        /// 新手引导中判断是否为老玩家，如果是终止新手引导
        /// </summary>
        private void JudgeIsOldPlayer()
        {
            TrimBagInfo oseda = null;
            Client.Ins.Home.Vo.TrimBagInfoDict.TryGetValue(1100100, out oseda);
            // A missing bag entry for 1100100 counts as zero left.
            int count = 0;
            if (oseda != null)
            {
                count = oseda.LeftNum;
            }
            int level = Client.Ins.Home.Vo.Level;
            var isHavaTrim = this.isHadTrim();
            // The guide continues only when all five conditions hold: at least 2 of item 1100100
            // left, home level exactly 1, shop and replacement buttons both inactive, and
            // isHadTrim true. For example, count 2 at level 1 with both buttons hidden and no
            // trims keeps going. Count 1 with the rest unchanged opens JumpGuideGo for "Guide9".
            // HomeMainBoard must exist here: Step3 only runs when it does, and GoingHome calls
            // this after loading the home scene.
            if (!((count >= 2) && (level == 1) && !XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnShop.activeSelf && !XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnReplacement.activeSelf && isHavaTrim))
            {
                //跳过引导
                JumpGuideGo.Show("Guide9", 0);
            }
        }
        //判断是不是有壁纸
        private bool isHadTrim()
        {
            // Returns false as soon as room 1 has a wall with WallID 1 that carries any trim, and
            // true otherwise, including when room 1 is absent. Only keys 1 through
            // WallInfoDict.Count are probed. A dictionary with keys 1, 2 and 5 has those keys
            // looked up as 1, 2 and 3, so the wall under key 5 is never checked.
            RoomInfo info = null;
            Client.Ins.Home.Vo.RoomInfoDict.TryGetValue(1, out info);
            if (info != null)
            {
                for (int i = 0; i < info.WallInfoDict.Count; i++)
                {
                    WallInfo minfo = null;
                    info.WallInfoDict.TryGetValue(i + 1, out minfo);
                    if (minfo != null && minfo.WallID == 1)
                    {
                        if (minfo.TrimInfoList.Count > 0)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private void Step3()
        {
            // These are the same two checks GoingHome runs after a load, so the floor unlock and
            // old-player test happen whether or not a reload was needed. Dialogue entry 1 then
            // starts.
            JudgeFloorIsLock();
            JudgeIsOldPlayer();
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 1);  //对话1
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step4()
        {
            // Steps 4 and 7 have no screen of their own. They raise Step by one and re-enter
            // CheckGuide, so 4 lands in Step5 and 7 in Step8 during the same call.
            UpStep(1);
            CheckGuide();
        }

        private void Step5()
        {
            // The decorate button is forced active before it is read, so the mask and the UI arrow
            // (offset -10, -150) have a visible target. Step24 reuses this whole method.
            XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnDecorate.SetActive(true);
            GameObject btn = XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnDecorate;
            BlackTipMask.Show(GetUGUIPos(btn), 0.6f);
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 6, 0, false, -10, -150, null);
        }

        private void Step6()//引导购买
        {
            // This pair closes the previous step's mask and despawns its UI arrow, and it opens
            // most later steps so only one highlight is up at a time. Each guard skips its call
            // when no instance exists.
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // Opens the decorate board only if it is not already open, so the tab switch and
            // OSAContent read below have a target.
            if (!XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins)
            {
                HomeDecorateBoard.Show();
            }
            XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.ChooseFirstTab(Constants.HomePanelButtonStatus.Wall);//首先选择墙纸选项卡
            Transform t = XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.OSAContent.transform.GetChild(0);//0号默认为oseda. id:1100100
            BlackTipMask.Show(GetUGUIPos(t.gameObject), 1f);
        }

        private void Step7()
        {
            UpStep(1);
            CheckGuide();
        }
        private void Step8()
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // Camera movement is locked while the mask sits on the confirm button. This button
            // comes from HomeManager.curTrim's editor buttons rather than a UI board, so it is
            // positioned with GetUGUIPos_Home. Steps 27 and 29 do the same for their curTrim
            // buttons.
            Singleton<CameraManager>.Ins.canMove = false;
            GameObject btn = Singleton<HomeManager>.Ins.curTrim.EditorButtons.btnComfirm;
            BlackTipMask.Show(GetUGUIPos_Home(btn), 0.3f);  //对比3消 z = 0.3f
        }

        private void Step9()//引导保存
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // Reopens the decorate board if needed so Btn_Save can be read. Step30 calls this
            // method unchanged.
            if (!XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins)
            {
                HomeDecorateBoard.Show();
            }
            GameObject btn = XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.Btn_Save;
            BlackTipMask.Show(GetUGUIPos(btn), 0.4f);  //对比3消 z = 0.4f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step10()//关闭墙纸购买界面 引导
        {
            if (!XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins)
            {
                HomeDecorateBoard.Show();
            }
            // As in Step9, the board is ensured open before Btn_Close is read. Step31 reuses this
            // method.
            GameObject btn = XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.Btn_Close;
            BlackTipMask.Show(GetUGUIPos(btn), 0.5f);//对比3消 z = 0.5f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step11()
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            ShowGetRewardInShopDialog.Show(new List<int>() { 500101 });//弹出放在购物袋里的邮箱--实际是OSEDA
        }

        private void Step12()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 2);  //对话3  新物品去购物车
            index = 0;
            CheckTalkGuideStep(false);
        }
        private void Step13()//高亮DI 购物袋
        {
            // Mirrors Step5 but forces the replacement button active. JudgeIsOldPlayer reads the
            // active state of this same button.
            XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnReplacement.SetActive(true);
            GameObject btn = XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnReplacement;
            BlackTipMask.Show(GetUGUIPos(btn), 0.6f);
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 6, 0, false, -10, -150, null);
        }

        private void Step14()//引导售卖
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // Step14 only clears the previous highlight and hands off to Step14_1. Step14_1 reads
            // HomeDecorateSellBoard without opening it, so that board must already be up.
            Step14_1();
        }
        private void Step14_1()
        {
            // Targets the first child three levels down in SellContent. Transform.GetChild throws
            // if any of those levels has no children.
            Transform t = XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins.SellContent.transform.GetChild(0).GetChild(0).GetChild(0);// 墙2 oseda1
            BlackTipMask.Show(GetUGUIPos(t.gameObject), 1f);
        }
        private void Step15()//价格变化弹窗
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // The sell board is ensured open with argument 0. The highlighted button, however,
            // belongs to HomeChangeSellNumDialog, which this step reads without opening; Step16
            // does the same with btn_Confirm.
            if (!XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins)
            {
                HomeDecorateSellBoard.Show(0);
            }
            GameObject btn = XUI.SingleUiBehaviour<HomeChangeSellNumDialog>.Ins.obj_Add;
            BlackTipMask.Show(GetUGUIPos(btn), 0.5f);  //对比3消 z = 0.5f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step16()//确认卖出
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            if (!XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins)
            {
                HomeDecorateSellBoard.Show(0);
            }
            GameObject btn = XUI.SingleUiBehaviour<HomeChangeSellNumDialog>.Ins.btn_Confirm;
            BlackTipMask.Show(GetUGUIPos(btn), 0.7f);  //对比3消 z = 0.7f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step17()//售卖界面 确认
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            GameObject btn = XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins.btnConfirm;
            BlackTipMask.Show(GetUGUIPos(btn), 0.8f);//对比3消 z = 0.8f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step18()//关闭售卖界面
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            if (!XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins)
            {
                // If the board has to be reopened here, it is shown with 4 rather than the 0 used
                // in Steps 15 and 16.
                HomeDecorateSellBoard.Show(4);
            }
            GameObject btn = XUI.SingleUiBehaviour<HomeDecorateSellBoard>.Ins.btnClose;
            BlackTipMask.Show(GetUGUIPos(btn), 0.8f);//对比3消 z = 0.8f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step19()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 3);  //对话4  商店
            index = 0;
            CheckTalkGuideStep(false);
        }
        private void Step20()//高亮商店按钮
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // Same pattern as Step5 and Step13, applied to the shop button, whose active state
            // JudgeIsOldPlayer also reads.
            XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnShop.SetActive(true);
            GameObject btn = XUI.SingleUiBehaviour<HomeMainBoard>.Ins.btnShop;
            BlackTipMask.Show(GetUGUIPos(btn), 0.8f);
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 6, 0, false, -10, -150, null);
        }

        private void Step21()//高亮购买楼层
        {
            // Finds the child position of item "1100101" in itemLayout. This local index is
            // separate from the inherited index field that the talk steps reset.
            int index = XUI.SingleUiBehaviour<HomeShopDialog>.Ins.GetPointItem("1100101");
            // Horizontal scrolling is switched off so the highlighted child cannot scroll away
            // from the mask. Step22 turns it back on.
            XUI.SingleUiBehaviour<HomeShopDialog>.Ins.itemLayout.transform.parent.GetComponent<ScrollRect>().horizontal = false;
            Transform t = XUI.SingleUiBehaviour<HomeShopDialog>.Ins.itemLayout.transform.GetChild(index);//船楼
            Vector3 btnPos = GetUGUIPos(t.gameObject);
            // The mask sits 200 units below the child. For example, a child at (400, 600, z) puts
            // the mask at (400, 400, z).
            BlackTipMask.Show(new Vector3(btnPos.x, btnPos.y - 200, btnPos.z), 0.8f);//对比3消 z = 0.8f
        }

        private void Step22()//关闭商店+
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            if (!XUI.SingleUiBehaviour<HomeShopDialog>.Ins)
            {
                HomeShopDialog.Show();
            }
            // Re-enables the horizontal scroll that Step21 disabled. The shop dialog is opened
            // first if missing, so the lookup has a target.
            XUI.SingleUiBehaviour<HomeShopDialog>.Ins.itemLayout.transform.parent.GetComponent<ScrollRect>().horizontal = true;
            GameObject btn = XUI.SingleUiBehaviour<HomeShopDialog>.Ins.closeBtn;
            BlackTipMask.Show(GetUGUIPos(btn), 0.5f);//对比3消 z = 0.5f
            Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 6, 0, false, -10, -150, null);
        }

        private void Step23()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 4);  //对话5  配件 - 层 - 地板
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step24()///高亮DI
        {
            Step5();
        }

        private void Step25()///高亮墙纸
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            if (!XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins)
            {
                HomeDecorateBoard.Show();
            }
            XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.ChooseFirstTab(Constants.HomePanelButtonStatus.Wall);
            // Uses the same wall tab as Step6, but highlights the second entry, child 1, instead
            // of child 0.
            Transform t = XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.OSAContent.transform.GetChild(1);
            BlackTipMask.Show(GetUGUIPos(t.gameObject), 1f);
        }

        private void Step26()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 5);  //对话6
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step27()//引导旋转
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // The camera is locked as in Step8, but this time the mask targets the rotate button
            // of HomeManager.curTrim.
            Singleton<CameraManager>.Ins.canMove = false;
            GameObject btn = Singleton<HomeManager>.Ins.curTrim.EditorButtons.btnRotate;
            BlackTipMask.Show(GetUGUIPos_Home(btn), 0.3f);  //对比3消 z = 0.3f
        }

        private void Step28()
        {
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            // HandGuide lives on HomeDecorateBoard, so that board must be open. The hand is shown
            // and placed over curTrim's screen position.
            GameObject hand = XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.HandGuide;
            hand.SetActive(true);
            Vector3 viewPosition = Singleton<CameraManager>.Ins.Camera_Main.WorldToScreenPoint(Singleton<HomeManager>.Ins.curTrim.transform.position);
            // Subtracting half the screen size (integer division) turns the screen point into an
            // offset from the screen centre before it is written as localPosition. For example, on
            // a 1080x1920 screen a point at (700, 1200) becomes (160, 240).
            Vector3 originalPoint = hand.transform.localPosition = viewPosition - new Vector3(Screen.width / 2, Screen.height / 2, 0f);
            // The hand slides 300 right and 200 down over 1.3 seconds. SetLoops(-1) repeats this
            // until Step29 kills the stored sequence, and under DOTween's default restart loop
            // type each pass starts again from originalPoint.
            twe = DOTween.Sequence().Insert(0, hand.transform.DOLocalMove(new Vector3(originalPoint.x + 300, originalPoint.y - 200, originalPoint.z), 1.3f))
                .OnComplete(delegate
                {
                    hand.transform.position = originalPoint;
                })
                .SetLoops(-1);
        }

        private void Step29()
        {
            // Stops the looping hand tween from Step28 and hides the hand, then repeats Step8's
            // confirm-button highlight with the camera locked.
            twe?.Kill();
            XUI.SingleUiBehaviour<HomeDecorateBoard>.Ins.HandGuide.SetActive(false);
            if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
            {
                XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            Singleton<CameraManager>.Ins.canMove = false;
            GameObject btn = Singleton<HomeManager>.Ins.curTrim.EditorButtons.btnComfirm;
            BlackTipMask.Show(GetUGUIPos_Home(btn), 0.3f);  //对比3消 z = 0.3f
        }

        private void Step30()
        {
            Step9();//引导保存
        }

        private void Step31()
        {
            Step10();//关闭墙纸界面
        }

        private void Step32()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(4, 6);  //对话7
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step33()
        {
            // Pops both the menu and jump-guide UI stacks, then loads TileScene. Only a successful
            // load advances Step and re-enters CheckGuide, which at 34 calls EndGuide; a failed
            // load leaves Step at 33.
            XUI.UIMod<ModMenu>.Ins.BackTo(null, true);
            XUI.UIMod<ModJumpGuide>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            LoadingDialog.Ins.StartLoad("TileScene", LoadingScene.TileScene, delegate (bool isSuccess)
            {
                if (isSuccess)
                {
                    UpStep(1);
                    CheckGuide();
                }
            });
        }
    }
}
