/*
 * Plays talk entry 120 with group -1, then opens DrawCardDialog by name through
 * HotUpdateUIManager; any later step ends the guide. EndGuide marks the guide finished, dequeues
 * the next dialog and saves local game data.
 */
using XUI;
using UI;
using Game;

namespace GameClient
{
    public class Guide24 : BaseGuide
    {
        public static string GuideName => "24";

        public Guide24()
        {
            GuideKey = GuideName;
        }
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    guideData = Client.Ins.Guide.GetGuideDataByID(-1, 120); 
                    index = 0;
                    CheckTalkGuideStep(false);
                    break;
                case 1:
                    HotUpdateUIManager.ShowUIDialog("DrawCardDialog");
                    break;
                // There is no explicit step 2, so every step past 1 reaches this default and ends
                // the guide.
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
            Client.Ins.SaveLocalGameData(false);
        }
    }
}
