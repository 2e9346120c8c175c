/*
 * Points the player to the guild entry on the main dialog and then shows a talk tip. Step 0 shows
 * the mask and arrow on the guild node after a 0.1 second delay. Step 1 shows GuideTalkForTalkTip
 * with 37, and any other step ends the guide. NextGuide advances the step and re-runs CheckGuide
 * only while the guide is active. EndGuide has the same shutdown as Guide30: it records the upload
 * time, closes overlays, clears the guide move state, resumes the dialog queue and saves local
 * data.
 */
using UnityEngine;
using XUI;

namespace GameClient
{
    // 加入公会引导
    public class Guide31 : BaseGuide
    {
        public static string GuideName => "31";
        public Guide31()
        {
            GuideKey = GuideName;
        }
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    // The guild node and its position are read inside the callback, so they are
                    // taken 0.1 seconds after the step starts, not when CheckGuide runs.
                    Utility.Ins.Delay(() =>
                    {
                        GameObject target = UI.MainDialog.Ins.guild.gameObject;
                        BlackTipMask.Show(GetUGUIPos(target),0.7f);
                        TipsManager.Ins.InitArrowUI(target.transform, 7, 0, false, 0, -270);
                    },0.1f);
                    break;
                case 1:
                    GuideTalkForTalkTip.Show(37);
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
        /// Runs the same close pass five times. Each pass closes only the overlay singletons that
        /// still exist.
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
        /// Lets callers act only while a particular step of an active guide is on screen.
        /// </summary>
        public bool IsStayGuide(int step)
        {
            return IsActive && Step == step;
        }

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
