/*
 * Shows a guide tip overlay made of an avatar hand, a framed speech bubble and one of several text
 * layouts, each chosen and filled from a numeric tip step. Show either opens the prefab through
 * the menu stack or, when an instance is already up, refills it in place. OnUIShow sets click
 * blocking and position before InitTalkTip picks the hand, layout, localized string and inline
 * sprites, and ActionTalkTip then reveals the frame and bubble after short delays with a scale
 * pop. ClickClose advances Guide21, and only while big step 20 is being guided and its small step
 * is not 2.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GameClient
{
    public class GuideTalkTip : XUI.SingleUiBehaviour<GuideTalkTip>
    {
        /// <summary>
        /// Tips of the later guides by guide and tip number (gGuide_Tip); the value is the tip step
        /// Show takes.
        /// </summary>
        public static class EnumDialog
        {
            /// <summary>
            /// Values match InitTalkTip cases; for example g29_33 shows step 33, which uses text
            /// layout 1 with TaskGoalPic[21].
            /// </summary>
            public const int g28_27 = 27;
            public const int g28_28 = 28;
            public const int g28_29 = 29;
            public const int g29_32 = 32;
            public const int g29_33 = 33;
            public const int g29_34 = 34;
        }

        public GameObject node;
        public GameObject handFrame;
        public GameObject talk;

        /// <summary>
        /// Avatar hand variants; InitTalkTip enables index 0, 1 or 2, so at least three entries are
        /// needed, and HidAllHand calls SetActive on every entry.
        /// </summary>
        public GameObject[] ObjAvatarHand;
        /// <summary>
        /// Layout 0 (textNode0/text0) is text only; layouts 1 (textNode/text) and 2
        /// (textNode2/text2) carry a TextTagHook whose tag images hold one and two inline sprites,
        /// as the switch in InitTalkTip fills them.
        /// </summary>
        public RectTransform textNode0;
        public UnityEngine.UI.Text text0;

        public RectTransform textNode;
        public UnityEngine.UI.Text text;

        public RectTransform textNode2;
        public UnityEngine.UI.Text text2;

        public RectTransform textNode3;
        public UnityEngine.UI.Text text3;
        /// <summary>
        /// Sprites for the inline tags, indexed directly by InitTalkTip up to index 22, so the
        /// array needs at least 23 entries.
        /// </summary>
        public Sprite[] TaskGoalPic;

        /// <summary>
        /// With no instance, the prefab is overlaid with tipStep, which OnUIShow reads back as
        /// args[0]. Otherwise only InitTalkTip runs, so the node position and raycast setting from
        /// the previous show are kept.
        /// </summary>
        public static void Show(int tipStep)
        { 
            if (Ins == null)
            { 
                UI.ModMenu.Ins.Overlay(new string[] { "UI/Guide/GuideTalkTip" }, new object[] { tipStep });
            }
            else
            {
                Ins.InitTalkTip(tipStep);
            }
        }

        public override void OnUIShow( params object[] args)
        {
            base.OnUIShow(args);
            
           // Stops the SmoothFollow camera from moving while the tip is shown, when that singleton
           // exists.
           if (Singleton<Game.SmoothFollow>.Ins) 
           {
               Game.SmoothFollow.Ins.IsCanMove = false;
           }

            // The node image blocks clicks only while big step 20 is being guided at a small step
            // other than 2, the same cases in which ClickClose acts; in every other case clicks
            // pass through to what lies underneath. Example: small step 2 of step 20 gives
            // raycastTarget false.
            if (!Client.Ins.Guide.IsGuiding || (Client.Ins.Guide.NowGuidingBigStep != 20 ||
               (Client.Ins.Guide.NowGuidingBigStep == 20 && Client.Ins.Guide.NowGuidingSmallStep(20) == 2)))
            {
                node.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
            }
            else
            {
                node.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
            }
            // Both calls read the step from args[0], so the overlay must be opened with an int as
            // its first argument.
            InitTalkPos((int)args[0]);
            InitTalkTip((int)args[0]);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        private void InitTalkPos(int tipStep)
        {

            // Puts the node at local Y -300, deactivating it first and reactivating it after the
            // move so OnEnable runs again on it and its children.
            node.SetActive(false);
            node.transform.SetLocalPositionY(-300);
            node.SetActive(true);
        }

        public void ResetTalkPos(int tipStep)
        {           
            // Takes the height from the argument, negated: ResetTalkPos(450) puts the node at
            // local Y -450, with the same off and on toggle as InitTalkPos.
            node.SetActive(false);
            node.transform.SetLocalPositionY(-tipStep);
            node.SetActive(true);
        }


        private void HidAllHand()
        {
            // Turns every avatar hand off so InitTalkTip can enable exactly one.
            foreach (var h in ObjAvatarHand)
            {
                h.SetActive(false);
            }
        }

        private void InitTalkTip(int tipStep)
        {
          
            // Frame and bubble are hidden first so ActionTalkTip can reveal them; its visible work
            // starts only after 0.1 seconds, so the layout set up synchronously below is already
            // in place when they appear.
            handFrame.SetActive(false);
            talk.SetActive(false);

            StartCoroutine(ActionTalkTip());

            HidAllHand();
            // Steps 28, 29, 30, 34 and 35 use hand 1, step 36 uses hand 2, and every other step,
            // including steps with no case in the switch, uses hand 0.
            if(tipStep == 28 || tipStep == 29 || tipStep == 30 || tipStep == 34 || tipStep == 35)
            {
                ObjAvatarHand[1].SetActive(true);
            }
            else if(tipStep == 36)
            {
                ObjAvatarHand[2].SetActive(true);
            }
            else
            {
                ObjAvatarHand[0].SetActive(true);
            }
            // Each case picks a text layout with ChangeTextWhere, sets its localized string and,
            // for layouts 1 and 2, the inline sprites. A step with no case changes only the hand
            // and leaves the text objects as they were.
            switch (tipStep)
            {
                case 0:
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_1");
                    // The novice stat event fires only for step 0 and only when the loading dialog
                    // reports a new device.
                    if (UI.LoadingDialog.IsNewDevice)
                    {
                        StatEvent.Novice_Guide_Merge_Bowknot.Trigger();
                    }
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[0]);
                    break;
                case 1:                   
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_2");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[1], TaskGoalPic[15]);
                    // Step 1 resizes both inline images after assigning them: each is first set to
                    // its sprite's native size, then the first is scaled to 40% and the second to
                    // 10%. Example: a 200x100 sprite becomes 80x40 as the first tag and 20x10 as
                    // the second.
                    textNode2.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                    Vector2 size00 = textNode2.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<RectTransform>().sizeDelta;
                    textNode2.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<RectTransform>().sizeDelta = new Vector2(size00.x * 0.4f, size00.y * 0.4f);
                    textNode2.GetComponentInChildren<TextTagHook>().tagObjects[1].GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                    Vector2 size01 = textNode2.GetComponentInChildren<TextTagHook>().tagObjects[1].GetComponent<RectTransform>().sizeDelta;
                    textNode2.GetComponentInChildren<TextTagHook>().tagObjects[1].GetComponent<RectTransform>().sizeDelta = new Vector2(size01.x * 0.1f, size01.y * 0.1f);
                    break;
                case 2:                 
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_3");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[2], TaskGoalPic[3]);
                    break;
                case 3:                  
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_3");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[3], TaskGoalPic[4]);
                    break;
                case 4:                  
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_3");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[4], TaskGoalPic[5]);
                    break;
                case 5:                  
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_4");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[5]);
                    // Same pattern with one image at half its native size, so a 120x80 sprite
                    // becomes 60x40.
                    textNode.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                    textNode.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<RectTransform>().sizeDelta = new Vector2(textNode.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<RectTransform>().sizeDelta.x * 0.5f,
                        textNode.GetComponentInChildren<TextTagHook>().tagObjects[0].GetComponent<RectTransform>().sizeDelta.y * 0.5f);                     
                    break;
                case 6:                 
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_5");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[6]);
                    break;
                case 7:                  
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_6");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[7]);
                    break;
                case 8:         
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_7");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[8], TaskGoalPic[9]);
                    break;
                case 9:                   
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_3");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[10], TaskGoalPic[11]);
                    break;
                case 10:
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_8");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[11], TaskGoalPic[12]);
                    break;
                case 11:                   
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_9");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[13], TaskGoalPic[14]);
                    break;
                case 12:                  
                    // Layout 0 has no tag images, so text-only steps never call
                    // SetTipContentImage.
                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_10");
                    break;
                case 13:                 
                    ChangeTextWhere(2);
                    text2.text = LocalizedUtil.T("GuideTalkTip_11");
                    SetTipContentImage(textNode2.GetComponentInChildren<TextTagHook>(), TaskGoalPic[16], TaskGoalPic[17]);
                    break;
                case 14:                  
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_12");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[18]);
                    break;
                case 15:
                   
                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_13");
                    break;
                case 16:                 
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_14");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[19]);
                    break;
                case 17:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_15");
                    break;
                case 18:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_16");
                    break;
                case 19:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_17");
                    break;
                case 20:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_18");
                    break;
                case 21:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_19");
                    break;
                case 22:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_20");
                    break;
                case 23:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_21");
                    break;
                case 24:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_22");
                    break;
                case 25:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_23");
                    break;
                case 26:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_24");
                    break;
                case 27:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_25");
                    break;
                case 28:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_26");
                    break;
                case 29:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_27");
                    break;
                case 30:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_28");
                    break;
                case 31:                 
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_29");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[20]);
                    break;
                case 32:
                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_30");
                    break;
                case 33:                   
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_31");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[21]);
                    break;
                case 34:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_33");
                    break;
                case 35:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_32");
                    break;
                case 36:                  
                    ChangeTextWhere(1);
                    text.text = LocalizedUtil.T("GuideTalkTip_34");
                    SetTipContentImage(textNode.GetComponentInChildren<TextTagHook>(), TaskGoalPic[22]);
                    break;
                case 37:

                    ChangeTextWhere(0);
                    text0.text = LocalizedUtil.T("GuideTalkTip_35");
                    break;
                default:
                    break;
            }
        }

        public void SetTipContentImage(TextTagHook tagHook, Sprite sprite1, Sprite sprite2 = null, Sprite sprite3 = null)
        {
            // Assigns sprites to the hook's tag images in order and stops at the first null
            // argument, so sprite3 is ignored when sprite2 is null. tagObjects needs as many
            // entries as there are sprites passed, each with an Image component.
            tagHook.tagObjects[0].GetComponent<Image>().sprite = sprite1;
            if (sprite2 == null) return;
            tagHook.tagObjects[1].GetComponent<Image>().sprite = sprite2;
            if (sprite3 == null) return;
            tagHook.tagObjects[2].GetComponent<Image>().sprite = sprite3;

        }

        #region 切换字体

        /// <summary>
        /// 切换字体
        /// </summary>
        private void ChangeTextWhere(int which)
        {
            // All four text objects are hidden first so exactly one stays visible; a value outside
            // 0 to 3 leaves every one of them hidden.
            HideAllText();

            switch (which)
            {
                case 0:
                    text0.gameObject.SetActive(true);
                    break;
                case 1:
                    text.gameObject.SetActive(true);
                    break;
                case 2:
                    text2.gameObject.SetActive(true);
                    break;

                case 3:
                    text3.gameObject.SetActive(true);
                    break;
            }
        }

        private void HideAllText()
        {
            text0.gameObject.SetActive(false);
            text.gameObject.SetActive(false);
            text2.gameObject.SetActive(false);
            text3.gameObject.SetActive(false);
        }

        #endregion


        private IEnumerator ActionTalkTip()
        {
            // After 0.1 seconds the hand frame appears and after another 0.1 seconds the bubble
            // does; DOTween then grows the bubble to scale 1.1 over 0.3 seconds and a callback
            // settles it back to 1 over 0.1 seconds, so the pop ends about 0.4 seconds after the
            // bubble shows.
            yield return new WaitForSeconds(0.1f);

            handFrame.SetActive(true);

            yield return new WaitForSeconds(0.1f);

            talk.GetComponent<RectTransform>().sizeDelta.Scale(new Vector2(0, 0));
            talk.SetActive(true);

            DOTween.Sequence().Append(talk.transform.DOScale(1.1f, 0.3f)).AppendCallback(() =>
            {
                talk.transform.DOScale(1, 0.1f);
            });
        }
        public void HideClose()
        {
            // Goes back in the menu stack with no guide checks and no step change, unlike
            // ClickClose.
            UI.ModMenu.Ins.Back(true);
        }
        public void ClickClose()
        {

            // Returns at once unless big step 20 is being guided at a small step other than 2,
            // matching the raycast rule set in OnUIShow.
            if (!Client.Ins.Guide.IsGuiding || Client.Ins.Guide.NowGuidingBigStep != 20)
            {
                return;
            }
            if (Client.Ins.Guide.NowGuidingBigStep == 20 && Client.Ins.Guide.NowGuidingSmallStep(20) == 2)
            {
                return;
            }

            // The menu goes back and the guide dialogs close before Guide21 advances, so the tip
            // is gone by the time CheckGuide runs.
            UI.ModMenu.Ins.Back(true);

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                HideAllGuideDialogs();

                switch (Client.Ins.Guide.NowGuidingSmallStep(20))
                {
                    // At small step 24, Guide21 advances only through FriendDialog's callback; if
                    // no FriendDialog instance exists, the step is not advanced here. Every other
                    // small step advances by one at once and then rechecks the guide.
                    case 24:

                        if (UI.FriendDialog.Ins)
                        {
                            UI.FriendDialog.Ins.OnClickBackToGuide(() =>
                            {

                                Client.Ins.Guide.Guide21.UpStep(1);
                                Client.Ins.Guide.Guide21.CheckGuide();
                            });
                        }
                        break;
                       
                    default:
                        Client.Ins.Guide.Guide21.UpStep(1);
                        Client.Ins.Guide.Guide21.CheckGuide();

                        break;
                }
            }

        }

        private void HideAllGuideDialogs()
        {
            // Closes the black tip mask and despawns the UI tip when they exist, and only while a
            // guide is running; a missing singleton is skipped.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }

                if (Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
            }
        }
    }

}
