/*
 * One entry in the task selection list. It shows a task's icon and header in both a selected and
 * an unselected look, and fills its reward slots. Clicking reports its list index to
 * SubTaskDialog, which then calls SetSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using NaughtyAttributes;

namespace UI
{
    public class ItemSubTask : MonoBehaviour
    {
        [Header("选择")]
        public GameObject selected;
        public Image icon;
        public Image header;
        [ReorderableList]
        public ItemSubTaskReward[] rewards;

        [Header("未选择")]
        public GameObject unSelect;
        public Image unIcon;
        public Image unHeader;
        [HideInInspector]
        public int index = -1;

        [HideInInspector]
        public SubTaskInfo info;
        public void InitData(SubTaskInfo data, int index)
        {
            info = data;
            this.index = index;
            for (int i = 0; i < rewards.Length; i++)
            {
                var item = rewards[i];
                // Slots beyond the task's reward count are hidden; rewards beyond the number of
                // slots are not shown at all.
                item.gameObject.SetActive(i < data.Data.Rewards.Count);
                if (i < data.Data.Rewards.Count)
                {
                    var tmp = data.Data.Rewards[i];
                    item.InitUI(tmp);
                }
            }
            icon.sprite = Utility.Ins.GetTaskInfoSprite(data.Data.Icon);
            unIcon.sprite = Utility.Ins.GetTaskInfoSprite(data.Data.Icon);
            header.sprite = Utility.Ins.GetTaskInfoSprite(data.Data.HeadIcon);
            unHeader.sprite = Utility.Ins.GetTaskInfoSprite(data.Data.HeadIcon);
        }

        public void SetSelect(bool select)
        {
            unSelect.SetActive(!select);
            selected.SetActive(select);
        }

        public void OnClickSelf()
        {
            SubTaskDialog.Ins.OnClickItemTask(index);
        }
    }
}
