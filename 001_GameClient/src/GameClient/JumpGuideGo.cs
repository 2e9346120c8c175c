/*
 * Overlay for skipping part of a guide: Show opens it with a guide name and step, OnUIShow stores
 * both, and ClickJump runs the action chosen from them.
 */
namespace GameClient
{
    public class JumpGuideGo : XUI.SingleUiBehaviour<JumpGuideGo>
    {
        private string guideStep;
        private  int step;
        public static void Show(string guideStep,int step)
        {
            UI.ModJumpGuide.Ins.Overlay(new string[] { "UI/GuideJump/JumpGo" }, new object[] { guideStep, step });
        }

        public override void OnUIShow(params object[] args) 
        {
            base.OnUIShow(args);
            guideStep = (string)args[0];
            step = (int)args[1];
        }

        void InitData()
        {
            // Guide1 acts only at step 6, calling CartoonMotionDialog's ClickJumpGuide, and at
            // step 11, triggering the unlock event when it is not null; other steps and unknown
            // guide names do nothing.
            switch (guideStep)
            {
                case "Guide1":
                    {
                        //战斗结束
                        if (step == 6)
                        {
                            XUI.SingleUiBehaviour<CartoonMotionDialog>.Ins.ClickJumpGuide();
                        }
                        //第一次合成 自动拾取
                        if (step == 11)
                        {
                            GuideModule.EventUnLockFloorInGuide1?.Trigger();
                        }
                        break;
                    }
                case "Guide9":
                    {
                        // Guide9 calls BackTo(null) on both menu modules, shows the loading dialog
                        // and loads TileScene; the guide ends only when loading succeeds, so a
                        // failed load leaves Guide9 open.
                        UI.ModMenu.Ins.BackTo(null, true);
                        UI.ModJumpGuide.Ins.BackTo(null, true);

                        UI.LoadingDialog.OnShow();
                        UI.LoadingDialog.Ins.StartLoad(
                            "TileScene",
                            UI.LoadingScene.TileScene,
                            (bool isSuccess)=> 
                            {
                                if (isSuccess)
                                {
                                    Client.Ins.Guide.Guide9.EndGuide();
                                }
                            },1,true);
                        break;
                        
                    }
            }

        }

        public void ClickJump()
        {
            InitData();
        }
    }

}
