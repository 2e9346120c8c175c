/*
 * Countdown dialog that offers to finish a timer early. Show passes an end time and a callback,
 * and OnUIShow unpacks them, freezes the camera and plays a pop-in. Update recomputes the
 * remaining seconds every frame, shows them, closes the dialog at zero, and switches between the
 * paid and free speed-up buttons by the diamond cost. The paid button spends diamonds before
 * invoking the callback; the free button invokes it directly. Every close goes through CloseAnim,
 * whose isClosed flag blocks repeats.
 */
using GameClient;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class CommonSpeedUpDialog : UIBehaviour
    {
        public Image BlackBG;
        public CanvasGroup content;

        /// <summary>
        /// ShowAnim resets it and CloseAnim sets it. The speed-up handlers check it so the callback
        /// cannot run after a close has begun.
        /// </summary>
        private bool isClosed;
        private Sequence anim_Fade;

        private DateTime endTime;
        private Action speedUpCB;

        public GameObject obj_BtnSpeedUp;
        public GameObject obj_BtnFreeSpeedUp;
        public Text txt_LeftTime;
        public Text txt_SpeedUpDiamondNum;
        /// <summary>
        /// Recomputed every frame in Update, so a paid click spends the cost from the latest frame.
        /// </summary>
        private int diamondNum;

        public static void Show(DateTime endTime, Action speedUpCB)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Common/CommonSpeedUpDialog" }, endTime, speedUpCB);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Game.SmoothFollow.Ins.IsCanMove = false;

            endTime = (DateTime)args[0];
            speedUpCB = (Action)args[1];
            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Game.SmoothFollow.Ins.IsCanMove = true;
        }

        public void ShowAnim()
        {
            isClosed = false;

            // Starts at zero scale, fully transparent, with a clear background, so the sequence
            // below grows and fades it in.
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;

            anim_Fade = DOTween.Sequence();
            // Scale overshoots 1.14, 0.92, 1.04, then settles at 1 over 0.3 + 0.12 + 0.1 + 0.08 =
            // 0.6 s. Both fades are inserted at 0 and end after 0.4 s.
            anim_Fade
                .Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }
        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;

            // The open sequence is killed so it cannot keep scaling while the close runs.
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            // Swells to 1.1 in 0.15 s, then shrinks to 0 over 0.4 s. Both fades start at 0.15 s,
            // so the close lasts 0.55 s.
            anim_Fade
                .Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0, 0.4f))
                    .Insert(0.15f, content.DOFade(0, 0.4f))
                    .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    // Pops the menu first, then runs the caller's callback, then dequeues the next
                    // dialog.
                    UIMod<ModMenu>.Ins.Back();

                    cb?.Invoke();

                    GameClient.Client.Ins.DialogQueue.TryDequeue();
                });
        }

        private void Update()
        {
            var diff = endTime - DateTime.Now;
            float leftTime = (float)diff.TotalSeconds;
            txt_LeftTime.text = SUtility.Kit_NumToTimeFull(leftTime);
            // Once time runs out, CloseAnim is called. Calls from later frames before the dialog
            // is gone return early on isClosed.
            if (leftTime <= 0)
            {
                CloseAnim();
                return;
            }
            diamondNum = SUtility.DiamonedByLeftTime(leftTime);
            // A cost of zero swaps to the free button, which needs no diamonds.
            if (diamondNum == 0)
            {
                obj_BtnSpeedUp.SetActive(false);
                obj_BtnFreeSpeedUp.SetActive(true);
            }
            else
            {
                obj_BtnSpeedUp.SetActive(true);
                obj_BtnFreeSpeedUp.SetActive(false);

                txt_SpeedUpDiamondNum.text = diamondNum.ToString();
            }
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();

            AudioManager.Ins.CloseDialogAudioClip();
        }

        public void OnBtnCancelClick()
        {
            CloseAnim();

            AudioManager.Ins.CloseDialogAudioClip();
        }

        public void OnBtnSpeedUpClick()
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            // If SpendDiamond returns false, nothing happens and the dialog stays open.
            if (Client.Ins.Player.SpendDiamond(diamondNum))
            {
                speedUpCB?.Invoke();

                // The duration bucket comes from the time left at the moment of the click.
                StatEvent.Diamond_Acceleration.Trigger("diamond_acceleration_duration", GetStallByTime(), "diamond_acceleration_type", "order");

                CloseAnim();
            }
        }

        public void OnBtnFreeSpeedUpClick()
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            speedUpCB?.Invoke();
            CloseAnim();
        }

        private string GetStallByTime()
        {
            var diff = endTime - DateTime.Now;
            // The seconds are cut to an int before the integer division by 60. For example, 179 s
            // gives 2 (stall2) and 600 s gives 10 (stall5). A small negative value such as -30 s
            // gives 0 and lands in stall1.
            int num = (int)(float)diff.TotalSeconds / 60;
            // The buckets in whole minutes are under 1, 1–2, 3–4, 5–9, 10–29, 30–59, and 60 or
            // more for stall7.
            if (num < 1)
            {
                return "stall1";
            }
            else if (num >= 1 && num < 3)
            {
                return "stall2";
            }
            else if (num >= 3 && num < 5)
            {
                return "stall3";
            }
            else if (num >= 5 && num < 10)
            {
                return "stall4";
            }
            else if (num >= 10 && num < 30)
            {
                return "stall5";
            }
            else if (num >= 30 && num < 60)
            {
                return "stall6";
            }
            else
            {
                return "stall7";
            }
        }
    }
}
