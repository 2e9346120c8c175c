/*
 * Turns this basket into a level 2 SnowWhite item placed at the basket's spot. It then marks human
 * 0 as owned, saves the MergeForest data and fires token, map-lock and guide events. Last, it
 * passes a fixed ID list with false to HideOtherItems, turns the guide mask off and shows bubble
 * tip 0.
 */
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class Basket : BaseGoods
    {
        public void UpGradeToHuman()
        {
            // The drop grid and world position come from this item and are both passed to
            // CreateNewItem, so the new item appears where the basket is.
            var grid = item.SpawnGridForDrop();
            var pos = item.transform.position;
            Singleton<GameManager>.Ins.ClearNeedToMerges();
            Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.SnowWhite, 2, grid,
                pos, false, 0, false);
            if (LoadingDialog.IsNewDevice)
            {
                StatEvent.Novice_Guide_Merge_SnowWhite.Trigger();
            }
            // Ownership is set and saved with an upload time before the events below fire.
            Client.Ins.MergeForest.HumanOwned[0] = 1;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            Client.Ins.Book.SaveHadGoodsID(899900);
            MergeForestGameModule.EventOnChangeTokenToCoin?.Trigger();
            MapLockCondModule.MapLockCondEvent.Trigger();
            Singleton<GameManager>.Ins.HideOtherItems(new int[] { 736, 737, 738, 787, 788, 836, 838, 886, 888 },false);
            Singleton<SmoothFollow>.Ins.SetGuideMaskActive(false);
            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
            if(XUI.SingleUiBehaviour<GuideTalkTip>.Ins)
            {
                XUI.SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
            }
            BubbleTipDialog.Show(0);
        }
    }
}
