/*
 * Plays a short ending cutscene. It fades in a background layer, a crack layer and a light layer,
 * shows a cartoon talk bubble, then fades out, goes back in the menu and runs a callback supplied
 * by the caller. Show passes the callback through Overlay, and OnUIShow stores it, stops camera
 * movement, disables the page button and starts StartActionEnding. The bubble's completion
 * callback starts HideCartoon.
 */
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.UI;
using UI;
using XUI;

namespace GameClient
{
    public class CartoonEndingDialog : SingleUiBehaviour<CartoonEndingDialog>
    {
        public GameObject blackBg;
        public GameObject crack;
        public GameObject light;
        public GameObject cartoonTalkNode;
        public GameObject talkNode;
        public GameObject page;
        
        private GameObject Talk;
        /// <summary>
        /// Holds the fade-in sequence so that the talk bubble's completion callback can kill it.
        /// </summary>
        Sequence Twe;
        System.Action CallBack;
        public static void Show(System.Action callBack)
        {
            ModMenu.Ins.Overlay(new[] { "UI/Guide/CartoonEndingDialog" }, new object[] { callBack });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            SmoothFollow.Ins.IsCanMove = false;
            // Stays disabled until the fade-in sequence completes.
            page.GetComponent<Button>().interactable = false;
            
            CallBack = (System.Action) args[0];
            StartCoroutine(StartActionEnding());
        }
        System.Collections.IEnumerator StartActionEnding()
        {
            // Alphas are reset to zero so each showing starts from transparent layers.
            blackBg.transform.GetComponent<CanvasGroup>().alpha = 0;
            crack.transform.GetComponent<CanvasGroup>().alpha = 0;
            light.transform.GetComponent<CanvasGroup>().alpha = 0;

            yield return new WaitForSeconds(0.1f);
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Spacetime_crack);
            // The background fades from 0 to 0.3 s and the crack from 0.3 to 1.1 s. The light
            // fades from 1.8 to 2.6 s, so OnComplete fires about 2.7 s after the coroutine starts,
            // counting the 0.1 s wait.
            Twe = DOTween.Sequence()
                .Insert(0f, blackBg.transform.GetComponent<CanvasGroup>().DOFade(1, 0.3f))
                .Insert(0.3f, crack.transform.GetComponent<CanvasGroup>().DOFade(1, 0.8f))
                .Insert(1.8f, light.transform.GetComponent<CanvasGroup>().DOFade(1, 0.8f))
                .OnComplete(() =>
                {
                    page.GetComponent<Button>().interactable = true;
                    Talk = Instantiate(cartoonTalkNode,talkNode.transform);
                    Talk.GetComponent<CartoonTalk>().ShowTalk(new Vector2(800,150),new Vector2(0,-220),"6_1_1",false,false,() =>
                    {
                        Twe.Kill();
                        StartCoroutine(HideCartoon());
                    }, true, 1);
                });
        }
        /// <summary>
        /// Waits 1 s, then fades only the background out over 1 s. Back and the stored callback, if
        /// it is non-null, run about 2 s after the talk finishes.
        /// </summary>
        System.Collections.IEnumerator HideCartoon()
        {
            yield return new WaitForSeconds(1f);
            blackBg.transform.GetComponent<CanvasGroup>().DOFade(0, 1).OnComplete(() =>
            {
                ModMenu.Ins.Back();
                CallBack?.Invoke();
            });
        }

        public void ShowTalkGo()
        {
        }
    }
}
