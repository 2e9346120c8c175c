/*
 * Announces that the world tree activity has opened and lists its reward preview from
 * GetWorldTreeReward, one PreviewRewardsItem per reward ID. Both buttons close through the popup
 * effect. If the guide is at big step 21, they then advance and recheck Guide22.
 */
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class TheTreeOfWorldOpenDialog : SingleUiBehaviour<TheTreeOfWorldOpenDialog>
    {
        public Transform Main;
        public Image Black;
        public GameObject PreviewRewardsItem;
        public Transform Content;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldOpenDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            InitialViewInfo();
        }

        private void InitialViewInfo()
        {
            var rewards = Client.Ins.WorldTree.GetWorldTreeReward();
            // Items are created one per list entry in list order, and repeated IDs each get their
            // own item.
            for (int i = 0; i < rewards.Count; i++)
            {
                var itemID = rewards[i];
                var itemObj = Instantiate(PreviewRewardsItem, Content).GetComponent<PreviewRewardsItem>();
                itemObj.RefreshViewInfo(itemID);
            }
        }


        public void ClickOnGoActivity()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                // The activity dialog opens with ActivityType.TreeOfWorld after this dialog is
                // popped, and the guide is updated after that.
                ActivityDialog.Show(false, ActivityType.TreeOfWorld);

                if (Client.Ins.Guide.IsGuiding&&Client.Ins.Guide.NowGuidingBigStep == 21)
                {
                    Client.Ins.Guide.Guide22.UpStep();
                    Client.Ins.Guide.Guide22.CheckGuide();
                }
            });
        }

        public void ClickOnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                
                if (Client.Ins.Guide.IsGuiding&&Client.Ins.Guide.NowGuidingBigStep == 21)
                {
                    Client.Ins.Guide.Guide22.UpStep();
                    Client.Ins.Guide.Guide22.CheckGuide();
                }
                // The dialog queue is advanced last, after the guide has been updated.
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
