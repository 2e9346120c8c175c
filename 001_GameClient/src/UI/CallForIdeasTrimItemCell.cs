/*
 * Grid cell for trims on the call-for-ideas board. It shows the recommend marker and gates the use
 * button: it shows a tip and stops when none are left, when the trim is too large, or when the
 * placement limit is reached, and only otherwise asks the board to place the trim.
 */
using UnityEngine;

namespace UI
{
    public class CallForIdeasTrimItemCell : StarTrimItemCell
    {
        public GameObject GoRecommend;

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            GoRecommend.SetActive(_StarTrimCellInfo.isRecommend);
        }

        public override void OnBtnUseTrimClick()
        {
            if (_StarTrimCellInfo.ItemBagInfo.LeftNum <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_AllUse"), false);
                return;
            }

            if (isEnough_XY == false || isEnough_Z == false)
            {
                CommonTip.Show(LocalizedUtil.T("HomeDecorate_TooLarge"), false);
                return;
            }

            // When the limit is hit, Guide28 step 13 advances, and the Guide30 upgrade guide
            // starts only if it is neither active nor finished.
            if (!HomeStarDecorateBoard.Ins.CanPutTrimWithLimit())
            {
                //引导信
                if (GameClient.Client.Ins.Guide.Guide28.IsStayGuide(13))
                {
                    GameClient.Client.Ins.Guide.Guide28.NextGuide();
                }
                CommonTip.Show(LocalizedUtil.T("HomeStarSeasonTip_1"), false);

                if (!GameClient.Client.Ins.Guide.Guide30.IsStayGuide() && !GameClient.Client.Ins.Guide.Guide30.IsGuideEnd())
                {
                    GameClient.Client.Ins.Guide.JudgeIsGuiding((int)GameClient.GuideController.GuideStep.Guide30Upgrade);
                }
                return;
            }
            HomeStarDecorateBoard.Ins.UseTrim(_StarTrimCellInfo.ItemBagInfo.TrimID);
        }
    }
}
