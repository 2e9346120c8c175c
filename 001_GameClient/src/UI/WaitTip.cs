/*
 * Shows a waiting indicator on the tip layer, creating it from a resource on first use. Showing
 * activates it and fades it in one frame later. Hiding or disabling stops its coroutines and
 * tween, and disabling also resets the alpha to zero, so each show fades in from transparent.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using XPlugin.Update;
using XUI;

namespace UI
{
	public class WaitTip : Singleton<WaitTip>
	{
        public CanvasGroup CanvasGroup;
        
        public static void Show(bool autoCloseWaitTip = false)
        {
            if (Ins == null)
            {
                // Show relies on the new instance being reachable through Ins right after
                // Instantiate.
                Object.Instantiate(UResources.Load<GameObject>("UI/WaitTip"), UIMod<ModTip>.Ins.transform);
            }

            Ins.onShow(autoCloseWaitTip);
        }

        public static void Hide()
        {
            Ins.onHide();
        }
        
        private void onShow(bool autoCloseWaitTip = true)
        {
            // The object is activated first because Unity cannot start coroutines on an inactive
            // object.
            gameObject.SetActive(true);
            StartCoroutine(showDelay());
            
            if (autoCloseWaitTip)
            {
                StartCoroutine(AutoHide());
            }
        }

        private IEnumerator AutoHide()
        {
            // Uses real time, so Time.timeScale does not change the three-second auto-hide.
            yield return new WaitForSecondsRealtime(3f);
            onHide();
        }

        private IEnumerator showDelay()
        {
            yield return null;
            gameObject.SetActive(true);
            CanvasGroup.DOFade(1, 0.1f);
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            CanvasGroup.DOKill();
            CanvasGroup.alpha = 0f;
        }

        private void onHide()
        {
            gameObject.SetActive(false);
            StopAllCoroutines();
            CanvasGroup.DOKill();
        }

        protected override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
        }

	    protected override void OnDestroy()
	    {
		    base.OnDestroy();
	    }
    }
}
