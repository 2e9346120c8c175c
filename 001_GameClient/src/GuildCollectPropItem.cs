/*
 * Shows the collection progress of one guild help request and claims its rewards. SetData measures
 * the help received against the target, after subtracting what has already been collected.
 * OnClickCollect asks the guild module to collect. Its callback shows the received items, plays
 * the reward effect and triggers a refresh of the help dialog.
 */
using System.Collections.Generic;
using FX;
using GameClient;
using GameClient.Guild;
using UnityEngine;
using UnityEngine.UI;

public class GuildCollectPropItem : MonoBehaviour
{
    public CommonRoundedCornerSlider slider;
    public Image icon;
    public Button collectBtn;

    private GuildHelpInfo helpInfo;
    public void SetData(GuildHelpInfo _info)
    {
        helpInfo = _info;
        int sum = helpInfo.targetItemCount - helpInfo.collectCount;
        int helpCount = helpInfo.helpCount - helpInfo.collectCount;
        // When the collected count has reached the target, sum is 0. This branch avoids dividing
        // by zero and shows a full bar. Otherwise, target 10, help 7 and collected 3 give "4/7".
        if (sum == 0)
        {
            slider.SetText(helpInfo.targetItemCount.ToString() + "/" + helpInfo.targetItemCount.ToString());
            slider.SetValue(1);
        }
        else
        {
            slider.SetText(helpCount.ToString() + "/" + sum.ToString());
            slider.SetValue(((float)helpCount) / sum);
        }
        UGUIGrey.SetBtnDisableGrey(collectBtn, helpCount > 0 && sum != 0);
        helpInfo.LoadIcon(icon);
    }

    public void OnClickCollect()
    {
        Client.Ins.Guild.CollectCropHelp(rewardList =>
        {
            UGUIGrey.SetBtnDisableGrey(collectBtn, true);
            List<Transform> rewardPos = new List<Transform>() { collectBtn.transform };
            List<(int,int)> items = new List<(int, int)>();
            foreach (var item in rewardList)
            {
                // Each reward carries an item type in Item1, which is mapped to the item ID the
                // dialog shows. The amount in Item2 is kept as it is.
                var itemData = Client.Ins.Item.FindItemByType((ItemType)item.Item1);
                items.Add((itemData.ItemID, item.Item2));
            }
            GetItemDialog.Show(null, null, items);
            Singleton<EffectManager>.Ins.GetReward(rewardList, rewardPos);
            GuildModule.RefreshHelpDialog.Trigger();
        });
    }
}
