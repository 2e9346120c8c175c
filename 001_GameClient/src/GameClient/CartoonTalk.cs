/*
 * Shows a localized speech bubble for the guide. ShowTalk sizes and places the background and
 * text, stores the callback, page and end-dialog flag, then either fades both in or sets the text
 * at once and invokes the callback. After the fade and a further 0.8 s delay, Finish invokes the
 * callback either when the bubble came from the end dialog or when the open CartoonMotionDialog is
 * still on the stored page. Each call replaces any pending callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    public class CartoonTalk : MonoBehaviour
    {
        public Transform talkBg;
        public Text talkText;

        private string TalkText;

        /// <summary>
        /// Timer threshold in seconds: one more character is revealed each time at least 1/60 s has
        /// built up.
        /// </summary>
        private float charsPerSecond = 1.0f / 60;
        private float timer = 0.0f;
        private int currentPos = 0;
        private bool canStartShow = false;

        private System.Action CallBack;
        private bool isFromEndDialog;
        private int Page;

        private Sequence Twe;
        public void ShowTalk(Vector2 vecWH,Vector2 pos,string describe,bool isBubble=false,bool isSkip=false,System.Action cb=null
            , bool isFromEnd = false, int page = 1)
        {
            // Bubble mode keeps the prefab sizes; otherwise the text gets 90% of the background on
            // each axis, e.g. 400x200 gives 360x180.
            if (!isBubble)
            {
                talkBg.GetComponent<RectTransform>().sizeDelta = vecWH;
                talkText.GetComponent<RectTransform>().sizeDelta = new Vector2(vecWH.x * 0.9f, vecWH.y * 0.9f);
            }
            
            talkBg.GetComponent<RectTransform>().localPosition = pos;
            talkText.text = null;
            CallBack = cb;
            isFromEndDialog = isFromEnd;
            Page = page;

            // For describe "3" the lookup key is Guide_Cartoon_Talk_3.
            TalkText = $"Guide_Cartoon_Talk_" + describe;
            TalkText = LocalizedUtil.T(TalkText);

            if (!isSkip)
            {
                ShowTalkFade();
            }
            else
            {
                talkText.text = TalkText;
                CallBack?.Invoke();
            }
        }
        

        private void ShowTalkFade()
        {
            talkBg.transform.GetComponent<CanvasGroup>().alpha = 0;
            talkText.transform.GetComponent<CanvasGroup>().alpha = 0;
            talkText.text = TalkText;

            // The background fades from 0.1 s for 0.5 s and the text from 0.3 s for 1 s, so the
            // sequence ends at 1.3 s.
            Twe = DOTween.Sequence().Insert(0.1f, talkBg.transform.GetComponent<CanvasGroup>().DOFade(1, 0.5f))
                .Insert(0.3f, talkText.transform.GetComponent<CanvasGroup>().DOFade(1, 1))
                .OnComplete(() => { Singleton<Utility>.Ins.Delay(() => Finish(), 0.8f); });
        }

        private void Finish()
        {
            Twe.Kill();
            if (isFromEndDialog)
            {
                CallBack?.Invoke();
            }
            else
            {
                // With no open CartoonMotionDialog, or one whose page differs from the stored Page
                // by the time this runs, the callback is dropped so a stale bubble cannot advance
                // another page.
                if (XUI.SingleUiBehaviour<CartoonMotionDialog>.Ins != null)
                {
                    if (Page == XUI.SingleUiBehaviour<CartoonMotionDialog>.Ins.NowPageWho)
                    {
                        CallBack?.Invoke();
                    }
                }
            }
        }

        private void Update()
        {
            if (!canStartShow) return;
            OnStartWriter();
        }

        private void OnStartWriter()
        {
            timer += UnityEngine.Time.deltaTime;

            if (timer >= charsPerSecond)
            {
                timer = 0.0f;
                currentPos++;

                // The shown prefix grows by one character per tick; once currentPos reaches
                // Length, OnFinish resets the counters for the next text.
                talkText.text = TalkText.Substring(0, currentPos);

                if (currentPos >= TalkText.Length)
                {
                    OnFinish();
                }
            }
        }

        private void OnFinish()
        {
            timer = 0.0f;
            currentPos = 0;
            talkText.text = TalkText;
            canStartShow = false;

            CallBack?.Invoke();
        }
    }
}
