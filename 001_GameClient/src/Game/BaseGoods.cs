/*
 * A map object's shared behaviour: it registers for fog-area events while enabled, filters and
 * handles taps, runs tween feedback, and grants rewards and timer changes for the Item it is bound
 * to. Init must run first to bind item, and most other members dereference item without a null
 * check. AfterItemLoadData then files the object into the manager's removable or non-removable set
 * and sets box glow. Fog events share isAreaLock and goodsInfo.IsFogAreaLock: the refresh handler
 * clears both, after which the unlock handler exits early. StartWork and StopWorkAnim share
 * actionChop, so a scene change during the wait still runs the pending action once.
 */
using System;
using System.Collections;
using XPlugin.Data.Json;
using GameClient;
using UnityEngine;
using DG.Tweening;
using Spine;


namespace Game
{
    public class BaseGoods : MonoBehaviour
    {
        public GoodsInfo goodsInfo;
        public GridItem targetGrid;
        public Item item;
        public bool isAreaLock;
        public bool isBuildable;
        private Vector3 oldPos;
        protected Sequence clickTween;
        protected Sequence cutTween;
        private float Seconds = 2;
        public int growTime;

        #region mono

        /// <summary>
        /// Subscribed only while enabled; OnDisable removes the same three handlers so a disabled
        /// object receives no fog events.
        /// </summary>
        protected virtual void OnEnable()
        {
            MergeForestGameModule.EventShowItem?.Register(RefreshUnlockFogItemColor);
            MergeForestGameModule.EventOnRefreshFogArea?.Register(RefreshFogAreaState);
            MergeForestGameModule.EventOnUnlockFogArea?.Register(RefreshUnlockFogArea);
        }
        /// <summary>
        /// Clears the global selection if it points here, so the manager never holds a selection to
        /// a disabled object; also drops any scene-change listener left by an unfinished StartWork.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (Game.Singleton<GameManager>.Ins.selectedGoods == this)
            {
                Game.Singleton<GameManager>.Ins.selectedGoods = null;
            }
            MergeForestGameModule.EventShowItem?.Remove(RefreshUnlockFogItemColor);
            MergeForestGameModule.EventOnRefreshFogArea?.Remove(RefreshFogAreaState);
            MergeForestGameModule.EventOnUnlockFogArea?.Remove(RefreshUnlockFogArea);
            MergeForestGameModule.EventChangeScene?.Remove(StopWorkAnim);
        }


        /// <summary>
        /// Clears the fog lock and recentres the object on its parent; callers that need fog state
        /// must set it again after this.
        /// </summary>
        public virtual void Init(Item item)
        {
            this.item = item;
            this.goodsInfo.IsFogAreaLock = false;
            this.transform.localPosition = Vector3.zero;
        }

        public virtual void AfterItemLoadData()
        {
            // Only an IsEradicate value of exactly 1 counts as removable; any other value goes to
            // NotCanRemoveSet.
            if (this.goodsInfo.IsEradicate == 1)
            {
                Game.Singleton<GameManager>.Ins.CanRemoveSet.Add(this);
            }
            else
            {
                Game.Singleton<GameManager>.Ins.NotCanRemoveSet.Add(this);
            }
            // A leftover WorkerSpine child is destroyed on load, so loaded items start without a
            // worker animation.
            if (this.transform.GetComponentInChildren<WorkerSpine>())
            {
                GameObject worker = this.transform.GetComponentInChildren<WorkerSpine>().gameObject;
                if (worker != null)
                {
                    UnityEngine.GameObject.Destroy(worker);
                }
            }
            MaxLevelBoxFX();
        }
        public virtual void OnMapUnlock()
        {

        }
        #endregion

        #region 开启迷雾

        /// <summary>
        /// args[0] carries the area as an int. On a match the object is revealed and unlocked, but
        /// obstacles get IsLock set, which later makes DeSpawn return without removing them.
        /// </summary>
        private void RefreshFogAreaState(GameClient.ClientEvent clientEvent, object[] args)
        {
            if (item == null)
            {
                return;
            }
            if ((int)args[0] == (int)item.GetArea())
            {
                this.isAreaLock = false;
                this.goodsInfo.IsFogAreaLock = false;
                this.item._spriteRenderer.gameObject.SetActive(true);
                if (IsObstacle())
                {
                    this.goodsInfo.IsLock = true;
                }
            }
        }

        /// <summary>
        /// Acts only while isAreaLock is still true; once RefreshFogAreaState has cleared it, this
        /// handler returns at once.
        /// </summary>
        public void RefreshUnlockFogArea(GameClient.ClientEvent clientEvent, object[] args)
        {
            if (!isAreaLock)
            {
                return;
            }

            if (item == null)
            {
                return;
            }
            if ((int)args[0] == (int)item.GetArea())
            {
                this.goodsInfo.IsFogAreaLock = false;
                item.SetColor(this.goodsInfo.IsFogAreaLock);
            }
        }
        #endregion

        #region 点击
        /// <summary>
        /// Applies the gray/flash values only to fruit; RecoveryItemMaterial writes a fixed set of
        /// the same properties back.
        /// </summary>
        private void SetGrayFlashMaterial()
        {
            if (item != null && this is IFruit)
            {
                MaterialPropertyBlock mpb = new MaterialPropertyBlock(); // 从MaterialPropertyBlock池里拿
                item._spriteRenderer.GetPropertyBlock(mpb);
                mpb.SetFloat("_RInt", 0.299f);
                mpb.SetFloat("_GInt", 0.587f);
                mpb.SetFloat("_BInt", 0.114f);
                mpb.SetFloat("_AlphaInt", 1);
                mpb.SetFloat("_Brightness", 1.1f);
                mpb.SetFloat("_Saturation", 0f);
                mpb.SetFloat("_Flash", 1f);
                item._spriteRenderer.SetPropertyBlock(mpb);
            }
        }

        /// <summary>
        /// Recorded on touch down and checked later in BeforeClick, so a press that started over
        /// the main dialog is rejected even if the release lands on the map.
        /// </summary>
        private bool isClickOverMainDialogUI;
        public void OnTouchDown()
        {
            isClickOverMainDialogUI = XUI.SingleUiBehaviour<UI.MainDialog>.Ins.IsClickMainDialogUI();
        }
        
        
        public void BeforeClick()
        {
            // Casts a 2D ray up to 10 units into layer 9 only, and keeps the first hit tagged
            // GridItem as targetGrid.
            RaycastHit2D[] hitInfos = Physics2D.GetRayIntersectionAll(Singleton<GameManager>.Ins.gameCamera.ScreenPointToRay(Input.mousePosition), 10.0f,1<<9);
            if (hitInfos.Length != 0)
            {
                foreach (RaycastHit2D hitInfo in hitInfos)
                {
                    if (hitInfo.transform.CompareTag("GridItem"))
                    {
                        var gridItem = hitInfo.transform.GetComponent<GridItem>();
                        this.targetGrid = gridItem;
                        break;
                    }
                }
            }
            // The checks below run after targetGrid is set, so a rejected tap still updates
            // targetGrid.
            if (this.isClickOverMainDialogUI)
            {
                Debug.Log("不能穿过主页点击");
                return;
            }
            if (Game.Singleton<InputManager>.Ins.IsTouchOnUI)
            {
                return;
            }
            // During a guide, only items flagged isCanMoveInGuide pass; the others return here.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (item.isCanMoveInGuide == false)
                {
                    return;
                }
            }
            // Also rejects taps while the manager reports a click, while the fog lock is set, or
            // when the item sits on a blocked grid cell.
            if (Game.Singleton<GameManager>.Ins.GetClick() || this.goodsInfo.IsFogAreaLock || (item.gameItemInfo.CurrentGridItem && item.gameItemInfo.CurrentGridItem.IsBlock))
            {
                return;
            }
            if (this is IFruit)
            {
                item.transform.localScale = new Vector3(1, 1, 1);
            }
            OnClick();
            ClickEffect();
        }

        public void RecoveryItemMaterial()
        {
            MaterialPropertyBlock mpb = new MaterialPropertyBlock(); // 从MaterialPropertyBlock池里拿
            item._spriteRenderer.GetPropertyBlock(mpb);
            mpb.SetFloat("_RInt", 0.2125f);
            mpb.SetFloat("_GInt", 0.3f);
            mpb.SetFloat("_BInt", 0.0721f);
            mpb.SetFloat("_AlphaInt", 0.8f);
            
            mpb.SetFloat("_Brightness", 1.7f);
            mpb.SetFloat("_Saturation", 1);
            mpb.SetFloat("_Flash", 0);
            item._spriteRenderer.SetPropertyBlock(mpb);
        }
        /// <summary>
        /// Stores the world position, resets scale, then reapplies the stored position before
        /// handing this object to the input manager as the picked goods.
        /// </summary>
        public virtual  void OnClick()
        {
            oldPos = item.transform.position;
            item.transform.localScale = Vector3.one;
            item.transform.position = oldPos;
            Game.Singleton<GameManager>.Ins.PickShowGoods = this;
            Game.Singleton<InputManager>.Ins.OnConfirmSelectGoods();
        }

        public virtual void onSelectedClick()
        {
            Game.Singleton<GameManager>.Ins.selectedGoods = this;
        }
        public virtual void ClickEffect()
        {
            // Squash to 1.15 by 0.85 over 0.1s, then back to unit scale over another 0.1s.
            item._spriteRenderer.transform.DOScale(new Vector3(1.15f, 0.85f, 1), 0.1f).OnComplete(() =>
            {
                item._spriteRenderer.transform.DOScale(new Vector3(1, 1, 1), .1f);
            });
        }
        public virtual void CropOnChangeItemScale()
        {
            // Grows to 1.1 over one second, then settles at 0.9, not 1.
            transform.DOScale(new Vector3(1.1f,1.1f,1.1f),1).OnComplete(() =>
            {
                transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1);
            });
        }
        //收割物品高亮
        public virtual void CropGlowItem()
        {

        }
        #endregion

        #region save

        public virtual void SetCanCollection(bool iscanCollection)
        {
            this.item.goods.goodsInfo.CanCollection = iscanCollection;
        }
        /// <summary>
        /// Nothing is granted or saved when chopData is null or its exp is zero or less.
        /// </summary>
        public virtual void AddCutExperience(MergeForestChopData chopData, Transform transform)
        {
            if (chopData != null && chopData.exp > 0)
            {
                Client.Ins.Experience.AddExpFly(chopData.exp, transform != null, transform);
                Client.Ins.SaveLocalGameData(false);
            }
        }
        public virtual void ResetItemColor(Item item)
        {
            if (!isBuildable)
            {
                item.ResetMaterialsForShove();
            }
        }

        public virtual void getRewardbyClick()
        {
        }
        public virtual void SaveData(JObject eachItem)
        {
        }

        public virtual void LoadData(JObject eachItem)
        {

        }
        public virtual void LoadData_New()
        {
        }

        public virtual bool IsObstacle()
        {
            return false;
        }

        public virtual void FarAwayGrid()
        {

        }

        public virtual void HiddenTips()
        {

        }

        public virtual long ReduceFinishTime()
        {
            return 0;
        }

        //暂停工人协程
        public virtual void StopWorker()
        {

        }

        /// <summary>
        /// Scales the remaining time by one minus MonthTicketPerTime: with 100 left and a rate of
        /// 0.2, the new finish time is now plus 80.
        /// </summary>
        public virtual long ReduceBuildTimeOfMonth()
        {
            float remainTime = (goodsInfo.NextFinishTime - DateTime.Now.ToTimeStamp()) * (1 - Client.Ins.MergeForest.MonthTicketPerTime);
            goodsInfo.NextFinishTime = DateTime.Now.ToTimeStamp() + (long)remainTime;
            return goodsInfo.NextFinishTime;
        }

        public virtual void VideoSpeedUp(int time)
        {
            // Subtracts from the stored finish timestamp. The check below compares that timestamp
            // with the current time, so it passes once no time is left.
            goodsInfo.NextFinishTime -= time;
            // The time tip is rebuilt with the new timestamp before the finish check, so it shows
            // the shortened time.
            item.mHUDDisplay.InitTimeLeftTips(item.transform, item._spriteRenderer.sortingOrder, goodsInfo.NextFinishTime, this);
            if (goodsInfo.NextFinishTime <= DateTime.Now.ToTimeStamp())
            {
                ReduceFinishTime();
            }
        }


        //真正的回调
        public virtual void DeSpawn()
        {
            // Locked goods and goods whose id has no entry in the id map stay in place.
            if (goodsInfo.IsLock)
            {
                return;
            }
            if (Client.Ins.MergeForest.GetItemDataFromIdMap(item.goods.goodsInfo.id) == null)
            {
                return;
            }
            // Steps run in order: reset colour, clear grid and own data, drop the UID mapping,
            // then despawn the item.
            this.item.SetColor(false);
            this.item.ClearGridData();
            this.item.ClearSelfData();
            Game.Singleton<GameManager>.Ins.ItemUIDMaps.Remove(item.gameItemInfo.UID);
            this.item.DespawnItem();
        }
        public virtual void SetColor(Item item)
        {
            if (!this.isBuildable)
            {
                item.ResetMaterialsForShove();
            }
        }

        public virtual void Update()
        {
            bool isActive = gameObject.activeSelf;
        }

        /// <summary>
        /// 点击物品掉落事件
        /// </summary>
        public virtual void DropByClick()
        { }

        public virtual void AddBuildExperienceAndCoin(Transform transform)
        {
            // itemData is used without a null check. With 10 coins and the StartCoin activity
            // active, 20 coins fly; when both coins and exp are zero or less it returns before
            // saving.
            MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(this.item.gameItemInfo.ID);

            if (itemData.Coins <= 0 && itemData.Exp <= 0)
            {
                return;
            }
            if (itemData.Coins > 0)
            {
                int coin = Client.Ins.Activity.StartCoin ? itemData.Coins * 2 : itemData.Coins;
                // Coins fly from this object's own transform, while experience below uses the
                // transform passed in.
                Client.Ins.Player.AddCoinFly(coin, this.gameObject.transform != null, this.gameObject.transform);
            }
            if (itemData.Exp > 0)
            {
                Client.Ins.Experience.AddExpFly(itemData.Exp, transform != null, transform);
            }
            Client.Ins.SaveLocalGameData(false);
        }

        public virtual int GetSpriteSortOrder()
        {
            // Falls back to 400 when there is no item or no sprite renderer.
            int sortingOrder = 400;
            if (item != null && item._spriteRenderer != null)
                sortingOrder = item._spriteRenderer.sortingOrder;

            return sortingOrder;
        }

        /// <summary>
        /// Type 0 reads DoubleDecorate and any other type reads DoubleDecorateTreasure. A result of
        /// 1 needs both a roll below 0.9 and a counter of 20 or less: with a counter of 25 it is
        /// always 2.
        /// </summary>
        public int GetBoxCanOpenCount(int type)
        {
            float doubleRandom = UnityEngine.Random.Range(0f, 1f);

            if (type == 0)
            {
                if (doubleRandom < 0.9f && ((float)Client.Ins.Player.DoubleDecorate <= 20))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                if (doubleRandom < 0.9f && ((float)Client.Ins.Player.DoubleDecorateTreasure <= 20))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        public void ManageFastWorkerBuildTips(ClientEvent clientEvent, object[] arguments)
        {
            RenvoateFastWorkerTips();
        }

        public void RenvoateFastWorkerTips()
        {
            // After a 0.3s delay, the fast-worker tip shows only for a buildable item that is not
            // building or finished, with an empty worker queue and fast work allowed; any other
            // state with an item removes it.
            Singleton<Utility>.Ins.Delay(() =>
            {
                if (Client.Ins.Build.IsCanUseFastWork() && item != null && (!item.gameItemInfo.CurrentGridItem || !item.gameItemInfo.CurrentGridItem.IsBlock))
                {
                    if (isBuildable && !goodsInfo.IsBuilding && !goodsInfo.IsBuildFinish && Client.Ins.Worker.worksQuene.Count <= 0)
                    {
                        item.mHUDDisplay.InitFastWorkerBuildTips(item.transform, item._spriteRenderer.sortingOrder);
                    }
                    else
                    {
                        item.mHUDDisplay.DespawnFastWorkerBuildTips();
                    }
                }
                else if (item != null)
                {
                    item.mHUDDisplay.DespawnFastWorkerBuildTips();
                }
            }, 0.3f);
        }

        /// <summary>
        /// IsCollecting blocks nested calls while the loop runs. The loop walks FruitGoods from the
        /// end, so entries removed during a click do not shift the ones still to visit.
        /// </summary>
        public virtual void GatherAllFruit()
        {
            if (!Client.Ins.Game.SwitchFruitCollect) return;
            if (Singleton<GameManager>.Ins.IsCollecting) return;
            Singleton<GameManager>.Ins.IsCollecting = true;
            for (int i = Client.Ins.Book.FruitGoods.Count - 1; i >= 0; i--)
            {
                var goods = Client.Ins.Book.FruitGoods[i];
                if (goods != null)
                {
                    goods.BeforeClick();
                }
            }
            Singleton<GameManager>.Ins.IsCollecting = false;
        }

        /// <summary>
        /// 收集物被点击后的效果
        /// </summary>
        public virtual Sequence CutEffect()
        {
            // One cycle lasts 0.9s: a squash at 0.1s over 0.3s, and a return at 0.6s over 0.3s,
            // repeated forever until CancelCutEffect kills it.
            item._spriteRenderer.transform.DOScale(new Vector3(1, 1, 1), 0.1f);
            cutTween = DOTween.Sequence()
                .Insert(0.1f, item._spriteRenderer.transform
                    .DOScale(new Vector3(1.1f, 0.9f, 1), 0.3f)).SetEase(Ease.Linear)
                .Insert(0.6f, item._spriteRenderer.transform
                    .DOScale(new Vector3(1, 1, 1), 0.3f)).SetEase(Ease.Linear)
                .SetLoops(-1);
            return cutTween;
        }

        public virtual void CancelCutEffect()
        {
            // Kill(false) stops without completing, so the sprite keeps whatever scale it had at
            // that moment.
            cutTween?.Kill(false);
        }


        #endregion


        #region 解锁迷雾物品变色

        /// <summary>
        /// args[0] is the GridArea and args[1] is the colour flag passed to the item.
        /// </summary>
        public void RefreshUnlockFogItemColor(GameClient.ClientEvent clientEvent, object[] args)
        {
            if (item == null)
            {
                return;
            }
            if ((GameClient.GridArea)args[0] == item.GetArea())
            {
                item.ResetItemColor((bool)args[1]);
            }
        }
        #endregion
        public void MaxLevelBoxFX()
        {
            if (item == null)
            {
                Debug.Log(this);
                return;

            }
            // Boxes and seeds get the glow only at max level; below max their glow is left
            // unchanged, while any other goods have theirs destroyed.
            if (this is IBox || this is ISeed)
            {
                if (item.gameItemInfo.Level == item.maxLevel)
                {
                    Singleton<FX.EffectManager>.Ins.ShowFX_BoxGlow(item);
                }
            }
            else
            {
                Singleton<FX.EffectManager>.Ins.DestroyFX_BoxGlow(item);
            }
        }

        #region 采集，DoTween 协程动画

        /// <summary>
        /// The scene-change listener is active only during the Seconds wait. It is removed before
        /// the action runs, so a later scene change cannot run the action a second time.
        /// </summary>
        public IEnumerator StartWork(Action action)
        {
            actionChop = action;
            MergeForestGameModule.EventChangeScene?.Register(StopWorkAnim);
            yield return new WaitForSeconds(Seconds);
            MergeForestGameModule.EventChangeScene?.Remove(StopWorkAnim);
            action?.Invoke();
        }

        protected Coroutine coroutineChop;
        private Action actionChop;
        private void StopWorkAnim(ClientEvent clientEvent, object[] args)
        {
            Debug.Log("Stop Work Anim");
            MergeForestGameModule.EventChangeScene?.Remove(StopWorkAnim);
            // The coroutine is stopped only when coroutineChop is set, and the pending action then
            // runs at once instead of after the wait.
            if (coroutineChop != null)
            {
                StopCoroutine(coroutineChop);
                actionChop?.Invoke();
            }
        }
        #endregion
    }
}
