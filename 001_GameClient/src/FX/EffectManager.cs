/*
 * Animates rewards flying from where they are earned to the currency and resource widgets of
 * whichever scene is active. It also drives task pointer tips, floating world text, item glows and
 * the open and close tweens of dialogs. Scene changes arrive through an event registered in Start,
 * and each change picks which scene's HUD transforms fill the shared target fields that every
 * later flight reads. A flight raises its target widget above the menus and disables its buttons,
 * bumps a per-type counter, and launches up to six pooled icons along randomized quadratic Bézier
 * arcs. When the last icon lands, the counter drops and the widget is restored once no flight or
 * column display still needs it. Update times the task tips, and GetReward sends item lists to
 * currency flights, bag changes or bubble items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Game;
using GameClient;
using UI;
using XPlugin.Data.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XUI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace FX
{
    /// <summary>
    /// Scene-wide effects hub, reached through Singleton&lt;EffectManager&gt;.Ins. Its fields hold
    /// the current scene's HUD targets, and the flight, tip and dialog methods all read them. Those
    /// fields stay null or stale until one of the Get...SceneTrans methods has run for the active
    /// scene.
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        /// <summary>
        /// Camera that renders the UI canvases. Every conversion between UI world space, screen
        /// space and the UIPool rectangle goes through it, so it must match the camera used by
        /// UIPool's canvas.
        /// </summary>
        public Camera UICamera;

        /// <summary>
        /// Column display that Show, Back and CheckColumn delegate to. RecoverCanvasAndButton asks
        /// it whether a type is still shown before restoring a widget.
        /// </summary>
        public ColumnManager columnManager;

        /// <summary>
        /// Pool holder that supplies the floating 3D tip objects (CollectTipPool) and the sprite
        /// clones used by the reward moves (RewardItemPool).
        /// </summary>
        public IslandObjectPool islandObjectPool;

        /// <summary>
        /// Reset to zero by every Get...SceneTrans method when the scene targets are rebound.
        /// </summary>
        [HideInInspector]
        public int ShowNum;

        /// <summary>
        /// Canvas pool that spawns the flying icons. Its RectTransform is the local space in which
        /// every UI flight path is computed, and its PoolCanvas sorting order is raised before each
        /// flight.
        /// </summary>
        public UICanvasPool UIPool;

        /// <summary>
        /// Coin widget that pulses when coins land. Together with CoinEndPos and Coin_Add it is
        /// rebound from the active scene's main panel by the Get...SceneTrans methods.
        /// </summary>
        [HideInInspector]
        public UnityEngine.Transform Coin;

        /// <summary>
        /// Point the coin icons fly to. It can differ from the Coin widget, which is the part that
        /// gets raised and pulsed.
        /// </summary>
        [HideInInspector]
        public Transform CoinEndPos;

        /// <summary>
        /// Plus-button object on the coin widget. It is hidden while coins are flying so that it
        /// cannot be tapped mid-animation.
        /// </summary>
        [HideInInspector]
        public GameObject Coin_Add;

        [HideInInspector]
        public Transform Dimond;

        [HideInInspector]
        public Transform DimondEndPos;

        [HideInInspector]
        public GameObject Dimond_Add;

        /// <summary>
        /// Key widget. The home scene sets it to null, so key flights only have a target in the
        /// tile scene.
        /// </summary>
        [HideInInspector]
        public Transform Key;

        [HideInInspector]
        public Transform KeyEndPos;

        [HideInInspector]
        public GameObject Key_Add;

        [HideInInspector]
        public Transform Energy;

        [HideInInspector]
        public Transform EnergyEndPos;

        [HideInInspector]
        public GameObject Energy_Add;

        [HideInInspector]
        public Transform Experience;

        [HideInInspector]
        public Transform ExperienceEndPos;

        /// <summary>
        /// Order widget on the tile scene's main dialog. OrderEndPos is the collection button that
        /// order icons fly to and whose Button is disabled while they fly.
        /// </summary>
        [HideInInspector]
        public Transform Order;

        [HideInInspector]
        public Transform OrderEndPos;

        /// <summary>
        /// Target for the CompleteTask pointer tip. Only the tile-scene binding sets it.
        /// </summary>
        [HideInInspector]
        public Transform TaskEndPos;

        [HideInInspector]
        public Transform Shop;

        /// <summary>
        /// Worker button in the tile scene. TaskTip points at it for the UseWorker task.
        /// </summary>
        [HideInInspector]
        public Transform Worker;

        [HideInInspector]
        public Transform Home;

        /// <summary>
        /// Home button target. Decoration flights end here, and the tile-scene binding also aims
        /// ExchangePoint and home-experience flights at it.
        /// </summary>
        [HideInInspector]
        public Transform HomeEndPos;
        //积分兑换

        public Transform ExchangePointPos;
        /// <summary>
        /// Wood, Stone and ExchangePoint flights all end at this target. The home scene points it
        /// and ExchangePointPos at the shop button.
        /// </summary>
        public Transform ExchangePointEndPos;


        [HideInInspector]
        public Transform HomeExp;

        [HideInInspector]
        public Transform HomeExpEndPos;

        /// <summary>
        /// Sub-island stamina widget. On the tile scene it is the SubIsland button for both source
        /// and end; on the sub-island scene it aliases the energy widget.
        /// </summary>
        [HideInInspector]
        public Transform SubStamina;

        /// <summary>
        /// VIP star widget. It serves as both the collect point and the end point for VIPExp
        /// flights, and only the tile-scene binding sets it.
        /// </summary>
        [HideInInspector]
        public Transform VIP;

        [HideInInspector]
        public Transform SubStaminaEndPos;

        [HideInInspector]
        public GameObject SubStamina_Add;

        /// <summary>
        /// True while the active task tip follows a world object. Update then re-projects
        /// taskGoalPos into UIPool space every frame so that the tip tracks camera movement.
        /// </summary>
        private bool isWorld;

        /// <summary>
        /// Per-type flight counters. ShowGetEffect increments one for each accepted batch, and
        /// RecoverShow decrements it when a batch's last icon lands. The widget is restored only
        /// when its counter reaches zero, so overlapping batches keep it raised until the final one
        /// ends.
        /// </summary>
        private int counter_Coin;

        private int counter_Dimond;

        private int counter_Key;

        private int counter_Energy;

        private int counter_Experience;

        private int counter_Order;

        private int counter_Decoration;

        private int counter_Wood;

        private int counter_Stone;

        private int counter_ExpHome;

        //积分兑换

        private int counter_ExPoint;


        private int counter_SubStamina;

        /// <summary>
        /// Star-trail instances, one per collect type. ShowFXEffects_StarTrail creates one on the
        /// first icon of a type and reuses it while it exists, so all icons of that type share a
        /// single trail object until it is despawned.
        /// </summary>
        private GameObject FX_Coin;

        private GameObject FX_Diamond;

        private GameObject FX_Key;

        private GameObject FX_Energy;

        private GameObject FX_Experience;

        private GameObject FX_Order;

        private GameObject FX_Decoration;

        private GameObject FX_Wood;

        private GameObject FX_Stone;

        /// <summary>
        /// Star trail used by DOBackForward, which moves a caller-supplied transform rather than a
        /// pooled icon.
        /// </summary>
        private GameObject Fx;

        private float radius = 100f;

        /// <summary>
        /// True while a task tip is active. Update only runs its timer and follow logic while this
        /// is set.
        /// </summary>
        private bool taskWordTip;

        /// <summary>
        /// World transform followed by the tip when isWorld is true. It is set only for the
        /// world-target task types.
        /// </summary>
        private Transform taskGoalPos;

        /// <summary>
        /// Active tip object, taken from UIPool.TaskTip. Update clears it once the tip times out.
        /// </summary>
        private GameObject taskGoal;

        /// <summary>
        /// Seconds the current tip has been visible. Update hides the tip once this reaches
        /// maxTipTime, and HideTaskTip jumps it straight to the limit.
        /// </summary>
        private float taskTipTime;

        /// <summary>
        /// Display limit for task tips in seconds. TaskTip sets it to 2 on every call.
        /// </summary>
        private float maxTipTime;

        /// <summary>
        /// Scene whose targets are currently bound. GetClickPos and WorldToUIPos use it to choose
        /// which camera projects world positions.
        /// </summary>
        public LoadingScene sceneType = LoadingScene.TileScene;

        /// <summary>
        /// Stagger index for queued tip words. It starts at -1 so that the first tip in a burst
        /// gets a delay of 0 × 0.3 seconds.
        /// </summary>
        private int _collectTip = -1;

        /// <summary>
        /// Leaf panel parts of the currently open leaf dialog. LeafDialogShow stores them and
        /// LeafDialogClose animates them back out, then clears them.
        /// </summary>
        private RectTransform Leaf_LeftUpper;

        private RectTransform Leaf_LeftDown;

        private RectTransform Leaf_RightDown;

        private RectTransform Btn_RightUpper;

        /// <summary>
        /// Backdrop of the leaf dialog. It fades to 0.7 alpha on show and to 0.2 alpha on close.
        /// </summary>
        private Image Mask;

        /// <summary>
        /// True while a leaf dialog is open. LeafDialogClose ignores calls when it is false, and
        /// its final callback checks it before clearing the references in case a dialog was
        /// reopened in the meantime.
        /// </summary>
        private bool focus = false;

        /// <summary>
        /// Rotation tween of the single light started by LightActionSingle. A new call overwrites
        /// this reference.
        /// </summary>
        TweenerCore<Quaternion, Vector3, QuaternionOptions> _tweSingle;

        /// <summary>
        /// Rotation tweens from every LightAction call. StopLightAction kills all of them together.
        /// </summary>
        private List<TweenerCore<Quaternion, Vector3, QuaternionOptions>> _twe =
            new List<TweenerCore<Quaternion, Vector3, QuaternionOptions>>();

        /// <summary>
        /// Registration is deferred to a coroutine because Client.Ins and its event system may not
        /// exist yet when this component starts.
        /// </summary>
        public void Start()
        {
            StartCoroutine(EventRegister());
        }

        /// <summary>
        /// Polls each frame until the client and its event object exist, then subscribes
        /// GetSceneType to scene notifications.
        /// </summary>
        IEnumerator EventRegister()
        {
            yield return new WaitUntil(() => Client.Ins != null && Client.Ins.Event != null);
            GameModule.EventOnScene.Register(GetSceneType);
        }

        /// <summary>
        /// Shows or hides the whole flying-icon canvas. A missing pool is ignored.
        /// </summary>
        public void RefreshUIPool(bool isShow)
        {
            if (UIPool != null)
            {
                UIPool.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Scene event handler. It expects args[0] to be a LoadingScene value, so a call without
        /// args fails at the cast.
        /// </summary>
        public void GetSceneType(ClientEvent clientEvent = null, object[] args = null)
        {
            var curSceneName = SceneManager.GetActiveScene().name;
            sceneType = (LoadingScene)args[0];
            // Only the tile and home scenes are rebound here. The sub-island, star-design and
            // call-for-ideas scenes need their Get...SceneTrans method called directly.
            GetAllTransform();
        }

        /// <summary>
        /// Rebinds the HUD targets for sceneType. Any other scene value leaves the current targets
        /// as they are.
        /// </summary>
        public void GetAllTransform()
        {
            switch (sceneType)
            {
                case LoadingScene.TileScene:
                    GetTileSeceneTrans();
                    break;
                case LoadingScene.HomeScene:
                    GetHomeSceneTrans();
                    break;
            }
        }


        /// <summary>
        /// Binds every target from the tile scene's MainDialog and invokes the optional callback
        /// when done. MainDialog.Ins must already exist.
        /// </summary>
        public void GetTileSeceneTrans(Action callback = null)
        {
            ShowNum = 0;
            sceneType = LoadingScene.TileScene;

            Coin = UI.MainDialog.Ins.coin.coins;
            CoinEndPos = UI.MainDialog.Ins.coin.CoinEndPos;
            Coin_Add = UI.MainDialog.Ins.coin.Coin_add;

            Dimond = UI.MainDialog.Ins.diamond.Dimonds;
            DimondEndPos = UI.MainDialog.Ins.diamond.DimondEndPos;
            Dimond_Add = UI.MainDialog.Ins.diamond.Dimond_add;

            Key = UI.MainDialog.Ins.Keys;
            KeyEndPos = UI.MainDialog.Ins.KeyEndPos;

            Energy = UI.MainDialog.Ins.energy.energy;
            EnergyEndPos = UI.MainDialog.Ins.energy.EnergyEndPos;
            Energy_Add = UI.MainDialog.Ins.energy.Energy_add;

            Experience = UI.MainDialog.Ins.experience;
            ExperienceEndPos = UI.MainDialog.Ins.ExperienceEndPos;

            Order = UI.MainDialog.Ins.Anim_Order.transform;
            OrderEndPos = UI.MainDialog.Ins.Collection;

            TaskEndPos = UI.MainDialog.Ins.taskPoint2;

            Shop = UI.MainDialog.Ins.ShopNode.transform;
            Worker = UI.MainDialog.Ins.Worker;

            Home = UI.MainDialog.Ins.Home;
            HomeEndPos = UI.MainDialog.Ins.HomeEndPos;

            // Home experience, exchange-point and home flights share the Home button and
            // HomeEndPos in this scene.
            HomeExp = UI.MainDialog.Ins.Home;
            HomeExpEndPos = UI.MainDialog.Ins.HomeEndPos;

            // Sub-stamina uses the SubIsland button as both source and end, so its icons fly into
            // the same widget that pulses.
            SubStamina = UI.MainDialog.Ins.SubIsland;
            SubStaminaEndPos = UI.MainDialog.Ins.SubIsland;

            ExchangePointPos = UI.MainDialog.Ins.Home;
            ExchangePointEndPos = UI.MainDialog.Ins.HomeEndPos;

            VIP = UI.MainDialog.Ins.VIPStar;

            if (callback != null) callback();
        }

        /// <summary>
        /// Binds the targets from HomeMainBoard for the home scene. Fields it leaves untouched,
        /// such as Home, HomeEndPos, Worker and VIP, keep whatever the last tile-scene binding
        /// stored.
        /// </summary>
        public void GetHomeSceneTrans(Action callback = null)
        {
            ShowNum = 0;
            sceneType = LoadingScene.HomeScene;

            Coin = HomeMainBoard.Ins.coins;
            CoinEndPos = HomeMainBoard.Ins.CoinEndPos;
            Coin_Add = HomeMainBoard.Ins.Coin_Add;

            Dimond = HomeMainBoard.Ins.Dimonds;
            DimondEndPos = HomeMainBoard.Ins.DimondEndPos;
            Dimond_Add = HomeMainBoard.Ins.Dimond_Add;

            // Key and order targets are cleared here, so key and order flights have no target in
            // this scene.
            Key = null;
            KeyEndPos = null;

            // When the player is in someone else's home, energy flights go to the friend-energy
            // widget instead of the player's own.
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                Energy = HomeMainBoard.Ins.EnergyFriend;
                EnergyEndPos = HomeMainBoard.Ins.EnergyFriendEndPos;
                Energy_Add = HomeMainBoard.Ins.Energy_Add;
            }
            else
            {
                Energy = HomeMainBoard.Ins.energy;
                EnergyEndPos = HomeMainBoard.Ins.EnergyEndPos;
                Energy_Add = HomeMainBoard.Ins.Energy_Add;
            }

            Experience = HomeMainBoard.Ins.Experience;
            ExperienceEndPos = HomeMainBoard.Ins.ExperienceEndPos;

            Order = null;
            OrderEndPos = null;

            Shop = HomeMainBoard.Ins.Shop;

            HomeExp = HomeMainBoard.Ins.Experience;
            HomeExpEndPos = HomeMainBoard.Ins.ExperienceEndPos;

            ExchangePointPos = HomeMainBoard.Ins.Shop;
            ExchangePointEndPos = HomeMainBoard.Ins.Shop;
        }

        /// <summary>
        /// Binds targets from SubisLandMainDialog. Here sub-stamina reuses the energy widget, so
        /// SubStamina and Energy flights land on the same UI.
        /// </summary>
        public void GetSubisLandSceneTrans(Action callback = null)
        {
            ShowNum = 0;
            sceneType = LoadingScene.SubislandScene;
            Coin = SubisLandMainDialog.Ins.coins;
            CoinEndPos = SubisLandMainDialog.Ins.CoinEndPos;
            Coin_Add = SubisLandMainDialog.Ins.Coin_Add;

            Dimond = SubisLandMainDialog.Ins.Dimonds;
            DimondEndPos = SubisLandMainDialog.Ins.DimondEndPos;
            Dimond_Add = SubisLandMainDialog.Ins.Dimond_Add;

            Energy = SubisLandMainDialog.Ins.energy;
            EnergyEndPos = SubisLandMainDialog.Ins.EnergyEndPos;
            Energy_Add = SubisLandMainDialog.Ins.Energy_Add;

            Experience = SubisLandMainDialog.Ins.Experience;
            ExperienceEndPos = SubisLandMainDialog.Ins.ExperienceEndPos;

            SubStamina = SubisLandMainDialog.Ins.energy;
            SubStaminaEndPos = SubisLandMainDialog.Ins.EnergyEndPos;
            SubStamina_Add = SubisLandMainDialog.Ins.Energy_Add;
        }

        /// <summary>
        /// Only records the scene type. No targets are rebound, so flights keep aiming at the
        /// widgets bound last.
        /// </summary>
        public void GetHomeStarDesignSceneTrans()
        {
            ShowNum = 0;
            sceneType = LoadingScene.HomeStarDesignScene;
        }

        public void GetHomeCallForIdeasSceneTrans()
        {
            ShowNum = 0;
            sceneType = LoadingScene.HomeCallForIdeasScene;
        }

        //金币
        public void ShowCoinEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Coin, createPos, Count, fromWord, -1, callBack);
        }

        //钻石
        public void ShowDiamondEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Diamond, createPos, Count, fromWord, -1, callBack);
        }

        //体力
        public void ShowEnergyEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Energy, createPos, Count, fromWord, -1, callBack);
        }

        //钥匙
        public void ShowKeyEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Key, createPos, Count, fromWord, -1, callBack);
        }

        //冒险经验
        public void ShowExperienceEffect(Transform createPos, int Count = 1, bool fromWord = true,
            Action callBack = null)
        {
            ShowGetEffect(CollectType.Experience, createPos, Count, fromWord, -1, callBack);
        }

        //订单
        public void ShowOrderEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Order, createPos, Count, fromWord, -1, callBack);
        }

        //木头
        public void ShowWoodEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Wood, createPos, Count, fromWord, -1, callBack);
        }

        //石头
        public void ShowStoneEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.Stone, createPos, Count, fromWord, -1, callBack);
        }

        //展览品 积分兑换
        public void ShowExPointEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.ExchangePoint, createPos, Count, fromWord, -1, callBack);
        }

        //家园经验
        public void ShowExpHomeEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.ExpHome, createPos, Count, fromWord, -1, callBack);
        }

        //家园物品
        public void ShowDecorationEffect(int decorationId, Transform createPos, Action callBack = null)
        {
            // Decoration flights always start from a UI position (fromWord false), always use a
            // single icon, and pass decorationId on so that the sprite comes from the home data.
            ShowGetEffect(CollectType.Decoration, createPos, 1, false, decorationId, callBack);
        }

        //副岛体力
        public void ShowSubStaminaEffect(Transform createPos, int Count = 1, bool fromWord = true,
            Action callBack = null)
        {
            ShowGetEffect(CollectType.SubStamina, createPos, Count, fromWord, -1, callBack);
        }

        //VIP经验
        public void ShowVIPExpEffect(Transform createPos, int Count = 1, bool fromWord = true, Action callBack = null)
        {
            ShowGetEffect(CollectType.VIPExp, createPos, Count, fromWord, -1, callBack);
        }

        /// <summary>
        /// Shared entry for every Show...Effect wrapper. It gates the flight, counts it against its
        /// type and hands it to ShowEffect. VIPExp has no counter case, so its batches are not
        /// counted.
        /// </summary>
        private void ShowGetEffect(CollectType collectType, Transform createPos, int Count = 1, bool fromWord = true,
            int decorationId = -1, Action callBack = null)
        {
            // When the flight is suppressed the callback still runs immediately, so callers that
            // grant the reward inside the callback are not blocked.
            if (!CheckCanShow(fromWord))
            {
                callBack?.Invoke();
                return;
            }

            // Increments the counter before any icon spawns. This keeps the widget raised even if
            // another batch of the same type finishes first.
            switch (collectType)
            {
                case CollectType.Coin:
                    counter_Coin++;
                    break;
                case CollectType.Diamond:
                    counter_Dimond++;
                    break;
                case CollectType.Key:
                    counter_Key++;
                    break;
                case CollectType.Energy:
                    counter_Energy++;
                    break;
                case CollectType.Experience:
                    counter_Experience++;
                    break;
                case CollectType.Order:
                    counter_Order++;
                    break;
                case CollectType.Decoration:
                    counter_Decoration++;
                    break;
                case CollectType.Wood:
                    counter_Wood++;
                    break;
                case CollectType.Stone:
                    counter_Stone++;
                    break;
                case CollectType.ExpHome:
                    counter_ExpHome++;
                    break;
                //积分兑换相关
                case CollectType.ExchangePoint:
                    counter_ExPoint++;
                    break;
                case CollectType.SubStamina:
                    counter_SubStamina++;
                    break;
            }

            ShowEffect(collectType, createPos, Count, fromWord, decorationId, callBack);
        }

        /// <summary>
        /// Spawns Count icons (capped at 6) at the source position in UIPool space. Each icon
        /// recoils to a random point behind the source, then follows a 15-point quadratic Bézier to
        /// the end target. When the final completion arrives, the collect widget pulses, is
        /// restored and the callback runs. With Count 0 or less nothing spawns, so neither
        /// RecoverShow nor the callback runs.
        /// </summary>
        private void ShowEffect(CollectType collectType, Transform createPos, int Count = 1, bool fromWord = true,
            int decorationId = -1, Action callBack = null)
        {
            // Raises the pool canvas 12 above the top menu or task canvas. ShowTopCanvas raises
            // the target widget only 10, so the icons draw above the widget they fly into.
            UIPool.PoolCanvas.sortingOrder = CheckCanvasSortingLayer(true);
            // At most 6 icons are spawned per call whatever amount is collected; a Count of 40
            // still produces 6 icons.
            if (Count >= 6)
            {
                Count = 6;
            }

            int index = 0;
            // End and collect transforms come from the fields bound for the current scene. A type
            // with no target in this scene, such as Key in the home scene, yields null here.
            Transform endPos = GetEndPosByCollectType(collectType);
            Transform collectPos = GetCollectPosByCollectType(collectType);
            Sprite sprite = GetSpriteByCollectType(collectType, createPos, decorationId);
            var go_prefab = GetGameObjectByCollectType(collectType);
            // Raises and locks the collect widget before any icon moves, so the icons cannot hide
            // behind it and the player cannot tap it mid-flight.
            ShowTopCanvas(collectType, collectPos.gameObject);

            // Screen position of the source, projected through the world or the UI camera
            // depending on fromWord and the scene.
            Vector3 ClickPos = GetClickPos(createPos, fromWord);
            // Screen quadrants of the source and the target choose how the arc bends away from the
            // straight line between them.
            ScreenDir clickDir = GetDirectionInScreen(ClickPos);
            ScreenDir collectDir = GetDirectionInScreen(collectPos.position);

            // Converts the source's screen point into UIPool local coordinates, the space in which
            // all path points below are expressed.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIPool.GetComponent<RectTransform>(),
                ClickPos,
                UICamera, out var tMpos);
            for (int i = 0; i < Count; i++)
            {
                var show_gameobject = UIPool.Spawn(go_prefab);

                // Pooled icons are reused, so sprite, alpha, scale and position are reset on every
                // spawn.
                show_gameobject.GetComponent<Image>().sprite = sprite;
                show_gameobject.transform.GetComponent<CanvasGroup>().alpha = 1;
                show_gameobject.transform.localScale = Vector3.one;
                show_gameobject.transform.localPosition = tMpos;
                // Attaches or reuses this type's shared star trail. The trail is parented to the
                // icon it was first created on.
                ShowFXEffects_StarTrail(collectType, show_gameobject, true);
                // A new random offset for each icon makes the icons of one batch fan out along
                // different arcs.
                Vector3 Offset = GetBendOffsetByScreenDir(collectDir, clickDir);
                // The recoil point lies 80 to 200 units beyond the source on the side away from
                // the target, plus some jitter, so icons first kick backwards before flying in.
                Vector3 Begin = GetReverseExtensionPoint(tMpos, GetUIPosRelativeToUIPool(endPos.position));
                Vector3 arrivePos = UICamera.WorldToScreenPoint(endPos.position);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    UIPool.GetComponent<RectTransform>(), arrivePos, UICamera, out Vector2 localPoint);
                // The control point is the midpoint of recoil and arrival moved by the quadrant
                // offset. Example: Begin (0,0), arrival (400,600) and offset (200,-150) give a
                // bend at (400,150).
                Vector3 Bend = Vector3.Lerp(Begin, localPoint, 0.5f) +
                               Offset;
                // Samples t = 1/15 through 15/15, so the path leaves out the recoil point, which
                // the first tween already reached, and ends exactly on the arrival point.
                Vector3[] ints = new Vector3[15];
                for (int j = 0; j < ints.Length; j++)
                {
                    ints[j] = BezierMath2(Begin, Bend, localPoint, (j + 1) / 15f);
                }

                // 0.4 s of linear recoil followed by 0.6 s along the arc, about 1 s per icon. The
                // 0.2 s scale tween runs outside the sequence, in parallel with it.
                var sequence = DOTween.Sequence();
                show_gameobject.transform.DOScale(1, 0.2f);
                sequence.Append(show_gameobject.GetComponent<RectTransform>().DOLocalMove(Begin, 0.4f))
                    .SetEase(Ease.Linear)
                    .Append(show_gameobject.GetComponent<RectTransform>().DOLocalPath(ints, 0.6f, PathType.Linear,
                        PathMode.Full3D, 10)
                        .SetEase(Ease.Flash))
                    .OnComplete(() =>
                    {
                        // The icon is returned to the pool first, and then this type's shared
                        // trail is despawned.
                        UIPool.Despawn(show_gameobject, true);
                        ShowFXEffects_StarTrail(collectType, show_gameobject, false);
                        // index is shared by every icon's closure and counts completions, not
                        // spawn order. With Count 3 the completions see 0, 1 and 2, so whichever
                        // icon lands third starts the pulse.
                        if (index == (Count - 1))
                        {
                            // Grows the widget to 1.2× over 0.2 s. Only after that does it restore
                            // the widget and invoke the caller's callback.
                            collectPos.DOScale(1.2f, 0.2f).OnComplete(() =>
                            {
                                RecoverShow(collectType, collectPos.gameObject);
                                callBack?.Invoke();
                            });
                            // Runs in parallel with the grow but delayed 0.2 s, so the widget
                            // shrinks back to 1× right after the peak.
                            collectPos.DOScale(1f, 0.2f).SetDelay(0.2f);
                        }

                        index++;
                    });
            }
        }

        /// <summary>
        /// 动态调整显示的顺序
        /// </summary>
        /// <param name="type">采集类型</param>
        /// <param name="collectObj">图标签</param>
        private void ShowTopCanvas(CollectType type, GameObject collectObj)
        {
            // Disabling the raycaster stops taps on the widget while icons are arriving.
            // RecoverCanvasAndButton turns it back on.
            if (collectObj.TryGetComponent(out GraphicRaycaster raycaster))
            {
                raycaster.enabled = false;
            }

            // Widgets that have their own Canvas get sorted just below the flying-icon pool, which
            // puts them above any open menu.
            if (collectObj.TryGetComponent(out Canvas canvas))
            {
                canvas.sortingOrder = CheckCanvasSortingLayer();
            }

            switch (type)
            {
                case CollectType.Coin:
                    Coin_Add.SetActive(false);
                    Coin.GetComponent<Button>().enabled = false;
                    break;
                case CollectType.Diamond:
                    Dimond_Add.SetActive(false);
                    Dimond.GetComponent<Button>().enabled = false;
                    break;
                case CollectType.Key:
                    Key.GetComponent<Button>().enabled = false;
                    break;
                case CollectType.Energy:
                    Energy_Add.SetActive(false);
                    // All buttons under the energy widget, inactive ones included, are disabled,
                    // because the widget contains more than one clickable part.
                    foreach (var item in Energy.GetComponentsInChildren<Button>(true))
                    {
                        item.enabled = false;
                    }

                    break;
                case CollectType.Experience:
                    break;
                case CollectType.Order:
                    OrderEndPos.GetComponent<Button>().enabled = false;
                    break;
                case CollectType.Decoration:
                    break;
                case CollectType.Wood:
                case CollectType.Stone:
                // Wood, Stone and VIPExp lock the Home button rather than their own collect
                // target.
                case CollectType.VIPExp:
                    Home.GetComponent<Button>().enabled = false;
                    break;
                case CollectType.SubStamina:
                    // SubStamina_Add is only assigned by the sub-island binding, so it can be null
                    // in other scenes.
                    if (SubStamina_Add != null)
                    {
                        SubStamina_Add.SetActive(false);
                    }

                    foreach (var item in SubStamina.GetComponentsInChildren<Button>(true))
                    {
                        item.enabled = false;
                    }

                    break;
                default:
                    break;
                case CollectType.ExpHome:
                    break;
                //积分兑换
                case CollectType.ExchangePoint:
                    break;
            }
        }

        /// <summary>
        /// Reverses ShowTopCanvas once the last batch of a type has ended. The widget stays
        /// elevated while other batches are still in flight or while the column display still shows
        /// the type.
        /// </summary>
        private void RecoverCanvasAndButton(CollectType type, GameObject collectObj, int counter)
        {
            // A positive counter means another batch of this type is still flying, so the widget
            // stays raised and locked.
            if (counter > 0) return;
            //仍在CollectionColumn中
            if (CheckColumn(type)) return;

            // Resets the sorting order to 0, not to the value it had before ShowTopCanvas ran.
            if (collectObj.TryGetComponent(out Canvas canvas))
            {
                canvas.sortingOrder = 0;
            }

            if (collectObj.TryGetComponent(out GraphicRaycaster raycaster))
            {
                raycaster.enabled = true;
            }

            switch (type)
            {
                case CollectType.Coin:
                    Coin_Add.SetActive(true);
                    Coin.GetComponent<Button>().enabled = true;
                    break;
                case CollectType.Diamond:
                    Dimond_Add.SetActive(true);
                    Dimond.GetComponent<Button>().enabled = true;
                    break;
                case CollectType.Key:
                    Key.GetComponent<Button>().enabled = true;
                    break;
                case CollectType.Energy:
                    Energy_Add.SetActive(true);
                    foreach (var item in Energy.GetComponentsInChildren<Button>(true))
                    {
                        item.enabled = true;
                    }

                    break;
                case CollectType.Experience:
                    break;
                case CollectType.Order:
                    OrderEndPos.GetComponent<Button>().enabled = true;
                    break;
                case CollectType.Wood:
                case CollectType.Stone:
                case CollectType.VIPExp:
                    Home.GetComponent<Button>().enabled = true;
                    break;
                case CollectType.SubStamina:
                    //场景中没有
                    if (SubStamina_Add != null)
                    {
                        SubStamina_Add.SetActive(true);
                    }

                    foreach (var item in SubStamina.GetComponentsInChildren<Button>(true))
                    {
                        item.enabled = true;
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decrements this type's counter and passes the new value on. Types without a case, VIPExp
        /// among them, pass 0 and are restored at once.
        /// </summary>
        private void RecoverShow(CollectType type, GameObject collectObj)
        {
            int counter = 0;

            switch (type)
            {
                case CollectType.Coin:
                    counter = --counter_Coin;
                    break;
                case CollectType.Diamond:
                    counter = --counter_Dimond;
                    break;
                case CollectType.Key:
                    counter = --counter_Key;
                    break;
                case CollectType.Energy:
                    counter = --counter_Energy;
                    break;
                case CollectType.Experience:
                    counter = --counter_Experience;
                    break;
                case CollectType.Order:
                    counter = --counter_Order;
                    break;
                case CollectType.Decoration:
                    counter = --counter_Decoration;
                    break;
                case CollectType.Wood:
                    counter = --counter_Wood;
                    break;
                case CollectType.Stone:
                    counter = --counter_Stone;
                    break;
                case CollectType.ExpHome:
                    counter = --counter_ExpHome;
                    break;
                //积分兑换
                case CollectType.ExchangePoint:
                    counter = --counter_ExPoint;
                    break;
                case CollectType.SubStamina:
                    counter = --counter_SubStamina;
                    break;
            }

            RecoverCanvasAndButton(type, collectObj, counter);
        }

        /// <summary>
        /// Decides whether a flight may play. During the first guide step every flight plays.
        /// Otherwise flights that start in the world are skipped while a menu covers the main
        /// dialog or any task window is open, because their source would be hidden. Flights that
        /// start in the UI always play.
        /// </summary>
        private bool CheckCanShow(bool fromWord)
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                return true;
            }

            if (fromWord && (UIMod<ModMenu>.Ins.IsOverlayMainDialog() || UIMod<ModTask>.Ins.Count > 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 动态调整 图标掉落的图层
        /// </summary>
        public int CheckCanvasSortingLayer(bool isUIPool = false)
        {
            // Sorting order placed above both the menu and the task layers. Example: menu 20 and
            // task 35 give max(30, 45) = 45 for a widget and max(32, 47) = 47 for the icon pool.
            var MenuOrder = UIMod<ModMenu>.Ins.CurrentMaxCanvasSort;
            var TaskOrder = UIMod<ModTask>.Ins.CurrentMaxCanvasSort;
            return Mathf.Max(MenuOrder + (isUIPool ? 12 : 10), TaskOrder + (isUIPool ? 12 : 10));
        }

        /// <summary>
        /// Shows a floating amount label with an icon at a world position. Calls made close
        /// together are staggered 0.3 s apart through _collectTip: three calls in one frame start
        /// after 0, 0.3 and 0.6 s. UI-origin calls show nothing.
        /// </summary>
        public void ShowGetTipEffectWord(CollectType collectType, Transform createPos, int amount, bool fromWord = true,
            bool isCollectCoin = false)
        {
            if (!fromWord) return;
            // The stagger index is taken when the call is queued and is only released when the
            // label finishes rising, so a burst keeps spreading out until its earlier labels are
            // gone.
            _collectTip += 1;
            Singleton<Utility>.Ins.Delay(() =>
            {
                var go = islandObjectPool.CollectTipPool.Get();
                go.GetComponent<CollectTipItem3D>().BindData(collectType, Singleton<Utility>.Ins
                    .GetCollectSpriteByCollectType(collectType), amount.ToString(), isCollectCoin);
                go.transform.position = createPos.position;
                // Starts fully transparent, fades in over 0.5 s, holds for 0.5 s and fades out
                // over 0.5 s, which matches the 1.5 s rise below.
                go.GetComponent<CollectTipItem3D>().DOFade(0, 0, null);
                go.GetComponent<CollectTipItem3D>().DOFade(1, 0.5f, () =>
                {
                    Singleton<Utility>.Ins.Delay(() => { go.GetComponent<CollectTipItem3D>().DOFade(0, 0.5f, null); },
                        0.5f);
                });
                // Rises one unit in local space over 1.5 s, then returns to the pool and frees its
                // stagger slot.
                go.transform.DOLocalMove(
                    go.transform.localPosition + new Vector3(0f, 1, 0f),
                    1.5f, false).OnComplete(() =>
                {
                    _collectTip -= 1;
                    islandObjectPool.CollectTipPool.Release(go);
                });
            }, _collectTip * 0.3f);
        }

        /// <summary>
        /// Shows an experience label over the selected world tree with the same fade and rise as
        /// ShowGetTipEffectWord, but with no icon sprite and no stagger.
        /// Singleton&lt;GameManager&gt;.Ins.selectTreeOfWorld must be set.
        /// </summary>
        public void WorldTreeExper(int exp)
        {
            var go = islandObjectPool.CollectTipPool.Get();
            go.GetComponent<CollectTipItem3D>().BindData(CollectType.Experience, null, exp.ToString(), false);
            go.transform.position = Singleton<GameManager>.Ins.selectTreeOfWorld.item.transform.position;
            go.GetComponent<CollectTipItem3D>().DOFade(0, 0, null);
            go.GetComponent<CollectTipItem3D>().DOFade(1, 0.5f, () =>
            {
                Singleton<Utility>.Ins.Delay(() => { go.GetComponent<CollectTipItem3D>().DOFade(0, 0.5f, null); }, 0.5f);
            });
            go.transform.DOLocalMove(
                go.transform.localPosition + new Vector3(0f, 1, 0f),
                1.5f, false).OnComplete(() => { islandObjectPool.CollectTipPool.Release(go); });
        }
        

        /// <summary>
        /// Creates or removes the shared trail of one type. With isShow it creates a trail only
        /// when none exists, otherwise it keeps the current one; without isShow it despawns the
        /// trail and stores null. ExpHome, ExchangePoint, SubStamina and VIPExp have no case and
        /// get no trail.
        /// </summary>
        private void ShowFXEffects_StarTrail(CollectType collectType, GameObject goal, bool isShow)
        {
            switch (collectType)
            {
                case CollectType.Coin:
                    // Every type passes CollectType.Coin to CreateFX, so every trail gets the
                    // enlarged coin particle size.
                    FX_Coin = isShow
                        ? FX_Coin == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Coin
                        : FX_Coin != null
                            ? DestroyFX(FX_Coin)
                            : null;
                    break;
                case CollectType.Diamond:
                    FX_Diamond = isShow
                        ? FX_Diamond == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Diamond
                        : FX_Diamond != null
                            ? DestroyFX(FX_Diamond)
                            : null;
                    break;
                case CollectType.Key:
                    FX_Key = isShow
                        ? FX_Key == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Key
                        : FX_Key != null
                            ? DestroyFX(FX_Key)
                            : null;
                    break;
                case CollectType.Energy:
                    FX_Energy = isShow
                        ? FX_Energy == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Energy
                        : FX_Energy != null
                            ? DestroyFX(FX_Energy)
                            : null;
                    break;
                case CollectType.Experience:
                    FX_Experience = isShow
                        ? FX_Experience == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Experience
                        : FX_Experience != null
                            ? DestroyFX(FX_Experience)
                            : null;
                    break;
                case CollectType.Order:
                    FX_Order = isShow ? FX_Order == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Order :
                        FX_Order != null ? DestroyFX(FX_Order) : null;
                    break;
                case CollectType.Decoration:
                    FX_Decoration = isShow
                        ? FX_Decoration == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Decoration
                        : FX_Decoration != null
                            ? DestroyFX(FX_Decoration)
                            : null;
                    break;
                case CollectType.Wood:
                    FX_Wood = isShow ? FX_Wood == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Wood :
                        FX_Wood != null ? DestroyFX(FX_Wood) : null;
                    break;
                case CollectType.Stone:
                    FX_Stone = isShow
                        ? FX_Stone == null ? CreateFX(goal, 1, CollectType.Coin) : FX_Stone
                        : FX_Stone != null
                            ? DestroyFX(FX_Stone)
                            : null;
                    break;
            }
        }

        /// <summary>
        /// 创建 星轨特效
        /// </summary>
        /// <param name="goal">父节点</param>
        /// <param name="malt"></param>
        /// <param name="collectType">采集类型</param>
        /// <returns></returns>
        private GameObject CreateFX(GameObject goal, float malt = 1, CollectType collectType = CollectType.Coin)
        {
            // Plays the StarTrail effect at the goal's position, parented to the goal so that it
            // moves with the icon. It is not despawned automatically; DestroyFX returns it.
            var _go = EffectManager3D.Ins.PlayEffectDontDespawn("FX/StarTrail", goal.transform.position, malt,
                goal.transform);
            //金币采集调整下大小
            if (collectType == CollectType.Coin)
            {
                // Sets the start size of the particle system on the effect's first child to 2, so
                // the prefab needs that child.
                _go.transform.GetChild(0).GetComponent<ParticleSystem>().startSize = 2f;
            }

            return _go;
        }

        /// <summary>
        /// Returns the node to EffectManager3D and always returns null, so callers can assign the
        /// result to clear their field in the same expression.
        /// </summary>
        private GameObject DestroyFX(GameObject node)
        {
            if (node != null)
            {
                EffectManager3D.Ins.DeSpawn(node);
            }

            return null;
        }

        /// <summary>
        /// Same create-or-reuse and despawn logic as ShowFXEffects_StarTrail, but on the single Fx
        /// field used by DOBackForward.
        /// </summary>
        private void ShowFXEffects_StarTrail1(GameObject goal, bool isShow)
        {
            Fx = isShow ? Fx == null ? CreateFX(goal, 1, CollectType.Coin) : Fx : Fx != null ? DestroyFX(Fx) : null;
        }

        /// <summary>
        /// The glow is found by its clone name under the item, so a second call while a glow is
        /// attached does nothing.
        /// </summary>
        public void ShowFX_BoxGlow(Item item)
        {
            if (item.transform.Find("BoxGlow(Clone)") != null) return;
            var tp = item.transform.position;
            // The glow is placed 0.2 units left of the item's centre.
            var tmp = new Vector3(tp.x - 0.2f, tp.y, tp.z);
            EffectManager3D.Ins.PlayEffectDontDespawn("FX/BoxGlow", tmp, 1, item.transform);
        }

        /// <summary>
        /// Destroys the glow object outright instead of returning it through EffectManager3D.
        /// </summary>
        public void DestroyFX_BoxGlow(Item item)
        {
            var go = item.transform.Find("BoxGlow(Clone)");
            if (go != null)
            {
                GameObject.Destroy(go.gameObject);
            }
        }

        /// <summary>
        /// Adds a full-star or full-currency light to the item. Each kind is added at most once,
        /// checked by its clone name.
        /// </summary>
        public void ShowFX_FullLight(Item item, FXType fxType)
        {
            switch (fxType)
            {
                case FXType.FullStarLight:
                    if (item.transform.Find("FullStarLight(Clone)") != null) return;
                    var tpp = item.transform.position;
                    EffectManager3D.Ins.PlayEffectDontDespawn("FX/FullStarLight", tpp, 1, item.transform);
                    break;
                //金币，钻石
                case FXType.FullCurrencyLight:
                    if (item.transform.Find("FullCurrencyLight(Clone)") != null) return;
                    var tpp1 = item.transform.position;
                    EffectManager3D.Ins.PlayEffectDontDespawn("FX/FullCurrencyLight", tpp1, 1, item.transform);
                    break;
            }
        }

        /// <summary>
        /// Removes both kinds of full light, whichever are present.
        /// </summary>
        public void DestroyFX_FullLight(Item item)
        {
            var go1 = item.transform.Find("FullStarLight(Clone)");
            if (go1 != null)
            {
                GameObject.Destroy(go1.gameObject);
            }

            var go2 = item.transform.Find("FullCurrencyLight(Clone)");
            if (go2 != null)
            {
                GameObject.Destroy(go2.gameObject);
            }
        }

        /// <summary>
        /// Returns a point beyond createPos on the side away from endPos, used as the recoil spot.
        /// sin and cos here are the normalized x and y of (createPos − endPos), so the point sits
        /// 80 to 199 units further along that direction. The result is then jittered by about ±100
        /// in x and lowered by up to about 100 in y. The two points must differ, otherwise the
        /// distance divisor is zero.
        /// </summary>
        Vector3 GetReverseExtensionPoint(Vector3 createPos, Vector3 endPos)
        {
            float distance = Vector2.Distance(endPos, createPos);
            float sin = (createPos.x - endPos.x) / distance;
            float cos = (createPos.y - endPos.y) / distance;
            var Length = Random.Range(80, 200);
            float x = createPos.x + Length * (sin);
            float y = createPos.y + Length * (cos);
            return new Vector3(x + Random.Range(-100, 100), (y + Random.Range(0, -100)), 0);
        }

        //异界的弹窗坐标系转换
        public Vector3 DifferentDialogConversionUI(Vector3 Pos)
        {
            // Converts a position in UI world space into UIPool local coordinates via the screen.
            // Task tips and DOBackForward use it to place things relative to HUD widgets.
            Vector2 screenp = RectTransformUtility.WorldToScreenPoint(UICamera, Pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), screenp, UICamera, out Vector2 localPoint);
            return localPoint;
        }

        /// <summary>
        /// Projects a UI world position through the UI camera into UIPool local space. ShowEffect
        /// uses it to aim the recoil point away from the end target.
        /// </summary>
        private Vector3 GetUIPosRelativeToUIPool(Vector3 Pos)
        {
            Vector3 screenp = UICamera.WorldToScreenPoint(Pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), screenp, UICamera, out Vector2 localPoint);

            return localPoint;
        }

        private Vector3 GetWorldPosRelativeToUIPool(Vector3 Pos)
        {
            Vector3 screenp = Singleton<GameManager>.Ins.gameCamera.WorldToScreenPoint(Pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), screenp, UICamera, out Vector2 localPoint);

            return localPoint;
        }

        /// <summary>
        /// Maps a UI element's position into the game camera's world space: through the UI camera
        /// to screen, then back out through the game camera. The depth comes from the UI camera's
        /// projection.
        /// </summary>
        private Vector3 GetUIPosToWordPos(Vector3 Pos)
        {
            Vector3 screenp = UICamera.WorldToScreenPoint(Pos);
            return Singleton<GameManager>.Ins.gameCamera.ScreenToWorldPoint(screenp);
        }

        /// <summary>
        /// 世界坐标转UI屏幕坐标
        /// </summary>
        /// <param name="worldPos"></param>
        /// <returns></returns>
        private Vector3 WorldToUIPos(Vector3 worldPos)
        {
            // Projects a world object into UIPool space with the camera of the current scene. In
            // any scene other than tile or home the screen point is zero, so the result is the
            // pool's bottom-left corner mapped into local space.
            Vector3 screenPos;
            if (sceneType == LoadingScene.TileScene)
            {
                screenPos = Singleton<GameManager>.Ins.gameCamera.WorldToScreenPoint(worldPos);
            }
            else if (sceneType == LoadingScene.HomeScene)
            {
                screenPos = Singleton<CameraManager>.Ins.Camera_Main.WorldToScreenPoint(worldPos);
            }
            else
            {
                screenPos = Vector3.zero;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), screenPos, UICamera, out var uiLocalPos);

            return uiLocalPos;
        }

        private Vector3 GetRightUpEffect(int Count, Vector3 createPos, Vector3 endPos)
        {
            float distance = Vector2.Distance(endPos, createPos);
            float sin = (createPos.x - endPos.x) / distance;
            float cos = (createPos.y - endPos.y) / distance;

            float x = createPos.x + radius * (sin);
            float y = createPos.y + radius * (cos);
            Vector3 b = new Vector3(x, y, 0);
            Vector3 Center = CircleCenter(b, createPos, new Vector3(0, 0, -60));
            UIPool.Spawn(UIPool.itemImg).transform.position = b;
            return Center;
        }

        /// <summary>
        /// Quadratic Bézier between p0 and p2 with control point p1. At t = 0.5 it gives 0.25·p0 +
        /// 0.5·p1 + 0.25·p2; t = 0 and t = 1 return the end points exactly.
        /// </summary>
        public static Vector3 BezierMath2(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            return (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2;
        }

        /// <summary>
        /// Returns the source's screen position. World sources use the camera of the current scene
        /// (game camera on tiles, sub-island camera, otherwise the home camera), and UI sources use
        /// UICamera.
        /// </summary>
        public Vector3 GetClickPos(Transform CreatePos, bool fromWord)
        {
            Vector3 ClickPos = new Vector3();
            if (fromWord)
            {
                if (sceneType == LoadingScene.TileScene)
                {
                    ClickPos = Singleton<GameManager>.Ins.gameCamera.WorldToScreenPoint(CreatePos.position);
                }
                else if (sceneType == LoadingScene.SubislandScene)
                {
                    ClickPos = Singleton<SubIslandCamera>.Ins.mainCamera.WorldToScreenPoint(CreatePos.position);
                }
                else
                {
                    ClickPos = Singleton<CameraManager>.Ins.Camera_Main.WorldToScreenPoint(CreatePos.position);
                }
            }
            else
            {
                ClickPos = UICamera.WorldToScreenPoint(CreatePos.position);
            }

            return ClickPos;
        }

        /// <summary>
        /// Picks the bend offset table by the target's quadrant and then the source's quadrant. Any
        /// other value gives no bend.
        /// </summary>
        private Vector3 GetBendOffsetByScreenDir(ScreenDir collectDir, ScreenDir clickDir)
        {
            switch (collectDir)
            {
                case ScreenDir.upperLeft:
                    return GetOffsetByUpperLeft(clickDir);
                case ScreenDir.upperRight:
                    return GetOffsetByUpperRight(clickDir);
                case ScreenDir.lowerLeft:
                    return GetOffsetByLowerLeft(clickDir);
                case ScreenDir.lowerRight:
                    return GetOffsetByLowerRight(clickDir);
                default:
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// 根据图标的位置自己调控 曲线的偏移量
        /// </summary>
        private Vector3 GetOffsetByUpperLeft(ScreenDir ClickPos)
        {
            // The target is upper left. A source in the top half bends the arc down about 100 to
            // 300 units; a source in the bottom half pushes it right about 100 to 300 and shifts
            // it vertically by about −100 to 200.
            Vector3 offset = new Vector3();
            switch (ClickPos)
            {
                case ScreenDir.upperLeft:
                case ScreenDir.upperRight:
                    offset = new Vector3(0, Random.Range(-100, -300), 0);
                    break;
                case ScreenDir.lowerLeft:
                case ScreenDir.lowerRight:
                    offset = new Vector3(Random.Range(100, 300), Random.Range(-100, 200), 0);
                    break;
            }

            return offset;
        }

        /// <summary>
        /// The target is upper right, and each source quadrant gets its own diagonal push of about
        /// 100 to 300 units per axis.
        /// </summary>
        private Vector3 GetOffsetByUpperRight(ScreenDir ClickPos)
        {
            Vector3 offset = new Vector3();
            switch (ClickPos)
            {
                case ScreenDir.upperLeft:
                    offset = new Vector3(Random.Range(100, 300), Random.Range(-100, -300), 0);
                    break;
                case ScreenDir.upperRight:
                    offset = new Vector3(Random.Range(-100, -300), Random.Range(-100, -300), 0);
                    break;
                case ScreenDir.lowerLeft:
                    offset = new Vector3(Random.Range(-100, -300), Random.Range(100, 300), 0);
                    break;
                case ScreenDir.lowerRight:
                    offset = new Vector3(Random.Range(100, 300), Random.Range(100, 300), 0);
                    break;
            }

            return offset;
        }

        /// <summary>
        /// The target is lower left, and the arc is always pushed right about 100 to 250 units.
        /// Sources in the top half bend it down up to about 250; sources in the bottom half shift
        /// it between about −50 and 250.
        /// </summary>
        private Vector3 GetOffsetByLowerLeft(ScreenDir ClickPos)
        {
            Vector3 offset = new Vector3();
            switch (ClickPos)
            {
                case ScreenDir.upperLeft:
                case ScreenDir.upperRight:
                    offset = new Vector3(Random.Range(100, 250), Random.Range(0, -250), 0);
                    break;
                case ScreenDir.lowerLeft:
                case ScreenDir.lowerRight:
                    offset = new Vector3(Random.Range(100, 250), Random.Range(-50, 250), 0);
                    break;
            }

            return offset;
        }

        /// <summary>
        /// The target is lower right, and the arc is always pushed left about 100 to 300 units.
        /// Sources in the top half bend it down and sources in the bottom half bend it up, each by
        /// about 100 to 300.
        /// </summary>
        private Vector3 GetOffsetByLowerRight(ScreenDir ClickPos)
        {
            Vector3 offset = new Vector3();
            switch (ClickPos)
            {
                case ScreenDir.upperLeft:
                case ScreenDir.upperRight:
                    offset = new Vector3(Random.Range(-100, -300), Random.Range(-100, -300), 0);
                    break;
                case ScreenDir.lowerLeft:
                case ScreenDir.lowerRight:
                    offset = new Vector3(Random.Range(-100, -300), Random.Range(100, 300), 0);
                    break;
            }

            return offset;
        }

        private Vector3[] GetSemicirclePath(Vector3 Center, Vector3 StartPos, bool Clockwise = true)
        {
            Vector3[] Points = new Vector3[6];
            var AnticlockWiseOrnot = (Clockwise) ? -1 : 1;
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i] = CircleCenter(StartPos, Center, new Vector3(0, 0, AnticlockWiseOrnot * (33) * (i + 1)));
            }

            return Points;
        }

        /// <summary>
        /// Rotates point around pivot by the given Euler angles and returns the rotated position.
        /// </summary>
        public Vector3 CircleCenter(Vector3 point, Vector3 pivot, Vector3 euler)
        {
            Vector3 dir = point - pivot; // get point direction relative to pivot
            dir = Quaternion.Euler(euler) * dir; // rotate it
            point = dir + pivot; // calculate rotated point
            return point; // return it
        }

        /// <summary>
        /// Builds a 7-point quadratic Bézier path whose control point is the midpoint of start and
        /// end. Only lowerLeft moves that control point, by (−20, +20); the other quadrants give a
        /// straight line.
        /// </summary>
        public Vector3[] GetBezierPath(Vector3 startPos, Vector3 endPos, ScreenDir screenDir)
        {
            float Pos_X = 0;
            float Pos_Y = 0;

            Pos_X = startPos.x + (endPos.x - startPos.x) / 2.0f;
            Pos_Y = startPos.y + (endPos.y - startPos.y) / 2.0f;

            switch (screenDir)
            {
                case ScreenDir.lowerLeft:
                    Pos_X -= 20;
                    Pos_Y += 20;
                    break;
                case ScreenDir.upperLeft:
                    break;
                case ScreenDir.upperRight:
                    break;
                case ScreenDir.lowerRight:
                    break;
            }

            return GetSurplusPath(startPos, new Vector3(Pos_X, Pos_Y, 0), endPos);
        }

        /// <summary>
        /// Samples the Bézier at t = 1/7 … 7/7, so the path leaves out begin and ends exactly at
        /// endPos.
        /// </summary>
        public Vector3[] GetSurplusPath(Vector3 begin, Vector3 bend, Vector3 endPos)
        {
            Vector3[] Points = new Vector3[7];
            for (var i = 0; i < Points.Length; i++)
            {
                var t = (float)(i + 1) / Points.Length;
                Points[i] = GetBezierPoint(t, begin, bend, endPos);
            }

            return Points;
        }

        /// <summary>
        /// Same quadratic Bézier as BezierMath2, with the parameter listed first.
        /// </summary>
        public Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
        {
            return (1 - t) * (1 - t) * start +
                   2 * t * (1 - t) * center +
                   t * t * end;
        }

        /// <summary>
        /// Classifies a screen-space position into a quadrant around the screen centre. Points
        /// exactly on a half line count as left or lower. Example: on a 1920×1080 screen, (100,
        /// 900) has x ≤ 960 and y &gt; 540, which gives upperLeft.
        /// </summary>
        private ScreenDir GetDirectionInScreen(Vector3 pos)
        {
            float screen_W = Screen.width;
            float screen_H = Screen.height;
            float halfW = screen_W / 2.0f;
            float halfH = screen_H / 2.0f;
            if (pos.x <= halfW && pos.y <= halfH)
            {
                return ScreenDir.lowerLeft;
            }
            else if (pos.x <= halfW && pos.y > halfH)
            {
                return ScreenDir.upperLeft;
            }
            else if (pos.x > halfW && pos.y <= halfH)
            {
                return ScreenDir.lowerRight;
            }
            else
            {
                return ScreenDir.upperRight;
            }
        }

        /// <summary>
        /// 获取sprite
        /// </summary>
        public Sprite GetSpriteByCollectType(CollectType type, Transform createPos, int iconID = -1)
        {
            // Order icons copy the sprite from the first child of the source object, so an order
            // source must be a world object with a SpriteRenderer on child 0.
            if (type == CollectType.Order)
            {
                return createPos.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite;
            }
            else if (type == CollectType.Decoration)
            {
                // Decoration icons are looked up by the decoration ID passed through
                // ShowDecorationEffect.
                return Client.Ins.Home.GetImageByUnknownID(iconID);
            }

            return Singleton<Utility>.Ins.GetCollectSpriteByCollectType(type);
        }

        /// <summary>
        /// 获取GameObject
        /// </summary>
        public GameObject GetGameObjectByCollectType(CollectType type)
        {
            // Every collect type uses the same pooled icon prefab; only the sprite differs.
            return UIPool.itemImg;
        }

        /// <summary>
        /// 获取飞行终点
        /// </summary>
        public Transform GetEndPosByCollectType(CollectType type)
        {
            // Maps a collect type to the end point its icons fly to. Types not listed give null.
            switch (type)
            {
                case CollectType.Coin:
                    return CoinEndPos;
                case CollectType.Diamond:
                    return DimondEndPos;
                case CollectType.Key:
                    return KeyEndPos;
                case CollectType.Energy:
                    return EnergyEndPos;
                case CollectType.Experience:
                    return ExperienceEndPos;
                case CollectType.Order:
                    return OrderEndPos;
                case CollectType.Decoration:
                    return HomeEndPos;
                // Wood and Stone fall through to the exchange-point end, so they land wherever
                // ExchangePointEndPos is bound in the current scene.
                case CollectType.Wood:
                case CollectType.Stone:
                //获得积分兑换
                case CollectType.ExchangePoint:
                    return ExchangePointEndPos;
                case CollectType.ExpHome:
                    return HomeExpEndPos;
                case CollectType.SubStamina:
                    return SubStaminaEndPos;
                case CollectType.VIPExp:
                    return VIP;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 获取收集位置
        /// </summary>
        public Transform GetCollectPosByCollectType(CollectType type)
        {
            // Maps a collect type to the widget that is raised, locked and pulsed. Wood and Stone
            // again share the exchange-point widget.
            switch (type)
            {
                case CollectType.Coin:
                    return Coin;
                case CollectType.Diamond:
                    return Dimond;
                case CollectType.Key:
                    return Key;
                case CollectType.Energy:
                    return Energy;
                case CollectType.Experience:
                    return Experience;
                case CollectType.Order:
                    return Order;
                case CollectType.Decoration:
                    return Home;
                case CollectType.Wood:
                case CollectType.Stone:
                //积分兑换
                case CollectType.ExchangePoint:
                    return ExchangePointPos;
                case CollectType.ExpHome:
                    return HomeExp;
                case CollectType.SubStamina:
                    return SubStamina;
                case CollectType.VIPExp:
                    return VIP;
                default:
                    return null;
            }
        }
        /// <summary>
        /// 通用 引导->发射->引力后坐力
        /// </summary>
        /// <param name="ClickPos">发射源</param>
        /// <param name="GoalPos">目标</param>
        /// <param name="action">动作</param>
        public void DOBackForward(Transform ClickPos, Transform GoalPos, Action action = null, float backTime = 0.4f,
            float forwardTime = 1f, float? targetScale = null)
        {
            // Quadrants are taken from the raw positions, but the path itself is computed in
            // UIPool local space.
            ScreenDir clickDir = GetDirectionInScreen(ClickPos.position);
            ScreenDir collectDir = GetDirectionInScreen(GoalPos.position);
            Vector3 HRoffset = GetBendOffsetByScreenDir(collectDir, clickDir);
            //位置反向转换
            Vector3 ClickPos1 = DifferentDialogConversionUI(ClickPos.position);
            // The moved transform is the caller's own object, driven by DOLocalMove and
            // DOLocalPath, so its parent's local space is expected to line up with UIPool's.
            Vector3 EndPos1 = DifferentDialogConversionUI(GoalPos.position);
            //后坐力点
            Vector3 Begin = GetReverseExtensionPoint(ClickPos1, EndPos1);
            // Unlike ShowEffect, the arrival point is the goal converted straight into UIPool
            // space, without a separate screen projection.
            Vector3 arrivePos = EndPos1;
            Vector3 Bend = Vector3.Lerp(Begin, arrivePos, 0.5f) + HRoffset;
            Vector3[] ints = new Vector3[15];
            for (int j = 0; j < ints.Length; j++)
            {
                ints[j] = BezierMath2(Begin, Bend, arrivePos, (j + 1) / 15f);
            }

            // Recoil over backTime, then the arc over forwardTime, both linear. The trail on the
            // moved object is removed before the callback runs.
            var sequence = DOTween.Sequence();
            ShowFXEffects_StarTrail1(ClickPos.gameObject, true);
            sequence.Append(ClickPos.DOLocalMove(Begin, backTime))
                .SetEase(Ease.Linear)
                .Append(ClickPos.DOLocalPath(ints, forwardTime, PathType.Linear,
                        PathMode.Full3D, 10)
                    .SetEase(Ease.Linear))
                .OnComplete(() =>
                {
                    ShowFXEffects_StarTrail1(ClickPos.gameObject, false);
                    action?.Invoke();
                });
            // The optional scale tween starts at backTime and lasts forwardTime, so the object
            // scales while it travels the arc and not during the recoil.
            if (targetScale != null)
                sequence.Insert(backTime,
                    ClickPos.DOScale(new Vector3(targetScale.Value, targetScale.Value, targetScale.Value), forwardTime));
        }

        /// <summary>
        /// 世界地图的图标飞行
        /// </summary>
        /// <param name="ClickPos"></param>
        /// <param name="GoalPos"></param>
        /// <param name="id"></param>
        public void DOBackForwardMap(Transform ClickPos, Transform GoalPos, int id, Action action)
        {
            // Same flight as ShowEffect for a single map icon whose sprite is looked up by id. It
            // uses no counters and no widget locking, and it starts at half alpha.
            Vector3 clickPos = GetClickPos(ClickPos, true);
            ScreenDir clickDir = GetDirectionInScreen(clickPos);
            ScreenDir collectDir = GetDirectionInScreen(GoalPos.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), clickPos, UICamera, out var tMpos);

            var go = UIPool.Spawn(UIPool.itemImg);
            go.GetComponent<Image>().sprite = Singleton<Utility>.Ins.GetSpriteByID(id);
            // The scale tween toward 1 starts from scale 1, so alpha is the only visible
            // difference from a normal icon at spawn.
            go.transform.GetComponent<CanvasGroup>().alpha = 0.5f;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = tMpos;
            Vector3 Offset = GetBendOffsetByScreenDir(collectDir, clickDir);
            Vector3 Begin = GetReverseExtensionPoint(tMpos, GetUIPosRelativeToUIPool(GoalPos.position));
            Vector3 arrivePos = UICamera.WorldToScreenPoint(GoalPos.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                UIPool.GetComponent<RectTransform>(), arrivePos, UICamera, out Vector2 localPoint);
            Vector3 Bend = Vector3.Lerp(Begin, localPoint, 0.5f) +
                           Offset;
            Vector3[] ints = new Vector3[15];
            for (int j = 0; j < ints.Length; j++)
            {
                ints[j] = BezierMath2(Begin, Bend, localPoint, (j + 1) / 15f);
            }

            var sequence = DOTween.Sequence();
            go.transform.DOScale(1, 0.2f);
            sequence.Append(go.GetComponent<RectTransform>().DOLocalMove(Begin, 0.4f))
                .SetEase(Ease.Linear)
                .Append(go.GetComponent<RectTransform>().DOLocalPath(ints, 0.6f, PathType.Linear,
                    PathMode.Full3D, 10)
                    .SetEase(Ease.Flash))
                .OnComplete(() =>
                {
                    UIPool.Despawn(go, true);

                    action?.Invoke();
                });
        }

        /// <summary>
        /// Task 提示
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="goalPos"></param>
        public void TaskTip(TaskType taskType, Transform goalPos = null)
        {
            // Points the shared tip graphic at the HUD control or world object tied to a task
            // type. Update then hides it after maxTipTime seconds. The timer is not reset here;
            // Update zeroes it when a tip hides.
            taskGoal = UIPool.TaskTip;
            taskGoal.SetActive(true);
            maxTipTime = 2;
            switch (taskType)
            {
                #region 地块

                //金币收取
                case TaskType.CollectCoin:
                    // HUD-anchored tips set isWorld false and are positioned once. Their
                    // localScale mirrors the graphic so it points toward the control: −1 on y
                    // flips it vertically, −1 on x flips it horizontally.
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(CoinEndPos.position);
                    taskGoal.transform.localScale = new Vector3(1, -1, 1);
                    break;
                //订单完成
                case TaskType.CompleteOrder:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoalPos = OrderEndPos;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(OrderEndPos.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //任务完成
                case TaskType.CompleteTask:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoalPos = TaskEndPos;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(TaskEndPos.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //开启骰子
                case TaskType.UseWorker:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoalPos = Worker;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(Worker.position);
                    taskGoal.transform.localScale = new Vector3(1, -1, 1);
                    break;
                //使用金币
                case TaskType.UseCoin:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(Shop.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //使用钻石
                case TaskType.UseDiamond:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(Shop.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //使用体力
                case TaskType.UseHealth:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(Energy.position);
                    taskGoal.transform.localScale = new Vector3(1, -1, 1);
                    break;
                //市场购买
                case TaskType.PurchaseMarket:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition = DifferentDialogConversionUI(Shop.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //合成
                case TaskType.Merge:
                    // Merge tasks have no pointer. Clearing taskWordTip also stops Update from
                    // touching the hidden tip.
                    taskWordTip = false;
                    taskGoal.SetActive(false);
                    break;
                //升五阶
                case TaskType.MergeFive:
                    taskWordTip = false;
                    taskGoal.SetActive(false);
                    break;

                #endregion

                #region 世界

                //升级
                case TaskType.Upgrade1:
                // World tasks need goalPos. isWorld makes Update re-project it into UIPool space
                // every frame while the tip is shown.
                case TaskType.Upgrade2:
                case TaskType.Upgrade3:
                case TaskType.Upgrade4:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //合成碎片
                case TaskType.CreatPiece:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                case TaskType.ClearFog:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //开箱子 
                case TaskType.OpenChest:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //敲树
                case TaskType.HitTree:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //砍树
                case TaskType.KillTree:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //挖矿
                case TaskType.UseMine:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //重建通関的纪念碑
                case TaskType.UseMonument1:
                case TaskType.UseMonument2:
                case TaskType.UseMonument3:
                case TaskType.UseMonument4:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //收集食材
                case TaskType.CollectIngredients:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;

                #endregion

                #region 家园

                //家园升级
                case TaskType.UpgradeManor:
                    // Home tasks point at buttons on HomeMainBoard, so it must exist when these
                    // types are requested.
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.btnLevel.transform.position);
                    taskGoal.transform.localScale = new Vector3(-1, -1, 1);
                    break;
                //家园装饰
                case TaskType.DecorativeWall:
                case TaskType.DecorativeFloor:
                case TaskType.DecorativeRegular:
                case TaskType.DecorateManor:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.btnDecorate.transform.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //购买装饰物
                case TaskType.BuyFurniture:
                case TaskType.GetFloorDecorations:
                case TaskType.GetWallDecorations:
                case TaskType.GetRegularDecorations:
                case TaskType.GetFreeDecorations:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.btnShop.transform.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //回收装饰物
                case TaskType.SellFurniture:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.btnReplacement.transform.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //访问好友
                case TaskType.VisitFriends:
                    isWorld = true;
                    taskWordTip = true;
                    taskGoalPos = goalPos;
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                    break;
                //打开访问清单
                case TaskType.OpenFriendDialog:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.GetCurrentFriendBtn().position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //返回自己的家园
                case TaskType.BackToSelfHome:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(HomeMainBoard.Ins.btnBackSelfHome.transform.position);
                    taskGoal.transform.localScale = new Vector3(-1, 1, 1);
                    break;

                #endregion

                #region 副本

                // Adventure and star-design tips point at buttons on the tile scene's MainDialog.
                case TaskType.AdventureEnergy:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(MainDialog.Ins.SubIsland.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //积分兑换
                case TaskType.AdventureExchange:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(MainDialog.Ins.SubIsland.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                //星轮设计任务
                case TaskType.StarDesign:
                    isWorld = false;
                    taskWordTip = true;
                    taskGoal.transform.localPosition =
                        DifferentDialogConversionUI(MainDialog.Ins.activity.position);
                    taskGoal.transform.localScale = new Vector3(1, 1, 1);
                    break;
                // These types change nothing after the tip was activated above.
                case TaskType.CatchStars:
                case TaskType.UnlockWall:
                case TaskType.UnlockRegular:
                case TaskType.UnlockFloor:
                case TaskType.AddFriends:
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 隐藏 世界中的提示
        /// </summary>
        public void HideTaskTip()
        {
            // Pushes the timer to its limit so that the next Update hides the tip. It does nothing
            // when no tip is active.
            if (taskWordTip)
            {
                taskTipTime = maxTipTime;
            }
        }

        /// <summary>
        /// 获取奖励飞行物
        /// </summary>
        /// <param name="item">提示</param>
        /// <param name="ClickPos">起点</param>
        /// <param name="action">物品添加操作</param>
        public void DORewardMove(Item item, Transform ClickPos, Action action = null, float backTime = 0.4f,
            float forwardTime = 0.5f)
        {
            // Hides the real item and flies a pooled sprite copy from a UI position to the item's
            // sprite in the game world. When the copy arrives the item is shown again, the copy is
            // released and the action runs.
            item.gameObject.SetActive(false);
            // The UI start point is mapped into game-camera world space, because the clone is a
            // world sprite moved with DOPath.
            Vector3 clickPos = GetUIPosToWordPos(ClickPos.position);
            Vector3 collectPos = item.goSprite.transform.position;

            ScreenDir clickDir = GetDirectionInScreen(clickPos);
            ScreenDir collectDir = GetDirectionInScreen(collectPos);
            Vector3 Offset =
                GetBendOffsetByScreenDir(collectDir, clickDir);
            Vector3 Begin = clickPos;
            Vector3 arrivePos = collectPos;
            // The arc is a fixed 5 world units upward bend at the midpoint, not a quadrant offset.
            Vector3 Bend = Vector3.Lerp(Begin, arrivePos, 0.5f) +
                           new Vector3(0, 5, 0);
            Vector3[] ints = new Vector3[15];
            for (int j = 0; j < ints.Length; j++)
            {
                ints[j] = BezierMath2(Begin, Bend, arrivePos, (j + 1) / 15f);
            }

            GameObject clone = islandObjectPool.RewardItemPool.Get();
            clone.GetComponent<SpriteRenderer>().sprite = item.goSprite.GetComponent<SpriteRenderer>().sprite;
            clone.transform.position = Begin;
            clone.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            // The clone grows from half size to full over 0.3 s while its path tween runs for
            // forwardTime.
            clone.transform.DOScale(1f, 0.3f).SetEase(Ease.Linear);
            DOTween.Sequence().Append(clone.transform.DOPath(ints, forwardTime, PathType.Linear,
                    PathMode.Full3D, 10)
                .SetEase(Ease.OutQuad)).OnComplete(() =>
                {
                    item.gameObject.SetActive(true);
                    islandObjectPool.RewardItemPool.Release(clone);
                    action?.Invoke();
                });
        }

        /// <summary>
        /// 获取奖励飞行物
        /// </summary>
        /// <param name="item">提示</param>
        /// <param name="ClickPos">起点 基于UI</param>
        /// <param name="action">物品添加操作</param>
        public void DOMergeGiftMove(Item item, Transform ClickPos, Action action = null, float backTime = 0.4f,
            float forwardTime = 0.5f)
        {
            // Same reward flight as DORewardMove, except that ClickPos is already taken to be in
            // the game world, so its position is used as is.
            item.gameObject.SetActive(false);
            Vector3 clickPos = ClickPos.position;
            Vector3 collectPos = item.goSprite.transform.position;

            ScreenDir clickDir = GetDirectionInScreen(clickPos);
            ScreenDir collectDir = GetDirectionInScreen(collectPos);
            Vector3 Offset =
                GetBendOffsetByScreenDir(collectDir, clickDir);
            Vector3 Begin = clickPos;
            Vector3 arrivePos = collectPos;
            Vector3 Bend = Vector3.Lerp(Begin, arrivePos, 0.5f) +
                           new Vector3(0, 5, 0);
            Vector3[] ints = new Vector3[15];
            for (int j = 0; j < ints.Length; j++)
            {
                ints[j] = BezierMath2(Begin, Bend, arrivePos, (j + 1) / 15f);
            }

            GameObject clone = islandObjectPool.RewardItemPool.Get();
            clone.GetComponent<SpriteRenderer>().sprite = item.goSprite.GetComponent<SpriteRenderer>().sprite;
            clone.transform.position = Begin;
            clone.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            clone.transform.DOScale(1f, 0.3f).SetEase(Ease.Linear);
            DOTween.Sequence().Append(clone.transform.DOPath(ints, forwardTime, PathType.Linear,
                    PathMode.Full3D, 10)
                .SetEase(Ease.OutQuad)).OnComplete(() =>
                {
                    item.gameObject.SetActive(true);
                    islandObjectPool.RewardItemPool.Release(clone);
                    action?.Invoke();
                });
        }

        #region dialog effect

        /// <summary>
        /// Slides the three leaf panels in from their corners and drops the close button into place
        /// while the backdrop fades to 0.7. Opening a second leaf dialog logs an error but still
        /// replaces the stored parts.
        /// </summary>
        public void LeafDialogShow(RectTransform leaf_LeftUpper, RectTransform leaf_LeftDown,
            RectTransform leaf_RightDown,
            RectTransform btn_RightUpper, Image mask)
        {
            if (focus)
            {
                Debug.LogError("打开了多个叶子弹窗，显然这是不合理的");
            }

            focus = true;

            Leaf_LeftUpper = leaf_LeftUpper;
            Leaf_LeftDown = leaf_LeftDown;
            Leaf_RightDown = leaf_RightDown;
            Btn_RightUpper = btn_RightUpper;

            Mask = mask;
            // The backdrop starts fully transparent so that the fade below always begins from 0.
            Mask.color = Color.clear;

            // Each leaf is anchored to its own corner with its pivot on the screen edge, so an
            // anchoredPosition of zero is its resting place.
            Leaf_LeftUpper.pivot = new Vector2(0.5f, 1f);
            Leaf_LeftUpper.anchorMax = new Vector2(0f, 1f);
            Leaf_LeftUpper.anchorMin = new Vector2(0f, 1f);

            Leaf_LeftDown.pivot = new Vector2(0.5f, 0f);
            Leaf_LeftDown.anchorMax = new Vector2(0f, 0f);
            Leaf_LeftDown.anchorMin = new Vector2(0f, 0f);

            Leaf_RightDown.pivot = new Vector2(0.5f, 0f);
            Leaf_RightDown.anchorMax = new Vector2(1f, 0f);
            Leaf_RightDown.anchorMin = new Vector2(1f, 0f);

            // Moves each leaf one full rect size past its corner, off screen, before sliding it to
            // zero.
            Leaf_LeftUpper.anchoredPosition = new Vector2(-Leaf_LeftUpper.rect.size.x, Leaf_LeftUpper.rect.size.y);
            Leaf_LeftDown.anchoredPosition = new Vector2(-Leaf_LeftDown.rect.size.x, -Leaf_LeftDown.rect.size.y);
            Leaf_RightDown.anchoredPosition = new Vector2(Leaf_RightDown.rect.size.x, -Leaf_LeftDown.rect.size.y);

            // Lifts the button 250 units so that the next two tweens land it back where it was:
            // for example y = 0 goes to 250, down to −50 over 0.4 s, then back up to 0 over 0.1 s.
            Btn_RightUpper.anchoredPosition =
                new Vector2(Btn_RightUpper.anchoredPosition.x, Btn_RightUpper.anchoredPosition.y + 250);

            Mask.DOFade(0.7f, 0.4f);

            Leaf_LeftUpper
                .DOAnchorPos(Vector2.zero, 0.4f);
            Leaf_LeftDown
                .DOAnchorPos(Vector2.zero, 0.4f);
            Leaf_RightDown
                .DOAnchorPos(Vector2.zero, 0.4f);
            Btn_RightUpper
                .DOAnchorPosY(Btn_RightUpper.anchoredPosition.y - 300, 0.4f).OnComplete(() =>
                {
                    Btn_RightUpper.DOAnchorPosY(Btn_RightUpper.anchoredPosition.y + 50, 0.1f);
                });
        }

        /// <summary>
        /// Reverses LeafDialogShow: the backdrop fades to 0.2 and the leaves slide back off screen.
        /// The button dips 30 units and then rises 280, ending 250 above its resting point, ready
        /// for the next show. The action runs after the button finishes.
        /// </summary>
        public void LeafDialogClose(Action action = null)
        {
            if (!focus)
                return;

            focus = false;

            Mask.DOFade(0.2f, 0.4f);

            Leaf_LeftUpper
                .DOAnchorPos(new Vector2(-Leaf_LeftUpper.rect.size.x, Leaf_LeftUpper.rect.size.y), 0.4f);
            Leaf_LeftDown
                .DOAnchorPos(new Vector2(-Leaf_LeftDown.rect.size.x, -Leaf_LeftDown.rect.size.y), 0.4f);
            Leaf_RightDown
                .DOAnchorPos(new Vector2(Leaf_RightDown.rect.size.x, -Leaf_LeftDown.rect.size.y), 0.4f);

            // A local copy of the button is used in the inner callback because Btn_RightUpper may
            // be cleared or replaced before it runs.
            var btn = Btn_RightUpper;
            Btn_RightUpper
                .DOAnchorPosY(Btn_RightUpper.anchoredPosition.y - 30, 0.1f).OnComplete(() =>
                {
                    btn
                        .DOAnchorPosY(btn.anchoredPosition.y + 280, 0.3f).OnComplete(() =>
                        {
                            // The references are cleared only if no new leaf dialog has opened
                            // during the 0.4 s close.
                            if (!focus)
                            {
                                Mask = null;
                                Leaf_LeftUpper = null;
                                Leaf_LeftDown = null;
                                Leaf_RightDown = null;
                                Btn_RightUpper = null;
                            }

                            action?.Invoke();
                        });
                });
        }

        /// <summary>
        /// Pops a dialog in with an overshoot, scaling to 1.14, 0.92, 1.04 and 1.0 over 0.6 s in
        /// total. Its CanvasGroup and the mask fade in over the first 0.4 s. The callback runs
        /// after the bounce.
        /// </summary>
        public void PopupDialogShow(Transform main, Image mask, Action callBack = null)
        {
            // A CanvasGroup is added when missing so that the whole dialog can be faded as one.
            if (!main.GetComponent<CanvasGroup>())
                main.gameObject.AddComponent<CanvasGroup>();
            mask.color = Color.clear;
            main.GetComponent<CanvasGroup>().alpha = 0;
            var sequence = DOTween.Sequence();
            sequence.Append(main.DOScale(1.14f, 0.3f))
                   .Append(main.DOScale(0.92f, .12f))
                   .Append(main.DOScale(1.04f, .1f))
                   .Append(main.DOScale(1.0f, .08f))
                   .Insert(0, main.GetComponent<CanvasGroup>().DOFade(1, 0.4f))
                   .Insert(0, mask.DOFade(0.7f, 0.4f))
                   .OnComplete(() =>
                   {
                       callBack?.Invoke();
                   }).SetAutoKill();
        }

        /// <summary>
        /// Disables every active button in the dialog, swells it to 1.1 and shrinks it to 0, with
        /// the mask fading out from 0.15 s. On completion it plays the close sound and lets the
        /// camera follow move again. Buttons are not re-enabled here.
        /// </summary>
        public void PopupDialogClose(Transform main, Image mask, Action action = null)
        {
            foreach (var btn in main.GetComponentsInChildren<Button>())
            {
                btn.enabled = false;
            }

            var sequence = DOTween.Sequence();
            sequence.Append(main.transform.DOScale(1.1f, 0.15f))
                    .Append(main.transform.DOScale(0f, 0.4f))
                    .OnComplete(() =>
                    {
                        Singleton<UI.AudioManager>.Ins.CommonCloseDialogAudioClip();
                        // SmoothFollow is only unlocked when it exists in the current scene.
                        if (Singleton<SmoothFollow>.Ins)
                            Singleton<SmoothFollow>.Ins.IsCanMove = true;
                        action?.Invoke();
                    })
                    .Insert(0.15f, mask.DOFade(0f, 0.4f)).SetAutoKill();
        }

        /// <summary>
        /// Starts an endless clockwise spin on the transform and keeps the tween so StopLightAction
        /// can kill it. ChangeEndValue sets one −360° turn to last 10 s, starting from the current
        /// rotation, and the incremental loop keeps adding turns.
        /// </summary>
        public void LightAction(Transform gameObject)
        {
            var tween = gameObject.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental).Pause()
                .ChangeEndValue(new Vector3(0, 0, -360), 10, true).Play();
            _twe.Add(tween);
        }

        /// <summary>
        /// Kills every tween started by LightAction; null entries are skipped.
        /// </summary>
        public void StopLightAction()
        {
            for (int i = 0; i < _twe.Count; i++)
            {
                var tween = _twe[i];
                if (tween is null) continue;
                tween.Kill();
            }
        }

        /// <summary>
        /// Same endless spin as LightAction, but only the latest tween is kept, in _tweSingle.
        /// </summary>
        public void LightActionSingle(Transform gameObject)
        {
            _tweSingle = gameObject.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental).Pause()
                .ChangeEndValue(new Vector3(0, 0, -360), 10, true).Play();
        }

        public void StopLightActionSingle()
        {
            if (_tweSingle is null) return;
            _tweSingle.Kill();
        }

        #endregion

        /// <summary>
        /// Runs the task tip each frame: it cuts the tip short when a menu page or task window
        /// opens, keeps world tips aligned with their target, and after maxTipTime seconds hides
        /// the tip and resets all tip state.
        /// </summary>
        private void Update()
        {
            if (taskWordTip)
            {
                // More than one entry on the top menu page, or any open task window, counts as
                // being covered, so the timer is pushed to its limit and the tip hides this frame.
                if ((UIMod<ModMenu>.Ins.Pages.Peek().Count > 1 || (UIMod<ModTask>.Ins.Count > 0)))
                {
                    taskTipTime = maxTipTime;
                }

                // Re-projects every frame so that the tip keeps up with camera pans and zooms.
                // taskGoalPos must still exist.
                if (isWorld)
                {
                    taskGoal.transform.localPosition = WorldToUIPos(taskGoalPos.position);
                }

                if (taskTipTime >= maxTipTime)
                {
                    isWorld = false;
                    taskWordTip = false;
                    taskGoal.SetActive(false);
                    taskGoalPos = null;
                    taskGoal = null;
                    taskTipTime = 0;
                }
                else
                {
                    // Advances by frame time. With maxTipTime 2 the tip stays about two seconds,
                    // for example about 120 frames at 60 fps.
                    taskTipTime += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 添加 物品展示
        /// </summary>
        /// <param name="collectTypes">种类</param>
        public void Show(params CollectType[] collectTypes)
        {
            // The column display is separate from the flight animations. RecoverCanvasAndButton
            // checks it so that a widget the column still shows is not reset when a flight ends.
            columnManager.Show(collectTypes);
        }

        /// <summary>
        /// 退出 物品展示
        /// </summary>
        public void Back()
        {
            columnManager.Remove();
        }

        /// <summary>
        /// 检查是否还显示
        /// </summary>
        /// <param name="collectType"></param>
        /// <returns></returns>
        public bool CheckColumn(CollectType collectType)
        {
            // True while the column still displays this type. A raised widget then keeps its
            // sorting order and locks after its flights end.
            return columnManager.Check(collectType);
        }

        /// <summary>
        /// 显示/隐藏 金币
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowCoin(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            // Forwards to the column manager. The offset defaults to zero.
            columnManager.ShowCoin(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 钻石
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowDimond(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowDiamond(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 体力
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowPhysical(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowPhysical(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 钥匙
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowKey(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowKey(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 经验
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowExperience(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowExperience(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 订单
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowOrder(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowOrder(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 家园 
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowDecoration(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowDecoration(enable, showAddImg, offset);
        }

        /// <summary>
        /// 显示/隐藏 副岛体力
        /// </summary>
        /// <param name="enable">启用或隐藏</param>
        /// <param name="showAddImg">是否显示加号图片</param>
        /// <param name="offset">偏移量</param>
        public void ShowSubStamina(bool enable, bool showAddImg, Vector3 offset = new Vector3())
        {
            columnManager.ShowSubstamina(enable, showAddImg, offset);
        }
        /// <summary>
        /// 奖励处理
        /// </summary>
        /// <param name="array">数据列表</param>
        /// <param name="flyTrans">飞行起点</param>
        /// <param name="cb"></param>
        public void GetReward(JArray array, List<Transform> flyTrans, Action cb = null)
        {
            List<int> BubbleList = new List<int>();
            int i = 0;
            foreach (JArray arr in array)
            {
                // Each entry is read as an array whose first element is the item ID and whose
                // second is the amount.
                var itemId = arr[0].AsInt();
                var num = arr[1].AsInt();
                // Entries beyond the end of flyTrans reuse its last transform, so flyTrans must
                // hold at least one transform. Example: with three entries and two transforms, the
                // third entry flies from the second transform.
                Transform trans = flyTrans.Count > i ? flyTrans[i] : flyTrans[flyTrans.Count - 1];
                i++;
                // ID 22 is handled only in this overload; the tuple overload sends it to the
                // default branch.
                switch (itemId)
                {
                    //金币
                    case 1:
                        Client.Ins.Player.AddCoinFly(num, true, trans);
                        break;
                    //钻石
                    case 2:
                        Client.Ins.Player.AddDiamondFly(num, true, trans);
                        break;
                    //体力
                    case 4:
                        Client.Ins.Player.AddEnergyFly(num, true, trans);
                        break;
                    //岛屿粉尘 分割体力数量
                    case 14:
                        Client.Ins.SubPlayer.AddEnergy(num, trans);
                        break;
                    //许愿卡
                    case 17:
                        Client.Ins.Bag.AcquireItemInfo(ItemType.DrawCardTicket).ChangeAmount(num);
                        break;
                    //磁铁BUFF
                    case 22:
                        Client.Ins.Shop.AddMagnetTime(172800);
                        break;
                    default:
                        // Bubble items are added to the forest data at once, and one list entry is
                        // added per unit so the dialog shows each unit. Example: ID 1001 with
                        // amount 3 adds 1001 three times.
                        Client.Ins.MergeForest.AddBubbleItem(itemId, num);

                        for (int j = 0; j < num; j++)
                        {
                            BubbleList.Add(itemId);
                        }

                        break;
                }
            }

            // The 0.8 s delay lets the currency flights started above play before the reward
            // dialog or cb takes over.
            if (BubbleList.Count > 0)
            {
                Singleton<Utility>.Ins.Delay(() =>
                {
                    ShowGetRewardInShopDialog.Show(BubbleList, cb);
                }, 0.8f);
            }
            else
            {
                Singleton<Utility>.Ins.Delay(cb, 0.8f);
            }
        }

        /// <summary>
        /// Tuple version of GetReward. Here flyTrans is optional: when it is null or empty,
        /// currencies are granted without a flight and sub-island energy receives a null transform.
        /// IDs 6 to 10 go to the bag under their own IDs.
        /// </summary>
        public void GetReward(List<(int, int)> list, List<Transform> flyTrans = null, Action cb = null)
        {
            List<int> BubbleList = new List<int>();
            int i = 0;
            foreach (var (itemId, num) in list)
            {
                // canFly is checked on every pass, so a missing or empty flyTrans makes every
                // currency grant skip its flight.
                bool canFly = flyTrans != null && flyTrans.Count > 0;
                Transform trans = null;
                if (canFly)
                {
                    // Uses the same index fallback as the JArray overload: entries past the end
                    // reuse the last transform.
                    trans = flyTrans.Count > i ? flyTrans[i] : flyTrans[flyTrans.Count - 1];
                }

                i++;

                switch (itemId)
                {
                    //金币
                    case 1:
                        Client.Ins.Player.AddCoinFly(num, canFly, trans);
                        break;
                    //钻石
                    case 2:
                        Client.Ins.Player.AddDiamondFly(num, canFly, trans);
                        break;
                    //体力
                    case 4:
                        Client.Ins.Player.AddEnergyFly(num, canFly, trans);
                        break;
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        Client.Ins.Bag.AcquireItemInfo(itemId).ChangeAmount(num);
                        break;
                    //岛屿粉尘 分割体力数量
                    case 14:
                        Client.Ins.SubPlayer.AddEnergy(num, trans);
                        break;
                    //许愿卡
                    case 17:
                        Client.Ins.Bag.AcquireItemInfo(ItemType.DrawCardTicket).ChangeAmount(num);
                        break;
                    // Any ID not matched above is treated as a bubble item, in the same way as the
                    // JArray overload.
                    default:
                        Client.Ins.MergeForest.AddBubbleItem(itemId, num);

                        for (int j = 0; j < num; j++)
                        {
                            BubbleList.Add(itemId);
                        }

                        break;
                }
            }

            // The result dialog and cb follow the same 0.8 s timing as the other overload.
            if (BubbleList.Count > 0)
            {
                Singleton<Utility>.Ins.Delay(() =>
                {
                    ShowGetRewardInShopDialog.Show(BubbleList, cb);
                }, 0.8f);
            }
            else
            {
                Singleton<Utility>.Ins.Delay(cb, 0.8f);
            }
        }
    }
}
