/*
 * Drives one landmark building in the scene. It reads the building's info and data from
 * Client.Ins.TerrainBuilding and shows the locked, unlocked or NPC visuals, bubbles and upgrade
 * button that fit its state and star level. Taps on the building and its bubbles first pass
 * camera, touch and guide checks, and only then open dialogs, collect rewards or start the rebuild
 * and upgrade coroutines. Those coroutines tell the client module about the change only after
 * their animation ends. Update polls every frame to toggle the production effects from star 3 on,
 * and a ring-by-ring grid search points an arrow at the nearest reachable obstacle.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FX;
using GameClient;
using TMPro;
using UnityEngine;
using XUI;

namespace Game
{
    //地标建筑
    public class TerrainBuilding : MonoBehaviour
    {
        /// <summary>
        /// Key for this building's info and data in Client.Ins.TerrainBuilding and for
        /// TerrainBuildingManager's dictionary; rewardID is also derived from it.
        /// </summary>
        public int BuildingID;  //地标建筑ID
        /// <summary>
        /// Filled by Init and null until then, which is why Update checks it before reading Star.
        /// </summary>
        public TerrainBuildingInfo BuildingInfo;   //地标建筑信息
        public GameObject PointArrow;     //地标建筑指引箭头

        public GameObject obj_Lock;        //未解锁状态
        public GameObject obj_Unlock;      //解锁未升级状态
        public GameObject obj_HaveNPC;     //已升级状态
        public GameObject obj_BubbleFather;   //主气泡父物体
        public Transform trans_BubblePosLock;   //修复气泡位置
        public Transform[] trans_BubblePosHaveNPC;   //升级气泡位置
        public UpgradeBubble obj_UpgradeBubble;    //修复、升级气泡
        public AutoHideBubble obj_BubbleProduce;   //生产信息气泡
        public TextMeshPro txt_Strength;       //战力
        public RewardBubble obj_BubbleReward;       //奖励气泡
        public SpriteRenderer img_Reward;           //奖励图标
        public AutoHideBubble obj_BubbleHelp;       //援助气泡

        public Transform trans_CameraCenter;   //相机中心位置(建筑顶部中心位置)
        public GameObject obj_BtnUpgrade;    //升级按钮
        /// <summary>
        /// Indexed by BuildingInfo.Star: RefreshLockState shows only the entry at Star, and
        /// UpgradeAnim grows the entry at Star + 1.
        /// </summary>
        public GameObject[] obj_LevelBuildings;     //不同等级的酒吧集
        /// <summary>
        /// Keeps UseWoodTransparent and CancelWoodTransparent from running twice in a row, so only
        /// one looping sequence exists at a time.
        /// </summary>
        private bool isBuildingTransparent;      //木材点击时建筑是否半透明

        public SpriteRenderer[] Sprite_SpeedDragTP;   //木材点击时建筑变半透明
        public SpriteRenderer[] Sprite_Grids;        //木材点击时显示建筑范围方格
        /// <summary>
        /// Created in UseWoodTransparent, loops without end, and is killed in
        /// CancelWoodTransparent.
        /// </summary>
        private Sequence AnimGrid;                  //木材点击建筑变半透明和建筑范围方格多次显示和隐藏动画
        public GameObject obj_BuildingsFather;       //建筑父物体，用于移动缩放
        /// <summary>
        /// Set while ProduceAnim plays; OnBtnProduceClick ignores taps until the sequence's
        /// OnComplete clears it.
        /// </summary>
        private bool isBuildingAnimPlaying;     //整个建筑跳动动画是否播放中   
        public GameObject FX_ProduceCD;      //生产CD特效
        public GameObject FX_ProduceFinish;    //生产完成特效
        /// <summary>
        /// The item ID of this building's reward, offset by 18: BuildingID 1 gives 18 and
        /// BuildingID 3 gives 20. RefreshRewardState subtracts 18 again to index the icon array, so
        /// the icon index equals BuildingID - 1.
        /// </summary>
        private int rewardID => BuildingID - 1 + 18;    //奖励ID
        public Spine.Unity.SkeletonAnimation spineCharacter;    //spine动画
        /// <summary>
        /// These three groups are drawn 1, 2 and 3 sorting orders below the spine character; the
        /// values are set in SetSortingLayer.
        /// </summary>
        public SpriteRenderer[] SpriteRendererSort1;        //圆靠脚
        public SpriteRenderer[] SpriteRendererSort2;        //单方格正中心
        public SpriteRenderer[] SpriteRendererSort3;        //双方格中间
        public TerrainBuildingProcess Process;
        /// <summary>
        /// 初始化地标建筑
        /// </summary>
        public void Init()
        {
            // Info is fetched first, because every later step, including SetSortingLayer's data
            // lookup and RefreshLockState, depends on this building's ID and info.
            BuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(BuildingID);
            isBuildingTransparent = false;
           // The grid outlines stay hidden until wood use shows them.
           foreach (var item in Sprite_Grids)
           {
                item.gameObject.SetActive(false);
           }
            isBuildingAnimPlaying = false;
            SetSortingLayer();
            RefreshLockState();
            // The process object is visible only from star 3; after this, Update keeps it in sync
            // every frame.
            Process.gameObject.SetActive(BuildingInfo.Star >= 3);
        }

        private void Update()
        {
            // Runs every frame, so these effects follow the building's state without any explicit
            // refresh call.
            if (BuildingInfo != null && BuildingInfo.Star >= 3)
            {
                Process.gameObject.SetActive(true);
                // While production is possible, the finish effect shows only when CollectID holds
                // this building's rewardID; otherwise the cooldown effect shows instead.
                if (BuildingInfo.CanProduce())
                {
                    FX_ProduceCD.SetActive(false);
                    FX_ProduceFinish.SetActive(Client.Ins.TerrainBuilding.CollectID.Contains(rewardID));
                }
                else
                {
                    FX_ProduceCD.SetActive(true);
                    FX_ProduceFinish.SetActive(false);
                }
            }
            else
            {
                Process.gameObject.SetActive(false);
                FX_ProduceCD.SetActive(false);
                FX_ProduceFinish.SetActive(false);
            }
        }

        public void SetSortingLayer()
        {
            TerrainBuildingData _data = Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
            // Buildings that cover a higher MaxGrid get a lower sorting order and are drawn
            // behind. For example, 200 grid items and MaxGrid 150 give order 50 for the character
            // and 49, 48 and 47 for the three sprite groups.
            int layer = GameManager.Ins.AllGridItems.Count - _data.MaxGrid;
            spineCharacter.GetComponent<MeshRenderer>().sortingOrder = layer;
            foreach (var item in SpriteRendererSort1)
            {
                item.sortingOrder = layer - 1;
            }
            foreach (var item in SpriteRendererSort2)
            {
                item.sortingOrder = layer - 2;
            }
            foreach (var item in SpriteRendererSort3)
            {
                item.sortingOrder = layer - 3;
            }
        }

        //刷新建筑锁定情况
        public void RefreshLockState()
        {
            // Each state switches exactly one of the lock, unlock and NPC objects on and sets the
            // bubbles, upgrade button and character to match.
            switch (BuildingInfo.BuildingState)
            {
                case TerrainBuildingState.Lock:    //未解锁
                    obj_Lock.SetActive(true);
                    obj_Unlock.SetActive(false);
                    obj_HaveNPC.SetActive(false);
                    // A locked building shows no upgrade or reward bubble and no upgrade button.
                    obj_UpgradeBubble.Despawn();
                    obj_BubbleReward.Despawn();
                    obj_BtnUpgrade.SetActive(false);
                    spineCharacter.gameObject.SetActive(false);
                    break;
                case TerrainBuildingState.Unlock:  //已解锁
                    obj_Lock.SetActive(false);
                    obj_Unlock.SetActive(true);
                    obj_HaveNPC.SetActive(false);
                    // The rebuild bubble spawns only once the raw materials are full. Its position
                    // is set before Init, and its preview shows the first level sprite,
                    // SpriteLv[0].
                    if (BuildingInfo.IsRawMaterialFull())
                    {
                        RefreshBubbleFatherPos();
                        obj_UpgradeBubble.Init();
                        TerrainBuildingData _data= Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
                        obj_UpgradeBubble.imgNextBuilding.sprite = Utility.Ins.GetSpriteByResourcesID(_data.SpriteLv[0]);
                    }
                    else
                    {
                        obj_UpgradeBubble.Despawn();
                    }
                    // The bubble's buttons are set whether or not the bubble spawned, so a later
                    // Init shows rebuild rather than upgrade.
                    obj_UpgradeBubble.obj_BubbleBtnRebuild.SetActive(true);
                    obj_UpgradeBubble.obj_BubbleBtnUpgrade.SetActive(false);
                    obj_BubbleReward.Despawn();
                    obj_BtnUpgrade.SetActive(true);
                    // The character appears as soon as any raw material has been delivered.
                    spineCharacter.gameObject.SetActive(BuildingInfo.RawMaterialNum > 0);
                    break;
                case TerrainBuildingState.HaveNPC:    //有NPC
                    obj_Lock.SetActive(false);
                    obj_Unlock.SetActive(false);
                    obj_HaveNPC.SetActive(true);
                    obj_UpgradeBubble.obj_BubbleBtnRebuild.SetActive(false);
                    obj_UpgradeBubble.obj_BubbleBtnUpgrade.SetActive(true);
                    // Decides between the reward bubble and the upgrade bubble for this state.
                    RefreshRewardState();
                    spineCharacter.gameObject.SetActive(true);
                    // Only the model for the current star stays active; for example, Star 2 shows
                    // obj_LevelBuildings[2].
                    for (int i = 0; i < obj_LevelBuildings.Length; i++)
                    {
                        obj_LevelBuildings[i].SetActive(i == BuildingInfo.Star);
                    }
                    break;
            }
        }

        //获取奖励
        private List<int> GetReward()
        {
            // Keeps one entry for each occurrence of rewardID in CollectID, so duplicates count
            // separately and the count is the number of pending rewards. The list is empty when
            // there are none.
            List<int> reward = new List<int>();
            foreach (var item in Client.Ins.TerrainBuilding.CollectID)
            {
                if (item == rewardID)
                {
                    reward.Add(item);
                }
            }
            return reward;
        }

        //刷新奖励状态
        public void RefreshRewardState()
        {
            // A pending reward takes precedence: while it exists, the upgrade bubble and upgrade
            // button stay hidden.
            if (GetReward().Count > 0)
            {
                RefreshBubbleFatherPos();
                obj_BubbleReward.Init();
                // rewardID - 18 equals BuildingID - 1, so building 1 uses icon 0.
                img_Reward.sprite = Process.spRewardIcon[rewardID-18];
                obj_UpgradeBubble.Despawn();
                obj_BtnUpgrade.SetActive(false);
            }
            else
            {
                obj_BubbleReward.Despawn();
                if (BuildingInfo.IsRawMaterialFull())
                {
                    RefreshBubbleFatherPos();
                    obj_UpgradeBubble.Init();
                    TerrainBuildingData _BuildingData = Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
                    // The preview shows the next level's sprite; at Star 1 this reads SpriteLv[2].
                    obj_UpgradeBubble.imgNextBuilding.sprite = Utility.Ins.GetSpriteByResourcesID(_BuildingData.SpriteLv[BuildingInfo.Star+1]);
                }
                else
                {
                    obj_UpgradeBubble.Despawn();
                }
                // The upgrade button is offered only below star 3; from star 3 on,
                // OnBtnProduceClick opens the processing dialog instead.
                obj_BtnUpgrade.SetActive(BuildingInfo.Star<3);
            }

            //酒吧特殊引导
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.Guide18.IsActive 
            && Client.Ins.Guide.NowGuidingSmallStep(17) == 4)
            {
                // During guide step 17 at small step 4, each refresh lets Guide18 re-check whether
                // it can continue.
                Client.Ins.Guide.Guide18.CheckGuide();
            }
        }

        //刷新气泡父物体位置
        public void RefreshBubbleFatherPos()
        {
            // Unlocked buildings use the repair position. Every other state indexes
            // trans_BubblePosHaveNPC by Star, so that array needs an entry for each star that can
            // be reached.
            if (BuildingInfo.BuildingState == TerrainBuildingState.Unlock)
            {
                obj_BubbleFather.transform.position = trans_BubblePosLock.position;
            }
            else
            {
                obj_BubbleFather.transform.position = trans_BubblePosHaveNPC[BuildingInfo.Star].position;
            }
        }

        //点击升级按钮
        public void OnBtnUpgradeClick()
        {
            // The guide arrow is hidden on any tap, even when the checks below reject it.
            PointArrow.SetActive(false);
            // Outside a guide, a camera that cannot move is treated as a repeated click. Inside
            // guide big steps 12, 13 and 17, the button does nothing.
            if (!Client.Ins.Guide.IsGuiding && !SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("重复点击");
                return;
            }
            if (Client.Ins.Guide.IsGuiding && (Client.Ins.Guide.NowGuidingBigStep == 12 || Client.Ins.Guide.NowGuidingBigStep == 13 || Client.Ins.Guide.NowGuidingBigStep == 17))
            {
                return;
            }
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }
            // The zoom scales with screen height relative to 1080 and with canvas scale: 1080
            // pixels at canvas scale 1 give 5, and 2160 pixels give 10.
            SmoothFollow.Ins.MoveToTerrainBuildingAndScale(trans_CameraCenter,5f * Screen.height / 1080f / SUtility.GetCanvasScale());
            SmoothFollow.Ins.SetTipsHideState(false);
            //面板出现
            UI.TerrainBuildingUpgradeBoard.Show(BuildingID);
        }

        //点击修复气泡
        public void OnBtnBubbleRebuildClick()
        {
            PointArrow.SetActive(false);
            // Unlike the upgrade button, this bubble has no guide exception, so a blocked camera
            // always rejects the tap.
            if (!SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("上面有界面");
                return;
            }
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }
            RebuildBuilding();
        }

        //修复地标建筑
        public void RebuildBuilding()
        {
            // Runs the rebuild as a coroutine on this MonoBehaviour, so the rebuild stops if this
            // object is disabled midway.
            PointArrow.SetActive(false);
            //播放建筑修复动画
            StartCoroutine(RebuildAnim());
        }

        private System.Collections.IEnumerator RebuildAnim()
        {
            // Timeline: mask on, effect, 0.1 s wait, unlocked model shrinks over 0.4 s, level 0
            // model grows to 1.4 over 0.5 s and settles to 1 over 0.15 s, 1 s wait, then mask off,
            // dialog shown and client told. The client module learns of the rebuild only at the
            // very end.
            obj_BtnUpgrade.SetActive(false);
            obj_UpgradeBubble.Despawn();
            //播放施工动画
            UI.MainDialog.Ins.SetClickMaskState(true);
            // The construction effect sits 2 units below the camera centre, which is the top of
            // the building.
            EffectManager3D.Ins.PlayEffect("FX/Reconstruction", trans_CameraCenter.position  + new Vector3(0, -2f, 0), 1f, this.transform, 1.5f);
            yield return new WaitForSeconds(0.1f);
            obj_Unlock.transform.DOScale(0, 0.4f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.4f);
            //从小到大播放建筑
            for (int i = 0; i < obj_LevelBuildings.Length; i++)
            {
                // Only the level 0 model is active, so the rebuilt building always starts at the
                // lowest level.
                obj_LevelBuildings[i].SetActive(i == 0);
            }
            obj_HaveNPC.SetActive(true);
            obj_HaveNPC.transform.localScale = Vector3.zero;
            obj_HaveNPC.transform.DOScale(1.4f, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
            {
                obj_HaveNPC.transform.DOScale(1f, 0.15f);
            });
            yield return new WaitForSeconds(1f);
            UI.MainDialog.Ins.SetClickMaskState(false);
            //修复完成界面弹出
            UI.TerrainBuildingUpgradeSuccessDialog.Show(BuildingID);
            Client.Ins.TerrainBuilding.RebuildBuilding(BuildingID);
        }

        //点击升级气泡
        public void OnBtnBubbleUpgradeClick()
        {
            PointArrow.SetActive(false);
            if (!SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("上面有界面");
                return;
            }
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }
            UpgradeBuilding();
        }

        //升级地标建筑
        public void UpgradeBuilding()
        {
            PointArrow.SetActive(false);
            //播放建筑升级动画
            StartCoroutine(UpgradeAnim());
        }

        /// <summary>
        /// Same timeline as RebuildAnim, but the swap goes from the model at Star to the model at
        /// Star + 1.
        /// </summary>
        private System.Collections.IEnumerator UpgradeAnim()
        {
            obj_BtnUpgrade.SetActive(false);
            obj_UpgradeBubble.Despawn();
            //播放施工动画
            UI.MainDialog.Ins.SetClickMaskState(true);
            EffectManager3D.Ins.PlayEffect("FX/Reconstruction", trans_CameraCenter.position  + new Vector3(0, -2f, 0), 1f, this.transform, 1.5f);
            yield return new WaitForSeconds(0.1f);
            obj_LevelBuildings[BuildingInfo.Star].transform.DOScale(0, 0.4f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.4f);
            // This is computed before UpgradeBuilding is called below, so it is the old star plus
            // one; for example, star 1 grows model 2.
            int nextlevel = BuildingInfo.Star + 1;
            obj_LevelBuildings[nextlevel].SetActive(true);
            obj_LevelBuildings[nextlevel].transform.localScale = Vector3.zero;
            obj_LevelBuildings[nextlevel].transform.DOScale(1.4f, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
            {
                obj_LevelBuildings[nextlevel].transform.DOScale(1f, 0.15f);
            });
            yield return new WaitForSeconds(1f);
            UI.MainDialog.Ins.SetClickMaskState(false);
            //升级完成界面弹出
            UI.TerrainBuildingUpgradeSuccessDialog.Show(BuildingID);
            Client.Ins.TerrainBuilding.UpgradeBuilding(BuildingID);
        }

        //点击产出按钮(领取奖励)
        public void OnBtnProduceClick()
        {
            PointArrow.SetActive(false);
            //酒吧引导
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 17 && 
             (Client.Ins.Guide.NowGuidingSmallStep(17) == 1 || Client.Ins.Guide.NowGuidingSmallStep(17) == 3))
            {
                Debug.Log("引导点击");
            }
            else if (Client.Ins.Guide.Guide29.IsStayGuide(1))
            {
                Debug.Log("引导点击");
            }
            else if (!SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("重复点击");
                return;
            }
            // This check applies in every case, including during the guide, so taps during the
            // ProduceAnim bounce are dropped.
            if (InputManager.Ins.IsTouchOnUI || isBuildingAnimPlaying)
            {
                return;
            }
            List<int> reward = GetReward();
            // Collecting adds one item per pending entry and removes them all. For example, two
            // entries of 20 in CollectID add 2 of item 20 and clear both entries.
            if (reward.Count > 0)
            {
                //获取奖励
                Client.Ins.Bag.AcquireItemInfo(rewardID).ChangeAmount(reward.Count);
                //清空奖励
                Client.Ins.TerrainBuilding.CollectID.RemoveAll((i) => { return i == rewardID; });
                RefreshRewardState();
                return;
            }
            // With full raw materials the rebuild or upgrade bubble handles the building, so the
            // tap does nothing.
            if (BuildingInfo.IsRawMaterialFull()) return;
            // From star 3 on, the tap opens the processing dialog, first closing Guide29's other
            // page if that guide is waiting.
            if (BuildingInfo.Star >= 3)
            {
                if (Client.Ins.Guide.Guide29.IsStayGuide())
                {
                    Client.Ins.Guide.Guide29.CloseOtherPage();
                }
                UI.TerrainBuildingProcessingDialog.Show(BuildingID);
                return;
            }
            RefreshBubbleFatherPos();
            // Below star 3, the tap acts like the upgrade button, but only while that button is
            // shown.
            if (obj_BtnUpgrade.activeSelf)
            {
                OnBtnUpgradeClick();
            }
        }

        public void OpenProduceBubble()
        {
            PointArrow.SetActive(false);
            HideGuideDialogs();
            // Marks this building as the manager's chosen building before InputManager confirms
            // the selection, then places and shows the production bubble and advances the bar
            // guide.
            TerrainBuildingManager.Ins.ChooseTerrainBuilding = this;
            InputManager.Ins.OnComfirmSelectBuilding();
            RefreshBubbleFatherPos();
            obj_BubbleProduce.Init();

            NextGuiding();
        }

        //点击生产气泡，查看生产相关信息
        public void OnBtnBubbleProduceClick()
        {
            PointArrow.SetActive(false);
            // 酒吧引导
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 17 && Client.Ins.Guide.NowGuidingSmallStep(17) == 2)
            {
                Debug.Log("引导点击");
            }
            else if (!SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("重复点击");
                return;
            }
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }
            // After the checks, the tap only hides the guide dialogs.
            HideGuideDialogs();
        }

        //建筑持续生产动画
        public void ProduceAnim()
        {
            // A squash-and-stretch of the building parent lasting 0.2 + 4 × 0.3 = 1.4 s. The
            // reward state refreshes only when it completes, so a new reward bubble appears after
            // the bounce.
            isBuildingAnimPlaying = true;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(obj_BuildingsFather.transform.DOScale(new Vector3(1.1f, 0.92f, 1f), 0.2f));
            sequence.Append(obj_BuildingsFather.transform.DOScale(new Vector3(0.92f, 1.1f, 1f), 0.3f));
            sequence.Append(obj_BuildingsFather.transform.DOScale(new Vector3(1.1f, 0.92f, 1f), 0.3f));
            sequence.Append(obj_BuildingsFather.transform.DOScale(new Vector3(0.92f, 1.1f, 1f), 0.3f));
            sequence.Append(obj_BuildingsFather.transform.DOScale(Vector3.one, 0.3f));
            sequence.OnComplete(() =>
            {
                isBuildingAnimPlaying = false;
                RefreshRewardState();
                //酒吧引导
                if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 17 && Client.Ins.Guide.NowGuidingSmallStep(17) == 3)
                {
                    // At guide small step 3, the click mask is lifted and Guide18 re-checked only
                    // once the bounce ends.
                    UI.MainDialog.Ins.SetClickMaskState(false);
                    Client.Ins.Guide.Guide18.CheckGuide();
                }
            });
        }

        //点击援助气泡，查看援助相关信息
        public void OnBtnBubbleHelpClick()
        {
            // Only the checks run; a tap that passes them has no further effect here.
            PointArrow.SetActive(false);
            if (!SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("重复点击");
                return;
            }
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }
        }

        //木材使用时建筑显示半透明
        public void UseWoodTransparent()
        {
            // The building sprites drop to half alpha, and every grid sprite fades to 0.4 over 0.7
            // s and back to 1 over the next 0.7 s, with the loop repeated without end by
            // SetLoops(-1).
            if (isBuildingTransparent == false)
            {
                isBuildingTransparent = true;
                foreach (var item in Sprite_SpeedDragTP)
                {
                    item.color = new Color(1, 1, 1, 0.5f);
                }
                //木材使用时建筑样式，建筑外背景渐变显示隐藏循环播放
                AnimGrid = DOTween.Sequence();
                foreach (var item in Sprite_Grids)
                {
                    item.gameObject.SetActive(true);
                    // Every grid tween is inserted at time 0, so all outlines pulse together in a
                    // 1.4 s cycle.
                    AnimGrid.Insert(0, item.DOFade(0.4f, 0.7f)).Insert(0.7f, item.DOFade(1f, 0.7f));
                }
                AnimGrid.SetLoops(-1);
            }
        }

        //取消木材时建筑透明
        public void CancelWoodTransparent()
        {
            if (isBuildingTransparent == true)
            {
                isBuildingTransparent = false;
                // The loop is killed before the grids are hidden, so no tween keeps driving them
                // while they are inactive.
                AnimGrid.Kill();
                foreach (var item in Sprite_SpeedDragTP)
                {
                    item.color = Color.white;
                }
                foreach (var item in Sprite_Grids)
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        //探索区域列表
        private List<GridItem> SearchedGridList = new List<GridItem>();
        //搜索过的区域列表
        private List<GridItem> HistoryGrid = new List<GridItem>();

        //加速寻找最佳路线
        public void OnBtnFindBestPathClick()
        {
            // Breadth-first search outward from the building's own grids; both lists are cleared
            // so each tap starts a fresh search.
            SearchedGridList.Clear();
            HistoryGrid.Clear();
            TerrainBuildingData _data = Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
            // The search runs only when the area in the building's first MapID entry is in the
            // unlocked fog areas.
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)_data.MapID[0]))
            {
                Debug.Log("区域未解锁");
                return;
            }
            List<int> MapGrids = _data.MapGridID;
            for (int i = 0; i < MapGrids.Count; i++)
            {
                var item = GameManager.Ins.AllGridItems[MapGrids[i]];
                SearchedGridList.Add(item);
            }

            var dex = CheckGrid();
            // Each round checks the current ring, then spreads one ring outward. It ends on a
            // match or when no unvisited grid is left to reach.
            while (dex == null && SearchedGridList.Count > 0)
            {
                SpreadGrid();
                dex = CheckGrid();
            }

            // The first match in the nearest ring wins, so the arrow marks an obstacle with the
            // fewest steps from the building.
            if (dex != null)
            {
                PosArrowGrid(dex);
            }
            else
            {
                Debug.LogError("未找到解锁方格");
            }
        }

        /// <summary>
        /// Joins the names of the current ring with commas, for example "A,B,C", with no trailing
        /// comma; an empty ring gives an empty string.
        /// </summary>
        public string PrintSearchGrids()
        {
            string s = "";
            for (int i = 0; i < SearchedGridList.Count; i++)
            {
                s += SearchedGridList[i].name;
                if (i != SearchedGridList.Count - 1)
                {
                    s += ",";
                }
            }
            return s;
        }

        private GridItem CheckGrid()
        {
            foreach (var item in SearchedGridList)
            {
                // A target is a grid out of fog and not blocked that holds an item whose goods
                // count as an obstacle.
                if (!item.gridInfo.IsFogLock 
                && item.gridInfo.CurrentItem != null 
                && item.gridInfo.CurrentItem.goods.IsObstacle() 
                && !item.IsBlock)
                {
                    return item;
                }
            }
            return null;
        }

        private void SpreadGrid()
        {
            // The current ring is recorded as visited before its neighbours are gathered, so no
            // grid is entered twice.
            foreach (var item in SearchedGridList)
            {
                HistoryGrid.Add(item);
            }
			List<GridItem> list_temp = new List<GridItem>();
			foreach (var item in SearchedGridList)
			{
				foreach (var index in item.aroundGrids)
				{
					var temp = GameManager.Ins.AllGridItems[index];
					// A neighbour joins the next ring only if it is unvisited, not already
					// gathered, out of fog and a real grid. Fogged grids therefore also stop the
					// spread.
					if (!HistoryGrid.Contains(temp) 
                    && !list_temp.Contains(temp)
                    && !temp.gridInfo.IsFogLock 
                    && temp.gridInfo.IsGrid)
					{
						list_temp.Add(temp);
					}
				}
			}
			// The gathered neighbours replace the ring; when none qualify, the list becomes empty
			// and the search loop ends.
			SearchedGridList = list_temp;
        }

        /// <summary>
        /// Blocks a second arrow until the first arrow's completion callback clears it.
        /// </summary>
        private bool playArrow = false;
        private void PosArrowGrid(GridItem grid)
        {
            if (playArrow) { return; }
            playArrow = true;
            grid.gridInfo.CurrentItem.mHUDDisplay.InitArrowTips(grid.gridInfo.CurrentItem.transform, grid.gridInfo.CurrentItem, Utility.ArrowTipsStyle.Rightdown, 3,0, 1, new CallBack(() =>
            {
                playArrow = false;
            }));
        }

        //酒吧引导隐藏引导面板
        private void HideGuideDialogs()
        {
            // This applies only during bar guide big step 17, and each singleton is checked for
            // existence before use.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 17)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }
                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }
            }
        }

        //酒吧引导进行下一步
        private void NextGuiding()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 17)
            {
                // Advances Guide18 by one small step and immediately re-checks it, so the next
                // guide prompt shows without waiting.
                Client.Ins.Guide.Guide18.UpStep(1);
                Client.Ins.Guide.Guide18.CheckGuide();
            }
        }

		public void ShowArrowTip()
		{
			// Places the arrow effect one unit to the right of the bubble parent and under this
			// building's transform.
			Vector3 pos = obj_BubbleFather.transform.position + new Vector3(1,0,0);
			
			EffectManager3D.Ins.ArrowEffect(pos, -45, 3, null, this.transform);
		}
    }
}
