/*
 * Runs a guide dialogue with up to two portraits per side, a speech panel per side, name labels,
 * and text typed out one character at a time. Show either opens the overlay or, when an instance
 * already exists, passes the next line straight to SetViewInfo. On opening, OnUIShow sets the
 * portraits and plays an entrance animation before the first line. SetViewInfo highlights the
 * speaker through SetRoleHeadGray and starts the typewriter that Update advances each frame.
 * ClickOnConfirm first completes a line still being typed, then plays a sound and fires
 * GuideAction once. CloseAnim and OnUIClose release the tweens and the camera lock and raise the
 * new-task event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;
using GameClient;

namespace UI
{
    public class TalkGuideDialog : SingleUiBehaviour<TalkGuideDialog>
    {
        public Transform Left;
        public Transform Right;

        /// <summary>
        /// RoleLeft and RoleRight are each side's main portrait, and RoleLeft1 and RoleRight1 the
        /// second ones. roleIndex 1 to 4 picks the speaker in this order: left main, right main,
        /// left second, right second.
        /// </summary>
        public Image RoleLeft;
        public Image RoleLeft1;
        public Image RoleRight;
        public Image RoleRight1;

        /// <summary>
        /// The speaking portrait is reparented under UpLeft or UpRight, and the silent one on that
        /// side under RoleLeftNode or RoleRightNode.
        /// </summary>
        public GameObject RoleLeftNode;
        public GameObject UpLeft;
        public GameObject RoleRightNode;
        public GameObject UpRight;

        public Text text_Left;
        public Text text_Right;

        /// <summary>
        /// leftName1 and rightName1 label the main portraits, and leftName2 and rightName2 the
        /// second ones. SetRoleHeadGray shows one of the pair on the speaker's side.
        /// </summary>
        public Text leftName1;
        public Text leftName2;
        public Text rightName1;
        public Text rightName2;


        bool WriteTextEnd;
        /// <summary>
        /// Set to true by SetRoleHeadGray cases 4 and 3 once that side's second portrait has
        /// spoken. While false, SetRoleIcon keeps that second portrait hidden. Nothing in this
        /// class sets them back to false.
        /// </summary>
        bool isRightShow;
        bool isLeftShow;

        /// <summary>
        /// Fired by ClickOnConfirm when a fully shown line is confirmed, then cleared, so each
        /// assigned action runs at most once.
        /// </summary>
        public System.Action GuideAction;

        Sequence showSequence;
        Sequence closeSequence;
        string TalkText;
        /// <summary>
        /// Stays false until the first SetViewInfo call, so ClickOnConfirm does nothing during the
        /// entrance animation.
        /// </summary>
        bool StartUpText = false;
        /// <summary>
        /// True while OnStartWriter is still revealing TalkText.
        /// </summary>
        bool TextWriter = false;
        /// <summary>
        /// Set by a confirm press during typing. The next OnStartWriter call shows the whole line
        /// and clears it.
        /// </summary>
        bool ClickTextAgain = false;
        float timer =0;
        int currentPos = 0;
        /// <summary>
        /// Used as the interval in seconds between characters: OnStartWriter adds one character
        /// whenever timer reaches it. The timer is reset to 0 and at most one character is added
        /// per frame, so the default of 1/60 s gives about one character per frame. For example, a
        /// 90-character line takes about 1.5 s at 60 fps.
        /// </summary>
        public float charsPerSecond = 1f / 60f;
        /// <summary>
        /// 打开弹框方法
        /// </summary>
        public static void Show(List<int> leftIcon,List<int> rightIcon,int firstTalkDir, int roleIndex,string describe, bool isFirst = false, bool isSingle = false)
        {
            // With the dialog already open, only the speaker highlight and text change.
            // firstTalkDir is ignored, the portraits are not reloaded, and no entrance animation
            // plays.
            if(Ins)
            {
                Ins.SetViewInfo(leftIcon,rightIcon, roleIndex, describe,isFirst, isSingle);
            }
            else
            {
                // The arguments are positional: OnUIShow reads indexes 0 to 5 as leftIcon,
                // rightIcon, firstTalkDir, roleIndex, describe and isFirst.
                UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guide/TalkGuideDialog" }, new object[] { leftIcon,rightIcon,firstTalkDir, roleIndex, describe,isFirst, isSingle });
            }
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Here the follow camera is checked for existence before it is frozen.
            if (Singleton<Game.SmoothFollow>.Ins)
            {
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            }

            // All four name labels start hidden; SetRoleHeadGray later shows the speaker's label.
            leftName1.gameObject.SetActive(false);
            leftName2.gameObject.SetActive(false);
            rightName1.gameObject.SetActive(false);
            rightName2.gameObject.SetActive(false);
            // Portraits and names are set before the animation, so they slide in already filled.
            // The first line starts only in the callback after the entrance animation ends, with
            // isFirst and isSingle passed as false.
            SetRoleIcon((List<int>)args[0],(List<int>)args[1], (int)args[3], (bool)args[5]);
            ShowAnim((int)args[2],()=> {
                SetViewInfo((List<int>)args[0], (List<int>)args[1], (int)args[3], (string)args[4],false,false);
            });

          
        }



        public void SetViewInfo(List<int> leftIcon,List<int> rightIcon,int roleIndex, string describe,bool isFirst=false, bool isSingle = false)
        {
            // roleIndex picks the speaker with the same numbering as SetRoleHeadGray.
            SetRoleHeadGray(roleIndex);
            StartUpText = true;
            //文本内容改成多语言
            TalkText = describe = LocalizedUtil.T("TALK_DESCRIBE_ID_" + describe);
            // Typing resumes from currentPos and timer, which OnFinish and the skip branch of
            // OnStartWriter leave at zero.
            TextWriter = true;
            if (describe == "1")
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Oops);
            }
        }

        private void SetRoleIcon(List<int> leftIcon, List<int> rightIcon, int roleIndex,bool isFirst)
        {
            //背景图设置
            if (leftIcon[0] > 0)
            {
                // An icon ID of 0 or below leaves the current sprite in place. A loaded portrait
                // is set to native size and then shrunk to 60 percent, so a 400×600 sprite ends at
                // 240×360.
                RoleLeft.sprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(leftIcon[0]);
                RoleLeft.SetNativeSize();
                RoleLeft.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(RoleLeft.gameObject.GetComponent<RectTransform>().sizeDelta.x*0.6f, RoleLeft.gameObject.GetComponent<RectTransform>().sizeDelta.y* 0.6f);
                SetName(leftIcon[0],true, 0);
            }
            if (rightIcon[0] > 0)
            {
                // With isFirst, the main right portrait uses resource 900010 instead of
                // rightIcon[0], while its name is still looked up from rightIcon[0].
                RoleRight.sprite = isFirst ? Singleton<Utility>.Ins.GetSpriteByResourcesID(900010) : Singleton<Utility>.Ins.GetSpriteByResourcesID(rightIcon[0]);
                RoleRight.SetNativeSize();
                RoleRight.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(RoleRight.gameObject.GetComponent<RectTransform>().sizeDelta.x * 0.6f, RoleRight.gameObject.GetComponent<RectTransform>().sizeDelta.y * 0.6f);
                SetName(rightIcon[0],false, 0);
            }
            // Moves the parent of leftName1 or rightName1 horizontally. roleIndex 1 and 2 set the
            // left one to -526 and -400; 3 and 4 set the right one to 526 and 400.
            if (roleIndex == 1)
            {
                leftName1.transform.parent.transform.SetLocalPositionX(-526);
            }
            if (roleIndex ==  2)
            {
                leftName1.transform.parent.transform.SetLocalPositionX(-400);
            }
            if (roleIndex ==  3)
            {
                rightName1.transform.parent.transform.SetLocalPositionX(526);
            }
            if (roleIndex ==  4)
            {
                rightName1.transform.parent.transform.SetLocalPositionX(400);
            }


            // This runs before the second sprites load, so loading a sprite alone does not make a
            // hidden second portrait visible. SetRoleHeadGray cases 3 and 4 activate them.
            if (!isRightShow)
                RoleRight1.gameObject.SetActive(false);
            if (!isLeftShow)
                RoleLeft1.gameObject.SetActive(false);


            // Index 1 is always read, so each list needs at least two entries even when a side has
            // one portrait.
            if (leftIcon[1] > 0)
            {
                RoleLeft1.sprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(leftIcon[1]);
                RoleLeft1.SetNativeSize();
                RoleLeft1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(RoleLeft1.gameObject.GetComponent<RectTransform>().sizeDelta.x * 0.6f, RoleLeft1.gameObject.GetComponent<RectTransform>().sizeDelta.y *0.6f);
                SetName(leftIcon[1],true, 1);
            }
            if (rightIcon[1] > 0)
            {
                RoleRight1.sprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(rightIcon[1]);
                RoleRight1.SetNativeSize();
                RoleRight1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(RoleRight1.gameObject.GetComponent<RectTransform>().sizeDelta.x * 0.6f, RoleRight1.gameObject.GetComponent<RectTransform>().sizeDelta.y * 0.6f);
                SetName(rightIcon[1],false, 1);
            }
        }

        private void SetName(int nameId,bool isLeft,int who)
        {
            //主角名字，4个特殊写死，其他从表里对照

            List<int> names = new List<int>();
            // These four IDs are used directly as name IDs. Any other ID is matched against the
            // PortraitsID or OutLineID of the TokenHumanDatas rows.
            names.Add(909905);
            names.Add(909906);
            names.Add(909907);
            names.Add(909908);
            int mainNameId = 0;
            if (names.Contains(nameId))
            {
                mainNameId = nameId;
            }
            else
            {

                List<TokenHumanData> humanDatas = Client.Ins.MergeForest.TokenHumanDatas;
                // The first matching row supplies NameID; later rows are not checked.
                for (int i = 0; i < humanDatas.Count; i++)
                {
                    if (humanDatas[i].PortraitsID == nameId
                        ||humanDatas[i].OutLineID==nameId)
                    {
                        mainNameId = humanDatas[i].NameID;
                        break;
                    }
                }
            }
            // With no match, mainNameId stays 0 and the label keeps its previous text.
            if(mainNameId<=0)
            {
                return;
            }

            // isLeft picks the side; who 0 picks the main label and any other value the second
            // label. The text is looked up through GetLocallizedByID and then LocalizedUtil.T.
            if (isLeft)
            {
                if (who == 0)
                {
                    leftName1.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(mainNameId));
                }
                else
                {
                    leftName2.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(mainNameId));
                }
            }
            else
            {
                if (who == 0)
                {
                    rightName1.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(mainNameId));
                }
                else
                {
                    rightName2.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(mainNameId));
                }
            }
        }

        private void SetRoleHeadGray(int roleIndex)
        {
            // Each case whitens and enlarges the speaker and grays the other three portraits. Any
            // roleIndex outside 1 to 4 changes nothing.
            switch (roleIndex)
            {
                case 1:
                    // The speaker's node is reactivated because ShowAnim deactivates RoleLeftNode
                    // when firstTalkDir is 2.
                    RoleLeftNode.SetActive(true);

                    RoleLeft.color = Color.white;
                    // Left portraits use a negative X scale to stay mirrored. Only the speaker
                    // gets 1.1 and its first child shown.
                    RoleScale(RoleLeft.transform,-1.1f,true);

                    RoleLeft1.color = Color.gray;
                    RoleScale(RoleLeft1.transform,-1,false);

                    RoleRight.color = Color.gray;
                    RoleScale(RoleRight.transform, 1, false);

                    RoleRight1.color = Color.gray;
                    RoleScale(RoleRight1.transform, 1, false);

                    // The speaker goes under UpLeft and the silent left portrait under
                    // RoleLeftNode; case 3 swaps them back.
                    RoleLeft.gameObject.transform.SetParent(UpLeft.transform);
                    RoleLeft1.gameObject.transform.SetParent(RoleLeftNode.transform);

                    // Only the speaking side's text panel stays visible.
                    Left.gameObject.SetActive(true);
                    Right.gameObject.SetActive(false);
                    leftName1.gameObject.SetActive(true);
                    leftName2.gameObject.SetActive(false);
                    break;
                case 2:
                    RoleRightNode.SetActive(true);

                    RoleLeft.color = Color.gray;
                    RoleScale(RoleLeft.transform, -1, false);

                    RoleLeft1.color = Color.gray;
                    RoleScale(RoleLeft1.transform, -1, false);

                    RoleRight.color = Color.white;
                    RoleScale(RoleRight.transform,1.1f,true);

                    RoleRight1.color = Color.gray;
                    RoleScale(RoleRight1.transform, 1, false);

                    RoleRight.gameObject.transform.SetParent(UpRight.transform);
                    RoleRight1.gameObject.transform.SetParent(RoleRightNode.transform);

                    Left.gameObject.SetActive(false);
                    Right.gameObject.SetActive(true);
                    rightName1.gameObject.SetActive(true);
                    rightName2.gameObject.SetActive(false);
                    break;
                case 3:
                    RoleLeftNode.SetActive(true);

                    RoleLeft.color = Color.gray;
                    RoleScale(RoleLeft.transform, -1, false);

                    RoleLeft1.color = Color.white;
                    RoleScale(RoleLeft1.transform, -1.1f, true);

                    RoleRight.color = Color.gray;
                    RoleScale(RoleRight.transform, 1, false);

                    RoleRight1.color = Color.gray;
                    RoleScale(RoleRight1.transform, 1, false);

                    RoleLeft.gameObject.transform.SetParent(RoleLeftNode.transform);
                    RoleLeft1.gameObject.transform.SetParent(UpLeft.transform);

                    // Activating the second portrait and setting isLeftShow keeps it visible
                    // through later SetRoleIcon calls.
                    RoleLeft1.gameObject.SetActive(true);

                    Left.gameObject.SetActive(true);
                    Right.gameObject.SetActive(false);

                    isLeftShow = true;

                    leftName1.gameObject.SetActive(false);
                    leftName2.gameObject.SetActive(true);
                    break;
                case 4:
                    RoleRightNode.SetActive(true);

                    RoleLeft.color = Color.gray;
                    RoleScale(RoleLeft.transform, -1, false);

                    RoleLeft1.color = Color.gray;
                    RoleScale(RoleLeft1.transform, -1, false);

                    RoleRight.color = Color.gray;
                    RoleScale(RoleRight.transform, 1, false);

                    RoleRight1.color = Color.white;
                    RoleScale(RoleRight1.transform, 1.1f, true);

                    RoleRight.gameObject.transform.SetParent(RoleRightNode.transform);
                    RoleRight1.gameObject.transform.SetParent(UpRight.transform);

                    // Same as case 3 on the right: isRightShow keeps RoleRight1 visible in later
                    // SetRoleIcon calls.
                    RoleRight1.gameObject.SetActive(true);

                    Left.gameObject.SetActive(false);
                    Right.gameObject.SetActive(true);

                    isRightShow = true;

                    rightName1.gameObject.SetActive(false);
                    rightName2.gameObject.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// 根据参数控制大小(大小进行镜像反转，所以长或宽的值应该是正数还是负数)和气泡的显示
        /// </summary>
        /// <param name="role">动画控制的角色</param>
        /// <param name="mult">大小控制，包括方向的换算</param>
        /// <param name="isHideBub">气泡显示false，头像是true</param>
        void RoleScale(Transform role, float mult, bool isHideBub)
        {
            // X takes mult with its sign so left portraits stay mirrored, and Y takes its absolute
            // value. For example, mult -1.1 tweens to (-1.1, 1.1) over 0.3 s.
            role.DOScaleX(mult, 0.3f);
            role.DOScaleY(Mathf.Abs(mult), 0.3f);

            // role must have a first child; it is shown for the speaker and hidden for the others.
            role.GetChild(0).gameObject.SetActive(isHideBub);
           
        }

        private void Update()
        {
            OnStartWriter();
        }



        void OnStartWriter()
        {
            // Writes the same growing prefix to both side texts, so whichever panel is visible
            // shows the line. Reaching the last character calls OnFinish.
            if (TextWriter)
            {
                timer += Time.deltaTime;
                if (timer >= charsPerSecond)
                {
                    timer = 0;
                    currentPos++;
                    text_Left.text = TalkText.Substring(0, currentPos);
                    text_Right.text = TalkText.Substring(0, currentPos);
                    if (currentPos >= TalkText.Length)
                    {
                        OnFinish();
                    }
                }
            }
            // A skip request shows the whole line at once and resets the counters for the next
            // line. It takes effect on the frame after ClickOnConfirm set it.
            if (ClickTextAgain)
            {
                timer = 0;
                currentPos = 0;
                text_Left.text = text_Right.text = null;
                text_Left.text = TalkText;
                text_Right.text = TalkText;
                ClickTextAgain = false;
            }
        }



        void OnFinish()
        {
            // Typing stops and the counters return to zero, so the next SetViewInfo types from the
            // first character.
            TextWriter = false;
            timer = 0;
            currentPos = 0;
            text_Left.text = TalkText;
            text_Right.text = TalkText;
        }

        /// <summary>
        /// 关闭方法
        /// </summary>
        public void ClickOnConfirm()
        {
            // Presses are ignored until the first line has begun.
            if (!StartUpText) return;
            // While typing, or while a skip is still pending, a press only completes the line.
            // Only a press on a fully shown line plays the dialogue sound and fires GuideAction.
            if (TextWriter || ClickTextAgain)
            {
                ClickTextAgain = true;
                TextWriter = false;
                return;
            }
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Dialogue);
                GuideAction?.Invoke();
                GuideAction = null;
            }
           
            
            
        }

        IEnumerator SetDescribe(string describe)
        {
            WriteTextEnd = false;
            int l = 0;
            int r = 0;

            if (describe == "1")
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Oops);
            }
            //文本内容改成多语言
            describe = LocalizedUtil.T("TALK_DESCRIBE_ID_" + describe);

            while (l <= describe.Length)
            {
                text_Left.text = describe.Substring(0, l++);
                text_Right.text = describe.Substring(0, r++);
                yield return new WaitForSeconds(0.0f);
            }
            WriteTextEnd = true;
        }



        private void ShowAnim( int firstTalkDir, CallBack callBack)
        {
            // firstTalkDir 1 opens with only the left side and 2 with only the right. Each hides
            // the other side's node and panel plus the second portrait on the shown side. Other
            // values hide nothing.
            switch (firstTalkDir)
            {
                case 1:
                    RoleLeft1.gameObject.SetActive(false);
                    RoleRightNode.SetActive(false);
                    Right.gameObject.SetActive(false);
                    break;
                case 2:
                    RoleRight1.gameObject.SetActive(false);
                    RoleLeftNode.SetActive(false);
                    Left.gameObject.SetActive(false);
                    break;
            }


            // Portrait nodes start 1500 units out to their sides and text panels 800 units below.
            // The panels slide up to 0 in 0.5 s, and the nodes snap to 0 once that ends.
            RoleLeftNode.transform.SetLocalPositionX(-1500);
            RoleRightNode.transform.SetLocalPositionX(1500);
            Left.SetLocalPositionY(-800);
            Right.SetLocalPositionY(-800);

            // showSequence is reassigned to the inner sequence when the first one ends, so
            // CloseAnim kills whichever stage is running. The inner stage moves each node's first
            // two children from y -440 to -240 while growing to 1.3 in 0.3 s, then settles to 1.1
            // by 0.6 s. That is about 1.1 s in total before callBack runs.
            showSequence = DOTween.Sequence()
                .Append(Left.DOLocalMoveY(0.0f, 0.5f))
                .Insert(0,Right.DOLocalMoveY(0.0f,0.5f))
                .OnComplete(()=> 
                {
                    RoleLeftAction();
                    RoleRightAction();
                    showSequence = DOTween.Sequence()
                         .Insert(0, RoleLeftNode.transform.GetChild(0).DOLocalMoveY(-240f,0.3f))//左边动作
                         .Insert(0, RoleLeftNode.transform.GetChild(0).DOScale(new Vector3(-1.3f,1.3f,1),0.3f))
                         .Insert(0.3f, RoleLeftNode.transform.GetChild(0).DOScale(new Vector3(-1.1f, 1.1f, 1), .3f))   //左右名字
                         .Insert(0, RoleLeftNode.transform.GetChild(1).DOLocalMoveY(-240f,0.3f))
                         .Insert(0, RoleLeftNode.transform.GetChild(1).DOScale(new Vector3(-1.3f, 1.3f, 1), 0.3f))
                         .Insert(0.3f, RoleLeftNode.transform.GetChild(1).DOScale(new Vector3(-1.1f, 1.1f, 1), .3f))   //左右名字



                         .Insert(0, RoleRightNode.transform.GetChild(0).DOLocalMoveY(-240f, 0.3f))
                         .Insert(0, RoleRightNode.transform.GetChild(0).DOScale(new Vector3(1.3f, 1.3f, 1), 0.3f))
                         .Insert(0.3f, RoleRightNode.transform.GetChild(0).DOScale(new Vector3(1.1f, 1.1f, 1), .3f))   //左右名字
                         .Insert(0, RoleRightNode.transform.GetChild(1).DOLocalMoveY(-240f, 0.3f))
                         .Insert(0, RoleRightNode.transform.GetChild(1).DOScale(new Vector3(1.3f, 1.3f, 1), 0.3f))
                         .Insert(0.3f, RoleRightNode.transform.GetChild(1).DOScale(new Vector3(1.1f, 1.1f, 1), .3f))  //左右名字
                         .OnComplete(()=> 
                         {
                             callBack?.Invoke();
                         });

                });

        }

        void RoleLeftAction()
        {
            // Snaps the node on screen and sets its first two children to half size at y -440, the
            // start pose of the pop-in, with negative X to keep them mirrored. The node needs at
            // least two children.
            RoleLeftNode.transform.SetLocalPositionX(0f);
            RoleLeftNode.transform.GetChild(0).localScale = new Vector3(-.5f, .5f, 1f);
            RoleLeftNode.transform.GetChild(1).localScale = new Vector3(-.5f, .5f, 1f);
            RoleLeftNode.transform.GetChild(0).localPosition = new Vector3(-530, -440);
            RoleLeftNode.transform.GetChild(1).localPosition = new Vector3(-430, -440);


        }

        void RoleRightAction()
        {
            // Mirrors RoleLeftAction on the right side, using positive X values.
            RoleRightNode.transform.SetLocalPositionX(0f);
            RoleRightNode.transform.GetChild(0).localScale = new Vector3(.5f, .5f, 1f);
            RoleRightNode.transform.GetChild(1).localScale = new Vector3(.5f, .5f, 1f);
            RoleRightNode.transform.GetChild(0).localPosition = new Vector3(530, -440);
            RoleRightNode.transform.GetChild(1).localPosition = new Vector3(430, -440);
        }
        

        /// <summary>
        /// 清楚tween动画
        /// </summary>
        public void CloseAnim()
        {
            // Kills whichever show stage is running. Within this class, camera movement frozen in
            // OnUIShow is restored only here, and not while a guide is running.
            showSequence?.Kill();
            if (!Client.Ins.Guide.IsGuiding)
            {
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
            }
            
        }
        public override void OnUIClose()
        {
            base.OnUIClose();

            // Raises the new-task event on every close, provided the event object exists.
            NewTaskDialog.EventShowNewTaskAfterTalk?.Trigger();
        }
    }
}
