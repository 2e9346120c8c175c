/*
 * Runs a numbered tutorial through a building's production and order screens. CheckGuide branches
 * on Step. Steps 0, 6 and 14 load talk data by ID into guideData and pass control to
 * CheckTalkGuideStep. Step 1 centres the camera on the building chosen by TerrainIndex and marks
 * it. Most other steps cut a padded hole in a dark mask around one control of
 * TerrainBuildingProcessingDialog and point an arrow at it. Steps move forward through NextGuide,
 * and its overload takes an expected step so that only one matching call advances. Any Step past
 * 14 falls to the default branch, which calls EndGuide to clear overlays, save and unlock camera
 * movement.
 */
using Coffee.UIExtensions;
using FX;
using Game;
using UI;
using UnityEngine;

namespace GameClient
{
    public class Guide29 : BaseGuide
    {
        /// <summary>
        /// Steps of this guide that other code waits for.
        /// </summary>
        public enum EGuideProcess
        {
            /// <summary>
            /// These values equal the Step numbers they name, so callers can cast them for
            /// IsStayGuide(int) or NextGuide(int).
            /// </summary>
            FourthClickProcessButton = 3,
            FifthClickFriendlyButton = 4,
        }

        public static new string GuideName { get { return "29"; } }//引导KEY
        /// <summary>
        /// Read only by step 1 to pick the building. SetBuildIndex must set it before that step
        /// runs, or the default of 1 is used.
        /// </summary>
        public int TerrainIndex = 1;


        public Guide29()
        {
            GuideKey = GuideName;
        }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0://找到目标楼,发现不能生产
                    // Loads talk entry 132 and rewinds index to 0 before passing control to
                    // CheckTalkGuideStep.
                    guideData = Client.Ins.Guide.GetGuideDataByID(132, 132);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 1://对话2，点击目标建筑
                    // Floors the x and y of both the camera and the building centre, with z fixed
                    // at -10, and compares them. For example, camera (3.7, 5.2) and building (3.1,
                    // 5.9) both become (3, 5), so the camera is treated as already in place and
                    // does not move.
                    void action1()
                    {
                        CloseOtherPage();
                        var _4 = Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(TerrainIndex);
                        var _5 = _4.trans_CameraCenter.position;
                        Vector3 _8 = SmoothFollow.Ins.mainCamera.transform.position;
                        Vector3 _9 = new (Mathf.Floor(_5.x), Mathf.Floor(_5.y), -10);
                        Vector3 _10 = new (Mathf.Floor(_8.x), Mathf.Floor(_8.y), -10);
                        if (_10 == _9)
                        {
                            // Takes the screen point 0.46 world units above the building centre,
                            // moves the origin to the screen centre and divides by canvas scale.
                            // For example, on a 1920x1080 screen, (1200, 700) becomes (240, 160),
                            // and with scale 2 it becomes (120, 80).
                            var _6 = SmoothFollow.Ins.mainCamera.WorldToScreenPoint(new Vector3(_5.x, _5.y + 0.4600f, _5.z));
                            _6 = new Vector3(_6.x - Screen.width / 2f, _6.y - Screen.height / 2f, _6.z);
                            _6 /= SUtility.GetCanvasScale();
                            BlackTipMask.Show(new Vector3(_6.x, _6.y, 0), 0.8f);

                            var _11 = BlackTipMask.Ins.maskNode.transform;
                            // The arrow attaches to the mask's node, not to a UI control, because
                            // the target is a world object.
                            TipsManager.Ins.InitArrowUI(_11, 2, 0, false, -10, posY: -170);
                        }
                        else
                        {
                            // The click mask blocks input while the camera pans. The pan's
                            // callback lifts it, then draws the same highlight as the branch
                            // above.
                            MainDialog.Ins.SetClickMaskState(true);
                            SmoothFollow.Ins.MoveToDropArea(new Vector3(_5.x, _5.y, -10), 1, () =>
                            {
                                MainDialog.Ins.SetClickMaskState(false);
                                var _6 = SmoothFollow.Ins.mainCamera.WorldToScreenPoint(new Vector3(_5.x, _5.y + 0.4600f, _5.z));
                                _6 = new Vector3(_6.x - Screen.width / 2f, _6.y - Screen.height / 2f, _6.z);
                                _6 /= SUtility.GetCanvasScale();
                                BlackTipMask.Show(new Vector3(_6.x, _6.y, 0), 0.8f);

                                var _11 = BlackTipMask.Ins.maskNode.transform;
                                TipsManager.Ins.InitArrowUI(_11, 2, 0, false, -10, posY: -170);
                            });
                        }
                    }

                    action1();
                    break;
                case 2://镜头高亮生产, 点击生产按钮
                    var _12 = TerrainBuildingProcessingDialog.Ins.TrBtnProcess.gameObject;
                    var _13 = GetUGUIPos(_12);
                    var _14 = _12.transform.rectTransform().sizeDelta;
                    // Each of these steps pads the cut-out by 30 in both width and height.
                    BlackRectTipMask.Show(_13, _14.x + 30, _14.y + 30);
                    TipsManager.Ins.InitArrowUI(_12.transform, 3);
                    break;
                case 3://等待生产中, 定位6号窗口 点击生产
                    void action2()
                    {
                        CloseOtherPage();
                        var _13_2 = TerrainBuildingProcessingDialog.Ins.ObjGuideRect;
                        var _14_2 = GetUGUIPos(_13_2);
                        var _15 = _13_2.transform.rectTransform().sizeDelta;
                        BlackRectTipMask.Show(_14_2, _15.x + 30, _15.y + 30);
                        // This step uses a hand gesture at fixed positions instead of an arrow.
                        GuideHand.Show(new Vector3(-165, -322), new Vector3(-60, -50));
                    }
                    action2();
                    break;
                case 4:
                    CloseOtherPage();
                    var _16 = TerrainBuildingProcessingDialog.Ins.StorehouseContent.ObjGuideBtn4;
                    var _17 = GetUGUIPos(_16);
                    var _18 = _16.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17, _18.x + 30, _18.y + 30);
                    TipsManager.Ins.InitArrowUI(_16.transform, 3);
                    break;
                case 5://点击4",点击5
                    CloseOtherPage();
                    var _16_5 = TerrainBuildingProcessingDialog.Ins.StorehouseContent.ObjGuideBtn5;
                    var _17_5 = GetUGUIPos(_16_5);
                    var _18_5 = _16_5.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17_5, _18_5.x + 30, _18_5.y + 30);
                    TipsManager.Ins.InitArrowUI(_16_5.transform, 3);
                    break;
                case 6:
                    CloseOtherPage();
                    guideData = Client.Ins.Guide.GetGuideDataByID(133, 133);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 7://点击订单
                    CloseOtherPage();
                    var _17_7 = TerrainBuildingProcessingDialog.Ins.TrBtnOrder.gameObject;
                    var _18_7 = GetUGUIPos(_17_7);
                    var _19 = _17_7.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_18_7, _19.x + 30, _19.y + 30);
                    TipsManager.Ins.InitArrowUI(_17_7.transform, 3);
                    break;
                case 8://选中订单第二个，并提示各部分含义
                    CloseOtherPage();
                    // Steps 8 to 11 all point at parts of the second order in OrderItems, so the
                    // list must hold at least two items.
                    var _18_8 = TerrainBuildingProcessingDialog.Ins.OrderContent.OrderItems[1].GoSelect.gameObject;
                    var _19_2 = GetUGUIPos(_18_8);
                    var _20_2 = _18_8.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_19_2, _20_2.x + 30, _20_2.y + 30, true);
                    GuideTalkTip.Show(GuideTalkTip.EnumDialog.g29_32);
                    TipsManager.Ins.InitArrowUI(_18_8.transform, 3);
                    break;
                case 9:
                    CloseOtherPage();
                    var _18_8_2 = TerrainBuildingProcessingDialog.Ins.OrderContent.OrderItems[1].gameObject;
                    var _19_2_2 = GetUGUIPos(_18_8_2);
                    var _20_2_2 = _18_8_2.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_19_2_2, _20_2_2.x + 30, _20_2_2.y + 30, false);
                    TipsManager.Ins.InitArrowUI(_18_8_2.transform, 3);
                    break;
                case 10:
                    CloseOtherPage();
                    var _18_8_2_2 = TerrainBuildingProcessingDialog.Ins.OrderContent.OrderItems[1].ImgType.gameObject;
                    var _19_7 = GetUGUIPos(_18_8_2_2);
                    var _20_7 = _18_8_2_2.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_19_7, _20_7.x + 30, _20_7.y + 30, true);
                    GuideTalkTip.Show(GuideTalkTip.EnumDialog.g29_33);
                    TipsManager.Ins.InitArrowUI(_18_8_2_2.transform, 3);
                    break;
                case 11:
                    CloseOtherPage();
                    var _18_8_2_3 = TerrainBuildingProcessingDialog.Ins.OrderContent.OrderItems[1].trStar.gameObject;
                    var _19_7_2 = GetUGUIPos(_18_8_2_3);
                    var _20_7_2 = _18_8_2_3.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_19_7_2, _20_7_2.x + 30, _20_7_2.y + 30, true);
                    GuideTalkTip.Show(GuideTalkTip.EnumDialog.g29_34);
                    TipsManager.Ins.InitArrowUI(_18_8_2_3.transform, 3);
                    break;
                case 12://点击提交
                    CloseOtherPage();
                    var _18_9 = TerrainBuildingProcessingDialog.Ins.OrderContent.GoBtnCommit;
                    var _19_3 = GetUGUIPos(_18_9);
                    var _20_3 = _18_9.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_19_3, _20_3.x + 30, _20_3.y + 30);
                    TipsManager.Ins.InitArrowUI(_18_9.transform, 3);
                    break;
                case 13://点击关闭
                    CloseOtherPage();
                    var _20_6 = TerrainBuildingProcessingDialog.Ins.ObjGuideClose;
                    var _21_6 = GetUGUIPos(_20_6);
                    var _22_6 = _20_6.transform.rectTransform().sizeDelta;

                    // Only the mask is shown here, with no arrow.
                    BlackRectTipMask.Show(_21_6, _22_6.x + 30, _22_6.y + 30);
                    break;
                case 14://对话3
                    guideData = Client.Ins.Guide.GetGuideDataByID(134, 134);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                default:
                    EndGuide();
                    break;
            }
        }

        /// <summary>
        /// Runs the base cleanup first, then clears overlays and saves. Camera movement on both
        /// SmoothFollow and CameraManager is turned back on last.
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();
            CloseOtherPage();
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true); //強制角色移動狀態,點解存檔後會因為角色仍是移動狀態而一直執行移動產生錯縕
            Client.Ins.DialogQueue.TryDequeue();
            Client.Ins.SaveLocalGameData(false);
            SmoothFollow.Ins.IsCanMove = true;
            CameraManager.Ins.canMove = true;
        }
        /// <summary>
        /// 将所有有可能打开的页面全部close
        /// </summary>
        public void CloseOtherPage()
        {
            //因为ui显示有延迟，为方式被新打开的黑幕ui顶下去，重复调用
            for (int i = 0; i < 5; i++)
            {
                //引导手势
                if (GuideHand.Ins)
                {
                    GuideHand.Ins.StopHandAction();
                }

                //左下角对话
                if (GuideTalkTip.Ins)
                {
                    GuideTalkTip.Ins.HideClose();
                }

                //黑幕
                if (BlackRectTipMask.Ins)
                {
                    BlackRectTipMask.Ins.CloseDialog();
                }

                //选中图标
                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }

                //黑幕
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }
            }
        }

        public bool IsGuideEnd()
        {
            return IsEnd;
        }

        public bool IsStayGuide()
        {
            return IsActive;
        }

        public bool IsStayGuide(int step)
        {
            return IsActive && Step == step;
        }

        public void NextGuide()
        {
            if (IsActive)
            {
                UpStep(1);
                CheckGuide();
            }
        }

        /// <summary>
        /// Advances only from the given step, so repeated calls for one step move it forward once.
        /// For example, at step 3, NextGuide(3) goes to 4, and a second NextGuide(3) does nothing.
        /// </summary>
        public void NextGuide(int step)
        {
            if (IsActive && Step == step)
            {
                UpStep(1);
                CheckGuide();
            }
        }

        /// <summary>
        /// Marks the guide finished and inactive without running EndGuide, so no overlay clearing
        /// or save happens.
        /// </summary>
        public void SetState()
        {
            IsEnd = true;
            IsActive = false;
        }

        public void SetBuildIndex(int i)
        {
            TerrainIndex = i;
        }
    }
}
