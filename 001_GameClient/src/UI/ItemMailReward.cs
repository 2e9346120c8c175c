/*
 * Renders one reward entry of a mail: an icon looked up by reward ID and sized to at most 80 high,
 * the count as "x" plus the number, and a mask while the current mail's rewards are claimed.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Layout = Com.TheFallenGames.OSA.Core.Layout;
using BaseItemViewsHolder = Com.TheFallenGames.OSA.Core.BaseItemViewsHolder;

namespace UI
{
    public class ItemMailReward : SimpleCellView
    {
        public Image Icon;
        public Text Count;
        public GameObject Mask;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            var row = data as MailRewardInfo;
            var sprite = Client.Ins.Icon[row.ID]?.GetIcon();
            if (sprite != null)
            {
                Icon.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithHeightLimit(sprite, 80);
                Icon.sprite = sprite;
            }
            Count.text = $"x{row.Count}";
            Mask.SetActive(Client.Ins.Mail.CurIsReward);
        }
    }
}
