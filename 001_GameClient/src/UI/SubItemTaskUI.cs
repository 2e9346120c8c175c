/*
 * Grid cell for one sub-island task in the main dialog's task scroller. It shows the goal and head
 * icons and opens SubTaskDialog for that task on click.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;

namespace UI
{
    public class SubItemTaskUI : SimpleCellView
    {
        public Image imgGoal;
        public Image imgHead;

        private SubTaskInfo _info;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            // The scroller's data must be a SubTaskInfo; the cast throws for anything else.
            _info = (SubTaskInfo) data;

            imgGoal.sprite = Utility.Ins.GetTaskInfoSprite(_info.Data.Icon);
            imgHead.sprite = Utility.Ins.GetTaskInfoSprite(_info.Data.HeadIcon);
        }
        public void OnClickSelf()
        {
            // Clicks that arrive before the first UpdateCell are ignored.
            if (_info == null)
            {
                return;
            }
            SubTaskDialog.Show(_info.ID);
        }
    }

}
