/*
 * Shows a modal tutorial tip bubble chosen by an integer step and, once the player confirms it,
 * hands control back to the guide system and the dialog queue. Show opens the prefab as an overlay
 * and passes the step along. OnUIShow stores the step, stops SmoothFollow from moving and plays
 * the popup animation. InitShowTalking then calls UpStep on the guide object for that step,
 * activates one DialogGuide node and one of three text fields, and fills in the localized text and
 * any sprites. ClickSure plays the close animation, goes back in the menu, calls CheckGuide on the
 * same guide object and dequeues the next dialog.
 */
using FX;
using Game;
using UI;
using XUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameClient
{
    public class BubbleTipDialog : SingleUiBehaviour<BubbleTipDialog>
    {
        /// <summary>
        /// Main and Mask are passed to EffectManager for both the opening and the closing popup
        /// animation.
        /// </summary>
        public Transform Main;
        public Image     Mask;
        /// <summary>
        /// text, text1 and text2 are alternative text fields, and ChooseText leaves only one of
        /// them active. Steps that set sprites use text1 for one image and text2 for two images,
        /// through the TextTagHook found under that field.
        /// </summary>
        public Text      text;
        public Text      text1;
        public Text      text2;
        public Image     leftPic;
        public Image     rightPic;

        /// <summary>
        /// ShowGuideNode indexes this array with node numbers up to 19, so step 21 needs at least
        /// 20 entries.
        /// </summary>
        public GameObject[] DialogGuide;

        /// <summary>
        /// InitShowTalking reads indices 0 to 7, so at least eight sprites must be assigned.
        /// </summary>
        public Sprite[] TaskGoalPic;
        /// <summary>
        /// Set in OnUIShow and read later in ClickSure's close callback to pick which guide to
        /// check.
        /// </summary>
        int            _tipStep;

        public static void Show(int tipStep)
        {
            // The single array element becomes args[0] in OnUIShow, which unboxes it as an int, so
            // the value passed must be a boxed int.
            ModMenu.Ins.Overlay(new[] { "UI/Guide/BubbleTipDialog" }, new object[] { tipStep });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // The guard lets the dialog open when no SmoothFollow instance exists.
            if (SmoothFollow.Ins)
                SmoothFollow.Ins.IsCanMove = false;

            EffectManager.Ins.PopupDialogShow(Main, Mask);
            _tipStep = (int)args[0];
            InitShowTalking((int)args[0]);
        }

        void InitShowTalking(int tipStep)
        {
            // Steps outside 0 to 21 match no case, so no node, text field or text is changed.
            // Guide objects are shared: steps 2 and 3 both use Guide8, and steps 13 to 15 use
            // Guide21. Steps 12 and 16 to 21 call no UpStep.
            switch (tipStep)
            {
                case 0:
                    Client.Ins.Guide.Guide1.UpStep();
                    ShowGuideNode(0);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_1");
                    break;

                case 1:
                    Client.Ins.Guide.Guide6.UpStep();
                    ShowGuideNode(1);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_2");
                    break;

                case 2:
                    Client.Ins.Guide.Guide8.UpStep();
                    ShowGuideNode(2);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_3");
                    break;

                case 3:
                    Client.Ins.Guide.Guide8.UpStep();
                    ShowGuideNode(3);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_4");
                    break;

                case 4:
                    Client.Ins.Guide.Guide10.UpStep();
                    ShowGuideNode(4);
                    ChooseText(2);
                    text2.text = LocalizedUtil.T("GuideBubbleTip_5");
                    // Step 4 fills both tag images, with TaskGoalPic 0 and 1.
                    SetTipContentImage(text2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[0], TaskGoalPic[1]);
                    break;

                case 5:
                    Client.Ins.Guide.Guide12.UpStep();
                    ShowGuideNode(5);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_6");
                    break;

                case 6:
                    Client.Ins.Guide.Guide13.UpStep();
                    // Steps 5, 6 and 7 share guide node 5 and differ only in text field, text and
                    // sprite.
                    ShowGuideNode(5);
                    ChooseText(1);
                    text1.text = LocalizedUtil.T("GuideBubbleTip_7");
                    // Passing null as the second sprite updates only the first tag image, so the
                    // second keeps whatever sprite it already has.
                    SetTipContentImage(text1.GetComponentInChildren<TextTagHook>(), TaskGoalPic[2], null);
                    break;

                case 7:
                    Client.Ins.Guide.Guide14.UpStep();
                    ShowGuideNode(5);
                    ChooseText(1);
                    text1.text = LocalizedUtil.T("GuideBubbleTip_8");
                    SetTipContentImage(text1.GetComponentInChildren<TextTagHook>(), TaskGoalPic[3], null);
                    break;

                case 8:
                    Client.Ins.Guide.Guide16.UpStep();
                    ShowGuideNode(6);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_9");
                    break;

                case 9:
                    Client.Ins.Guide.Guide17.UpStep();
                    ShowGuideNode(7);
                    ChooseText(2);
                    text2.text = LocalizedUtil.T("GuideBubbleTip_10");
                    SetTipContentImage(text2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[4], TaskGoalPic[5]);
                    break;

                case 10:
                    Client.Ins.Guide.Guide18.UpStep();
                    ShowGuideNode(8);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_11");
                    break;

                case 11:
                    Client.Ins.Guide.Guide19.UpStep();
                    ShowGuideNode(9);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_12");
                    break;

                case 12:
                    ShowGuideNode(10);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_13");
                    break;

                case 13:
                    Client.Ins.Guide.Guide21.UpStep();
                    ShowGuideNode(11);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_14");
                    break;

                case 14:
                    Client.Ins.Guide.Guide21.UpStep();
                    ShowGuideNode(12);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_15");
                    break;

                case 15:
                    Client.Ins.Guide.Guide21.UpStep();
                    ShowGuideNode(13);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_16");
                    break;

                case 16:
                    ShowGuideNode(14);
                    ChooseText(2);
                    text2.text = LocalizedUtil.T("GuideBubbleTip_17");
                    SetTipContentImage(text2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[6], TaskGoalPic[7]);
                    break;

                // The localization keys do not follow the step number from here on: step 17 uses
                // GuideBubbleTip_20, steps 18 and 19 use _18 and _19, and steps 20 and 21 use _21
                // and _22.
                case 17:
                    ShowGuideNode(15);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_20");
                    break;

                case 18:
                    ShowGuideNode(16);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_18");
                    break;

                case 19:
                    ShowGuideNode(17);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_19");
                    break;

                case 20:
                    ShowGuideNode(18);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_21");
                    break;

                case 21:
                    ShowGuideNode(19);
                    ChooseText(0);
                    text.text = LocalizedUtil.T("GuideBubbleTip_22");
                    break;
            }
        }

        /// <summary>
        /// Hides every node before showing the requested one. An index past the end throws after
        /// all nodes are already hidden; for example, index 5 with 20 nodes leaves only node 5
        /// visible.
        /// </summary>
        void ShowGuideNode(int index)
        {
            for (int i = 0; i < DialogGuide.Length; i++)
            {
                DialogGuide[i].SetActive(false);
            }

            DialogGuide[index].SetActive(true);
        }

        /// <summary>
        /// All three fields are hidden first, so an index other than 0, 1 or 2 leaves none visible.
        /// </summary>
        void ChooseText(int index)
        {
            text.gameObject.SetActive(false);
            text1.gameObject.SetActive(false);
            text2.gameObject.SetActive(false);

            if (index == 0)
                text.gameObject.SetActive(true);
            if (index == 1)
                text1.gameObject.SetActive(true);
            if (index == 2)
                text2.gameObject.SetActive(true);
        }

        /// <summary>
        /// Assumes tagHook has at least one tag object with an Image, or two when sprite2 is set.
        /// The second image is assigned only when sprite2 passes Unity's truthiness check, which is
        /// false both for null and for a destroyed sprite.
        /// </summary>
        public void SetTipContentImage(TextTagHook tagHook, Sprite sprite1, Sprite sprite2)
        {
            tagHook.tagObjects[0].GetComponent<Image>().sprite = sprite1;

            if (!sprite2)
                return;

            tagHook.tagObjects[1].GetComponent<Image>().sprite = sprite2;
        }

        public void ClickSure()
        {
            // Everything below runs inside the callback given to PopupDialogClose, not straight
            // away when the button is clicked.
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                EffectManager.Ins.StopLightAction();
                // Back runs before the per-step guide checks, so this dialog leaves the menu stack
                // before any follow-up guide or RateUsDialog is opened.
                ModMenu.Ins.Back();
                // Camera movement is restored only when no guide is in progress and a SmoothFollow
                // instance exists; otherwise it stays locked from OnUIShow.
                if (!Client.Ins.Guide.IsGuiding && SmoothFollow.Ins)
                {
                    SmoothFollow.Ins.IsCanMove = true;
                }

                // Steps 12 and 17 to 21 have no case, and step 16 has an empty one, so for those
                // steps the callback only goes back and dequeues.
                switch (_tipStep)
                {
                    case 0:
                        Client.Ins.Guide.Guide1.CheckGuide();
                        break;
                    case 1:
                        // Step 1 also fires the tutorial-step event with "11" and sets the
                        // DialogQueue flag before checking Guide6.
                        TaskEvent.TutorialStep.Trigger("11");
                        Client.Ins.DialogQueue.gudieTask = true;
                        Client.Ins.Guide.Guide6.CheckGuide();
                        break;
                    case 2:
                        Client.Ins.Guide.Guide8.CheckGuide();
                        break;
                    case 3:
                        Client.Ins.Guide.Guide8.CheckGuide();
                        break;
                    case 4:
                        Client.Ins.Guide.Guide10.CheckGuide();
                        // After checking Guide10, step 4 also opens the rating dialog.
                        RateUsDialog.Show();
                        break;
                    case 5:
                        Client.Ins.Guide.Guide12.CheckGuide();
                        break;
                    case 6:
                        Client.Ins.Guide.Guide13.CheckGuide();
                        break;
                    case 7:
                        Client.Ins.Guide.Guide14.CheckGuide();
                        break;
                    case 8:
                        Client.Ins.Guide.Guide16.CheckGuide();
                        break;
                    case 9:
                        Client.Ins.Guide.Guide17.CheckGuide();
                        break;
                    case 10:
                        Client.Ins.Guide.Guide18.CheckGuide();
                        break;
                    case 11:
                        Client.Ins.Guide.Guide19.CheckGuide();
                        break;
                    case 13:
                        Client.Ins.Guide.Guide21.CheckGuide();
                        break;
                    case 14:
                        Client.Ins.Guide.Guide21.CheckGuide();
                        break;
                    case 15:
                        Client.Ins.Guide.Guide21.CheckGuide();
                        break;
                    case 16:
                        break;
                }

                // Runs for every step, after the guide checks, so the next queued dialog opens
                // last.
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
    }
}
