/*
 * Two-step guide on map 1, started by ChatEnd id 11005 while not done, that points twice at the
 * building on tile (-2,-26).
 */
namespace GameClient
{
    using System.Collections;
    using UnityEngine;

    public class SubGuide1 : SubGuide
    {
        public SubGuide1()
        {
            Listener = SubIslandModule.ChatEnd;
            mapId = 1;
        }

        public override bool checkTrigger(params object[] args)
        {
            return (int)args[0] == 11005 && !HasDone;
        }

        public override IEnumerator DoAction()
        {
            bool click = false;
            guideParam.radius = 500;
            yield return SetParamWithTilePos(new Vector3Int(-2, -26, 0));
            guideParam.targetPos += new Vector3(0f, 100f, 0f);
            // This replaces the helper's click so the menu is not popped, and it records the tap
            // in the local flag instead of guideClick.
            guideParam.ActClick = () => { GuideClick.SendOnClick(guideParam.targetObj); click = true; };
            SetParamContent(501);
            guideParam.GuideNodePos = new Vector3(-145f, -73f,0f);
            SubGuideDialog.Show(guideParam);
            guideParam.IsShowArrow = true;
            SubGuideDialog.Ins.SetArrowState(2);
            yield return new WaitUntil(() => click);
            CloseGuideDialog();
            yield return null;
            click = false;
            // The second step reuses the same target and click with a wider ring and new text;
            // IsShowArrow is still set from the first step.
            guideParam.radius = 600;
            SetParamContent(502);
            guideParam.GuideNodePos = new Vector3(-145f, -73f, 0f);
            SubGuideDialog.Show(guideParam);
            yield return new WaitUntil(() => click);
            CloseGuideDialog();
            yield return new WaitForSeconds(4.5f);
        }
    }
}
