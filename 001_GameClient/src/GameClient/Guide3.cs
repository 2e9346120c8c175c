/*
 * Walks the player from the shop entry on the main dialog to one item in the shop dialog, then to
 * the shop's close button, the reward node and finally a free box on the map. CheckGuide reads the
 * inherited Step and, for each step, puts a BlackTipMask cut-out and a TipsManager arrow over that
 * step's target. Only case 4 advances Step in this file: its camera-move callback calls UpStep(1)
 * and re-enters CheckGuide. Steps 1 and 2 open the shop dialog when it is missing and hand their
 * highlighting to GuideStep1 and GuideStep2 through the dialog's show callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace GameClient
{
    // 获得免费格子
    public class Guide3 : BaseGuide
    {
        public static string GuideName => "3";

        public Guide3()
        {
            GuideKey = GuideName;
        }

        public override void CheckGuide()
        {
            // IsActive is set on every call, including the ending cases, where EndGuide clears it
            // again.
            IsActive = true;
            switch (Step)
            {
                case 0:
                    GameObject target = UI.MainDialog.Ins.ShopNode;
                    BlackTipMask.Show(GetUGUIPos(target),0.8f);
                    TipsManager.Ins.InitArrowUI(target.transform, 6, 0, false, -10, -200);

                    break;
                case 1:
                    // When the shop singleton is missing, the dialog is opened and GuideStep1 runs
                    // from its callback. When the shop is already open, GuideStep1 runs after a
                    // 0.5 second delay.
                    if (!SingleUiBehaviour<Game.ShopDialog>.Ins)
                    {
                        Game.ShopDialog.Show(ShopNameType.MainShop, false,
                            () => { GuideStep1(); }, false);
                    }
                    else
                    {
                        Utility.Ins.Delay(() => { GuideStep1(); }, 0.5f);
                    }
                    break;
                case 2:
                    // Unlike step 1, an already-open shop runs GuideStep2 at once, with no delay.
                    if (!SingleUiBehaviour<Game.ShopDialog>.Ins)
                    {
                        Game.ShopDialog.Show(ShopNameType.MainShop, false,
                            () => { GuideStep2(); }, false);
                    }
                    else
                    {
                        GuideStep2();
                    }
                    break;
                case 3:
                    Transform reward = UI.MainDialog.Ins.Reward;
                    BlackTipMask.Show(GetUGUIPos(reward.gameObject),1);
                    TipsManager.Ins.InitArrowUI(reward.transform,6,0,false,-20,-250);
                    break;
                case 4:
                    // The mask and arrow left from step 3 are removed before the camera pans to
                    // the free box.
                    if (SingleUiBehaviour<BlackTipMask>.Ins)
                    {
                        SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                    }

                    if (TipsManager.Ins)
                        TipsManager.Ins.DespawnUITip();

                    // Each FreeBox good returned for a count of 1 gets a camera pan. The pan's
                    // completion callback adds the arrow tip to that item, advances Step by one
                    // and re-runs CheckGuide for the new step. When the list is empty, nothing in
                    // this case moves the guide forward.
                    LinkedList<Game.BaseGoods> free =
                        Client.Ins.Book.GetFromMapCount(MergeForestItemType.FreeBox, 1);

                    foreach (Game.BaseGoods item in free)
                    {
                        Vector3 goPosition = item.transform.position;
                        Game.SmoothFollow.Ins.MoveToDropArea(
                            new Vector3(goPosition.x, goPosition.y, -10f), 1, () =>
                            {
                                item.item.mHUDDisplay.InitArrowTips(item.item.transform,item.item);
                                UpStep(1);
                                CheckGuide();
                            });
                    }

                    break;
                case 5:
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
            // The shop node is switched back on with SetActive(true) as the guide ends, and then
            // the dialog queue gets a chance to continue.
            Game.GameManager.Ins.ClearItemMoveStateInGuide(true);
            UI.MainDialog.Ins.ShopNode.SetActive(true);
            Client.Ins.DialogQueue.TryDequeue();
        }

        /// <summary>
        /// Scans the shop content's children for the ShopItems whose shopItemID equals the
        /// hard-coded value and masks that entry. It points the arrow at the entry and turns off
        /// horizontal scrolling of the parent ScrollRect, so the content cannot slide away from the
        /// fixed mask. With more than four children it first waits 300 ms on a worker thread before
        /// reading any positions.
        /// </summary>
        private async void GuideStep1()
        {
            int childCount = SingleUiBehaviour<Game.ShopDialog>.Ins._shopContent.transform.childCount;
            if (childCount > 4)
            {
                await Task.Run(() => { System.Threading.Thread.Sleep(300); });
            }

            for (int i = 0; i < childCount; i++)
            {
                Transform child = SingleUiBehaviour<Game.ShopDialog>.Ins._shopContent.transform.GetChild(i);
                // Only the first match is highlighted, because break ends the scan. If no child
                // matches, this step shows no mask or arrow.
                if (child.GetComponent<Game.ShopItems>().shopItemID==140301)
                {
                    Vector3 target = GetUGUIPos(child.gameObject);
                    // The mask is centred 180 units below the entry. For example, an entry at UGUI
                    // (300, 500, 0) gives a mask at (300, 320, 0).
                    target = new Vector3(target.x, target.y - 180, target.z);
                    BlackTipMask.Show(target,1);
                    TipsManager.Ins.InitArrowUI(child.transform, 6, 0, false, 50, 10);
                    SingleUiBehaviour<Game.ShopDialog>.Ins._shopContent.transform.parent.GetComponent<ScrollRect>()
                        .horizontal = false;
                    break;
                }
            }
        }

        private void GuideStep2()
        {
            // Turns back on the horizontal scrolling that GuideStep1 turned off, then highlights
            // the shop's close button.
            SingleUiBehaviour<Game.ShopDialog>.Ins._shopContent.transform.parent.GetComponent<ScrollRect>().horizontal = true;
            GameObject target = SingleUiBehaviour<Game.ShopDialog>.Ins.closeBtn;
            BlackTipMask.Show(GetUGUIPos(target),1);
            TipsManager.Ins.InitArrowUI(target.transform, 5, 0, false, -20, -150);
        }
    }
}
