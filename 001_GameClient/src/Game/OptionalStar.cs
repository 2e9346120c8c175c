/*
 * Drives a floating reward star that drifts across the map, opens a reward-choice dialog when
 * tapped and can be dragged. On each enable InitReward picks three distinct flotage types and
 * builds the matching reward items and flotage data that the dialog shows. The star drifts down
 * and right each frame until it leaves the area or is tapped or dragged, and those actions stop
 * the drift. Despawn returns it to the pool and, when the shared goods count reaches zero, asks
 * FloaterManager to create more.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UI;
using XUI;

namespace Game
{
    //通用性道具星星，飞入背包
    public class OptionalStar : MonoBehaviour
        , UnityEngine.EventSystems.IPointerDownHandler
        , UnityEngine.EventSystems.IBeginDragHandler
        , UnityEngine.EventSystems.IDragHandler
        , UnityEngine.EventSystems.IEndDragHandler
    {
        [HideInInspector]
        [SerializeField]
        public SpriteRenderer iconSpriteRenderer;

        [SerializeField]
        public SpriteRenderer BobbleImage;

        /// <summary>
        /// Set only by the first instance to run Awake; later instances leave it as it is.
        /// </summary>
        public static OptionalStar Instance;
        private Gesture current;
        private bool isCanMove;
        MergeForestItemData item;

        private Tweener tweener;

        private bool isDragging;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            isCanMove = true;
        }

        private void OnEnable()
        {
            // The reward list is rebuilt on every enable, and OnDisable clears both lists so
            // pooled reuse starts empty.
            rewards = InitReward();
            iconSpriteRenderer.sprite = Utility.Ins.GetSpriteByID(510100);
            // Int Random.Range excludes 90, so the start angle is 0 to 89 degrees, and each star
            // spins out of step with the others.
            BobbleImage.transform.Rotate(new Vector3(0, 0, Random.Range(0, 90)));
            tweener.Kill();
            // Any earlier tween is killed first; this one turns 180 degrees every two seconds,
            // forever, and each loop continues from where the last one ended.
            tweener = BobbleImage.transform
                .DORotate(new Vector3(0, 0, 180), 2)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);
        }

        private void OnDisable()
        {
            flotageDatas.Clear();
            rewards.Clear();
        }

        public void OnResetMove(bool Move)
        {
            isCanMove = Move;
        }

        void Update()
        {
            // Both movement and tap handling pause while a menu covers the main dialog or tasks
            // are queued.
            if (UIMod<ModMenu>.Ins != null && UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0) return;

            if (isCanMove)
            {
                // Drift is a fixed step per frame, so its speed follows the frame rate.
                transform.position += new Vector3(0.01f, -0.01f, 0);

                //是否已经移到屏幕外
                if (transform.position.x > 30 || transform.position.y < -33)
                {
                    Despawn();
                }
            }

            current = EasyTouch.current;

            // 检测是否点击到了该物体
            GameObject currentGameObject = current.pickedUIElement;
            if (currentGameObject == null || currentGameObject.transform == null || currentGameObject.transform.parent == null)
            {
                return;
            }
            // A tap counts only when the picked UI element is a direct child of this star.
            if (currentGameObject.transform.parent.gameObject == gameObject)
            {
                if (current.type == EasyTouch.EvtType.On_SimpleTap)
                {
                    OnClick(current);
                }
            }
        }

        public void OnClick(Gesture gesture)
        {
            if (UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0) return;

            OnResetMove(false);
            GameClient.StatEvent.Ad_Magic_Star_Click.Trigger();
            FloaterOptionalStarDialog.Show(rewards, flotageDatas);
        }

        private List<FlotageData> flotageDatas = new List<FlotageData>();

        List<MergeForestItemData> rewards = new List<MergeForestItemData>();

        /// <summary>
        /// If GetUnlockHumanIndex is -1, the last flotage entry is left out of the draw, because
        /// the exclusive upper bound stops one short. The three types are then matched in list
        /// order, so the rewards follow FlotagesList order rather than draw order. Every entry of a
        /// drawn type adds one item and its flotage data.
        /// </summary>
        List<MergeForestItemData> InitReward()
        {
            //点出奖励以外的漂浮物
            int FlotageLength;
            if (Client.Ins.MergeForest.GetUnlockHumanIndex() == -1)
            {
                FlotageLength = Client.Ins.Flotage.FlotagesList.Count - 1;
            }
            else
            {
                FlotageLength = Client.Ins.Flotage.FlotagesList.Count;

            }

            List<MergeForestItemData> items = new List<MergeForestItemData>();

            //判定出3种随机奖励类型
            List<int> rewardsType = new List<int>();
            while (rewardsType.Count < 3)
            {
                int randomValue = Client.Ins.Flotage.FlotagesList[Random.Range(0, FlotageLength)].FlotageType;
                if (!rewardsType.Contains(randomValue))
                {
                    rewardsType.Add(randomValue);
                }
            }

            //动态创建三个奖励数据
            for (int i = 0; i < Client.Ins.Flotage.FlotagesList.Count; i++)
            {
                for (int j = 0; j < rewardsType.Count; j++)
                {
                    if (Client.Ins.Flotage.FlotagesList[i].FlotageType == rewardsType[j])
                    {
                        //判断是否是水井
                        if (rewardsType[j] == 9)
                        {
                            int rewardItemID = Client.Ins.Reward.GetCurrentCropUnlock();

                            // A current crop unlock ID of zero falls back to the entry's
                            // configured rewards.
                            items.Add(Client.Ins.MergeForest.GetItemDataFromIdMap(rewardItemID == 0 ?
                                GetRewardsID(Client.Ins.Flotage.FlotagesList[i].RewardsID) : rewardItemID));

                            flotageDatas.Add(Client.Ins.Flotage.FlotagesList[i]);
                        }
                        else
                        {
                            items.Add(Client.Ins.MergeForest.GetItemDataFromIdMap(GetRewardsID(Client.Ins.Flotage.FlotagesList[i].RewardsID)));

                            flotageDatas.Add(Client.Ins.Flotage.FlotagesList[i]);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// With several IDs, only the loop's last pass decides the result: the last ID when
        /// GetUnlockHumanIndex is -1, otherwise index Count - 3 with a floor of 0. For example 5
        /// IDs give index 2 and 2 IDs give index 0. The chosen ID goes through TokenChangeType.
        /// </summary>
        private int GetRewardsID(List<int> rewardsList)
        {
            int RewardsID = 0;
            if (rewardsList.Count > 1)
            {
                for (int j = 0; j < rewardsList.Count; j++)
                {

                    int itemID;

                    if (Client.Ins.MergeForest.GetUnlockHumanIndex() == -1)
                    {
                        itemID = rewardsList[rewardsList.Count - 1];
                    }
                    else
                    {
                        int itemIndex = j - 2 < 0 ? 0 : j - 2;

                        itemID = rewardsList[itemIndex];
                    }

                    RewardsID = Client.Ins.MergeForest.TokenChangeType(itemID);
                }
            }
            else
            {
                RewardsID = Client.Ins.MergeForest.TokenChangeType(rewardsList[0]);
            }
            return RewardsID;
        }

        public void ResetFly()
        {
            OnResetMove(true);
        }

        public bool GetReward(MergeForestItemData data)
        {
            item = data;
            //先判断是否有空格子，如果无空格子，则跳过奖励
            if (GameManager.Ins.EmptyGrids.Count <= 0)
            {
                return false;
            }

            //遍历物品，如果找不到，就得到首位的空格子，如果有，则得到下一个空格子
            Game.GridItem targetGrid = null;
            // The first grid is only a reference point for GetGridInSameTypeAndLevel, which picks
            // the actual target.
            targetGrid = GameManager.Ins.AllGridItems[0];

            // The result reports whether the item was flown onto the board; false also covers the
            // case of no free grid above.
            return GameManager.Ins.FlyItemForBobble(item.itemType, item.level, GameManager.Ins.GetGridInSameTypeAndLevel(item.itemType, item.level, targetGrid), transform.position);
        }

        public void Despawn()
        {
            // Gives the camera back its movement, which a drag may have frozen.
            SmoothFollow.Ins.IsCanMove = true;
            FloaterManager.Ins.IsShowingOptionalStar = false;
            GameManager.Ins.ObjectPool.Despawn(transform.gameObject);

            //减少创建量
            FloaterManager.CreateGoodsCount--;
            // The count is clamped to zero, and reaching zero starts a new round of floating
            // goods.
            if (FloaterManager.CreateGoodsCount <= 0)
            {
                FloaterManager.CreateGoodsCount = 0;
                FloaterManager.Ins.CreateGoods();
            }
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            
        }
        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0) return;
            // Freezing the camera keeps the map from panning under the dragged star.
            SmoothFollow.Ins.IsCanMove = false;
            OnResetMove(false);
            isDragging = true;
        }
        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0) return;
            // Converts the pointer's screen position to world space, with z set to 0 so the star
            // stays on the board plane.
            Vector3 dragPos = SmoothFollow.Ins.mainCamera.ScreenToWorldPoint(eventData.position);
            transform.position = new Vector3(dragPos.x, dragPos.y, 0); ;
        }
        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A drag that started always gets its camera and drift back here, even if an overlay
            // opened during the drag.
            if (!isDragging && (UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0)) return;
            isDragging = false;
            SmoothFollow.Ins.IsCanMove = true;
            OnResetMove(true);
        }
    }

}
