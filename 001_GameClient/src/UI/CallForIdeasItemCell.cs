/*
 * Grid cell for decorate items on the call-for-ideas board. It shows a recommend marker from the
 * cell info's flag, and on change it advances Guide28 step 3 before the base change runs.
 */
using UnityEngine;
using XUI;

namespace UI
{
    public class CallForIdeasItemCell : StarDecorateItemCell
    {
        public GameObject GoRecommend;

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            GoRecommend.SetActive(_StarDecorateCellInfo.isRecommend);
        }

        public override void OnBtnChangeDecorateClick()
        {
            //引导信
            if (GameClient.Client.Ins.Guide.Guide28.IsStayGuide(3))
            {
                GameClient.Client.Ins.Guide.Guide28.CloseOtherPage();
                GameClient.Client.Ins.Guide.Guide28.NextGuide();
            }
            base.OnBtnChangeDecorateClick();
            // The one-key button is refreshed after the swap, since the room may now match or
            // differ from the recommended set.
            global::UI.HomeCallForIdeasBoard.Ins.RefreshBtnOneKeyState();
        }
    }

}
