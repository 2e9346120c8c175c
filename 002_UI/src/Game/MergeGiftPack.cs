/*
 * Runs one floating gift over the merge board. It drops from above the camera to a spot beside the
 * chosen item, then drifts right until it leaves the board. If claimed, it rises away and hands
 * out its reward. Init must run first: it stores the item, marks the gift as showing in
 * MergeGiftManager and starts the drop. Update moves the gift each frame and destroys it at the
 * edge. OnClick opens MergeGiftPackDialog, and OnGetReward either places a new item on an empty
 * grid or adds it as a bubble item. Dragging is allowed only while floating and blocks
 * SmoothFollow movement meanwhile.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using HedgehogTeam.EasyTouch;
using Spine.Unity;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XUI;

namespace Game
{
    /// <summary>
    /// _isDraging is tracked so that every destroy path can set SmoothFollow.IsCanMove back to
    /// true.
    /// </summary>
    public class MergeGiftPack : MonoBehaviour, IFly, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public SpriteRenderer RendererGift;
        public SkeletonAnimation SpineAnim;

        private Item _selectedItem;
        private MergeGiftType _giftType;
        private int _giftItemID;
        private int _giftItemLevel;
        /// <summary>
        /// Holds the drop tween until it finishes or the reward is claimed; after that it is null.
        /// </summary>
        private Tween _dropAnim;

        private bool _isFloating;
        private bool _isRewardGot;
        private bool _isDraging;

        public void Init(Item item)
        {
            _selectedItem = item;
            _giftItemID = _selectedItem.gameItemInfo.ID;
            _giftItemLevel = _selectedItem.gameItemInfo.Level;

            InitGiftType();
            InitGift();
            InitAnim();
        }

        private void InitGiftType()
        {
            int giftTypeInt = (int)_selectedItem.gameItemInfo.Type;

            // 1001 maps to Coin. Otherwise the leading digits of the decimal text decide: 8012
            // gives Token and 8305 gives Item, as in MergeGiftManager.CheckShowMergeGift. Any other
            // value leaves _giftType unchanged, which is the enum default on a new component.
            if (giftTypeInt == 1001)
            {
                _giftType = MergeGiftType.Coin;
            }
            else if (giftTypeInt.ToString().IndexOf("80") == 0)
            {
                _giftType = MergeGiftType.Token;
            }
            else if (giftTypeInt.ToString().IndexOf("83") == 0)
            {
                _giftType = MergeGiftType.Item;
            }

            // Marks this item ID as being shown. The drift-off path in Update clears the mark
            // again.
            Singleton<MergeGiftManager>.Ins.SetShowingGiftState(_selectedItem.gameItemInfo.ID, true);
        }

        private void InitGift()
        {
            RendererGift.sprite = Utility.Ins.GetSpriteByID(_selectedItem.gameItemInfo.ID);
        }

        /// <summary>
        /// The gift starts one unit above the top edge of the orthographic camera. With the camera
        /// at y=10 and size 5, it starts at y=16.
        /// </summary>
        private void InitAnim()
        {
            Vector3 camPos = Singleton<GameManager>.Ins.gameCamera.transform.position;
            Vector3 borderPos = new Vector3(camPos.x, camPos.y + (Singleton<GameManager>.Ins.gameCamera.orthographicSize) + 1, 0);
            transform.position = borderPos;

            PlayDropAnim();
        }

        private void PlayDropAnim()
        {
            Vector3 selectedItemPos = _selectedItem.transform.position;

            // The gift moves over 5 seconds, easing out, to one unit right of the chosen item. It
            // starts floating 3 seconds after arriving.
            _dropAnim = transform.DOMove(new Vector3(selectedItemPos.x + 1, selectedItemPos.y, 0), 5f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                _dropAnim.Kill();
                _dropAnim = null;

                Singleton<Utility>.Ins.Delay(() => { _isFloating = true; }, 3f);
            });
        }

        private void Update()
        {
            // The check reads as (ModMenu exists and overlays a main dialog) or (ModTask has any
            // entries). While it holds, the drop pauses and all float and rise movement stops,
            // because the method returns early.
            if (UIMod<ModMenu>.Ins != null && UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0)
            {
                if (_dropAnim != null && _dropAnim.IsPlaying())
                {
                    _dropAnim.Pause();
                }
                return;
            }
            else
            {
                // Resumes a drop that was paused above but has not finished.
                if (_dropAnim != null && !_dropAnim.IsComplete() && !_dropAnim.IsPlaying())
                {
                    _dropAnim.Play();
                }
            }
            
            if (_isFloating)
            {
                // Drift speed depends on frame rate: 0.01 units per frame, so 0.6 units per second
                // at 60 fps.
                transform.position += new Vector3(0.01f, 0, 0);

                // Past x=37 the gift counts as shown: the manager records it as shown and not
                // showing, and the object is destroyed.
                if (transform.position.x > 37)
                {
                    _isFloating = false;

                    if (_isDraging)
                    {
                        _isDraging = false;
                        Singleton<SmoothFollow>.Ins.IsCanMove = true;
                    }

                    Singleton<MergeGiftManager>.Ins.SetGiftShown(_selectedItem.gameItemInfo.ID);
                    Singleton<MergeGiftManager>.Ins.SetShowingGiftState(_selectedItem.gameItemInfo.ID, false);

                    transform.SetParent(null);
                    DestroyImmediate(gameObject);
                }
            }

            if (_isRewardGot)
            {
                // After a claim the gift rises 0.02 units per frame until y passes 37, then it is
                // destroyed.
                transform.position += new Vector3(0, 0.02f, 0);

                if (transform.position.y > 37)
                {
                    if (_isDraging)
                    {
                        _isDraging = false;
                        Singleton<SmoothFollow>.Ins.IsCanMove = true;
                    }

                    transform.SetParent(null);
                    DestroyImmediate(gameObject);
                }
            }
        }

        public void OnGetReward()
        {
            // Setting these flags stops the drift and starts the rise. Killing the drop keeps it
            // from moving the gift again.
            _isRewardGot = true;
            _isFloating = false;
            if(_dropAnim != null)
            {
                _dropAnim.Kill();
                _dropAnim = null;
            }

            // Token gifts always go to the bubble items with a reward popup. Other types go to the
            // board only when an empty grid exists.
            if (_giftType == MergeGiftType.Token)
            {
                RendererGift.gameObject.SetActive(false);
                Client.Ins.MergeForest.AddBubbleItem(_selectedItem.gameItemInfo.ID, 1);
                List<int> outList = new List<int> ();
                outList.Add(_selectedItem.gameItemInfo.ID);
                ShowGetRewardInShopDialog.Show(outList, null);
            }
            else
            {
                RendererGift.gameObject.SetActive(false);

                if(Singleton<GameManager>.Ins.EmptyGrids.Count > 0) {
                    // The new item spawns at the gift sprite's position. It is then set up as a
                    // finished building in a grid, moved to its stored OldPosition and coloured by
                    // its fog lock state.
                    Item giftItem = Singleton<GameManager>.Ins.SpawnItemForMergeGiftPack(_selectedItem.gameItemInfo.ID, RendererGift.transform.position);
                    giftItem.gridCollider.enabled = true;
                    giftItem.gridBoxCollider.enabled = true;

                    giftItem.isInGrid = true;
                    
                    giftItem.transform.position = giftItem.gameItemInfo.OldPosition;

                    giftItem.goods.goodsInfo.IsBuildFinish = true;
                    giftItem.goods.goodsInfo.IsBuilding = false;
                
                    giftItem.SetColor(giftItem.goods.goodsInfo.IsFogAreaLock);

                    Singleton<EffectManager>.Ins.DOMergeGiftMove(giftItem, RendererGift.transform, () =>
                    {
                        // Sorting order is the grid count minus the grid index. With 100 grids,
                        // index 30 gives 70, so lower indexes draw in front.
                        int sortingOrder = GameManager.Ins.AllGridItems.Count - giftItem.gameItemInfo.CurrentGridItem.gridInfo.Index;

                        giftItem._spriteRenderer.sortingOrder = sortingOrder;
                        giftItem.goods.AfterItemLoadData();
                        giftItem.mHUDDisplay.RefreshAllTipSortingOrder(sortingOrder);
                        giftItem.CheckNetStatus();

                        Client.Ins.MergeForest.UpHadRoleTips(giftItem.gameItemInfo.CurrentGridItem);
                    }, 0.4f, 0.5f);
                } else {
                    // With no empty grid, the item goes to the bubble items the same way a token
                    // does.
                    Client.Ins.MergeForest.AddBubbleItem(_selectedItem.gameItemInfo.ID, 1);

                    List<int> outList = new List<int> ();
                    outList.Add(_selectedItem.gameItemInfo.ID);
                    ShowGetRewardInShopDialog.Show(outList, null);
                }
            }
        }

        /// <summary>
        /// Does nothing once the reward is claimed. An overlaid main dialog is closed first, and
        /// the gift dialog opens 0.1 s later with this gift's type, ID, level and the gift itself.
        /// </summary>
        public void OnClick()
        {
            if (!_isRewardGot)
            {
                if(UIMod<ModMenu>.Ins.IsOverlayMainDialog())
                {
                    UIMod<ModMenu>.Ins.Back(true);
                }
                Singleton<Utility>.Ins.Delay(() => {
                    MergeGiftPackDialog.Show(_giftType, _giftItemID, _giftItemLevel, this);
                },0.1f);
            }
        }

        public void OnClick(Gesture gesture)
        {
        }

        public void FlyToItem(GridItem gridItem)
        {

        }

        /// <summary>
        /// Drags count only while floating. Starting one sets SmoothFollow.IsCanMove to false until
        /// the drag ends or the gift is destroyed.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!_isFloating)
            {
                return;
            }

            _isDraging = true;
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isFloating)
            {
                return;
            }

            // The pointer is turned into a world position with SmoothFollow's camera, and the gift
            // is placed 1.38 units below it at z=0.
            Vector3 mouseWorldPos = Singleton<SmoothFollow>.Ins.mainCamera.ScreenToWorldPoint(eventData.position);
            transform.position = new Vector3(mouseWorldPos.x,mouseWorldPos.y - 1.38f,0);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!_isFloating)
            {
                return;
            }

            _isDraging = false;
            Singleton<SmoothFollow>.Ins.IsCanMove = true;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
