/*
 * Defines the normal and rare decoration box items and two chip types that add nothing to
 * BaseGoods. Each box rolls its rewards anew on every click, using GetBoxCanOpenCount for its box
 * type. Unless a BoxDecorateRewardDialog is already open, it then opens one with the decoration
 * rewards it can give. DropByClick only clears the box from its grid and despawns it.
 */
using GameClient;
using UI;
using UnityEngine;
using XUI;

namespace Game
{
    // 装饰箱子
    public class BoxAdornmentNormal : BaseGoods, IBox
    {
        /// <summary>
        /// Holds only the latest roll and is not written to goodsInfo, unlike the array in
        /// BoxCinderella.
        /// </summary>
        int[] rewards;

        public override void Init(Item item)
        {
            base.Init(item);
        }

        public override void OnClick()
        {
            if (goodsInfo.IsLock || isAreaLock) return;
            base.OnClick();
            // Both branches make the same calls; during guide big step 8, GetBoxRewards returns a
            // fixed pair of ids.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                rewards = GetBoxRewards();
                // Rewards are rolled before this check, so a click while the dialog is open still
                // replaces rewards but shows nothing.
                if (SingleUiBehaviour<BoxDecorateRewardDialog>.Ins) return;
                BoxDecorateRewardDialog.Show(GetBoxView(), rewards, this);
                return;
            }
            rewards = GetBoxRewards();
            if (SingleUiBehaviour<BoxDecorateRewardDialog>.Ins) return;
            BoxDecorateRewardDialog.Show(GetBoxView(), rewards, this);
        }

        private System.Collections.Generic.List<int> GetBoxView()
        {
            // Decoration ids this box type can give, shown as the dialog's preview.
            return GameClient.Client.Ins.Reward.GetDecorateRewards(MergeForestBoxType.BoxAdornment_Normal);
        }

        public override void DropByClick()
        {
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
        }

        private int[] GetBoxRewards()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8) return new[] { 1100100, 1100100 };
            // GetBoxDecorateRewards draws as many ids as GetBoxCanOpenCount reports for the normal
            // type, and the list is then copied into an array.
            var list = GameClient.Client.Ins.Reward.GetBoxDecorateRewards(
                GetBoxCanOpenCount(MergeForestBoxType.BoxAdornment_Normal), MergeForestBoxType.BoxAdornment_Normal);
            var rewardsArray = new int[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                rewardsArray[i] = list[i];
            }

            return rewardsArray;
        }
    }

    // 稀有装饰箱子
    public class BoxAdornmentRare : BaseGoods, IBox
    {
        int[] rewards;

        public override void Init(Item item)
        {
            base.Init(item);
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
        }

        public override void OnClick()
        {
            if (goodsInfo.IsLock || isAreaLock) return;
            base.OnClick();
            // Same flow as the normal box, without the guide branch.
            rewards = GetBoxRewards();
            if (SingleUiBehaviour<BoxDecorateRewardDialog>.Ins) return;
            Debug.Log(rewards + "63636");
            BoxDecorateRewardDialog.Show(GetBoxView(), rewards, this);
        }

        private System.Collections.Generic.List<int> GetBoxView()
        {
            return GameClient.Client.Ins.Reward.GetDecorateRewards(MergeForestBoxType.BoxAdornment_Rare);
        }

        public override void DropByClick()
        {
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
        }

        private int[] GetBoxRewards()
        {
            // Same roll as the normal box, using the rare box type for both the count and the
            // draw.
            var list = GameClient.Client.Ins.Reward.GetBoxDecorateRewards(
                GetBoxCanOpenCount(MergeForestBoxType.BoxAdornment_Rare), MergeForestBoxType.BoxAdornment_Rare);
            var rewardsArray = new int[list.Count];
            for (var i = 0; i < list.Count; i++)
            {
                rewardsArray[i] = list[i];
            }

            return rewardsArray;
        }
    }

    // 普通装饰箱子碎片
    public class BoxchipAdornmentNormal : BaseGoods
    {
    }

    // 稀有装饰箱子碎片
    public class BoxchipAdornmentRare : BaseGoods
    {
    }
}
