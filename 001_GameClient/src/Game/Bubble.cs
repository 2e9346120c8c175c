/*
 * Bubble holds a list of reward items and drops them onto empty board cells when tapped. Init or
 * InitialSingleBubble fills rewardsItem, shows one icon per child slot and starts an endless shake
 * tween. A tap comes either from the EasyTouch poll in Update or from OnPointerUp, and both lead
 * to ClickEvent. ClickEvent flies rewards from the front of the list to the board. Once the list
 * is empty, the tween is killed and the object goes back to the pool. SaveData and LoadData keep
 * only reward ids and position; the list LoadData returns is the same type Init takes.
 */
using GameClient;
using UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using XPlugin.Update;
using XPlugin.Data.Json;
using HedgehogTeam.EasyTouch;
using Random = UnityEngine.Random;

namespace Game
{
    /// <summary>
    /// 泡泡
    /// </summary>
    public class Bubble : BaseGoods, IFly, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// 泡泡背景图
        /// </summary>
        public SpriteRenderer bubbleSpriteRenderer;
        /// <summary>
        /// 泡泡里物品图
        /// </summary>
        public SpriteRenderer iconSpriteRenderer;

        /// <summary>
        /// 奖励物品
        /// </summary>
        public List<ItemRewardData> rewardsItem = new List<ItemRewardData>();
        private int layerName;
        private Vector3 ItemPosition;
        Vector3 MoveStartPos;
        /// <summary>
        /// Set in OnBeginDrag and cleared only in OnEndDrag; OnPointerUp reads it to tell a drag
        /// release from a tap.
        /// </summary>
        bool isDrag;
        private Gesture current;


        private void Awake()
        {
            layerName = LayerMask.GetMask("GridItem");

        }


        /// <summary>
        /// 初始化气泡
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="startPos"></param>
        public void Init(List<MergeForestItemData> datas, Vector3 startPos = default(Vector3))
        {
            // Init records transform.position in ItemPosition, so after LoadData has moved the
            // bubble, a following Init captures the restored position.
            MoveStartPos = startPos;
            ItemPosition = transform.position;
            // Cleared first so a pooled bubble being reused does not keep rewards from its
            // previous life.
            rewardsItem.Clear();
            datas.ForEach(data =>
            {
                // Each reward keeps id, level and type, plus the sprite looked up by id in the
                // "Atlas/Item" atlas for its icon.
                rewardsItem.Add(new ItemRewardData(data.id, data.level, data.itemType, UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest.GetSpriteNameForID(data.id).spriteName)));
            });
            // Endless looping scale shake; ClickEvent and DeSpawn call DOKill before despawning,
            // so the tween does not keep running on a pooled object.
            transform.DOShakeScale(10, 0.115f, 1, 360).SetEase(Ease.Linear).SetLoops(-1);
            RefreshBubbleImage();
        }


        /// <summary>
        /// 这是为了兼容摆摊气泡使用的方法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startPos"></param>
        public void InitialSingleBubble(MergeForestItemData data, Vector3 startPos = default(Vector3))
        {
            MoveStartPos = startPos;
            ItemPosition = transform.position;
            rewardsItem.Clear();
            // Same steps as Init for a single item, so the bubble ends up with exactly one reward.
            rewardsItem.Add(new ItemRewardData(data.id, data.level, data.itemType, UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest.GetSpriteNameForID(data.id).spriteName)));
            transform.DOShakeScale(10, 0.115f, 1, 360).SetEase(Ease.Linear).SetLoops(-1);
            RefreshBubbleImage();
        }

        private void RefreshBubbleImage()
        {
            // Each child of the bubble sprite is an icon slot; slot i shows reward i and leftover
            // slots are blanked. With 4 children and 2 rewards, slots 0 and 1 get sprites and
            // slots 2 and 3 get null.
            for (int i = 0; i < bubbleSpriteRenderer.transform.childCount; i++)
            {
                if (i < rewardsItem.Count)
                {
                    bubbleSpriteRenderer.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = rewardsItem[i].sprite;
                    continue;
                }

                bubbleSpriteRenderer.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = null;
            }
        }
        public override void Update()
        {
            // Polls the current EasyTouch gesture every frame instead of using a callback; it
            // returns early when nothing under the touch has a parent.
            current = EasyTouch.current;
            var UI = current.pickedUIElement;
            if (UI == null || UI.transform == null || UI.transform.parent == null)
            {
                return;
            }
            bool isBubble = false;

            // Only a tap on a direct child of this bubble counts, such as one of its icon slots.
            if (UI.transform.parent.gameObject == this.gameObject)
            {
                isBubble = true;
            }

            if (isBubble && current.type == EasyTouch.EvtType.On_SimpleTap)
            {
                OnClick(current);
            }
            return;

        }
        /// <summary>
        /// 带参数的点击事件
        /// </summary>
        /// <param name="gesture"></param>
        public void OnClick(Gesture gesture)
        {
            // The gesture argument is not used; every click goes through the same claim logic.
            ClickEvent();
        }

        /// <summary>
        /// 点击领取泡泡奖励
        /// </summary>
        private void ClickEvent()
        {
            // 底下是判断有没有点到某个格子，然后飞过去
            GridItem gridItem = null;
            // Casts a ray from the mouse position through the game camera, up to 10 units,
            // filtered by layer mask 512; the first hit tagged GridItem becomes the fly target.
            var hits = Physics2D.GetRayIntersectionAll(Singleton<GameManager>.Ins.gameCamera.ScreenPointToRay(Input.mousePosition), 10, 512);
            if (hits.Length > 0)
            {
                foreach (var hit in hits)
                {
                    if (hit.transform.CompareTag("GridItem"))
                    {
                        gridItem = hit.transform.GetComponent<GridItem>();
                        break;
                    }
                }
            }


            // With no empty cell at all, nothing is released and a tip is shown instead.
            if (Singleton<GameManager>.Ins.EmptyGrids.Count <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"));
                return;
            }

            int reCount;

            // Enough room for every reward: pop them one by one from the front. The last
            // successful fly empties the list, which removes the bubble from BubbleList, lowers
            // BubbleNums (never below zero) and despawns it.
            if (Singleton<GameManager>.Ins.EmptyGrids.Count >= rewardsItem.Count)
            {
                while (rewardsItem.Count > 0)
                {
                    ItemRewardData item = rewardsItem[0];
                    rewardsItem.RemoveAt(0);
                    // Falls back to the first board cell when the ray hit no GridItem.
                    if (Singleton<GameManager>.Ins.FlyItemForBobble(item.type, item.level, gridItem != null ? gridItem : Singleton<GameManager>.Ins.AllGridItems[0], transform.position))
                    {
                        if (rewardsItem.Count == 0)
                        {
                            Singleton<GameManager>.Ins.BubbleList.Remove(this);
                            reCount = Client.Ins.MergeForest.BubbleNums;
                            Client.Ins.MergeForest.BubbleNums = reCount - 1 >= 0 ? reCount - 1 : 0;
                            rewardsItem.Clear();
                            this.transform.DOKill();
                            Singleton<GameManager>.Ins.ObjectPool.Despawn(gameObject);
                        }
                    }
                }
                return;
            }

            // Not enough room: releases rewards while the loop index is below EmptyGrids.Count,
            // which is re-read on every pass. The rest stay in the bubble for a later tap.
            if (Singleton<GameManager>.Ins.EmptyGrids.Count < rewardsItem.Count)
            {
                for (int i = 0; i < Singleton<GameManager>.Ins.EmptyGrids.Count; i++)
                {
                    ItemRewardData item = rewardsItem[0];
                    rewardsItem.RemoveAt(0);
                    if (Singleton<GameManager>.Ins.FlyItemForBobble(item.type, item.level, gridItem != null ? gridItem : Singleton<GameManager>.Ins.AllGridItems[0], transform.position))
                    {
                        //刷新图片
                        RefreshBubbleImage();
                        if (rewardsItem.Count == 0)
                        {
                            rewardsItem.Clear();
                            this.transform.DOKill();
                            Singleton<GameManager>.Ins.ObjectPool.Despawn(gameObject);
                        }
                    }
                }
                return;
            }
        }

        public void FlyToItem(GridItem gridItem)
        {
        
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stops the camera follow so dragging the bubble does not also pan the view.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            isDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Screen point converted with the follow camera, with z forced to 0 so the bubble
            // stays on the board plane.
            Vector3 localPosition = Singleton<SmoothFollow>.Ins.mainCamera.ScreenToWorldPoint(eventData.position);
            transform.position = new Vector3(localPosition.x, localPosition.y, 0);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDrag = false;
            Singleton<SmoothFollow>.Ins.IsCanMove = true;
        }
        /// <summary>
        /// 按下时记录当前选中的物品
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
           // Marks this bubble as the goods the player is currently holding.
           Singleton<GameManager>.Ins.selectedGoods = this;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release that ends a drag is not treated as a claim. This depends on Unity's input
            // module sending pointer-up before end-drag, while isDrag is still true.
            if (isDrag) 
                return;
            ClickEvent();
        }
        public override void DeSpawn()
        {
            rewardsItem.Clear();
            this.transform.DOKill();
            // Keeps the bubble counter in step with pooled removal, clamped at zero.
            int reCount = Client.Ins.MergeForest.BubbleNums;
            Client.Ins.MergeForest.BubbleNums = reCount - 1 >= 0 ? reCount - 1 : 0;
            Singleton<GameManager>.Ins.ObjectPool.Despawn(gameObject);
        }

        public override void SaveData(JObject eachBubble)
        {
            // Only ids are stored; level, type and sprite are rebuilt from the item table when the
            // bubble is loaded.
            var bubbleArray = new JArray();
            foreach(var eachItem in rewardsItem)
            {
                bubbleArray.Add(eachItem.id);
            }
            eachBubble["bubbleItemIds"] = bubbleArray;
            var position = transform.position;

            eachBubble["positionX"] = position.x;
            eachBubble["positionY"] = position.y;
            eachBubble["positionZ"] = position.z;
        }

        public List<MergeForestItemData> LoadData(JObject eachBubble)
        {
            // Missing coordinates default to 0.
            transform.position = new Vector3(eachBubble["positionX"].OptFloat(0f), eachBubble["positionY"].OptFloat(0f), eachBubble["positionZ"].OptFloat(0f));
            var bubbles = eachBubble["bubbleItemIds"].OptArray();
            List<MergeForestItemData> bubbleList = new List<MergeForestItemData>();
            foreach (var bubble in bubbles)
            {
                // Ids that no longer resolve in the item table are dropped, so a loaded bubble can
                // hold fewer rewards than were saved.
                var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(bubble.OptInt(0));
                if (itemData != null)
                {
                    bubbleList.Add(itemData);
                }
            }
            // Guards against adding the same bubble twice when it is loaded more than once.
            if (!Singleton<GameManager>.Ins.BubbleList.Contains(this))
            {
                Singleton<GameManager>.Ins.BubbleList.Add(this);
            }
            return bubbleList;
        }
    }
}
