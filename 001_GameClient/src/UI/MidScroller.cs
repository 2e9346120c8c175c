/*
 * A paged horizontal grid scroller built on the OSA GridAdapter. Each cell is sized to the
 * adapter's full width, so one item fills the view. SetDatas must come first: it supplies the list
 * that UpdateCellViewsHolder reads by item index and sets ItemCount, which bounds every index
 * move. Drags, ScrollNext, ScrollPre and SetIndex all move curItemIndex and smooth-scroll to it.
 * IsDragOrScroll is set when a drag begins and cleared by SetDatas or when a smooth scroll
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.Util;
using frame8.Logic.Misc.Other.Extensions;
using OSA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace UI {
    public class MidScroller : GridAdapter<GridParams, SimpleViewHolder> {
        public int curItemIndex;
        public int ItemCount;

        public IList Data { get; private set; }
        public bool __AUTO_ITEM_SIZE = true;
        private Action OnScrollFinish = null;

        protected override void Awake() {


            // Prepares the prefab before base.Init builds cells from it. The prefab is deactivated
            // and given a LayoutElement if it lacks one.
            GameObject cellPrefabGo = _Params.grid.cellPrefab.gameObject;
            var cellPrefabTransform = _Params.grid.cellPrefab;
            {
                cellPrefabGo.SetActive(false);
                LayoutElement cellRootLE = cellPrefabGo.GetComponent<LayoutElement>();
                if (cellRootLE == null)
                    cellRootLE = cellPrefabGo.AddComponent<LayoutElement>();
                if (__AUTO_ITEM_SIZE) {
                    // Full adapter width gives one cell per page. The height keeps the prefab's
                    // scaled size; for example, sizeDelta.y 200 at y scale 0.5 gives 100.
                    cellRootLE.preferredWidth = GetComponent<RectTransform>().rect.width;
                    cellRootLE.preferredHeight = cellPrefabTransform.sizeDelta.y * cellPrefabTransform.localScale.y;
                }
            }

            // Creates a stretched viewport and a content object under it when none are assigned,
            // so base.Init has both to work with.
            if (_Params.Viewport == null) {
                _Params.Viewport = (new GameObject("ViewPort", typeof(RectTransform))).GetComponent<RectTransform>();
                _Params.Viewport.SetParent(transform, false);
                _Params.Viewport.MatchParentSize();
            }
            if (_Params.Content == null) {
                _Params.Content = (new GameObject("Content", typeof(RectTransform))).GetComponent<RectTransform>();
                _Params.Content.SetParent(_Params.Viewport, false);
            }
            base.Init();
            Debug.Log("1223");
        }
        /// <summary>
        /// Left empty and not calling base, so the base Start does not run; initialization happens
        /// in Awake instead.
        /// </summary>
        protected override void Start() {
        }
        public void ClearActive() {
            // Data is the same list object passed to SetDatas, so this empties the caller's list
            // too. It throws if SetDatas was never called.
            Data.Clear();
            ResetItems(0);
        }
        public void SetDatas(IList datas, Action scrollFinish = null) {
            Data = datas;
            ResetItems(this.Data.Count);
            ItemCount = datas.Count;
            // Replaces any earlier callback. Passing nothing clears it.
            OnScrollFinish = scrollFinish;
            IsDragOrScroll = false;
        }

        public void SetIndex(int index) {
            if (index >= 0 && index < ItemCount) {
                curItemIndex = index;
                ScrollTo(index, 0.0f, 0.0f);
            } else {
                curItemIndex = 0;
                Debug.Log("index超出边界" + index.ToString() + "/" + ItemCount.ToString());
            }
        }

        public void SetIndexSmooth(int index) {
            if (index >= 0 && index < ItemCount) {
                curItemIndex = index;
                SmoothScrollTo(index);
            } else {
                Debug.LogError("index超出边界:" + index.ToString() + "/" + ItemCount.ToString());
            }
        }


        protected override void UpdateCellViewsHolder(SimpleViewHolder holder) {
            IList ls;
            ls = Data;

            // Each cell root must carry an ISimpleCellView component, which receives the data item
            // at the holder's index.
            holder.root.GetComponent<ISimpleCellView>().UpdateCell(holder, ls[holder.ItemIndex]);
        }
        public void ScrollNext() {
            // At the last item there is nothing further, so the view just snaps back to centre the
            // current page.
            if (curItemIndex < ItemCount - 1) {
                curItemIndex += 1;
                // IsDragOrScroll clears when the one-second scroll completes, but OnScrollFinish
                // fires as soon as the scroll starts.
                SmoothScrollTo(curItemIndex, 1f, 0f, 0f, null, true, () => {
                    IsDragOrScroll = false;
                }); OnScrollFinish?.Invoke();
            } else {
                ScrollCurrentMiddle();
            }
        }

        public void ScrollCurrentMiddle() {
            SmoothScrollTo(curItemIndex, 1f, 0f, 0f, null, true, () => {
                IsDragOrScroll = false;
            });
        }

        public void ScrollPre() {
            if (curItemIndex > 0) {
                curItemIndex -= 1;
                SmoothScrollTo(curItemIndex, 1f, 0f, 0f, null, true, () => {
                    IsDragOrScroll = false;
                }); OnScrollFinish?.Invoke();
            } else {
                ScrollCurrentMiddle();
            }
        }

        public bool IsDragOrScroll = false;
        public override void OnBeginDrag(PointerEventData eventData) {
            base.OnBeginDrag(eventData);
            IsDragOrScroll = true;
        }
        public override void OnEndDrag(PointerEventData eventData) {
            base.OnEndDrag(eventData);
            // A positive delta means the finger moved left. On a 1080-pixel-wide screen the
            // threshold is 432: a 500-pixel left drag goes to the next page, and a 300-pixel drag
            // snaps back.
            var delta = eventData.pressPosition.x - eventData.position.x;
            if (delta > Screen.width * 0.4f) {
                ScrollNext();
            } else if (delta < Screen.width * (-0.4f)) {
                ScrollPre();
            } else {
                ScrollCurrentMiddle();

            }
        }
    }
}
