/*
 * Runs a numbered tutorial on the call-for-ideas screens, one step at a time. CheckGuide reads the
 * shared Step counter and draws that step's highlight, usually a dark mask cut out around one
 * control plus an arrow and sometimes a dialog line. Steps 2 and 6 advance themselves after a
 * delay. The other steps advance only when NextGuide is called, which adds one to Step and runs
 * CheckGuide again, but only while IsActive is set. CloseOtherPage clears the previous highlight
 * before a new one is drawn. Any Step past 13 falls to the default branch, which turns scrolling
 * back on, clears the overlays and ends the guide through EndGuide.
 */
using System.Collections.Generic;
using FX;
using Game;
using UI;
using UnityEngine;
using DG.Tweening;

namespace GameClient
{
    /// <summary>
    /// 集思广益新手
    /// </summary>
    public class Guide28 : BaseGuide
    {
        /// <summary>
        /// The `new` modifier hides a static member of the same name on BaseGuide, and the
        /// constructor copies "28" into GuideKey.
        /// </summary>
        public static new string GuideName { get { return "28"; } }//引导KEY

        /// <summary>
        /// Holds the looping hand animation started at step 9 so that step 10 can kill it. It is
        /// null until step 9 has run, which is why step 10 uses `?.`.
        /// </summary>
        private Sequence twe;
        public Guide28()
        {
            GuideKey = GuideName;
        }

        /// <summary>
        /// Sets IsActive on every call, so even a call from step 0 re-arms the guide. It must run
        /// again after each change to Step, and NextGuide does that.
        /// </summary>
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0://打开集思广益入口
                    // Without the home board there is nothing to point at, so the guide ends at
                    // once instead of highlighting a missing object.
                    if (HomeMainBoard.Ins == null)
                    {
                        EndGuide();
                        return;
                    }
                    var _24 = HomeMainBoard.Ins.goCallForIdeas;
                    BlackTipMask.Show(GetUGUIPos(_24), 0.7f);
                    TipsManager.Ins.InitArrowUI(_24.transform, 7);
                    break;
                case 1://选择楼栋
                    // Uses two nested delays. After 0.2s it clears the overlays and clicks the
                    // first map item in code. After another 0.5s, 0.7s from the start of the step,
                    // it reads and highlights the start button in the right-hand panel that the
                    // click filled.
                    Utility.Ins.Delay(() =>
                    {
                        CloseOtherPage();
                        // Transform.GetChild(0) throws if trMapRoot has no children, so the map
                        // must already hold at least one item here.
                        HomeCallForIdeasMapBoard.Ins.trMapRoot.GetChild(0).GetComponent<HomeCallForIdeasMapItem>().OnClick();
                        Utility.Ins.Delay(() =>
                        {
                            var _38 = HomeCallForIdeasMapBoard.Ins.rightContent.goBtnStart;
                            var _39 = GetUGUIPos(_38);
                            var _40 = _38.transform.rectTransform().sizeDelta;
                            BlackRectTipMask.Show(_39, _40.x, _40.y, false, 1);
                            GuideTalkTip.Show(GuideTalkTip.EnumDialog.g28_27);
                            TipsManager.Ins.InitArrowUI(_38.transform, 2);
                        }, 0.5f);
                    }, 0.2f);
                    break;
                case 2://引导集思广益目标
                    // Highlights the target panel but hides the darkening with HideMask, so the
                    // panel stays fully visible while the dialog plays.
                    var _21 = HomeCallForIdeasBoard.Ins.GoGuide28_3.gameObject;
                    var _22 = GetUGUIPos(_21);
                    var _23 = _21.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_22, _23.x, _23.y, false);
                    BlackRectTipMask.Ins.HideMask();
                    TipsManager.Ins.InitArrowUI(_21.transform, 4);
                    GuideTalkTip.Show(GuideTalkTip.EnumDialog.g28_28);
                    // After 3s the step moves on by itself. NextGuide checks IsActive, so if the
                    // guide ended during the wait, the callback does nothing.
                    Utility.Ins.Delay(() =>
                    {
                        NextGuide();
                    }, 3);
                    break;
                case 3://选择简约
                    // Steps 3 to 5 highlight StyleChooseItem entries 1, 3 and 5 with the cut-out
                    // widened by 5 in each dimension. ShowMask brings back the darkening that step
                    // 2 hid. Step 5 needs at least six entries.
                    var _16 = HomeCallForIdeasBoard.Ins.StyleChooseItem[1].gameObject;
                    var _17 = GetUGUIPos(_16);
                    var _18 = _16.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17, _18.x + 5, _18.y + 5, false);
                    BlackRectTipMask.Ins.ShowMask();
                    TipsManager.Ins.InitArrowUI(_16.transform, 2);
                    break;
                case 4://选择精致
                    var _17_2 = HomeCallForIdeasBoard.Ins.StyleChooseItem[3].gameObject;
                    var _17_3 = GetUGUIPos(_17_2);
                    var _18_2 = _17_2.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17_3, _18_2.x + 5, _18_2.y + 5, false);
                    BlackRectTipMask.Ins.ShowMask();
                    TipsManager.Ins.InitArrowUI(_17_2.transform, 2);
                    break;
                case 5://选择自由
                    var _17_4 = HomeCallForIdeasBoard.Ins.StyleChooseItem[5].gameObject;
                    var _17_5 = GetUGUIPos(_17_4);
                    var _18_4 = _17_4.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17_5, _18_4.x + 5, _18_4.y + 5, false);
                    BlackRectTipMask.Ins.ShowMask();
                    TipsManager.Ins.InitArrowUI(_17_4.transform, 2);
                    break;
                case 6://选择目标
                    // Works like step 2: the mask is hidden, a dialog line shows, and the step
                    // advances on its own after 2s.
                    var _16_5 = HomeCallForIdeasBoard.Ins.TargetPreference_Root.gameObject;
                    var _17_6 = GetUGUIPos(_16_5);
                    var _18_5 = _16_5.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_17_6, _18_5.x, _18_5.y, false);
                    BlackRectTipMask.Ins.HideMask();
                    GuideTalkTip.Show(GuideTalkTip.EnumDialog.g28_29);
                    TipsManager.Ins.InitArrowUI(_16_5.transform, 1);
                    Utility.Ins.Delay(() =>
                    {
                        NextGuide();
                    }, 2);
                    break;
                case 7://点击装修
                    CloseOtherPage();
                    var _17_7 = HomeCallForIdeasBoard.Ins.FirstTabArr[2].gameObject;
                    var _17_8 = GetUGUIPos(_17_7);
                    var _18_6 = _17_7.transform.rectTransform().sizeDelta;
                    // The cut-out height is 20 less than the tab's sizeDelta.y. Step 11 does the
                    // same for its tab.
                    BlackRectTipMask.Show(_17_8, _18_6.x, _18_6.y - 20, false);
                    TipsManager.Ins.InitArrowUI(_17_7.transform, 2);
                    break;
                case 8://点击推荐方案
                    var _16_9 = HomeCallForIdeasBoard.Ins.GoGuide28_8.gameObject;
                    var _17_9 = GetUGUIPos(_16_9);
                    var _18_7 = _16_9.transform.rectTransform().sizeDelta;
                    // Scrolling is stopped so the highlighted cell stays under the mask. The
                    // default branch and the early end at step 11 turn it back on.
                    HomeCallForIdeasBoard.Ins.OSA_TrimScroller.Parameters.DragEnabled = false;
                    BlackRectTipMask.Show(_17_9, _18_7.x, _18_7.y, false);
                    TipsManager.Ins.InitArrowUI(_16_9.transform, 2);
                    break;
                case 9://显示手指
                    CloseOtherPage();
                    // The hand is shown before the sequence starts. Its tween moves the hand to
                    // local (-71, -43) over 1.3s, and SetLoops(-1) repeats it with no end until
                    // step 10 calls Kill.
                    HomeCallForIdeasBoard.Ins.HandGuide.SetActive(true);
                    var twe1=DOTween.Sequence();
                    var _handGuide = HomeCallForIdeasBoard.Ins.HandGuide;
                    twe1.Insert(0, HomeCallForIdeasBoard.Ins.HandGuide.transform.DOLocalMove(new UnityEngine.Vector3((float)-71.00,(float) -43.00, 0), 1.3f));
                    twe = twe1.OnComplete(() => {
                        _handGuide.transform.localPosition = new UnityEngine.Vector3((float)139.00, (float)86.00);
                    }).SetLoops(-1);
                    break;
                case 10:
                    // The tween is killed before the hand is hidden, so no loop keeps driving an
                    // inactive object.
                    twe?.Kill();
                    HomeCallForIdeasBoard.Ins.HandGuide.SetActive(false);
                    // The confirm button belongs to the first trim item in the current room's
                    // floor root. Its position is converted with GetUGUIPos_CallForIdeas rather
                    // than GetUGUIPos.
                    var _16_12 = HomeStarDesignManager.Ins.curRoom.wall_Floor.TrimRoot.GetChild(0)
                        .GetComponent<TrimFloor>().EditorButtons.btnComfirm;
                    BlackTipMask.Show(GetUGUIPos_CallForIdeas(_16_12), 0.3f);
                    break;
                case 11://装修选择
                    CloseOtherPage();
                    // Keeps each entry of OSA_TrimDataDict[1] that shares at least one bit with
                    // StyleChooseBit. For example, with StyleChooseBit 0b1010, styleBit 0b0010 is
                    // kept and 0b0101 is dropped.
                    var _9 = new List<StarTrimCellInfo>();
                    foreach (var info in HomeCallForIdeasBoard.Ins.OSA_TrimDataDict[1])
                    {
                        if ((info.styleBit & HomeCallForIdeasBoard.Ins.StyleChooseBit) != 0)
                        {
                            _9.Add(info);
                        }
                    }
                    // With fewer than two matches the guide stops here. It turns dragging back on
                    // first because step 8 switched it off and the default branch will not run.
                    if (_9.Count < 2)
                    {
                        HomeCallForIdeasBoard.Ins.OSA_TrimScroller.Parameters.DragEnabled = true;
                        EndGuide();
                        return;
                    }
                    var _10 = HomeCallForIdeasBoard.Ins.FirstTabArr[1].gameObject;
                    var _11 = GetUGUIPos(_10);
                    var _12 = _10.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_11, _12.x, _12.y - 20, false);
                    TipsManager.Ins.InitArrowUI(_10.transform, 2);
                    break;
                case 12://选择装修主题2
                    var _cell = HomeCallForIdeasBoard.Ins.GoGuide28_8.gameObject;
                    var _cell2 = GetUGUIPos(_cell);
                    var _cell3 = _cell.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(_cell2, _cell3.x, _cell3.y, false);
                    TipsManager.Ins.InitArrowUI(_cell.transform, 2);
                    break;
                case 13://装修ID 2
                    var cell_12_2 = HomeCallForIdeasBoard.Ins.GoGuide28_12_2.gameObject;
                    var cell_12_3 = GetUGUIPos(cell_12_2);
                    var cell_12_4 = cell_12_2.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(cell_12_3, cell_12_4.x, cell_12_4.y, false);
                    TipsManager.Ins.InitArrowUI(cell_12_2.transform, 2);
                    break;
                default:
                    HomeCallForIdeasBoard.Ins.OSA_TrimScroller.Parameters.DragEnabled = true;
                    CloseOtherPage();
                    EndGuide();
                    break;
            }
        }

        /// <summary>
        /// Converts an object's world position into local coordinates of the call-for-ideas board.
        /// Camera.main projects the position to screen space, then
        /// ScreenPointToLocalPointInRectangle maps that point into the board's RectTransform
        /// through the UI camera. The returned Vector2 becomes a Vector3 with z set to 0.
        /// </summary>
        public Vector3 GetUGUIPos_CallForIdeas(GameObject UIObj)
        {
            var targetUI = UIObj;
            Vector3 localPos = RectTransformUtility.WorldToScreenPoint(Camera.main,
                targetUI.transform.position);
            Vector2 localPos2;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(HomeCallForIdeasBoard.Ins.gameObject.GetComponent<RectTransform>(),
                localPos, EffectManager.Ins.UICamera, out localPos2);
            return localPos2;
        }

        /// <summary>
        /// Sets the flags, then clears the item move state before saving. SaveLocalGameData runs
        /// last, after the dialog queue call, so the stored data sees the finished guide.
        /// </summary>
        public override void EndGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            //強制角色移動狀態,點解存檔後會因為角色仍是移動狀態而一直執行移動產生錯縕
            GameManager.Ins.ClearItemMoveStateInGuide(true);
            Client.Ins.DialogQueue.TryDequeue();
            Client.Ins.SaveLocalGameData(true);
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
                    // The Unity bool test on each Ins also skips singletons that exist but have
                    // been destroyed.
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
        /// <summary>
        /// These three members expose the IsEnd and IsActive flags. SetActive re-arms the guide
        /// without drawing anything.
        /// </summary>
        public bool IsGuideEnd()
        {
            return IsEnd;
        }

        public bool IsStayGuide()
        {
            return IsActive;
        }

        public void SetActive()
        {
            IsActive = true;
        }


        /// <summary>
        /// True only when the guide is active and sitting on the given step.
        /// </summary>
        public bool IsStayGuide(int step)
        {
            return IsActive && Step == step;
        }

        /// <summary>
        /// Does nothing while the guide is inactive. Otherwise it bumps Step and redraws right
        /// away, so a call made after step 13 reaches the default branch and ends the guide.
        /// </summary>
        public void NextGuide()
        {
            if (IsActive)
            {
                UpStep(1);
                CheckGuide();
            }
        }
    }
}
