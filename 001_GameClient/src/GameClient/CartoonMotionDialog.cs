using UnityEngine;
using UI;
using XUI;

namespace GameClient
{
    /// <summary>
    /// Opening cartoon of the first guide: shows its pages one after another, each with one talk
    /// bubble ("Guide_Cartoon_Talk_1_&lt;page&gt;"); a bubble that finishes on the page shown turns
    /// to the next page. After the last page, or when the jump button skips it, the dialog closes
    /// and Guide1 goes on to its next step.
    /// </summary>
    public class CartoonMotionDialog : SingleUiBehaviour<CartoonMotionDialog>
    {
        public GameObject[] pages;
        public GameObject cartoonTalkNode;
        public Transform[] talkNodes;
        public Vector2 talkSize = new Vector2(800, 150);
        public Vector2 talkPos = new Vector2(0, -220);

        /// <summary>
        /// The page shown, from 1; 0 before the first page.
        /// </summary>
        public int NowPageWho { get; private set; }

        private bool finished;

        public static void Show()
        {
            ModMenu.Ins.Overlay(new[] { "UI/Guide/CartoonMotionDialog" }, new object[0]);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            finished = false;
            NowPageWho = 0;
            if (pages != null)
            {
                foreach (var page in pages)
                {
                    if (page != null)
                        page.SetActive(false);
                }
            }
            ShowPage(1);
        }

        private int PageCount => pages != null ? pages.Length : 0;

        private void ShowPage(int page)
        {
            if (page > PageCount)
            {
                Finish();
                return;
            }
            NowPageWho = page;
            var pageObj = pages[page - 1];
            if (pageObj != null)
                pageObj.SetActive(true);
            Transform node = talkNodes != null && talkNodes.Length >= page ? talkNodes[page - 1] : transform;
            if (cartoonTalkNode == null || node == null)
            {
                ShowPage(page + 1);
                return;
            }
            var talk = Instantiate(cartoonTalkNode, node);
            talk.SetActive(true);
            talk.GetComponent<CartoonTalk>().ShowTalk(talkSize, talkPos, "1_" + page, false, false,
                () => ShowPage(page + 1), false, page);
        }

        /// <summary>
        /// The jump button skips the rest of the cartoon.
        /// </summary>
        public void ClickJumpGuide()
        {
            Finish();
        }

        private void Finish()
        {
            if (finished)
                return;
            finished = true;
            NowPageWho = PageCount + 1;
            ModMenu.Ins.Back();
            Client.Ins.Guide.Guide1.UpStep();
            Client.Ins.Guide.Guide1.CheckGuide();
        }
    }
}
