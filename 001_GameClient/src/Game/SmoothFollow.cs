/*
 * Pans and zooms an orthographic map camera from touch input, and runs scripted camera moves.
 * Update reads EasyTouch events to maintain a target position, cameraPos, and shifts it by the
 * world-space drag delta while a finger is down. SetCameraLimitSize, called from LateUpdate, eases
 * the camera toward that target with SmoothDamp and clamps it to bounds that tighten as the zoom
 * size grows. Pinching tweens orthographicSize, and LerpPinch pulls it back near the size limits.
 * Scripted moves clear IsCanMove, which makes Update and LateUpdate skip drag handling. The size
 * is written to UpdateManager.CameraSize, which Awake reads back on a reload.
 */
using System;
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using GameClient;
using HedgehogTeam.EasyTouch;
using UnityEngine.EventSystems;
using XPlugin.Update;
using Sequence = DG.Tweening.Sequence;

namespace Game
{
    public class SmoothFollow : Singleton<SmoothFollow>
    {
        /// <summary>
        /// Edge-scroll step set by SetMoveDir. Update adds it to the camera each frame only while
        /// panning is blocked and GameManager reports an item being dragged.
        /// </summary>
        private Vector3 _moveDir = Vector3.zero;
        [SerializeField] public Camera mainCamera;
        /// <summary>
        /// Size recorded before a scripted zoom, so BackFromTerrainBuilding and the guide sequence
        /// can tween back to it.
        /// </summary>
        private float historyCameraSize;
        private Sequence Anim_CameraMove;
        /// <summary>
        /// Target position that SetCameraLimitSize eases toward; its z becomes the camera's z.
        /// </summary>
        private Vector3 cameraPos;

        public float dragMoveTime = 0.1f;
        public float endDragMoveTime = 0.3f;
        public float XorthographicSize = 50;
        public float YorthographicSize = 35;
        public DisplayHUD universalHud;

        /// <summary>
        /// Scales the pinch delta into a size change in PinchCamera.
        /// </summary>
        [Header("地图缩放速度")] private float speedCameraPinch = 0.45f;

        [Header("摄像机最大缩放边界")] [Range(2, 15)]
        public float cameraSizeLimitMax = 7.5f;

        [Header("摄像机最小缩放边界")] public float cameraSizeLimitMin = 3f;

        /// <summary>
        /// The pinch zoom tween. The two lerp tweens below pull the size back toward the limits,
        /// and a new pinch kills all three so only one drives the size.
        /// </summary>
        TweenerCore<float, float, FloatOptions> sizeTween;
        TweenerCore<float, float, FloatOptions> sizeLerpTween_1;
        TweenerCore<float, float, FloatOptions> sizeLerpTween_2;

        private bool _isCanMove = true;
        private bool _isWorkerMove;

        public bool IsCanMove
        {
            get => _isCanMove;
            // Also ends any drag and resyncs cameraPos to the current position, so the camera does
            // not ease back to a stale target when panning resumes.
            set
            {
                isTouchDown = false;
                cameraPos = mainCamera.transform.position;
                _isCanMove = value;
            }
        }

        public bool IsWorkerMove
        {
            get => _isWorkerMove;
            set
            {
                _isWorkerMove = value;
            }
        }

        /// <summary>
        /// Set by a pinch, so the following touch-up keeps the touch treated as down and re-bases
        /// the drag on the current pointer instead of gliding.
        /// </summary>
        private bool stopMoveCamera;
        private bool isCanDrag = true;

        protected override void Awake()
        {
            base.Awake();
            IsCanMove = true;
            var savedCameraSize = Client.Ins.Game.SavedCameraSize;
            // A positive saved size wins, otherwise 4.3. On a reload the size already in
            // UpdateManager is used and nothing is written back.
            var camerSizeDefault = savedCameraSize > 0 ? savedCameraSize : 4.3f;
            var size = Client.IsReload ? UpdateManager.CameraSize : camerSizeDefault;
            if (!Client.IsReload)
            {
                UpdateManager.CameraSize = mainCamera.orthographicSize = size;
            }
            else
            {
                mainCamera.orthographicSize = UpdateManager.CameraSize;
            }
        }

        public bool CheckGuiRaycast()
        {
            // Input.GetTouch(0) needs at least one active touch.
            return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }

        private bool isTouchDown = false;
        private Vector3 curMousePos;
        private Vector3 offsetPos;
        private Vector3 currentVelocity = Vector3.zero;

        /// <summary> 更新地图位置 </summary>
        private void Update()
        {
            // With panning blocked, drag state is dropped. While an item is dragged, the camera is
            // pushed by _moveDir and cameraPos follows, so the smoothing step does not pull it
            // back. The item's UpdatePos runs after the camera has moved.
            if (!isCanDrag || !IsCanMove)
            {
                isTouchDown = false;
                if (Singleton<GameManager>.Ins.IsDraggingItem())
                {
                    mainCamera.transform.position += _moveDir;
                    cameraPos = mainCamera.transform.position;
                    Singleton<GameManager>.Ins.DraggingItem.UpdatePos();
                    SetCameraLimitSize();
                }

                return;
            }

            switch (EasyTouch.current.type)
            {
                // Records the pointer and camera position as the drag origin, and kills camera
                // transform tweens so a running scripted move does not fight the drag.
                case EasyTouch.EvtType.On_TouchStart:
                    isTouchDown = true;
                    curMousePos = Input.mousePosition;
                    cameraPos = mainCamera.transform.position;
                    offsetPos = Vector3.zero;
                    mainCamera.transform.DOKill(false);
                    break;
                case EasyTouch.EvtType.On_TouchUp:
                    // After a pinch the touch stays "down" and the drag origin is reset. Otherwise
                    // the target is pushed ahead by a tenth of the SmoothDamp velocity to give a
                    // short glide; for example, a velocity of (20,0,0) adds (2,0,0).
                    isTouchDown = stopMoveCamera;
                    if (stopMoveCamera)
                    {
                        stopMoveCamera = false;
                        curMousePos = Input.mousePosition;
                        cameraPos = mainCamera.transform.position;
                    }
                    else
                    {
                        cameraPos += currentVelocity / 10;
                    }

                    break;
                case EasyTouch.EvtType.On_Pinch:
                    stopMoveCamera = true;
                    PinchCamera();
                    break;
                case EasyTouch.EvtType.On_PinchEnd:
                    break;
            }

            // Converting both pointer positions through the camera makes the pan distance match
            // the zoom, and subtracting moves the map with the finger. The target changes only
            // when EasyTouch reports a nonzero delta, but the reference point is updated every
            // frame.
            if (isTouchDown && !stopMoveCamera)
            {
                offsetPos = mainCamera.ScreenToWorldPoint(Input.mousePosition) -
                            mainCamera.ScreenToWorldPoint(curMousePos);
                if (EasyTouch.current.deltaPosition != Vector2.zero)
                {
                    cameraPos -= offsetPos;
                }

                curMousePos = Input.mousePosition;
            }
        }

        private void LateUpdate()
        {
            // Worker movement smooths and clamps the camera regardless of the checks below.
            if (IsWorkerMove)
            {
                SetCameraLimitSize();
            }

            if (!isCanDrag || !IsCanMove || Singleton<GameManager>.Ins.ViewCount())
                return;

            SetCameraLimitSize();
        }


        /// <summary>
        /// 限制摄像机移动范围
        /// </summary>
        private void SetCameraLimitSize()
        {
            var pos = mainCamera.transform.position;
            // During a drag the shorter dragMoveTime (0.1 s) keeps the camera on the finger; after
            // release endDragMoveTime (0.3 s) gives a softer stop.
            pos = Vector3.SmoothDamp(pos, cameraPos, ref currentVelocity, isTouchDown ? dragMoveTime : endDragMoveTime);
            // Bounds tighten as the view widens. At size 4.3, x is clamped to ±46.4 and y to
            // ±35.7; at size 7.5 they are ±40 and ±32.5.
            var r = 55 - 2 * mainCamera.orthographicSize;
            var b = 40 - mainCamera.orthographicSize;
            pos = new Vector3(Mathf.Clamp(pos.x, -r, r), Mathf.Clamp(pos.y, -b, b), -10);
            // The z value comes from cameraPos, not from the -10 used in the clamp.
            mainCamera.transform.position = new Vector3(pos.x, pos.y, cameraPos.z);
        }

        /// <summary>
        /// 拖动物体
        /// </summary>
        public void MoveToDropArea(Vector3 itemPos, float duration = 1f, Action cb = null)
        {
            // IsCanMove is cleared when the tween starts and set again on completion. That setter
            // resyncs cameraPos to the exact end point, so later smoothing holds the new position.
            // itemPos is used with its own z.
            SetCameraLimitSize();
            mainCamera.transform.DOMove(itemPos, duration)
                .OnStart(() => { IsCanMove = false; })
                .SetEase(Ease.OutSine)
                .OnComplete(() =>
                {
                    mainCamera.transform.position = itemPos;
                    IsCanMove = true;
                    cb?.Invoke();
                    UpdateManager.CameraSize = mainCamera.orthographicSize;
                });
        }

        #region 手势触控

        public void PinchCamera()
        {
            sizeTween?.Kill();
            sizeLerpTween_1?.Kill();
            sizeLerpTween_2?.Kill();
            // k is only used for its sign. A positive deltaPinch lowers the size (zooms in), so
            // this refuses a further zoom-in below the minimum or a zoom-out above the maximum,
            // saving the size unchanged.
            var k = EasyTouch.current.deltaPinch * Time.deltaTime *
                    0.15f;
            if ((mainCamera.orthographicSize < cameraSizeLimitMin && k > 0) ||
                (mainCamera.orthographicSize > cameraSizeLimitMax && k < 0))
            {
                UpdateManager.CameraSize = mainCamera.orthographicSize;
                return;
            }

            // Tweens over 0.5 s toward size minus deltaPinch × deltaTime × 0.45. On every step the
            // size is saved, and if it leaves the limits by more than 0.2 the pinch tween stops
            // and LerpPinch takes over.
            sizeTween = DOTween.To((() => mainCamera.orthographicSize), value => mainCamera.orthographicSize = value,
                mainCamera.orthographicSize - EasyTouch.current.deltaPinch * Time.deltaTime * speedCameraPinch,
                0.5f).OnUpdate(() =>
            {
                sizeLerpTween_1?.Kill();
                sizeLerpTween_2?.Kill();
                if (mainCamera.orthographicSize < cameraSizeLimitMin - 0.2f ||
                    mainCamera.orthographicSize > cameraSizeLimitMax + 0.2f)
                {
                    sizeTween?.Kill();
                    LerpPinch();
                }

                UpdateManager.CameraSize = mainCamera.orthographicSize;
            });
            ;
        }

        public void LerpPinch()
        {
            sizeLerpTween_1?.Kill();
            sizeLerpTween_2?.Kill();
            // Below the minimum minus 0.2, the size tweens up over 1 s to exactly that value, not
            // to the minimum itself.
            if (mainCamera.orthographicSize < cameraSizeLimitMin - 0.2f)
            {
                sizeLerpTween_1 = DOTween.To((() => mainCamera.orthographicSize), value => mainCamera.orthographicSize = value,
                    cameraSizeLimitMin - 0.2f,
                    1f);
            }
            else if (mainCamera.orthographicSize > cameraSizeLimitMax + 0.1f)
            {
                // The target, max plus 0.2, lies above the maximum, so every value the tween
                // produces still exceeds it. On its first update the tween is killed and the size
                // set to cameraSizeLimitMax.
                sizeLerpTween_2 = DOTween.To((() => mainCamera.orthographicSize), value => mainCamera.orthographicSize = value,
                        cameraSizeLimitMax + 0.2f,
                        1f)
                    .OnUpdate(() =>
                    {
                        if (mainCamera.orthographicSize > cameraSizeLimitMax)
                        {
                            sizeLerpTween_2?.Kill();
                            mainCamera.orthographicSize = cameraSizeLimitMax;
                            UpdateManager.CameraSize = mainCamera.orthographicSize;
                        }
                    });
            }
        }

        public void SetMoveDir()
        {
            // Within 200 px of a screen edge, the step points toward that edge and grows deeper
            // into the band, with a small cross-axis drift from the screen centre. For example,
            // pointer x = 50 gives an x step of (200−50) × −0.0005 = −0.075 per frame. Left and
            // right are tested first, so they win in corners.
            if (Input.mousePosition.x < 200)
                _moveDir = new Vector3((200 - Input.mousePosition.x) * -0.0005f,
                    (Input.mousePosition.y - Screen.height / 2f) * 0.00005f, 0);
            else if (Input.mousePosition.x > Screen.width - 200)
                _moveDir = new Vector3((Input.mousePosition.x - (Screen.width - 200)) * 0.0005f,
                    (Input.mousePosition.y - Screen.height / 2f) * 0.00005f, 0);
            else if (Input.mousePosition.y < 200)
                _moveDir = new Vector3((Input.mousePosition.x - Screen.width / 2f) * 0.00005f,
                    (200 - Input.mousePosition.y) * -0.0005f, 0);
            else if (Input.mousePosition.y > Screen.height - 200)
                _moveDir = new Vector3((Input.mousePosition.x - Screen.width / 2f) * 0.00005f,
                    (Input.mousePosition.y - (Screen.height - 200)) * 0.0005f, 0);
            else
                _moveDir = Vector3.zero;
        }

        public void ClearMoveDir()
        {
            _moveDir = Vector3.zero;
        }

        #endregion

        public GameObject GuideMask;
        public GameObject GuideMaskRoot;

        public void SetGuideMaskActive(bool isActive)
        {
            GuideMask?.SetActive(isActive);
        }

        public void MoveToAllMapInGuide1(float size, Action callBack)
        {
            // Writes _isCanMove directly, so the setter's drag reset and cameraPos resync do not
            // happen. The sequence zooms to size over 1.5 s, waits 0.5 s, shows the dialog, and
            // when the dialog's callback runs, waits 0.5 s, zooms back over 1.5 s, then invokes
            // callBack.
            historyCameraSize = mainCamera.orthographicSize;
            _isCanMove = false;
            DOTween.Sequence().Append(DOTween.To((() => mainCamera.orthographicSize),
                value => mainCamera.orthographicSize = value, size, 1.5f)).OnComplete(
                () =>
                {
                    Singleton<Utility>.Ins.Delay(() =>
                    {
                        CartoonEndingDialog.Show(() =>
                        {
                            DOTween.Sequence().Insert(0.5f, DOTween
                                    .To((() => mainCamera.orthographicSize),
                                        value => mainCamera.orthographicSize = value,
                                        historyCameraSize, 1.5f)
                                ).OnComplete(() =>
                                {
                                    callBack?.Invoke();
                                }
                            );
                        });
                    }, 0.5f);
                }
            );
        }

        /// <summary> 寻路至指定位置并缩放至指定大小 </summary>
        public void MoveToTerrainBuildingAndScale(Transform target, float size, Action cb = null)
        {
            // Kills the previous scripted sequence. The move to the target's x and y at z = -10
            // and the zoom are both inserted at time 0, so they run together for 0.5 s.
            Anim_CameraMove.Kill();
            historyCameraSize = mainCamera.orthographicSize;
            IsCanMove = false;
            Anim_CameraMove = DOTween.Sequence();
            Anim_CameraMove.Append(mainCamera.transform
                    .DOMove(new Vector3(target.position.x, target.position.y, -10), 0.5f))
                .Insert(0f, DOTween.To((() => mainCamera.orthographicSize),
                    value => mainCamera.orthographicSize = value, size, 0.5f)).OnComplete(() =>
                {
                    // Only the target is moved to the end point; the upgrade board opened with this
                    // move holds the lock and lifts it when it closes.
                    cameraPos = mainCamera.transform.position;
                    UpdateManager.CameraSize = mainCamera.orthographicSize;
                    cb?.Invoke();
                });
        }

        /// <summary> 寻路至指定地块建筑物位置 </summary>
        public void MoveToTerrainBuilding(Transform target, float time = 0.5f)
        {
            // This DOMove is not stored in Anim_CameraMove, so only a DOKill on the transform,
            // such as a touch start, stops it early. Completion sets IsCanMove, which resyncs
            // cameraPos.
            Anim_CameraMove.Kill();
            historyCameraSize = mainCamera.orthographicSize;
            IsCanMove = false;
            mainCamera.transform
                .DOMove(new Vector3(target.position.x, target.position.y, -10), time)
                .OnComplete(() => { IsCanMove = true; });
        }

        /// <summary> 从地块建筑物返回，恢复原缩放大小 </summary>
        public void BackFromTerrainBuilding()
        {
            // Tweens only the size back to historyCameraSize; the position and IsCanMove are left
            // as they are.
            Anim_CameraMove.Kill();
            Anim_CameraMove = DOTween.Sequence();
            Anim_CameraMove.Append(DOTween.To((() => mainCamera.orthographicSize),
                value => mainCamera.orthographicSize = value,
                historyCameraSize, 0.5f));
        }


        /// <summary> Tips事件相关 </summary>
        public void SetTipsHideState(bool isShow)
        {
            // Shows or hides the "Tips" layer by setting or clearing its bit in the camera's
            // culling mask.
            int layerIndex = LayerMask.NameToLayer("Tips");
            if (isShow)
            {
                mainCamera.cullingMask |= (1 << layerIndex);
            }
            else
            {
                mainCamera.cullingMask &= ~(1 << layerIndex);
            }
        }


        /// <summary>
        /// Same move-and-unlock as MoveToTerrainBuilding, without recording historyCameraSize.
        /// </summary>
        public void MoveTo(Transform trans, float time = 0.5f)
        {
            Anim_CameraMove.Kill();
            IsCanMove = false;
            mainCamera.transform
                .DOMove(new Vector3(trans.position.x, trans.position.y, -10), time)
                .OnComplete(() => { IsCanMove = true; });
        }
    }
}
