/*
 * Holds the edit buttons shown beside a trim in editor state and forwards their clicks to that
 * trim. During the tutorial it blocks clicks at certain guide steps and advances steps after
 * rotate and confirm. Init must run first: it binds the trim and records the strip's resting x,
 * which SetLocalPosX uses as a left bound. SetRotateButtonState shows or hides the first button
 * and stacks the active ones vertically around centerPosY.
 */
using GameClient;
using UnityEngine;

namespace Game
{
    public class TrimEditorButton : MonoBehaviour
    {
        public GameObject btnComfirm; //确认按钮
        public GameObject btnRotate; //旋转按钮
        public GameObject[] BtnList;
        /// <summary>
        /// Trim that every click is forwarded to; set by Init.
        /// </summary>
        private Trim curTrim;

        //高度修改为世界坐标系中0.0875*N倍
        public float[] BtnDistance; //上下一个为0.0875 左右一个0.07

        public float centerPosY = 0.325f;
        /// <summary>
        /// Local x recorded by Init; SetLocalPosX never moves the strip to its left.
        /// </summary>
        public float defaultPosX;
        /// <summary>
        /// Gap added by Trim.RefreshTrimImage between the sprite's far edge and the strip.
        /// </summary>
        public const float PosXOffset = 0.7f;
        
        /// <summary>
        /// 初始化按钮
        /// </summary>
        public void Init(Trim curTrim)
        {
            this.curTrim = curTrim;
            defaultPosX = transform.localPosition.x;
        }

        public void SetLocalPosX(float posX)
        {
            // Picks the larger of the two, so a narrow sprite cannot pull the buttons over the
            // trim.
            transform.SetLocalPositionX(posX > defaultPosX ? posX : defaultPosX);
        }

        /// <summary>
        /// isShow 旋转按钮是否被开启
        /// 要显示的 活动中的按钮 = 下一个和当前距离的和
        /// </summary>
        public void SetRotateButtonState(bool isShow)
        {
            // BtnList[0] is the button toggled by this flag. Each BtnDistance entry pairs with the
            // BtnList entry of the same index, and only active entries count toward the stack
            // height.
            BtnList[0].SetActive(isShow);
            float HalfHow = 0;
            for (int i = 0; i < BtnDistance.Length; i++)
            {
                if (BtnList[i].activeSelf)
                {
                    HalfHow += BtnDistance[i];
                }
            }

            // Centres the stack: with active distances 0.0875 and 0.07, the total is 0.1575 and
            // the base is 0.325 - 0.07875 = 0.24625.
            HalfHow = centerPosY - (HalfHow / 2);

            BtnList[BtnList.Length - 1].transform.SetLocalPositionY(HalfHow);
            // Walks from the highest index down. Each active button sits at the base plus the
            // distances of itself and every active button above it in the walk.
            for (int i = BtnDistance.Length - 1; i >= 0; i--)
            {
                if (BtnList[i].activeSelf)
                {
                    //当前活动的那个要 把前面的加起来
                    HalfHow += BtnDistance[i];
                    BtnList[i].transform.SetLocalPositionY(HalfHow);
                }
            }
        }

        public void OnBtnRotateClick()
        {
            // While the guide waits at these steps, clicks are swallowed so the player cannot
            // leave the scripted flow.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (Client.Ins.Guide.NowGuidingSmallStep(8) == 28)
                    return;
            }

            if (Client.Ins.Guide.Guide28.IsStayGuide(9))//事件引导
            {
                return;
            }
            
            curTrim.OnBtnRotateClick();

            NextGuide();
        }

        public void OnBtnCancelClick()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (Client.Ins.Guide.NowGuidingSmallStep(8) == 28)
                    return;
            }
            
            if (Client.Ins.Guide.Guide28.IsStayGuide(9))//事件引导
            {
                return;
            }
            
            curTrim.OnBtnCancelClick();
        }

        public void OnBtnTakeInClick()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (Client.Ins.Guide.NowGuidingSmallStep(8) == 28)
                    return;
            }
            
            if (Client.Ins.Guide.Guide28.IsStayGuide(9))//事件引导
            {
                return;
            }
            
            curTrim.OnBtnTakeInClick();
        }

        public void OnBtnConfirmClick()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8) //处在引导状态下
            {
                if (Client.Ins.Guide.NowGuidingSmallStep(8) == 28)
                    return;
            }
            
            if (Client.Ins.Guide.Guide28.IsStayGuide(09))//事件引导
            {
                return;
            }
            
            curTrim.OnBtnConfirmClick();

            NextGuide();
        }

        private void NextGuide()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8) //处在引导状态下
            {
                // Guide9's own step counter is checked here, not NowGuidingSmallStep, after a
                // rotate or confirm has been carried out.
                int sm = Client.Ins.Guide.Guide9.Step;
                if (sm == 8 || sm == 27 || sm == 29) //旋转装饰品 || 确认装饰品
                {
                    Client.Ins.Guide.Guide9.UpStep(1); //屏幕
                    Client.Ins.Guide.Guide9.CheckGuide();
                }
            }

            if (Client.Ins.Guide.Guide28.IsStayGuide(10))//事件引导
            {
                Client.Ins.Guide.Guide28.NextGuide(); //引导确认
            }
        }
    }
}
