/*
 * Runs a two-step guide over the home call-for-ideas board. Step 0 frames a tab background with a
 * rectangular mask, a talk tip and an arrow, then calls NextGuide after two seconds. Step 1 clears
 * those overlays and frames the submit object at its full size. Step 0 ends the guide at once
 * whenever the main dialog singleton exists. EndGuide records the local upload time, tears down
 * the overlays with CloseOtherPage, clears the guide move state, resumes the dialog queue and
 * saves local game data.
 */
using UnityEngine;
using XUI;

namespace GameClient
{
    // 玩家上报建议引导
    public class Guide30 : BaseGuide
    {
        public static string GuideName => "30";
        public Guide30()
        {
            GuideKey = GuideName;
        }
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    // The board singleton is only read when the main dialog is absent. Otherwise
                    // the guide ends here without touching the board.
                    if (UI.MainDialog.Ins!=null)
                    {
                        EndGuide();
                        return;
                    }
                    GameObject target = UI.HomeCallForIdeasBoard.Ins.FirstTabArr[1].BGNotChoose;
                    Vector3 pos = GetUGUIPos(target);
                    var item_size = target.transform.rectTransform().sizeDelta;
                    // The cut-out is 120 units narrower and 70 units shorter than the tab's
                    // sizeDelta. For example, a 300 by 150 tab gives a 180 by 80 rectangle.
                    BlackRectTipMask.Show(pos, item_size.x - 120, item_size.y - 70, true);
                    GuideTalkTip.Show(30);
                    TipsManager.Ins.InitArrowUI(target.transform, 4, 0, false,  0, -270);
                    // This delayed call is never cancelled. The IsActive check in NextGuide is
                    // what stops it from stepping a guide that has already ended.
                    Utility.Ins.Delay(() =>
                    {
                        NextGuide();
                    }, 2);
                    break;
                case 1:
                    // Removes step 0's mask, talk tip and arrow before the submit highlight is
                    // drawn.
                    CloseOtherPage();
                    GameObject target1 = UI.HomeCallForIdeasBoard.Ins.obj_Submit;
                    Vector3 pos1 = GetUGUIPos(target1);
                    var item_size1 = target1.transform.rectTransform().sizeDelta;
                    BlackRectTipMask.Show(pos1, item_size1.x, item_size1.y, false);
                    TipsManager.Ins.InitArrowUI(target1.transform, 3, 0, false,  0, -270);
                    break;
                default:
                    EndGuide();
                    break;
            }
        }
        public override void EndGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            CloseOtherPage();
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true);
            Client.Ins.DialogQueue.TryDequeue();
            Client.Ins.SaveLocalGameData(false);
        }

        /// <summary>
        /// Each of the five passes checks every overlay singleton again and closes only those that
        /// exist, so missing overlays are skipped.
        /// </summary>
        public void CloseOtherPage()
        {
            for (int i = 0; i < 5; i++)
            {
                if (SingleUiBehaviour<GuideHand>.Ins)
                {
                    SingleUiBehaviour<GuideHand>.Ins.StopHandAction();
                }
                if (SingleUiBehaviour<GuideTalkTip>.Ins)
                {
                    SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                }
                if (SingleUiBehaviour<BlackRectTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackRectTipMask>.Ins.CloseDialog();
                }
                if (TipsManager.Ins)
                    TipsManager.Ins.DespawnUITip();
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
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

        public void SetActive()
        {
            IsActive = true;
        }

        /// <summary>
        /// True only while the guide is active and sitting on exactly the given step.
        /// </summary>
        public bool IsStayGuide(int step)
        {
            return IsActive && Step == step;
        }

        /// <summary>
        /// Advances the step and redraws it, but only while the guide is active. An ended guide
        /// ignores the call.
        /// </summary>
        public void NextGuide()
        {
            if(IsActive)
            {
                UpStep();
                CheckGuide();
            }
        }
    }
}
