/*
 * Runs a scripted tutorial as a step machine. Each call to CheckGuide reads the inherited Step and
 * runs one stage: it starts a talk sequence from guide data, or it moves the map camera to cell
 * 481 and then masks the board around a merge target with a hand pointer, or it removes the mask
 * and shows a bubble dialog. Steps 2 and 5 skip the camera move when the camera already sits over
 * cell 481. GuideBtnsState(false) hides or disables main-dialog buttons while the guide runs, and
 * EndGuide restores them, clears the item-move state and lets the dialog queue continue.
 */
using UnityEngine;

namespace GameClient
{
    public class Guide8 : BaseGuide
    {
        /// <summary>
        /// Also used as the GuideKey assigned in the constructor.
        /// </summary>
        public static string GuideName => "8";
        public Guide8() : base()
        {
            GuideKey = GuideName;
        }

        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                // Loads guide data entry (3, 0) and resets index to 0 before handing off to
                // CheckTalkGuideStep.
                case 0:
                    {
                        guideData = Client.Ins.Guide.GetGuideDataByID(3, 0);
                        index = 0;
                        CheckTalkGuideStep(false);
                    }
                    break;
                case 1:
                    {
                        GuideBtnsState(false);
                        // Cells 430, 481 and 482 are the same cells the mask event below receives
                        // once the camera move finishes.
                        Guide1.CheckGuideMissingItem(new int[] { 430, 481, 482 }, MergeForestItemType.Superdebris, 3, false, 5);
                        Vector3 targetPos = Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos;
                        // The z of -10 keeps the camera's depth while x and y follow cell 481. All
                        // masking and hand setup waits in the callback given to MoveToDropArea, so
                        // nothing is drawn before that move is requested.
                        Singleton<Game.SmoothFollow>.Ins.MoveToDropArea(new Vector3(targetPos.x, targetPos.y, -10), 1f,
                            () =>
                            {
                                Singleton<Game.GameManager>.Ins.SetItemMoveStateInGuide(430, new int[] { 430 });
                                // The mask event is triggered twice, first with true and then with
                                // the list of cells; Step2 and Step5 repeat this same order.
                                GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                                GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 430, 481, 482 });
                                Singleton<Game.SmoothFollow>.Ins.SetGuideMaskActive(true);
                                // Camera movement is switched off because the hand positions below
                                // are converted from the current camera view and would no longer
                                // match if the view moved.
                                Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
                                Singleton<Game.SmoothFollow>.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.15f, 0.4f, 0);
                                GuideTalkTip.Show(9);
                                Vector3 mergeItemPos = Singleton<Game.GameManager>.Ins.AllGridItems[430].centerPos;
                                Vector3 itemPos = Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos;
                                // Both cell centres come from map-camera space and are converted
                                // for the main camera, so GuideHand points from cell 430 to cell
                                // 481.
                                mergeItemPos = GetPos_MapCameraToMainCamera(mergeItemPos);
                                itemPos = GetPos_MapCameraToMainCamera(itemPos);
                                GuideHand.Show(mergeItemPos, itemPos);
                            });
                    }
                    break;
                case 2:
                    {
                        Guide1.CheckGuideMissingItem(new int[] { MergeItemIndex }, MergeForestItemType.Superdebris, 4, false, 5);
                        GuideBtnsState(false);
                        Vector3 mapCameraPos = Singleton<Game.SmoothFollow>.Ins.mainCamera.transform.position;
                        // Floors both positions before comparing them. For example, a camera at
                        // (12.7, 5.2) and a cell centre of (12.1, 5.9) both become (12, 5, -10),
                        // so they compare equal and Step2 runs at once without a camera move. The
                        // camera's own z is replaced by -10 so that depth never blocks the match.
                        Vector3 targetPos = new Vector3(Mathf.Floor(Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos.x),
                            Mathf.Floor(Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos.y), -10);
                        var mapCameraPos2 = new Vector3(Mathf.Floor(mapCameraPos.x), Mathf.Floor(mapCameraPos.y), -10);
                        if (mapCameraPos2 == targetPos)
                        {
                            Step2();
                            return;
                        }
                        Vector3 targetPos2 = Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos;
                        Singleton<Game.SmoothFollow>.Ins.MoveToDropArea(new Vector3(targetPos2.x, targetPos2.y, -10), 1f,
                            () =>
                            {
                                Step2();
                            });
                    }
                    break;
                case 3:
                    {
                        // Steps 3 and 6 turn off the mask and hide the talk tip only if its
                        // singleton instance exists. Step 3 then shows bubble dialog 2 and step 6
                        // shows dialog 3.
                        Singleton<Game.SmoothFollow>.Ins.SetGuideMaskActive(false);
                        GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                        if (XUI.SingleUiBehaviour<GuideTalkTip>.Ins) XUI.SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                        BubbleTipDialog.Show(2);
                    }
                    break;
                case 4:
                    {
                        // Same as step 0, but with the second guide data entry (3, 1).
                        guideData = Client.Ins.Guide.GetGuideDataByID(3, 1);
                        index = 0;
                        CheckTalkGuideStep(false);
                    }
                    break;
                case 5:
                    {
                        Guide1.CheckGuideMissingItem(new int[] { MergeItemIndex }, MergeForestItemType.FastWorker, 5, true, 5);
                        GuideBtnsState(false);
                        // The same floored camera check as step 2, this time leading to Step5.
                        Vector3 mapCameraPos = Singleton<Game.SmoothFollow>.Ins.mainCamera.transform.position;
                        Vector3 targetPos = new Vector3(Mathf.Floor(Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos.x),
                            Mathf.Floor(Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos.y), -10);
                        var mapCameraPos2 = new Vector3(Mathf.Floor(mapCameraPos.x), Mathf.Floor(mapCameraPos.y), -10);
                        if (mapCameraPos2 == targetPos)
                        {
                            Step5();
                            return;
                        }
                        Vector3 targetPos2 = Singleton<Game.GameManager>.Ins.AllGridItems[481].centerPos;
                        Singleton<Game.SmoothFollow>.Ins.MoveToDropArea(new Vector3(targetPos2.x, targetPos2.y, -10), 1f,
                            () =>
                            {
                                Step5();
                            });
                    }
                    break;
                case 6:
                    {
                        Singleton<Game.SmoothFollow>.Ins.SetGuideMaskActive(false);
                        GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                        if (XUI.SingleUiBehaviour<GuideTalkTip>.Ins) XUI.SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                        BubbleTipDialog.Show(3);
                    }
                    break;
                case 7:
                    {
                        // Step 7, like the default branch for any unlisted value, ends the guide.
                        EndGuide();
                    }
                    break;
                default:
                    {
                        EndGuide();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears the active flag, marks the guide ended, shows and re-enables the main buttons,
        /// clears the item-move state, fires the piece event with 830106, and then tries to dequeue
        /// the next dialog.
        /// </summary>
        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            GuideBtnsState(true);
            Singleton<Game.GameManager>.Ins.ClearItemMoveStateInGuide(true);
            TaskEvent.EventOnCreatPiece.Trigger(830106);
            Client.Ins.DialogQueue.TryDequeue();
        }

        /// <summary>
        /// Follows the same sequence as the step-1 callback, but the hand runs from the inherited
        /// MergeItemIndex to cell 532. The mask root offset is only set for MergeItemIndex 481 or
        /// 482; for any other value it keeps its previous position.
        /// </summary>
        void Step2()
        {
            Singleton<Game.GameManager>.Ins.SetItemMoveStateInGuide(MergeItemIndex, new int[] { MergeItemIndex });
            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
            // Cells 532 and 533 are unmasked together with the merge item.
            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { MergeItemIndex, 532, 533 });
            Singleton<Game.SmoothFollow>.Ins.SetGuideMaskActive(true);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            if (MergeItemIndex == 481) Singleton<Game.SmoothFollow>.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.12f, 0.23f, 0);
            else if (MergeItemIndex == 482) Singleton<Game.SmoothFollow>.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.03f, 0.21f, 0);
            GuideTalkTip.Show(10);
            Vector3 mergeItemPos = Singleton<Game.GameManager>.Ins.AllGridItems[MergeItemIndex].centerPos;
            Vector3 itemPos = Singleton<Game.GameManager>.Ins.AllGridItems[532].centerPos;
            mergeItemPos = GetPos_MapCameraToMainCamera(mergeItemPos);
            itemPos = GetPos_MapCameraToMainCamera(itemPos);
            GuideHand.Show(mergeItemPos, itemPos);
        }
        /// <summary>
        /// Mirrors Step2 with cell 582 as the destination. The mask offset is only set for
        /// MergeItemIndex 532 or 533.
        /// </summary>
        void Step5()
        {
            Singleton<Game.GameManager>.Ins.SetItemMoveStateInGuide(MergeItemIndex, new int[] { MergeItemIndex });
            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { MergeItemIndex, 582 });
            Singleton<Game.SmoothFollow>.Ins.SetGuideMaskActive(true);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            if (MergeItemIndex == 532) Singleton<Game.SmoothFollow>.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.21f, 0.34f, 0);
            else if (MergeItemIndex == 533) Singleton<Game.SmoothFollow>.Ins.GuideMaskRoot.transform.localPosition = new Vector3(-0.03f, 0.3f, 0);
            GuideTalkTip.Show(11);
            Vector3 mergeItemPos = Singleton<Game.GameManager>.Ins.AllGridItems[MergeItemIndex].centerPos;
            Vector3 itemPos = Singleton<Game.GameManager>.Ins.AllGridItems[582].centerPos;
            mergeItemPos = GetPos_MapCameraToMainCamera(mergeItemPos);
            itemPos = GetPos_MapCameraToMainCamera(itemPos);
            GuideHand.Show(mergeItemPos, itemPos);
        }

        /// <summary>
        /// With false, it hides the main buttons and makes the experience and coin buttons
        /// non-interactable; with true, it reverses both.
        /// </summary>
        void GuideBtnsState(bool trueOrFalse)
        {
            HideAllMainBtns(trueOrFalse);
            // These two objects stay visible and only lose their clickability, unlike the ones
            // listed in HideAllMainBtns.
            GameObject[] btns = new GameObject[] { XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Experience, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Coin };
            FobidClickBtns(btns, trueOrFalse);
        }

        void HideAllMainBtns(bool isShow)
        {
            // Fourteen main-dialog objects are shown or hidden as a group.
            GameObject[] btns = new GameObject[] { XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Level, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Woker, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Energy, 
                XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Key, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Diamond, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Options,
                XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Order, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Atlas,XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Task,
                XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Shovel, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.ShopNode,XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_Reward,
                XUI.SingleUiBehaviour<UI.MainDialog>.Ins.guide_DailyTask, XUI.SingleUiBehaviour<UI.MainDialog>.Ins.ObjPreviewEntrance};
            foreach (var item in btns)
            {
                item.SetActive(isShow);
            }
            // The spawn shop UI is only refreshed when the buttons are shown again, not when they
            // are hidden.
            if (isShow) XUI.SingleUiBehaviour<UI.MainDialog>.Ins.RefreshSpawnShopUI();
        }

        void FobidClickBtns(GameObject[] btns, bool isCanClick)
        {
            foreach (var item in btns)
            {
                // Objects without a Button component are skipped, because Unity's implicit bool on
                // a missing component is false.
                if (item.GetComponent<UnityEngine.UI.Button>()) item.GetComponent<UnityEngine.UI.Button>().interactable = isCanClick;
            }
        }
    }
}
