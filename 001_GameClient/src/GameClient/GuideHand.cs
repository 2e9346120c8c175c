/*
 * Overlay showing a pointing hand for the guide. Show passes two local positions through Overlay
 * into OnUIShow, which locks camera movement when a SmoothFollow exists. Equal positions leave the
 * hand still at pos1, while different ones loop a drag from pos1 to pos2. StopHandAction kills the
 * loop and leaves the overlay.
 */
using DG.Tweening;
using UnityEngine;

namespace GameClient
{
    public class GuideHand : XUI.SingleUiBehaviour<GuideHand>
    {
        public GameObject hand;

        Sequence twe;
        public static void Show(Vector3 pos1, Vector3 pos2)
        {
            XUI.UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/Guide/GuideHand" }, pos1, pos2);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            if(Singleton<Game.SmoothFollow>.Ins) Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            hand.SetActive(false);
            // Arguments arrive in Show's order, start then end, and each cast throws if the boxed
            // value is not a Vector3.
            var pos1 = (Vector3)args[0];
            var pos2 = (Vector3)args[1];
            if (pos1 == pos2)
            {
                InitActionHand(pos1);
            }
            else
            {
                InitActionHand(pos1, pos2);
            }
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        void InitActionHand(Vector3 pos1, Vector3 pos2)
        {
            hand.GetComponent<RectTransform>().localPosition = pos1;
            hand.SetActive(true);
            // Each loop moves to pos2 over 1 s, hides, snaps back at 1 s and reappears at 1.1 s.
            // SetLoops(-1) repeats it until it is killed.
            twe = DOTween.Sequence().Append(hand.transform.DOLocalMove(pos2, 1)).AppendCallback(() => { hand.SetActive(false); })
                .Insert(1, hand.transform.DOLocalMove(pos1,0.001f)).InsertCallback(1.1f, () => { hand.SetActive(true); })
                .SetLoops(-1);
        }

        void InitActionHand(Vector3 pos1)
        {
            hand.GetComponent<RectTransform>().localPosition = pos1;
            hand.SetActive(true);
        }

        public void StopHandAction()
        {
            twe?.Kill();
            XUI.UIMod<UI.ModMenu>.Ins.Back();
        }
    }
}
