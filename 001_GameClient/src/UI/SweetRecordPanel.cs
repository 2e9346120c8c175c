/*
 * Shows received sweet help records in a scroll list, fetching them each time the panel is
 * initialised.
 */
using GameClient;
using OSA;
using UnityEngine.UI;

namespace UI
{
    public class SweetRecordPanel : SweetBaseHelpPanel
    {
        public SimpleScroller FriendScroll;

        public override void InitUI()
        {
            if (!Init)
            {
                Init = true;
            }
            // The request runs on every InitUI call, not only the first. The scroller is filled
            // with SendInfo only if the request succeeds.
            Client.Ins.SweetInvention.GetReceive((ret) =>
            {
                if (ret)
                {
                    RefreshUI();
                }
            });
        }

        public void RefreshUI()
        {
            FriendScroll.SetDatas(Client.Ins.SweetInvention.SendInfo);
        }
    }
}
