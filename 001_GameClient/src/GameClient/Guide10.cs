/*
 * Runs a short tutorial sequence with a talk step, then a bubble tip, and ends on any later step.
 * CheckGuide dispatches on the inherited Step. NextGuide advances the step and re-enters
 * CheckGuide. EndGuide releases camera and item-move locks, turns off book guiding and lets the
 * dialog queue continue. The query and SetState helpers let outside code read or force the active
 * and ended flags.
 */
using UI;
using UnityEngine;
using XUI;

namespace GameClient
{
    public class Guide10 : BaseGuide
    {
        public static string GuideName => "10";

        public Guide10()
        {
            GuideKey = GuideName;
        }

        public override void CheckGuide()
        {
            // Every call marks the guide active before dispatching, so the IsStayGuide checks
            // report true while any step is showing.
            IsActive = true;

            switch (Step)
            {
                case 0:
                    {
                        // Loads talk entry 0 of guide data group 5 and restarts its line index
                        // before the talk step runs.
                        guideData = Client.Ins.Guide.GetGuideDataByID(5, 0);
                        index     = 0;

                        CheckTalkGuideStep();
                        break;
                    }
                case 1:
                    {
                        BubbleTipDialog.Show(4);
                        break;
                    }
                default:
                    EndGuide();

                    break;
            }
        }

        /// <summary>
        /// 结束引导管理
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();

            IsActive = false;
            IsEnd    = true;
            Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
            Client.Ins.Book.isCanGuide                 = false;
            Client.Ins.DialogQueue.TryDequeue();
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
                UpStep();
                CheckGuide();
            }
        }

        public void NextGuide(int step)
        {
            // The step-matched overload only advances when the caller names the current step, so a
            // call meant for another step does nothing.
            if (IsActive && Step == step)
            {
                UpStep();
                CheckGuide();
            }
        }

        /// <summary>
        /// Marks the guide finished without running the EndGuide cleanup or dequeuing the next
        /// dialog.
        /// </summary>
        public void SetState()
        {
            IsEnd    = true;
            IsActive = false;
        }
    }
}
