/*
 * Drives a numbered tutorial about friends and home visits. CheckGuide switches on the inherited
 * Step and runs one action for it: a talk sequence, a camera pan with a highlight mask, an arrow
 * over a UI element, or a bubble tip. Steps 2 to 26 all need a HomeMainBoard instance. Without
 * one, the step only loads a home scene and runs nothing else: the player's own home for most
 * steps, and the NPC friend's home for steps 11 to 16. Talk steps share the base fields guideData
 * and index and load entries from guide group 12. EndGuide loads the tile scene and marks the
 * guide finished only once that load reports success.
 */
using UnityEngine;
using XUI;
using DG.Tweening;
using UI;
using Game;
using FX;

namespace GameClient
{
    public class Guide21 : BaseGuide
    {
        /// <summary>
        /// The constructor copies this into GuideKey, so every instance carries the key "21".
        /// </summary>
        public static string GuideName => "21";

        public Guide21()
        {
            GuideKey = GuideName;
        }
        /// <summary>
        /// Sets IsActive on every call, then runs only the action for the current Step; a Step of
        /// 27, above 27 or below 0 reaches EndGuide.
        /// </summary>
        public override void CheckGuide()
        {
            IsActive = true;
            switch (Step)
            {
                case 0:
                    // Step 0 loads talk entry 0 of group 12, and index is reset to 0 before
                    // CheckTalkGuideStep reads the newly loaded guideData.
                    guideData = Client.Ins.Guide.GetGuideDataByID(12, 0);
                    index = 0;
                    CheckTalkGuideStep(false);

                    break;
                case 1:
                    // isCanGoinHome(false) is set before the pan and isCanGoinHome(true) only in
                    // the pan's completion callback, so the flag stays false for the whole move.
                    Singleton<HomeTileManager>.Ins?.home.isCanGoinHome(false);
                    Vector3 homePos = Singleton<HomeTileManager>.Ins.home.obj_GoHome.transform.position;
                    // Only x and y come from the go-home object; z is forced to -10 for the camera
                    // target, and the pan takes 1 second.
                    SmoothFollow.Ins.MoveToDropArea(new Vector3(homePos.x, homePos.y, -10), 1, () =>
                    {
                        Singleton<HomeTileManager>.Ins?.home.isCanGoinHome(true);
                        // After the pan, the mask is placed 20 units right of the go-home object,
                        // at z 0.
                        BlackTipMask.Show(new Vector3(homePos.x + 20, homePos.y, 0), 1);
                    });
                    break;
                case 2:
                    // With no HomeMainBoard the step is deferred: the home scene is loaded and
                    // Step2 is not run in this call.
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(2); break; }
                    Step2();
                    break;
                case 3:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(3); break; }
                    Step3();
                    break;
                case 4:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(4); break; }
                    Step4();
                    break;
                case 5:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(5); break; }
                    Step5();
                    break;
                case 6:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(6); break; }
                    Step6();
                    break;
                case 7:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(7); break; }
                    Step7();
                    break;
                case 8:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(8); break; }
                    Step8();
                    break;
                case 9:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(9); break; }
                    Step9();
                    break;
                case 10:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(10); break; }
                    Step10();
                    break;
                case 11:
                    // Steps 11 to 16 happen in the NPC friend's home, so their fallback visits
                    // that home instead of the player's own.
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(11); break; }
                    Step11();
                    break;
                case 12:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(12); break; }
                    Step12();
                    break;
                case 13:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(13); break; }
                    Step13();
                    break;
                case 14:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(14); break; }
                    Step14();
                    break;
                case 15:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(15); break; }
                    Step15();
                    break;
                case 16:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingNPCHome(16); break; }
                    Step16();
                    break;
                case 17:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(17); break; }
                    Step17();
                    break;
                case 18:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(18); break; }
                    Step18();
                    break;
                case 19:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(19); break; }
                    Step19();
                    break;
                case 20:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(20); break; }
                    Step20();
                    break;
                case 21:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(21); break; }
                    Step21();
                    break;
                case 22:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(22); break; }
                    Step22();
                    break;
                case 23:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(23); break; }
                    Step23();
                    break;
                case 24:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(24); break; }
                    Step24();
                    break;
                case 25:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(25); break; }
                    Step25();
                    break;
                case 26:
                    if (!SingleUiBehaviour<HomeMainBoard>.Ins) { GoingHome(26); break; }
                    Step26();
                    break;
                case 27:
                    // Step 27 follows the last talk and bubble steps and closes the guide the same
                    // way as any out-of-range step.
                    EndGuide();
                    break;
                default:
                    EndGuide();
                    break;
            }

        }
        /// <summary>
        /// Returns the menu to its root and loads TileScene. base.EndGuide, the IsActive and IsEnd
        /// flags, the dialog queue, item move state and camera movement are touched only when the
        /// load succeeds, so a failed load leaves the guide active and the camera locked.
        /// </summary>
        public override void EndGuide()
        {
            UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("TileScene", LoadingScene.TileScene, success =>
            {
                if (success)
                {
                    base.EndGuide();
                    IsActive = false;
                    IsEnd = true;
                    Client.Ins.DialogQueue.TryDequeue();
                    GameManager.Ins.ClearItemMoveStateInGuide(true);
                    CameraManager.Ins.canMove = true;
                }
            }, 1, true);
        }

        // 回自己家
        private void GoingHome(int step)
        {
            // Loads HomeScene with an empty completion callback, so nothing in this class runs
            // after the load.
            UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, isSuccess => { }, 1, true);
        }

        // 去NPC好友家
        private void GoingNPCHome(int step)
        {
            // Chains three asynchronous calls: fetch the friend list, visit NPCData, then load
            // HomeScene. If the fetch fails, NPCData is null or the visit fails, nothing further
            // happens and no scene is loaded.
            Client.Ins.Friend.GetFriendList(success =>
            {
                if (success && Client.Ins.Friend.NPCData != null)
                {
                    Client.Ins.Friend.AccessFriend(Client.Ins.Friend.NPCData, ret =>
                    {
                        if (ret)
                        {
                            UIMod<ModMenu>.Ins.BackTo(null, true);
                            LoadingDialog.OnShow();
                            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, null, 1, true);
                        }
                    });
                }
            });
        }

        private void Step2()
        {
            // Free camera movement is turned off before the scripted move. Decoration 1801004 is
            // both the camera target and the mask centre, and talk tip 16 is shown with it.
            CameraManager.Ins.canMove = false;
            Vector3 pos = HomeManager.Ins.GetDecoratePos(1801004).transform.position;
            CameraManager.Ins.MoveToTargetPos(pos, 0.5f, 0.5f);
            BlackTipMask.Show(pos, 0.5f);
            GuideTalkTip.Show(16);
        }

        private void Step3()
        {
            // Closes the mask and talk tip left open by Step 2, each only if it still exists, then
            // shows bubble tip 13.
            if (SingleUiBehaviour<BlackTipMask>.Ins)
            {
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }
            if (SingleUiBehaviour<GuideTalkTip>.Ins)
            {
                SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
            }
            BubbleTipDialog.Show(13);
        }

        private void Step4()
        {
            // Talk entry 1 of group 12; index restarts at 0 as in every talk step.
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 1);
            index = 0;
            CheckTalkGuideStep(false);
        }

        // 添加点击好友按钮的引导
        private void Step5()
        {
            // Masks the friend button and points an arrow at it; Step19 reuses this whole method.
            GameObject btnFriend = SingleUiBehaviour<HomeMainBoard>.Ins.btnFriend;
            BlackTipMask.Show(GetUGUIPos(btnFriend.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(btnFriend.transform, 6, 0, false, -10, -150, null);
        }
        // 添加点击好友申请的按钮
        private void Step6()
        {
            // FriendDialog.Ins is read without a check, so the friend dialog must already be open
            // when Step 6 runs; the same holds for steps 7, 10 and 20 to 24.
            Transform friendApply = SingleUiBehaviour<FriendDialog>.Ins.FriendApply;
            BlackTipMask.Show(GetUGUIPos(friendApply.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(friendApply.transform, 5, 0, false, -10, -150, null);
        }
        // 添加点击申请消息栏
        private void Step7()
        {
            // Targets the second child of the FriendItem's TransApply container, with a smaller
            // mask of 0.6.
            Transform friendApplyBtn = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().TransApply.GetChild(1);
            BlackTipMask.Show(GetUGUIPos(friendApplyBtn.gameObject), 0.6f);
            TipsManager.Ins.InitArrowUI(friendApplyBtn.transform, 5, 0, false, -10, -150, null);
        }

        private void Step8()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 2);
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step9()
        {
            // If FriendDialog is closed, it is opened with argument 2 and the highlight is delayed
            // 0.5 seconds before Step9_1 reads FriendTag; otherwise Step9_1 runs at once.
            if (!SingleUiBehaviour<FriendDialog>.Ins)
            {
                FriendDialog.Show(2);
                Singleton<Utility>.Ins.Delay(() =>
                {
                    Step9_1();
                }, 0.5f);
                return;
            }
            Step9_1();
        }

        // 添加点击好友页签的引导
        private void Step9_1()
        {
            Transform friendTag = SingleUiBehaviour<FriendDialog>.Ins.FriendTag;
            BlackTipMask.Show(GetUGUIPos(friendTag.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(friendTag.transform, 5, 0, false, -10, -150, null);
        }

        // 去好友家
        private void Step10()
        {
            // Highlights the FriendItem's go-to-friend-home button.
            Transform btnFriendHome = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().ObjBtnGoFriendHome;
            BlackTipMask.Show(GetUGUIPos(btnFriendHome.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(btnFriendHome.transform, 5, 0, false, -10, -150, null);
        }

        private void Step11()
        {
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 3);
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step12()
        {
            // Runs inside the NPC friend's home: the camera locks and pans to that home's cake,
            // which is also the mask centre.
            CameraManager.Ins.canMove = false;
            Vector3 pos = HomeManager.Ins.cake.transform.position;
            CameraManager.Ins.MoveToTargetPos(pos, 0.5f,0.5f);
            BlackTipMask.Show(pos, 0.5f);
        }

        private void Step13()
        {
            CameraManager.Ins.canMove = false;
            // Pans to the eat button inside the cake's eat bubble, with a 0.6 mask.
            Vector3 pos = HomeManager.Ins.cake.eatCakeBubble.obj_EatButton.transform.position;
            CameraManager.Ins.MoveToTargetPos(pos, 0.5f,0.5f);
            BlackTipMask.Show(pos, 0.6f);
        }

        private void Step14()
        {
            // Shows bubble tip 14, between the cake highlights and the next talk entry.
            BubbleTipDialog.Show(14);
        }

        private void Step15()
        {
            // Talk entry 4 of group 12.
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 4);
            index = 0;
            CheckTalkGuideStep(false);
        }

        // 添加回自己家的引导
        private void Step16()
        {
            // Highlights the button that returns from the friend's home to the player's own.
            GameObject btnBackHome = SingleUiBehaviour<HomeMainBoard>.Ins.btnBackSelfHome;
            BlackTipMask.Show(GetUGUIPos(btnBackHome.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(btnBackHome.transform, 5, 0, false, -10, -150, null);
        }

        private void Step17()
        {
            // The camera move and mask run only in the callback, because obj_CakeReward is read
            // after CreateNPCFakeReward completes; if the callback never fires, this step shows
            // nothing.
            Client.Ins.Home.CreateNPCFakeReward(() =>
            {
                Debug.Log("假礼包创建成功");
                CameraManager.Ins.canMove = false;
                Vector3 pos = HomeManager.Ins.cake.obj_CakeReward.transform.position;
                CameraManager.Ins.MoveToTargetPos(pos, 0.5f, 0.5f);
                BlackTipMask.Show(pos, 0.6f);
            });
        }

        private void Step18()
        {
            // Talk entry 5 of group 12.
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 5);
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step19()
        {
            Step5();
        }

        private void Step20()
        {
            // Highlights the FriendRecord element of the open friend dialog.
            Transform friendRecord = SingleUiBehaviour<FriendDialog>.Ins.FriendRecord;
            BlackTipMask.Show(GetUGUIPos(friendRecord.gameObject), 0.7f);
            TipsManager.Ins.InitArrowUI(friendRecord.transform, 5, 0, false, -10, -150, null);
        }

        private void Step21()
        {
            // Steps 21 to 24 each mask one child of TransVisitor and show talk tips 12 to 15:
            // child 1, then child 0 twice, then child 2.
            Transform visitor = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().TransVisitor.GetChild(1);
            BlackTipMask.Show(GetUGUIPos(visitor.gameObject), 0.7f);
            GuideTalkTip.Show(12);
        }

        private void Step22()
        {
            // Steps 22 and 23 mask the same child 0 with radius 0.5; only the talk tip differs, 13
            // versus 14.
            Transform visitor = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().TransVisitor.GetChild(0);
            BlackTipMask.Show(GetUGUIPos(visitor.gameObject), 0.5f);
            GuideTalkTip.Show(13);
        }

        private void Step23()
        {
            Transform visitor = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().TransVisitor.GetChild(0);
            BlackTipMask.Show(GetUGUIPos(visitor.gameObject), 0.5f);
            GuideTalkTip.Show(14);
        }

        private void Step24()
        {
            Transform visitor = SingleUiBehaviour<FriendDialog>.Ins.FriendItem.GetComponent<FriendItem>().TransVisitor.GetChild(2);
            BlackTipMask.Show(GetUGUIPos(visitor.gameObject), 0.7f);
            GuideTalkTip.Show(15);
        }

        private void Step25()
        {
            // Talk entry 6 of group 12, the last talk in this guide.
            guideData = Client.Ins.Guide.GetGuideDataByID(12, 6);
            index = 0;
            CheckTalkGuideStep(false);
        }

        private void Step26()
        {
            // Bubble tip 15 is the last action before step 27 ends the guide.
            BubbleTipDialog.Show(15);
        }
    }
}
