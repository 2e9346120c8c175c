/*
 * A floating bubble that holds one or more reward items, shows their sprites in turn and drifts
 * away via FlotageAutoMove. On a click it flies every held reward onto the board. Init must run
 * with a non-empty list before use: it starts the bubble spin, fills rewardsItem, sets up the icon
 * cycle and initialises the drift component. Update polls EasyTouch and treats a touch-up on a
 * direct child UI element as a click. OnClick drains rewardsItem, firing catch events for each
 * item that lands, and despawns the bubble after the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameClient;
using HedgehogTeam.EasyTouch;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

// ReSharper disable once CheckNamespace

namespace Game
{
    public class FlotageGoodsBubble : BaseGoods, IFly,
    IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public SpriteRenderer iconSpriteRenderer;
        public SpriteRenderer BobbleImage;
        private List<ItemRewardData> rewardsItem = new List<ItemRewardData>();
        private Gesture current;
        bool IsClick;
        int GoodsID = 0;
        private Sequence rewardItemFadeTween;
        private Tweener tweener;
        private int layerName;
        Vector3 EndMovePosition;


        void Awake()
        {
            layerName = LayerMask.GetMask("Item");
        }


        /// <summary>
        /// datas[0].id becomes the GoodsID passed to FlotageAutoMove, so an empty list throws at
        /// that step.
        /// </summary>
        public void Init(List<MergeForestItemData> datas)
        {

            // Each Init starts a new endless spin of 180 degrees every 2 seconds from a random
            // tilt of 0 to 89 degrees.
            BobbleImage.transform.Rotate(new Vector3(0, 0, Random.Range(0, 90)));
            tweener = BobbleImage.transform
                      .DORotate(new Vector3(0f, 0f, 180f), 2f)
                      .SetEase(Ease.Linear)
                      .SetLoops(-1, LoopType.Incremental);
            GoodsID = datas[0].id;

            // rewardsItem carries over between pooled lives, so it is emptied and the previous
            // fade cycle is killed before refilling.
            rewardsItem.Clear();
            rewardItemFadeTween?.Kill();
            // Restores full alpha, since a fade killed mid-way can leave the icon partly
            // transparent.
            Color iconColor = iconSpriteRenderer.color; iconColor.a = 1f; iconSpriteRenderer.color = iconColor;
            datas.ForEach((data) =>
            {
                rewardsItem.Add(new ItemRewardData(data.id, data.level, data.itemType, Utility.Ins.GetSpriteByID(data.id)));
            });

            // One reward shows a static sprite; two or more start a looping sprite cycle.
            if (rewardsItem.Count == 1)
            {
                iconSpriteRenderer.sprite = rewardsItem[0].sprite;
            }
            else if (rewardsItem.Count > 1)
            {
                int idx = 0;
                // Shows item 0 and leaves idx at 1, the next sprite the cycle will show.
                iconSpriteRenderer.sprite = rewardsItem[idx++].sprite;
                // Each loop waits 3 s, fades out over 0.5 s, swaps the sprite and fades in over
                // 0.5 s; with 3 rewards the order is 0, 1, 2, 0 because idx wraps to 0 when it
                // reaches Count.
                rewardItemFadeTween = DOTween.Sequence()
                    .AppendInterval(3f)
                    .Append(iconSpriteRenderer.DOFade(0f, 0.5f))
                    .AppendCallback(() =>
                    {
                        iconSpriteRenderer.sprite = rewardsItem[idx++].sprite;
                        if (idx >= rewardsItem.Count)
                        {
                            idx = 0;
                        }
                    })
                    .Append(iconSpriteRenderer.DOFade(1f, 0.5f))
                    .SetLoops(-1)
                    .OnKill(() =>
                    {

                    });
            }
            // The end point lies in x 30 to 37 and y -37 to -30, the box FlotageAutoMove checks.
            EndMovePosition = new Vector3(Random.Range(30f, 37f), Random.Range(-37f, -30f), 0);
            IsClick = false;
            if (transform.GetComponent<FlotageAutoMove>() == null)
            {
                transform.gameObject.AddComponent<FlotageAutoMove>();
                transform.gameObject.GetComponent<FlotageAutoMove>().InitialModule(EndMovePosition, transform, GoodsID);
                transform.gameObject.GetComponent<FlotageAutoMove>().ResetIsClick(IsClick);
            }
            else
            {
                transform.gameObject.GetComponent<FlotageAutoMove>().InitialModule(EndMovePosition, transform, GoodsID);
                transform.gameObject.GetComponent<FlotageAutoMove>().ResetIsClick(IsClick);
            }

        }

        void Update()
        {
            current = EasyTouch.current;
            GameObject _pickObj = current.pickedUIElement;
            if (_pickObj == null || _pickObj.transform == null || _pickObj.transform.parent == null)
            {
                return;
            }
            if (_pickObj.transform.parent.gameObject == base.gameObject)
            {
                if (current.type == EasyTouch.EvtType.On_TouchUp)
                {
                    OnClick(current);
                }
            }

        }

        public void OnClick(Gesture gesture)
        {
            // The eject sound plays even when the click is then refused for lack of an empty grid.
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Eject);
            if (GameManager.Ins.EmptyGrids.Count <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                return;
            }
            IsClick = true;
            rewardItemFadeTween?.Kill();
            tweener?.Kill();
            //targetGrid的默认位置为AllGridItems[0]
            targetGrid = GameManager.Ins.AllGridItems[0];


            // Counters and ResetCreateGoods run before any item flies, so they change even if no
            // reward lands.
            FloaterManager.CreateGoodsCount--;
            Client.Ins.Flotage.CommonStarGotCount++;

            if (transform.GetComponent<FlotageAutoMove>() != null)
            {
                transform.gameObject.GetComponent<FlotageAutoMove>().ResetCreateGoods();
            }

            // Each reward is removed from the front before it flies, so the loop always ends, and
            // a reward whose flight fails is dropped.
            while (rewardsItem.Count > 0)
            {
                ItemRewardData rewardItemData = rewardsItem[0];
                rewardsItem.RemoveAt(0);

                // Catch events fire once for each reward that lands, so two landed rewards count
                // twice toward tasks.
                if (GameManager.Ins.FlyItemForBobble(rewardItemData.type, rewardItemData.level,
                        GameManager.Ins.GetGridInSameTypeAndLevel(rewardItemData.type, rewardItemData.level, targetGrid), transform.position))
                {
                    TaskEvent.EventCatchStars?.Trigger(new object[] { (int)GoodsType.Floater });
                    Debug.Log("触发世界树抓捕漂浮物任务");
                    Client.Ins.WorldTree.TriggerCurrentTask(new object[] { (int)WorldTreeTaskType.CatchFloater, 1 });
                }
                // The bubble is despawned once its last reward has been taken.
                if (rewardsItem.Count == 0)
                {
                    rewardsItem.Clear();
                    // Stops the icon cycle and any transform tweens before the object returns to
                    // the pool.
                    rewardItemFadeTween?.Kill(); transform.DOKill();
                    GameManager.Ins.ObjectPool.Despawn(gameObject);
                }
            }
        }

        public void FlyToItem(GridItem gridItem)
        {
          
        }

        public override void DropByClick()
        {

        }

        public override void DeSpawn()
        {
            // Empties the held rewards, so a pooled bubble has none until its next Init.
            rewardsItem.Clear();
            GameManager.Ins.ObjectPool.Despawn(gameObject);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            GameManager.Ins.selectedGoods = this;

        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Camera following is switched off for the drag and restored in OnEndDrag.
            SmoothFollow.Ins.IsCanMove = false;

        }

        public void OnDrag(PointerEventData eventData)
        {
            // Converts the pointer to world space and flattens z to 0 to keep the bubble on the 2D
            // plane.
            Vector3 v = SmoothFollow.Ins.mainCamera.ScreenToWorldPoint(eventData.position);
            transform.position = new Vector3(v.x, v.y, 0);                    //划动手机屏幕给UI加上指定的坐标

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            SmoothFollow.Ins.IsCanMove = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            GameManager.Ins.selectedGoods = this;

        }
    }
}
