/*
 * Runs a two-action guide. Step 0 plays talk entry 901 of guide group 117, step 1 opens
 * TheTreeOfWorldOpenDialog, and step 2 or any other value ends it. EndGuide finishes at once, with
 * no scene load, then dequeues the next queued dialog.
 */
using XUI;
using UI;
using Game;

namespace GameClient
{
    public class Guide22 : BaseGuide
    {
        public static string GuideName => "22";

        public Guide22()
        {
            GuideKey = GuideName;
        }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    guideData = Client.Ins.Guide.GetGuideDataByID(117, 901);
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 1:
                    TheTreeOfWorldOpenDialog.Show();
                    break;
                case 2:
                    EndGuide();
                    break;
                default:
                    EndGuide();
                    break;
            }
        }

        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;

            GameManager.Ins.ClearItemMoveStateInGuide(true);

            Client.Ins.DialogQueue.TryDequeue();
        }
    }
}
