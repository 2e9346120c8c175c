/*
 * Stage-selection dialog for the sub-island. On show, it binds each tag in Tags to the stage one
 * above its array index. It then reads a delayed-show flag and stage from SubExShopItem, and
 * either opens that stage's detail dialog when the tag is Unlocked or Doing, or points the arrow
 * at it. While enabled, it also moves the arrow in response to PointCanGetTagsEvent.
 * ShowingArrowTag keeps only one tag's arrow running at a time. GetRevivingItemInfos fetches
 * reviving item data per stage and remembers which past stages were already fetched.
 */
using GameClient;
using System.Collections.Generic;
using SubItem;
using UnityEngine;
using XUI;

namespace UI
{
    public class ChooseLevelsDialog : SingleUiBehaviour<ChooseLevelsDialog>
    {
        /// <summary>
        /// Marks each non-current stage whose reviving info has already been fetched once.
        /// </summary>
        public Dictionary<int, bool> stageRevivingInfoRefreshedDic = new Dictionary<int, bool>(); 
        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SubisLand/SubLevelDialog" });
        }

        public GameObject[] Tags;
        ChooseLevelItems ShowingArrowTag;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            InitChooseLevelItems();
        }

        void InitChooseLevelItems()
        {
            for (int i = 0; i< Tags.Length; i++)
            {
                // Tag i shows stage i + 1, so stage s lives at Tags[s - 1]. Any stage used below
                // must lie in 1..Tags.Length.
                Tags[i].GetComponent<ChooseLevelItems>().BindData(i+1);
            }

            // Both values are only read here; the flag is not cleared.
            var flag = Client.Ins.SubExShopItem.showStageDialogDelay.Item1;
            var stage = Client.Ins.SubExShopItem.showStageDialogDelay.Item2;
            if (flag)
            {
                var tag = Tags[stage - 1].GetComponent<ChooseLevelItems>();
                if (tag.state == ChooseLevelItems.State.Unlocked || tag.state == ChooseLevelItems.State.Doing)
                {
                    SubStageDetailDialog.Show(Client.Ins.SubExShopItem.showStageDialogDelay.Item2);
                }
                else
                {
                    ShowArrow(stage);
                }
            }
        }
        void ShowArrow(int stage)
        {
            // The previous tag's arrow is hidden first, so only one arrow bounces at a time.
            ShowingArrowTag?.HideArrow();
            var tag = Tags[stage - 1].GetComponent<ChooseLevelItems>();
            tag.ShowArrow();
            ShowingArrowTag = tag;
        }

        private void OnEnable()
        {
            // The handler is paired with the Remove in OnDisable, so it only runs while the dialog
            // is active.
            SubExShopItemModule.PointCanGetTagsEvent.Register(PointCanGetTagsEvent);
        }

        private void OnDisable()
        {
            SubExShopItemModule.PointCanGetTagsEvent.Remove(PointCanGetTagsEvent);
        }

        public void PointCanGetTagsEvent(ClientEvent clientEvent, object[] args)
        {
            // args[0] must be an int stage number counted from 1, the same as the BindData
            // indexes.
            int stage = (int)args[0];
            ShowArrow(stage);
        }

        public void BackMainLand()
        {
            CloseDialog();
            SingleUiBehaviour<SubisLandMainDialog>.Ins.GoToMainLand();
        }

        public void ExchangeShop()
        {
            SubisLandShopDialog.Show(SubIslandShopOpenType.WorldMap);
        }
        public void CloseDialog()
        {
            UIMod<ModMenu>.Ins.Back();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            // Hiding every tag kills any running arrow tween and restores the arrow positions.
            for (int i = 0; i < Tags.Length; i++)
            {
                Tags[i].GetComponent<ChooseLevelItems>().HideArrow();
            }
        }

        public SortedDictionary<int, RevivingItemInfoBase> GetRevivingItemInfos(int stage)
        {
            stageRevivingInfoRefreshedDic.TryGetValue(stage, out var res);
            // The current stage is always fetched with true, whatever the refreshed flag says.
            if(stage == Client.Ins.SubIsland.CurrentStage)
            {
                return Client.Ins.SubChooseLevel.GetRevivingItemInfo(stage, true);
            }

            // get before stage info
            if(!res)
            {
                // The first request for a past stage fetches with false and sets the flag. Later
                // requests read the module's RevivingItemDic directly.
                stageRevivingInfoRefreshedDic[stage] = true;
                return Client.Ins.SubChooseLevel.GetRevivingItemInfo(stage, false);
            }

            return Client.Ins.SubChooseLevel.RevivingItemDic[stage];
        }
    }
}
