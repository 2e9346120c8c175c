/*
 * Runs the first merge guide on the map, then hands off to talk guidance and the newbie tasks.
 * Every CheckGuide call passes false to FobidClickBtnsInGuide, and EndGuide passes true. Step 0
 * returns to the main dialog if a menu covers it, calls Guide1.CheckGuideMissingItem with five
 * grid indices and the Wood type, and pans the camera to cell 586. When the pan finishes, it sets
 * up the map mask and a hand gesture. Step 1 removes the map mask and talk tip and starts talk
 * guidance from GetGuideDataByID(2, 0). Step 2 shows a bubble tip and unlocks the newbie tasks.
 */
using FX;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Vector3 = UnityEngine.Vector3;

namespace GameClient
{
    public class Guide6 : BaseGuide
    {
        public static string GuideName => "6";

        public Guide6() { GuideKey = GuideName; }

        public override void CheckGuide()
        {
            IsActive = true;
            FobidClickBtnsInGuide(false);
            switch (Step)
            {
                case 0:
                    //回到主界面
                    if (XUI.UIMod<ModMenu>.Ins.IsOverlayMainDialog())
                    {
                        XUI.UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup,true);
                    }
                    Guide1.CheckGuideMissingItem(new int[] { 586,635,636,637,686},MergeForestItemType.Wood);
                    // Cell 586 is both the camera target and the start of the hand gesture.
                    Vector3 vector3 = Game.GameManager.Ins.AllGridItems[586].centerPos;
                    Game.SmoothFollow.Ins.MoveToDropArea(new Vector3(vector3.x,vector3.y,-10)
                        ,1,()=> {
                            // Sets the guide move state for cell 586 with an allowed set of only
                            // 586.
                            Game.GameManager.Ins.SetItemMoveStateInGuide(586, new int[] { 586 });

                            // The mask event fires twice: once with true, and once with the same
                            // five cell indices given to CheckGuideMissingItem.
                            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                            GuideModule.EventOnRefreshGuideMaskActive?.Trigger(new int[] { 586, 635, 636, 637, 686 });
                            Game.SmoothFollow.Ins.SetGuideMaskActive(true);
                            // The camera is frozen after it reaches its target, so the screen
                            // positions computed below for the hand stay matched to the map.
                            Game.SmoothFollow.Ins.IsCanMove = false;

                            GuideTalkTip.Show(8);

                            Vector3 vector31 = Game.GameManager.Ins.AllGridItems[586].centerPos;
                            Vector3 vector32 = Game.GameManager.Ins.AllGridItems[636].centerPos;
                            // Grid centres are in map-camera space and are converted to
                            // main-camera space before GuideHand uses them as its start and end
                            // points.
                            vector31 = GetPos_MapCameraToMainCamera(vector31);
                            vector32=   GetPos_MapCameraToMainCamera(vector32);
                            GuideHand.Show(vector31,vector32);
                            
                        });
                    
                    break;
                case 1:
                    Game.SmoothFollow.Ins.SetGuideMaskActive(false);
                    GuideModule.EventOnRefreshGuideMaskActive?.Trigger(true);
                    if (SingleUiBehaviour<GuideTalkTip>.Ins) {
                        SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
                    }
                    guideData = Client.Ins.Guide.GetGuideDataByID(2, 0);
                    
                    // index is reset to 0 before CheckTalkGuideStep(false) reads the guideData
                    // loaded just above.
                    index = 0;
                    CheckTalkGuideStep(false);
                    
                    break;
                case 2:
                    BubbleTipDialog.Show(1);
                    //初始化任务的解锁步骤
                    Client.Ins.Tasks.UnlockNewbieTask();
                    break;
                case 3:
                    EndGuide();
                    break;
                default:
                    EndGuide();
                    break;
            }
        }


        public override void EndGuide()
        {
            base.EndGuide();
            IsActive = false;
            IsEnd = true;
            FobidClickBtnsInGuide(true);
            
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true);
            Client.Ins.DialogQueue.TryDequeue();
        }
    }
}
