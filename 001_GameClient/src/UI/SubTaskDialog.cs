/*
 * Shows a horizontal carousel of sub-task cards, with the target rows of the snapped card below
 * it. RefreshTaskInfo sizes the scroll content, reuses or creates one ItemSubTask per sub-task and
 * centres the requested task. ScrollAdsorption tweens the content so the chosen card reaches the
 * snap position, then refreshes its targets and the card selection. Drags arrive through
 * ScrollDragEvent. After release, Update lets the content coast until its speed falls to
 * AdsorbSpeed, then snaps to the nearest card. Cards grow by up to MaxDiffScale percent as they
 * near the snap position, and events are registered on show and removed on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using DG.Tweening;
using GameClient;
using NaughtyAttributes;
using frame8.Logic.Misc.Other.Extensions;

namespace UI
{
    public class SubTaskDialog : XUI.SingleUiBehaviour<SubTaskDialog>
    {
        public Transform Top;
        public Transform Center;
        public Transform Bottom;

        public GameObject bg;
        public Text textTitle;

        public ScrollRect scrollRect;
        public Transform scrollContent;
        public ItemSubTask itemTask;

        [ReorderableList]
        public ItemSubTarget[] itemTarget;

        [ReorderableList]
        public Transform[] itemPos;

        /// <summary>
        /// These defaults are overwritten in Awake and InitUIData with the actual layout sizes.
        /// </summary>
        private float _leftPadding = 500;
        private float _itemTaskWidth = 422;
        /// <summary>
        /// A pool that only grows; cards beyond the current task count are hidden rather than
        /// destroyed.
        /// </summary>
        private List<ItemSubTask> _itemTasks = new List<ItemSubTask>();

        private float AdsorbSpeed = 80; //吸附速度
        /// <summary>
        /// MaxDiffScale is a percentage, so the snapped card grows to 1 + 30/100 = 1.3 times its
        /// size.
        /// </summary>
        private readonly float MaxDiffScale = 30; //缩放差值
        private Vector3 _itemTaskScale = new Vector3(1, 1, 1);

        /// <summary>
        /// index is the snapped card, or -1 before the first snap. _scrollAdsorbType steps through
        /// 0 (idle or dragging), 1 (just released) and 2 (coasting).
        /// </summary>
        private int index = -1;
        private int _scrollAdsorbType = 0; //滚动状态
        private float _lastContentPosX = 0; //上个Content.x
        private bool _isClickMove = false; //是否是点击 

        private int _taskId = -1;
        private float _topHeight = 200;
        private float _bottomHeight = 445;
        private float _bottomPosY = 0;

        private bool _hideItemTask = false;
        public bool startAniDone = false;
        void Awake()
        {
            SetItemTaskMaterial();

            // _leftPadding is how much wider the scroll rect is than its viewport. It is added to
            // the content width so the last card can still reach the snap position.
            float conW = scrollRect.GetComponent<RectTransform>().rect.width;
            float viewW = scrollRect.viewport.GetComponent<RectTransform>().rect.width;
            _leftPadding = conW - viewW;

            _itemTaskWidth = itemTask.GetComponent<RectTransform>().rect.width;
            _bottomPosY = Bottom.GetComponent<RectTransform>().anchoredPosition.y;
        }

        /// <summary>
        /// Passes the x positions of the first four itemPos markers to the unselected card images'
        /// material as _FadePos, so itemPos needs at least four entries.
        /// </summary>
        private void SetItemTaskMaterial()
        {
            var images = itemTask.unSelect.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                image.material.SetVector("_FadePos", new Vector4(itemPos[0].position.x, itemPos[1].position.x, itemPos[2].position.x, itemPos[3].position.x));
            }
        }

        public static void Show(int taskId)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SubTask/SubTaskDialog" }, taskId);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // Heights must be read before OnStartAni, which uses _topHeight for the top bar's
            // start and rest positions.
            InitUIData();

            //播放出生动画
            OnStartAni();

            // _taskId must be set before RefreshTaskInfo, which uses it to choose the card to
            // centre.
            _taskId = (int)args[0];
            RefreshTaskInfo();

            OnRegisterEvent();
            SingleUiBehaviour<SubisLandMainDialog>.Ins.OnMoveHideUI(true);
        }
        private void InitUIData()
        {
            _topHeight = Top.GetComponent<RectTransform>().rect.height;
            _bottomHeight = Bottom.GetComponent<RectTransform>().rect.height;
        }
        private void OnStartAni()
        {
            RectTransform topRect = Top.GetComponent<RectTransform>();
            RectTransform centerRect = Center.GetComponent<RectTransform>();
            CanvasGroup group = Center.GetComponent<CanvasGroup>();

            // The top bar jumps to +_topHeight, drops 20 below its rest at -_topHeight/2, then
            // settles. With a height of 200 that is 200, then -120, then -100. startAniDone turns
            // true only after this sequence.
            float topYpos = -_topHeight / 2;

            group.alpha = 1;
            bg.SetActive(true);
            // The centre snaps to 0.8 scale and grows to 1 in 0.2 s, while the bottom panel slides
            // back to the y recorded in Awake.
            DOTween.Sequence().Append(centerRect.DOScale(0.8f, 0)).Append(centerRect.DOScale(1, 0.2f));
            Bottom.GetComponent<RectTransform>().DOAnchorPosY(_bottomPosY, 0.2f);

            DOTween.Sequence().Append(
                topRect.DOAnchorPosY(_topHeight, 0f)).Append(
                topRect.DOAnchorPosY(topYpos - 20f, 0.2f)).Append(
                topRect.DOAnchorPosY(topYpos, 0.1f)).AppendCallback(() =>
                {
                    startAniDone = true;
                });
        }
        private void RefreshTaskInfo()
        {
            var list = Client.Ins.SubTask.ViceTaskinfos;
            var taskCount = list.Count;

            //子任务全部完成
            if (taskCount == 0)
            {
                // Goes back to the previous UI instead of showing an empty carousel.
                UIMod<ModMenu>.Ins.Back(true);
                return;
            }

            // Content width is the card width times the task count, plus _leftPadding when there
            // is more than one card. For example, 3 cards of 422 with padding 500 gives 1766.
            float itemTaskW = itemTask.GetComponent<RectTransform>().rect.width * taskCount;

            if (taskCount > 1)
            {
                itemTaskW += _leftPadding;
            }

            scrollContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, itemTaskW);

            //创建列表子项
            float _itemTaskPosX = 0;
            // Iterates over the larger of the task count and the pool size so surplus pooled cards
            // get hidden. Cards are placed left to right at multiples of _itemTaskWidth.
            int maxCount = taskCount >= _itemTasks.Count ? taskCount : _itemTasks.Count;
            int initIndex = 0;
            for (int i = 0; i < maxCount; i++)
            {
                ItemSubTask itemSubTask;
                if (_itemTasks.Count <= i)
                {
                    itemSubTask = Instantiate(itemTask, scrollContent);
                }
                else
                {
                    itemSubTask = _itemTasks[i];
                }

                itemSubTask.gameObject.SetActive(taskCount > i);
                if (_itemTasks.Count <= i)
                {
                    _itemTasks.Add(itemSubTask);
                }

                itemSubTask.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdgeWithCurrentAnchors(RectTransform.Edge.Left, _itemTaskPosX, _itemTaskWidth);
                _itemTaskPosX += _itemTaskWidth;
                if (i < list.Count)
                {
                    var info = list[i];
                    itemSubTask.InitData(info, i);
                    // If _taskId matches no entry, initIndex stays 0 and the first card is
                    // centred.
                    if (info.ID == _taskId)
                    {
                        initIndex = i;
                    }
                }
            }

            OnClickItemTask(initIndex);
        }

        //点击子任务 item
        public void OnClickItemTask(int itemIndex)
        {
            _isClickMove = true;

            //滚动动画
            float timer = 0.2f;
            // Scrolling is instant on first show (index -1), takes 0.4 s when jumping more than
            // one card, and 0.2 s otherwise.
            if (index == -1)
            {
                timer = 0;
            }
            else if (Mathf.Abs(itemIndex - index) > 1)
            {
                timer = 0.4f;
            }

            // The callback reads index, which ScrollAdsorption has already set to itemIndex.
            ScrollAdsorption(itemIndex, () => //吸附事件
            {
                RefreshTaskTarget(_itemTasks[index].info);
            }, timer);
        }

        private void ScrollAdsorption(int index, Action act, float timer = 0.2f)
        {
            RectTransform rectTransform = scrollContent.GetComponent<RectTransform>();
            // Card i snaps when the content x is -i*width; for example, i=2 with width 422 moves
            // to -844. index is set before the tween so that code running during the move sees the
            // target card.
            float localMove = -(index * _itemTaskWidth);
            this.index = index;

            // On completion, click-driven scaling in Update stops, the callback runs, and
            // CheckTaskType then marks the snapped card.
            scrollContent.DOLocalMoveX(localMove, timer).OnComplete(() =>
             {
                 _isClickMove = false;
                 if (this.index != index)
                 {
                     this.index = index;
                 }
                 act?.Invoke();
                 CheckTaskType();
             });
        }
        //刷新子任务目标
        private void RefreshTaskTarget(SubTaskInfo info)
        {
            List<SubTaskTarget> targets = info.Data.TargetInfos;
            textTitle.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByIDAll(info.Data.Title, "SubMap_Task_"));

            var sequence = DOTween.Sequence();
            // Rows beyond the target count are hidden. Each shown row is queued in one shared
            // sequence, so rows pop in one after another. Each starts invisible at 0.7 y-scale,
            // overshoots to 1.2 while fading in, then settles to 1.
            for (int i = 0; i < itemTarget.Length; i++)
            {
                ItemSubTarget item = itemTarget[i];
                itemTarget[i].gameObject.SetActive(targets.Count > i);
                if (targets.Count <= i)
                {
                    continue;
                }
                CanvasGroup group = item.GetComponent<CanvasGroup>();
                Transform tran = item.transform;
                group.alpha = 0;

                sequence.Append(tran.DOScaleY(0.7f, 0)).AppendCallback(() =>
                {
                    tran.DOScaleY(1.2f, 0.2f);
                    group.DOFade(1, 0.2f);
                }).AppendInterval(0.2f).AppendCallback(() =>
                {
                    tran.DOScaleY(1, 0.1f);
                });

                SubTaskTarget target = targets[i];
                // Each row receives its target definition and the value that info returns for that
                // target's ID.
                itemTarget[i].InitUI(target, info[target.ID]);
            }
            // Keeps _taskId in step with the shown card, so change events for this task still
            // refresh it after a swipe.
            if (_taskId != info.ID)
            {
                _taskId = info.ID;
            }
        }

        //刷新子任务 item ui
        private void CheckTaskType()
        {
            _hideItemTask = false;

            // Only the card whose index equals the snapped index is selected and set to the full
            // 1.3 scale; all others are deselected.
            foreach (var item in _itemTasks)
            {
                item.SetSelect(index == item.index);

                if (index == item.index)
                {
                    _itemTaskScale.x = 1 + MaxDiffScale / 100;
                    _itemTaskScale.y = 1 + MaxDiffScale / 100;
                    item.selected.transform.localScale = _itemTaskScale;
                }
            }
        }

        private void OnRegisterEvent()
        {
            ScrollDrag.ScrollDragEvent.Register(OnDragEvent);
            SubTaskModule.EventViceTaskChange.Register(OnEvent);
            SubTaskModule.EventViceTaskFinish.Register(OnEvent);
        }
        private void OnRemoveEvent()
        {
            ScrollDrag.ScrollDragEvent.Remove(OnDragEvent);
            SubTaskModule.EventViceTaskChange.Remove(OnEvent);
            SubTaskModule.EventViceTaskFinish.Remove(OnEvent);
        }
        private void OnEvent(ClientEvent eve, params object[] args)
        {
            // A change event refreshes the targets only if it concerns the shown task. A finish
            // event rebuilds the whole carousel, which goes back once no task is left.
            if (eve == SubTaskModule.EventViceTaskChange)
            {
                if (_taskId == (int)args[0])
                {
                    RefreshTaskTarget(_itemTasks[index].info);
                }
            }
            else if (eve == SubTaskModule.EventViceTaskFinish)
            {
                RefreshTaskInfo();
            }
        }
        private void OnDragEvent(ClientEvent eve, params object[] args)
        {
            var type = (EScrollDragType)args[0];

            switch (type)
            {
                case EScrollDragType.Start: //开始滚动
                    _scrollAdsorbType = 0;
                    break;
                case EScrollDragType.Stay: //滚动中 
                    RealRefreshItemTaskUI();
                    break;
                case EScrollDragType.End:  //松开手  
                    _scrollAdsorbType = 1;
                    break;
            }
        }
        void Update()
        {
            // State 1 records the release position for one frame. In state 2, speed is content
            // movement per second; once it drops to AdsorbSpeed, inertia is turned off and the
            // content snaps. For example, 1 unit in 0.016 s is 62.5, which is at or below 80, so
            // it snaps.
            if (_scrollAdsorbType == 1)
            {
                _lastContentPosX = scrollContent.localPosition.x;
                _scrollAdsorbType = 2;
            }
            else if (_scrollAdsorbType == 2)
            {
                RealRefreshItemTaskUI();
                float x = scrollContent.localPosition.x;
                float speed = Mathf.Abs(x - _lastContentPosX) / Time.deltaTime;

                if (speed <= AdsorbSpeed)
                {
                    _scrollAdsorbType = 0;
                    scrollRect.inertia = false;
                    ScrollEndMove();
                }

                _lastContentPosX = x;
            }
            //点击滚动子任务text
            else if (_isClickMove)
            {
                RealRefreshItemTaskUI();
            }
        }

        private void RealRefreshItemTaskUI()
        {
            // A card's scale rises linearly as its snap position nears the content offset, floored
            // to whole percent. With width 422 and a distance of 211, the scale is 1 +
            // floor(15)/100 = 1.15. Cards a full width or more away stay at 1.
            float contentX = -scrollContent.localPosition.x;

            foreach (var item in _itemTasks)
            {
                float diffX = Mathf.Abs(item.index * _itemTaskWidth - contentX);
                float scale = 1;

                if (diffX < _itemTaskWidth)
                {
                    float diffScale = Mathf.Floor(MaxDiffScale * (_itemTaskWidth - diffX) / _itemTaskWidth) / 100;
                    scale += diffScale;
                }

                if (item.unSelect.transform.localScale.x != scale)
                {
                    _itemTaskScale.x = scale;
                    _itemTaskScale.y = scale;

                    if (item.selected.activeSelf)
                    {
                        item.selected.transform.localScale = _itemTaskScale;
                        // A selected card that shrinks below 1.15 during a scroll is deselected,
                        // and CheckTaskType reselects after the next snap.
                        if (scale < 1 + MaxDiffScale / 200)
                        {
                            item.SetSelect(false);
                        }
                    }

                    item.unSelect.transform.localScale = _itemTaskScale;
                }

            }
        }
        private void ScrollEndMove()
        {
            float contentX = scrollContent.localPosition.x;
            // Finds the nearest card by rounding at the half-width, clamped to the task list. For
            // example, x = -700 with width 422 gives floor(911/422) = 2.
            int index = Mathf.FloorToInt((_itemTaskWidth / 2 - contentX) / _itemTaskWidth);
            this.index = Mathf.Max(0, Mathf.Min(index, Client.Ins.SubTask.ViceTaskinfos.Count - 1));

            ScrollAdsorption(this.index, () =>
            {
                RefreshTaskTarget(_itemTasks[this.index].info);
                // Inertia, turned off by Update before the snap, is restored once the snap ends.
                scrollRect.inertia = true;
            });
        }

        public void OnClickBtnClose()
        {
            OnEndAni();
        }

        /// <summary>
        /// Fades the centre and slides the top and bottom off screen over 0.2 s, then goes back.
        /// Events are removed in OnUIClose.
        /// </summary>
        private void OnEndAni()
        {
            RectTransform topRect = Top.GetComponent<RectTransform>();
            CanvasGroup centerGroup = Center.GetComponent<CanvasGroup>();
            RectTransform bottomRect = Bottom.GetComponent<RectTransform>();
            bg.SetActive(false);

            DOTween.Sequence().AppendCallback(() =>
             {
                 centerGroup.DOFade(0, 0.2f);
                 topRect.DOAnchorPosY(_topHeight, 0.2f);
                 bottomRect.DOAnchorPosY(-_bottomHeight, 0.2f);
             }).AppendInterval(0.2f).OnComplete(() =>
             {
                 UIMod<ModMenu>.Ins.Back(true);
             });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            OnRemoveEvent();
        }

    }
}
