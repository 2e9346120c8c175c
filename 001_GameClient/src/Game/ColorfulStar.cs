/*
 * A floating star pickup that grants one fixed goods item when tapped. Each enable shows
 * ObjSpriteVideo and sets _isVideo once three or more stars have been collected, starts an endless
 * spin on the bubble sprite if none is running, sets the icon from GoodsID, and gives an attached
 * FlotageAutoMove a random end point to drift toward. Update polls EasyTouch every frame and
 * treats a touch-up on a UI element whose parent is this object as a click. A click is refused
 * while no grid is empty; otherwise the reward runs at once or after an ad video when _isVideo is
 * set, flying the item to a grid, updating counters and returning the object to the pool. The drag
 * handlers make the star follow the pointer while camera movement is paused.
 */
using FX;
using GameClient;
using Google.Protobuf;
using HedgehogTeam.EasyTouch;
using UI;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using DG.Tweening;
using UnityEngine.EventSystems;

// ReSharper disable once CheckNamespace

namespace Game
{
    public class ColorfulStar : BaseGoods, IFly,
    IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        private int GoodsID = 510100;
        public SpriteRenderer iconSpriteRenderer;
        public SpriteRenderer BobbleImage;

        public GameObject ObjSpriteVideo;

        private Gesture current;
        bool IsClick;
        private Sequence rewardItemFadeTween;
        private Tweener tweener;
        private int layerName;
        bool _isVideo;
        Vector3 EndMovePosition;


        void Awake()
        {
            layerName = LayerMask.GetMask("Item");
        }

        protected override void OnEnable()
        {
            // Uses the persisted ColorfulStarGotCount: a count of 3 or more sets _isVideo and
            // shows ObjSpriteVideo.
            if (Client.Ins.Flotage.ColorfulStarGotCount >= 3)
            {
                _isVideo = true;
                ObjSpriteVideo.SetActive(true);
            }
            else
            {
                ObjSpriteVideo.SetActive(false);
            }


            // GetReward kills the spin and nulls tweener, so the next enable after a collected
            // reward builds a new one; a star enabled again without being collected keeps its
            // running tween.
            if (tweener == null)
            {
                // Gives the bubble a random starting tilt of 0 to 89 degrees, because the integer
                // Random.Range excludes its upper bound.
                BobbleImage.transform.Rotate(new Vector3(0, 0, Random.Range(0, 90)));
                // Incremental loops add another 180 degrees every 2 seconds without end, a steady
                // 90 degrees per second.
                tweener = BobbleImage.transform
                        .DORotate(new Vector3(0f, 0f, 180f), 2f)
                        .SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Incremental);
            }
            rewardItemFadeTween?.Kill();
            iconSpriteRenderer.sprite = Utility.Ins.GetSpriteByID(GoodsID);

            // The end point lies in x 30 to 37 and y -37 to -30; FlotageAutoMove moves the object
            // right and down and despawns it once it passes either bound.
            EndMovePosition = new Vector3(Random.Range(30f, 37f), Random.Range(-37f, -30f), 0);
            IsClick = false;
            // Pooled objects keep the component from an earlier life, so it is added only when
            // missing and is re-initialised on every enable.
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
            // The click test needs the picked UI element's parent to be this object, so the
            // clickable element must be a direct child.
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
            // The reward path, called either directly or as the callback of the ad video.
            void GetReward()
            {
                IsClick = true;

                rewardItemFadeTween?.Kill();
                tweener?.Kill();
                tweener = null;

                //targetGrid的默认位置为AllGridItems[0]
                targetGrid = GameManager.Ins.AllGridItems[0];

                MergeForestItemData itemdata = Client.Ins.MergeForest.GetItemDataForStr(GoodsID);
                // When FlyItemForBobble returns false the method stops here: counters stay
                // unchanged and the star stays in the scene, though IsClick is already set and its
                // tweens are already killed.
                bool flew = GameManager.Ins.FlyItemForBobble(itemdata.itemType, itemdata.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemdata.itemType, itemdata.level, targetGrid), transform.position);
                if (!flew)
                {
                    return;
                }

                FloaterManager.CreateGoodsCount--;
                // This count feeds the threshold in OnEnable, so stars enabled after the third one
                // is collected require a video.
                Client.Ins.Flotage.ColorfulStarGotCount++;
                Client.Ins.Flotage.TodayColorfulStarGotCount++;

                // ResetCreateGoods spawns new goods only when CreateGoodsCount has dropped to zero
                // or below.
                if (transform.GetComponent<FlotageAutoMove>() != null)
                {
                    transform.gameObject.GetComponent<FlotageAutoMove>().ResetCreateGoods();
                }

                if (flew)
                {
                    TaskEvent.EventCatchStars?.Trigger(new object[] { (int)GoodsType.Floater });
                    rewardItemFadeTween?.Kill();
                    // Stops any tweens on the transform before the object goes back to the pool.
                    transform.DOKill();
                    GameManager.Ins.ObjectPool.Despawn(gameObject);
                    Debug.Log("触发世界树抓捕漂浮物任务");
                    Client.Ins.WorldTree.TriggerCurrentTask(new object[] { (int)WorldTreeTaskType.CatchFloater, 1 });
                }

            }

            // Checked before the ad branch, so no video is shown when there is no empty grid for
            // the reward.
            if (GameManager.Ins.EmptyGrids.Count <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                return;
            }

            if (_isVideo)
            {
                Utility.Ads_ShowVideo(GetReward);
            }
            else
            {
                GetReward();
            }

        }

        protected override void OnDisable()
        {
            // Cleared on every disable, including the pool despawn after a reward.
            FloaterManager.Ins.IsShowingColorfulStar = false;
        }


        public void FlyToItem(GridItem gridItem)
        {
          
        }

        public override void DropByClick()
        {

        }

        public override void DeSpawn()
        {
            GameManager.Ins.ObjectPool.Despawn(gameObject);
        }

        /// <summary>
        /// Pointer down and pointer up both record this star as GameManager's selected goods.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            GameManager.Ins.selectedGoods = this;

        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Camera following is switched off for the drag and switched back on in OnEndDrag.
            SmoothFollow.Ins.IsCanMove = false;

        }

        public void OnDrag(PointerEventData eventData)
        {
            // Converts the screen point with the follow camera, then flattens z to 0 to keep the
            // star on the 2D plane.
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
