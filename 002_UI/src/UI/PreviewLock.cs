/*
 * Shows the first locked preview entry on a lock badge. Its icon and localized title are applied
 * when one of its unlock goals is still incomplete, and left unchanged when all goals are
 * complete. OnEnable fills in unassigned references so that Refresh has an image and a text to
 * write to.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PreviewLock : MonoBehaviour
    {
        public Image ImgIcon;
        public Text TxtGoal;

        void OnEnable()
        {
            // Unassigned references fall back to a child named Icon and to the first Text found
            // under this object.
            if (ImgIcon == null)
            {
                ImgIcon = transform.Find("Icon").GetComponent<Image>();
            }

            if (TxtGoal == null)
            {
                TxtGoal = gameObject.GetComponentInChildren<Text>();
            }
        }
        public void Refresh()
        {
            // Only the first locked entry is read.
            var data = Client.Ins.FeatureManual.LockedPreviewData[0];
            if (data.UnlockGoal == null)
            {
                Debug.LogError($"{data.ID}号解锁条件数据出错，无法使用");
                TxtGoal.text = "-1";
            }
            else
            {
                foreach (var goal in data.UnlockGoal)
                {
                    // The icon and title are set once for every unmet goal, with the same values
                    // each time.
                    if(!Client.Ins.FeatureManual.IsUnlockGoalComplete(goal))
                    {
                        if (data.PictureIndexList == null)
                        {
                            Debug.LogError($"{data.ID}号资源图数据出错，无法使用");
                        }
                        else
                        {
                            ImgIcon.sprite = Util.GALTAVIOUtil.Load<Sprite>($"FeatureManual_{data.PictureIndexList[0]}",extension:".png");
                        }
                        // TxtGoal receives the entry's localized title, not a goal description.
                        TxtGoal.text = LocalizedUtil.T($"FeatureManual_Title_{data.TitleIndex}");
                    }
                }
            }

        }
    }
}
