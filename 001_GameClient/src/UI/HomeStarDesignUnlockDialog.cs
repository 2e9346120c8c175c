/*
 * Overlay shown when star design unlocks. On show it fires an unlock stat event, marks the unlock
 * as shown in client data, and pops in the icon followed by the unlock text. The continue prompt
 * is revealed only after that. Continue clears the backdrop, hides the content and flies the
 * shrinking icon along a curved path to the home board's star design icon. It then pops the menu
 * and refreshes star design on the board.
 */
using UnityEngine;
using XUI;
using DG.Tweening;
using GameClient;

namespace UI
{
    public class HomeStarDesignUnlockDialog : UIBehaviour
    {
        public UnityEngine.UI.Image BlackBG;
        public GameObject Content;
        public UnityEngine.UI.Text txtUnlock;
        public UnityEngine.UI.Text txtContinue;
        public GameObject BtnContinue;
        public Transform Icon;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/HomeStarDesign/HomeStarDesignUnlockDialog"});
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            StatEvent.Activity_Design_Contest_Unlock.Trigger();

            GameClient.Client.Ins.HomeStarDesign.HasShowUnlock = true;
           
            ShowAnim();
        }

        public void ShowAnim()
        {
            txtUnlock.transform.localScale = Vector3.zero;
            txtContinue.gameObject.SetActive(false);
            BtnContinue.SetActive(false);
            Icon.localScale = Vector3.zero;

            // Icon 0.4+0.1 s, then text 0.4+0.1 s, so the continue button appears after 1 s and
            // cannot be pressed earlier.
            DOTween.Sequence().Append(Icon.DOScale(1.2f, 0.40f))
                    .Append(Icon.DOScale(1.0f, 0.1f))
                    .Append(txtUnlock.transform.DOScale(1.2f, 0.40f))
                    .Append(txtUnlock.transform.DOScale(1.0f, 0.1f))
                    .OnComplete(() => {
                        txtContinue.gameObject.SetActive(true);
                        BtnContinue.SetActive(true);
                    });
        }

        public void OnBtnContinueClick()
        {
            BlackBG.color = Color.clear;
            Content.SetActive(false);

            Vector3 P0 = Icon.transform.position;
            Vector3 P2 = HomeMainBoard.Ins.StarDesign_Icon.position;

            // The middle point sits halfway between start and target, raised 5 units on Y so the
            // path arcs upward.
            Vector3 P1 = Vector3.Lerp(P0, P2, 0.5f);

            P1.y += 5f;

            Vector3[] path = new Vector3[30];
            for (int i = 0; i < path.Length; i++)
            {
                // t runs 1/30, 2/30 … 1; t = 0 is not sampled because the tween already starts at
                // the icon's position.
                float t = (i + 1) / (float)path.Length;
                path[i] = FX.EffectManager3D.BezierMath2(P0, P1, P2, t);
            }


            // The shrink runs alongside the 0.6 s path move, so the icon reaches 0.385 scale as it
            // lands.
            Icon.DOScale(0.385f, 0.6f);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Landing);
            // Linear joins the 30 samples with straight segments; the menu pop and refresh wait
            // until the icon arrives.
            Icon.DOPath(path, 0.6f, PathType.Linear, PathMode.Full3D, 10).OnComplete(() => {

                UIMod<ModMenu>.Ins.Back();
                HomeMainBoard.Ins.RefreshStarDesign();
            });
        }
    }
}
