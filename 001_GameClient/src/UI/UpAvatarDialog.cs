/*
 * Avatar picker dialog. OnUIShow fills the scroller with the player module's avatar list.
 * OnUIClose calls Red() on each avatar info entry of type ChangeAvatar.
 */
using OSA;
using UnityEngine;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class UpAvatarDialog : UIBehaviour
    {
        public SimpleScroller AvatarScroll;
        
        public static void Show() {
            UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/UpAvatarDialog");
        }
        
        public override void OnUIShow(params object[] args) {
            InitUI();
        }
        
        public override void OnUIClose()
        {
            base.OnUIClose();
            // This runs on every close, including a close through OnClickClose.
            foreach (var avatar in GameClient.Client.Ins.Player.AvatarInfoList)
            {
                if (avatar.Data.Type == GameClient.FuncType.ChangeAvatar)
                {
                    avatar.Red();
                }
            }
        }

        void InitUI()
        {
            var ares = GameClient.Client.Ins.Player.GetAvatar();
            AvatarScroll.SetDatas(ares);
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back();
        }
    }
}
