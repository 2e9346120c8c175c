/*
 * Abstract MonoBehaviour base for tutorial guides. It holds one guide's progress (a merge-cell
 * index, a step counter, and active and ended flags) and can load and save that state as JSON or
 * as a PbGuideInfo protobuf message. StartGuide marks the guide active and hands control to the
 * subclass's CheckGuide. The talk helpers show TalkGuideDialog pages from guideData, set the
 * dialog's GuideAction and wait on waitStepDone. The last page's action advances Step and calls
 * CheckGuide again, so subclasses read Step to choose their next action. Other helpers convert
 * positions between cameras and UI, tween the camera, place or remove worker markers, and lock the
 * main buttons.
 */
using System;
using Auth;
using DG.Tweening;
using Google.Protobuf;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Update;
using Object = UnityEngine.Object;

namespace GameClient
{
    /// <summary>
    /// 引导基类
    /// </summary>
    public abstract class BaseGuide : MonoBehaviour
    {
        /// <summary>
        /// 每个引导会在每个大步内额外使用,或者清除
        /// </summary>
        private int _step;

        /// <summary>
        /// Backing field for MergeItemIndex. Its default of 0 is also what InitJsonData uses when
        /// "Index" is missing.
        /// </summary>
        private int mergeItemIndex = 0;

        private bool isActive;

        /// <summary>
        /// Public field behind IsEnd. Code that writes the field directly skips the save call that
        /// the property setter makes.
        /// </summary>
        public bool isEnd;

        /// <summary>
        /// Handshake flag for talk pages. CommonClickFunc and CommonQuitFunc clear it, the dialog's
        /// GuideAction sets it, and the await in CheckTalkGuideStep waits for it to become true.
        /// </summary>
        public bool waitStepDone = false;

        //key
        public string GuideKey = "";

        /// <summary>
        /// Source of the talk pages: RoleLeft, RoleRight, RoleTalk and DesID. DesID.Count sets how
        /// many pages CheckTalkGuideStep shows.
        /// </summary>
        public GuideData guideData;
        /// <summary>
        /// Current talk page within guideData. CheckTalkGuideStep advances it, and nothing in this
        /// class resets it.
        /// </summary>
        public int index;

        /// <summary>
        /// Subclass hook. StartGuide calls it, and so does the quit action after UpStep, so it must
        /// check Step to decide what to show next.
        /// </summary>
        public abstract void CheckGuide();

        /// <summary>
        /// 引导流程开关
        /// </summary>
        protected bool Enable => Client.Ins.Guide.Enable == true;

        /// <summary>
        /// 检测活动引导是否结束
        /// </summary>
        protected bool CantGuide => IsEnd == true;

        /// <summary>
        /// 每个引导会在每个大步内额外使用,或者清除
        /// </summary>
        public int Step
        {
            get => _step;
            set
            {
                _step = value;
                // Every write is saved: each assignment calls SetAndSaveLocalUploadTime on the
                // shared guide object. The other three properties do the same, so setting all four
                // makes four calls.
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            }
        }


        /// <summary>
        /// 需要引导的合成位置
        /// </summary>
        public int MergeItemIndex
        {
            get => mergeItemIndex;
            set
            {
                mergeItemIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            }
        }

        /// <summary>
        /// 单个引导是否开始
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            }
        }

        /// <summary>
        /// 单个引导是否结束
        /// </summary>
        public bool IsEnd
        {
            get => isEnd;
            set
            {
                isEnd = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            }
        }


        /// <summary>
        /// Missing keys read as 0, and flags are stored as ints where any nonzero value means true.
        /// Step is written to its backing field, so restoring it triggers no save, while the other
        /// three values go through their saving setters.
        /// </summary>
        public void InitJsonData(JObject json)
        {
            MergeItemIndex = json["Index"].OptInt(0);
            _step = json["Step"].OptInt(0);
            IsActive = json["Active"].OptInt(0) != 0;
            IsEnd = json["End"].OptInt(0) != 0;
        }

        /// <summary>
        /// Uses the same order as InitJsonData. Step again goes to the backing field, and the
        /// remaining values go through the setters.
        /// </summary>
        public void InitPbData(PbGuideInfo pb)
        {
            MergeItemIndex = pb.Index;
            _step = pb.Step;
            IsActive = pb.Active;
            IsEnd = pb.End;
        }

        /// <summary>
        /// Inverse of InitJsonData. Flags are written as 1 or 0 so that OptInt(0) != 0 reads them
        /// back; for example, active and not ended gives Active=1 and End=0.
        /// </summary>
        public JObject ToJson()
        {
            return new JObject()
            {
                ["Index"] = MergeItemIndex,
                ["Step"] = Step,
                ["Active"] = IsActive ? 1 : 0,
                ["End"] = IsEnd ? 1 : 0
            };
        }

        public PbGuideInfo ToProtobuf()
        {
            return new PbGuideInfo()
            {
                Index = MergeItemIndex,
                Step = this.Step,
                Active = IsActive,
                End = IsEnd
            };
        }

        /// <summary>
        /// 开始引导
        /// </summary>
        public void StartGuide()
        {
            // When the shared skip flag is set, the method returns before any state changes, so
            // IsActive stays as it was.
            if (Client.Ins.Guide.isSkip)
            {
                return;
            }

            // CantGuide reads IsEnd, so a guide that has ended cannot start again unless IsEnd is
            // cleared first.
            if (CantGuide) return;
            //开始时清除所有物品Move状态
            Game.GameManager.Ins.ClearItemMoveStateInGuide(false);
            // IsActive is set before CheckGuide runs, so the subclass already sees itself as
            // active. The setter saves once, and the explicit call after CheckGuide saves again.
            IsActive = true;
            CheckGuide();
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
        }

        /// <summary>
        /// 停止引导
        /// </summary>
        public void StopGuide()
        {
            // Unlike EndGuide, this makes no extra save call and does not refresh the pass card
            // state; the two setters still save.
            IsActive = false;
            IsEnd = true;
        }

        /// <summary>
        /// 结束引导
        /// </summary>
        public virtual void EndGuide()
        {
            IsActive = false;
            IsEnd = true;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Guide);
            // After the guide ends, the main dialog refreshes its pass card state using
            // MergeForest.IsFirstOpenPassCard.
            MainDialog.Ins.RenovatePassCardState(Client.Ins.MergeForest.IsFirstOpenPassCard);
        }


        /// <summary>
        /// 增加引导进度
        /// </summary>
        public void UpStep(int count = 1)
        {
            // Goes through the Step setter, so each increment is saved. Any int is accepted,
            // including a negative count.
            Step += count;
        }

        /// <summary>
        /// 获取新手引导合成格子ID
        /// </summary>
        /// <param name="index"></param>
        public void GetMergeItemIndex(int index)
        {
            // Does the same as assigning MergeItemIndex: it stores the value, saves, and returns
            // nothing.
            MergeItemIndex = index;
        }


        /// <summary>
        /// 传入相机下的坐标,转成UI相机,基于HomeUI下的坐标
        /// </summary>
        /// <param name="itemPos"></param>
        public Vector3 GetPos_MapCameraToMainCamera(Vector3 itemPos)
        {
            // Projects the world point to the screen through the game camera, then maps that point
            // into MainDialog's rect through the UI camera. The out value is a Vector2, so the
            // returned z is 0.
            var screenPos = Game.GameManager.Ins.gameCamera.WorldToScreenPoint(itemPos);
            var localItemPos = RectTransformUtility.ScreenPointToLocalPointInRectangle(
                MainDialog.Ins.GetComponent<RectTransform>(),
                screenPos, FX.EffectManager.Ins.UICamera,
                out var effToPos);
            return effToPos;
        }

        /// <summary>
        /// 得到UGUI下坐标
        /// </summary>
        /// <param name="UIObj"></param>
        /// <returns></returns>
        public Vector3 GetUGUIPos(GameObject UIObj)
        {
            //得到UI物体的坐标
            var screenPos1 = RectTransformUtility.WorldToScreenPoint(FX.EffectManager.Ins.UICamera,
                UIObj.transform.position);
            //再把座标转换到UI父节点的本地座标，使UI隶属于UI
            var localItemPos1 = new Vector2();
            // The UI object's world position goes to the screen through the UI camera, then into
            // UIPool's local space, so the result is relative to UIPool.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                FX.EffectManager.Ins.UIPool.GetComponent<RectTransform>(),
                screenPos1, FX.EffectManager.Ins.UICamera,
                out localItemPos1);

            return localItemPos1;
        }

        /// <summary>
        /// 俩个其他相机坐标转UI相机,UI引导根节点为HomeUi下的父节点
        /// 比如:moduleUI下WorldToScreenPos后的a位置,然后在HomePanl(module的父节点)下的a位置
        /// </summary>
        /// <param name="UIObj"></param>
        /// <returns></returns>
        public Vector3 GetUGUIPos_Home(GameObject UIObj)
        {
            // The object is projected through Camera_Main, then mapped into HomeMainBoard's rect
            // through the UI camera. The returned value is that local point.
            var screenPos = RectTransformUtility.WorldToScreenPoint(Game.CameraManager.Ins.Camera_Main,
                UIObj.transform.position);
            var localItemPos = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                HomeMainBoard.Ins.gameObject.GetComponent<RectTransform>(),
                screenPos, FX.EffectManager.Ins.UICamera, out localItemPos);

            var screenPosA =
                RectTransformUtility.WorldToScreenPoint(FX.EffectManager.Ins.UICamera, localItemPos);
            var effToPos = FX.EffectManager.Ins.UICamera.ScreenToWorldPoint(screenPosA);
            return localItemPos;
        }

        /// <summary>
        /// 直接转掉相机内坐标
        /// </summary>
        /// <param name="UIObj"></param>
        /// <returns></returns>
        public Vector3 GetUGUIPos_NoWiget(GameObject UIObj)
        {
            // Treats localPosition as a world point and projects it through the game camera and
            // back with that same camera, so the result stays in that camera's world space.
            var screenPos = RectTransformUtility.WorldToScreenPoint(Game.GameManager.Ins.gameCamera,
                UIObj.transform.localPosition);
            return Game.GameManager.Ins.gameCamera.ScreenToWorldPoint(screenPos);
        }

        public Vector3 GetWorldToScreenPos(GameObject role)
        {
            var worldToScreenPos = Game.SmoothFollow.Ins.mainCamera.WorldToScreenPoint(role.transform.position);
            // Moves the origin from the bottom-left corner to the screen center, then divides by
            // the canvas scale. For a 1080x1920 screen with scale 2, the point (1080,1920) becomes
            // (540,960) and then (270,480).
            worldToScreenPos = new Vector3(worldToScreenPos.x - Screen.width / 2f,
                worldToScreenPos.y - Screen.height / 2f, worldToScreenPos.z);
            worldToScreenPos /= SUtility.GetCanvasScale();
            return worldToScreenPos;
        }

        /// <summary>
        /// Because this is async void, the caller gets control back at the first await and cannot
        /// wait for the sequence to finish. With DesID.Count=3: page 0 is shown, the click action
        /// is set and event 1 fires; after the click, index becomes 1, event 2 fires and the method
        /// recurses to show page 1. After the next click, index becomes 2 and event 3 fires, and
        /// page 2 is shown with the quit action. With Count=1, the else branch shows page 0 with
        /// the quit action at once.
        /// </summary>
        public async void CheckTalkGuideStep(bool isFirst = false)
        {
            if (index < guideData.DesID.Count - 1)
            {
                TalkGuideDialog.Show(guideData.RoleLeft, guideData.RoleRight, guideData.RoleTalk[0],
                    guideData.RoleTalk[index], guideData.DesID[index].ToString(), isFirst);
                CommonClickFunc();
                if (index == 0)
                {
                    SetStartTalkEvent(1);
                }

                // Suspends until the dialog's GuideAction sets waitStepDone to true.
                await new WaitUntil(() => { return waitStepDone; });
                index++;
                SetStartTalkEvent(index + 1);
                if (index < guideData.DesID.Count - 1)
                {
                    // The recursive call leaves isFirst at its default of false, so only the first
                    // page can receive true.
                    CheckTalkGuideStep();
                }
                else
                {
                    TalkGuideDialog.Show(guideData.RoleLeft, guideData.RoleRight, guideData.RoleTalk[0],
                        guideData.RoleTalk[index], guideData.DesID[index].ToString(), isFirst);
                    CommonQuitFunc();
                }
            }
            else
            {
                TalkGuideDialog.Show(guideData.RoleLeft, guideData.RoleRight, guideData.RoleTalk[0],
                    guideData.RoleTalk[index], guideData.DesID[index].ToString(), isFirst);
                CommonQuitFunc();
            }
        }

        /// <summary>
        /// The flag is cleared before the action is replaced, so a stale true cannot let the next
        /// await pass at once.
        /// </summary>
        public void CommonClickFunc()
        {
            waitStepDone = false;
            TalkGuideDialog.Ins.GuideAction = () => { waitStepDone = true; };
        }

        public void CommonQuitFunc()
        {
            waitStepDone = false;
            // On the last page's click, the dialog closes, the menu goes back, Step advances and
            // is saved, and CheckGuide runs. UpStep comes before CheckGuide so the subclass sees
            // the new step.
            TalkGuideDialog.Ins.GuideAction = () =>
            {
                waitStepDone = true;
                TalkGuideDialog.Ins.CloseAnim();
                ModMenu.Ins.Back(true);
                UpStep();
                CheckGuide();
            };
        }

        private void SetStartTalkEvent(int index)
        {
            // Stat events fire only while Step is 0, for talk indices 1 to 4, on a new device.
            // Index 5, or any click after Step has moved on, sends nothing.
            if (Step == 0 && index > 0 && index <= 4)
            {
                if (LoadingDialog.IsNewDevice)
                {
                    StatEvent customEvent = new StatEvent($"Novice_Guide_Dialogue_{index}");
                    customEvent.Trigger();
                }
            }
        }

        /// <summary>
        /// Both tweens are inserted at time 0, so they run together over 5 seconds. The camera
        /// moves to the target's x and y at z=-10 while the orthographic size moves to 5.
        /// SmoothFollow movement is blocked while the size tween runs. On completion, movement is
        /// allowed again, onDone runs and the final size is stored in UpdateManager.CameraSize.
        /// </summary>
        public void MoveCameraToTarget(Transform transform, Action onDone = null)
        {
            var seq = DG.Tweening.DOTween.Sequence();
            seq.Insert(0,
                Game.SmoothFollow.Ins.mainCamera.transform
                    .DOMove(new Vector3(transform.position.x, transform.position.y, -10), 5f));
            seq.Insert(0, DG.Tweening.DOTween.To(() => Game.SmoothFollow.Ins.mainCamera.orthographicSize,
                    x => Game.SmoothFollow.Ins.mainCamera.orthographicSize = x,
                    5, 5)
                .OnStart(() =>
                    {
                        Game.SmoothFollow.Ins.IsCanMove = false;
                    }
                ).OnComplete(() =>
                {
                    Game.SmoothFollow.Ins.IsCanMove = true;
                    onDone?.Invoke();
                    UpdateManager.CameraSize = Game.SmoothFollow.Ins.mainCamera.orthographicSize;
                }));
        }

        public void ShowWorkMan()
        {
            // Places one FastWorker prefab on each of two fixed grid cells. HideWorkMan looks up
            // the same two indices to remove them.
            var grid = Game.GameManager.Ins.GetGridByIndex(834);
            var grid1 = Game.GameManager.Ins.GetGridByIndex(884);
            Create(grid.transform);
            Create(grid1.transform);
        }

        private void Create(Transform target)
        {
            // The prefab is loaded from Resources on every call and parented to the cell, then
            // scaled and offset within that cell's local space.
            GameObject go =
                GameObject.Instantiate(Resources.Load<GameObject>("Game/Item_Human_FastWorker"), target);
            go.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
            go.transform.localPosition = new Vector3(-0.13f, -0.15f, 0f);
        }

        public void HideWorkMan(CallBack callBack)
        {
            var grid = Game.GameManager.Ins.GetGridByIndex(834);
            var grid1 = Game.GameManager.Ins.GetGridByIndex(884);
            // Finds the markers by Unity's "(Clone)" suffix for instantiated objects. If a marker
            // is not found, it is skipped, and the callback runs either way.
            var tar = grid.transform.Find("Item_Human_FastWorker(Clone)");
            var tar1 = grid1.transform.Find("Item_Human_FastWorker(Clone)");
            if (tar != null)
            {
                Object.Destroy(tar.gameObject);
            }

            if (tar1 != null)
            {
                Object.Destroy(tar1.gameObject);
            }

            callBack?.Invoke();
        }


        /// <summary>
        /// Main dialog nodes that FobidClickBtnsInGuide toggles. An entry may be null when
        /// MainDialog has not assigned that node.
        /// </summary>
        private GameObject[] GetAllMainBtns()
        {
            var allBtns = new GameObject[]
            {
                MainDialog.Ins.guide_Experience,
                MainDialog.Ins.guide_Level,
                MainDialog.Ins.guide_Woker,
                MainDialog.Ins.guide_Energy,
                MainDialog.Ins.guide_Key,
                MainDialog.Ins.guide_Coin,
                MainDialog.Ins.guide_Diamond,
                MainDialog.Ins.guide_Options,
                MainDialog.Ins.guide_Order,
                MainDialog.Ins.guide_Atlas,
                MainDialog.Ins.ShopNode,
                MainDialog.Ins.ObjPreviewEntrance,
                MainDialog.Ins.guide_Task,
                MainDialog.Ins.guide_DailyTask,
                MainDialog.Ins.guide_Shovel,
                MainDialog.Ins.guide_Reward,
            };
            return allBtns;
        }

        /// <summary>
        /// Passing false disables the buttons and true enables them. Null entries and nodes without
        /// a Button are skipped. Collection is handled separately, and RefreshBtnWho runs after all
        /// the changes.
        /// </summary>
        public void FobidClickBtnsInGuide(bool isCanClick)
        {
            foreach (var button in GetAllMainBtns())
            {
                if (button == null) continue;

                if (button.GetComponent<Button>())
                    button.GetComponent<Button>().interactable = isCanClick;
            }

            if (MainDialog.Ins.Collection)
                MainDialog.Ins.Collection.GetComponent<Button>().interactable = isCanClick;

            MainDialog.Ins.RefreshBtnWho();
        }
    }
}
