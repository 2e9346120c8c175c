/*
 * Moves and zooms the home camera by steering a Cinemachine virtual camera, while the main camera
 * renders its confined result. Update reads the current EasyTouch gesture for one-finger drags and
 * two-finger pinches, or applies an edge-scroll offset from SetMoveDir while isDragTrim is set.
 * DOTween tweens drive pinch zoom, moves to a target, room entry, and the photo and star-score
 * zoom changes. The flags canMove, isMovingToTarget, isChangeRoom and isScale block all gesture
 * input while any of them blocks. In the home scene the lens size is saved to Client.Ins.Home
 * after zoom tweens and restored in Start.
 */
using Cinemachine;
using HedgehogTeam.EasyTouch;
using UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using XUI;
using GameClient;

namespace Game
{
    public partial class CameraManager : Singleton<CameraManager>
    {
        public float dragMoveTime = 0.1f;
        public float endDragMoveTime = 0.8f;

        /// <summary>
        /// Pinch and ExitPhotoMode keep the orthographic size between cameraSizeLimitMin and
        /// cameraSizeLimitMax; a larger size shows more of the scene.
        /// </summary>
        [Header("摄像机最大缩放边界")] public float cameraSizeLimitMax = 6f;
        [Header("摄像机最小缩放边界")] public float cameraSizeLimitMin = 3f;
        /// <summary>
        /// Upper size limit while isPhotoMode is set. It is also the 1.0 end of the photo slider
        /// ratio.
        /// </summary>
        [Header("摄像机最大缩放边界（拍照模式）")]
        public float cameraSizeLimitMaxPhoto = 10f;
        
        private Vector3 targetPos;
        private TweenerCore<Vector3, Vector3, VectorOptions> anim_Move;
        /// <summary>
        /// Lens size the pinch aims at. It is seeded from the current size when two fingers touch
        /// and moved by each pinch delta.
        /// </summary>
        private float targetPinch;
        private TweenerCore<float, float, FloatOptions> anim_Scale;

        /// <summary>
        /// True between two-finger touch start and two-finger touch up. Drag events are dropped
        /// meanwhile, so a pinch doesn't also pan.
        /// </summary>
        private bool isDoubleFinger = false;
        /// <summary>
        /// Size before EnterStarScoreCalculate, restored by ExitStarScoreCalculate.
        /// </summary>
        private float originCameraSize;

        private bool isPhotoMode = false;

        /// <summary>
        /// Per-frame edge-scroll offset from SetMoveDir, applied in Update only while isDragTrim is
        /// set.
        /// </summary>
        private Vector3 _moveDir = Vector3.zero;
        
        public Camera Camera_Main;
        public CinemachineVirtualCamera Camera_Virture;
        public CinemachineConfiner VirtureCamera_Confiner;

        public bool canMove = true;

        public bool isScale = false;

        public Collider2D colliderScene;
        public Collider2D[] colliderRoom;
        private bool isChangeRoom = false;
        public bool isDragTrim = false;


        /// <summary>
        /// Set for the duration of a MoveToTargetPos tween so gestures don't fight it.
        /// </summary>
        private bool isMovingToTarget = false;
        private TweenerCore<Vector3, Vector3, VectorOptions> Anim_MoveToTarget;

        private bool isHomeScene;
        private void Start()
        {
            // Only the scene named HomeScene saves and restores the lens size. A saved size of
            // zero or less counts as none.
            isHomeScene = SceneManager.GetActiveScene().name.Equals("HomeScene");

            //初始化摄像机尺寸
            if (isHomeScene && Client.Ins.Home.SavedCameraSize > 0)
            {
                Camera_Virture.m_Lens.OrthographicSize = Client.Ins.Home.SavedCameraSize;
            }
        }

        private void SaveCameraSize()
        {
            if (isHomeScene)
            {
                Client.Ins.Home.SavedCameraSize = Camera_Virture.m_Lens.OrthographicSize;
            }
        }

        private void Update()
        {
            // A running move, room change or scripted zoom, or a disabled camera, blocks all
            // gesture handling for this frame.
            if (!canMove || isMovingToTarget || isChangeRoom || isScale)
                return;

            if (isDragTrim)
            {
                // Edge-scroll mode places the virtual camera at the main camera position plus
                // _moveDir once per frame, so the view keeps moving while the pointer stays in an
                // edge band; touch gestures are skipped.
                targetPos = Camera_Main.transform.position + _moveDir;
                Camera_Virture.transform.position = targetPos;
                return;
            }


            Gesture gesture = EasyTouch.current;
            if (gesture == null)
                return;

            switch (gesture.type)
            {
                // Swipes and the two-finger down event are ignored; only drag and pinch events
                // move the camera.
                case EasyTouch.EvtType.On_SwipeStart:
                case EasyTouch.EvtType.On_Swipe:
                case EasyTouch.EvtType.On_SwipeEnd:
                case EasyTouch.EvtType.On_TouchDown2Fingers:
                    return;
                case EasyTouch.EvtType.On_DragStart:
                    OnDargCameraStart(gesture);
                    break;
                case EasyTouch.EvtType.On_Drag :
                    if (isDoubleFinger)
                        return;
                    OnDargCamera(gesture);
                    break;
                case EasyTouch.EvtType.On_DragEnd:
                    if (isDoubleFinger)
                        return;
                    OnDragCameraEnd(gesture);
                    break;
                case EasyTouch.EvtType.On_TouchStart2Fingers:
                    // Marks two-finger mode before the pinch starts, so following drag events are
                    // dropped until both fingers lift.
                    isDoubleFinger = true;
                    OnCameraTouch2FingerStart(gesture);
                    break;
                case EasyTouch.EvtType.On_Pinch:
                    OnCameraPinch(gesture);
                    break;
                case EasyTouch.EvtType.On_TouchUp2Fingers:
                    isDoubleFinger = false;
                    break;
            }
        }

        public void OnDargCameraStart(Gesture gesture)
        {
            // Snaps the virtual camera to where the main camera actually is, so a drag starts from
            // the displayed view.
            targetPos = Camera_Main.transform.position;
            Camera_Virture.transform.position = targetPos;
        }

        public void OnCameraTouch2FingerStart(Gesture gesture)
        {
            targetPinch = Camera_Virture.m_Lens.OrthographicSize;
        }

        public void OnCameraPinch(Gesture gesture)
        {
            // The factor is negative, so fingers moving apart (positive deltaPinch) shrink the
            // size and zoom in. For example, a deltaPinch of 40 lowers the target by 0.1, from 5
            // to 4.9.
            targetPinch += gesture.deltaPinch * -0.0025f;

            float cameraSizeLimitMaxLocal = isPhotoMode ? cameraSizeLimitMaxPhoto : cameraSizeLimitMax;

            // With the default limits the target is clamped to 3..6, or 3..10 in photo mode; a
            // target of 6.3 outside photo mode becomes 6.
            if (targetPinch > cameraSizeLimitMaxLocal)
            {
                targetPinch = cameraSizeLimitMaxLocal;
            }
            if (targetPinch < cameraSizeLimitMin)
            {
                targetPinch = cameraSizeLimitMin;
            }

            // Killing without completing drops the previous tween's OnComplete, so the size is
            // saved only when the last 0.1s tween of a pinch finishes.
            anim_Scale.Kill(false);
            anim_Scale = DOTween.To(() => Camera_Virture.m_Lens.OrthographicSize, (value) =>
            {
                Camera_Virture.m_Lens.OrthographicSize = value;


                //拍照摄像机拉近，更新UI缩放进度条
                if (isPhotoMode)
                {
                    if (XUI.SingleUiBehaviour<HomePhotoBoard>.Ins != null)
                    {
                        XUI.SingleUiBehaviour<HomePhotoBoard>.Ins.RefreshSlider();
                    }
                    else
                    {
                        Debug.LogError("未找到拍照界面，是否已销毁但是未退出拍照模式?");
                    }
                }
            }, targetPinch, 0.1f).OnComplete(SaveCameraSize);
        }


        /// <summary>
        /// Sets the edge-scroll offset from the pointer. Inside a 200-pixel band at the left,
        /// right, bottom or top edge, the main axis moves toward that edge at 0.0005 units per
        /// pixel of depth into the band, and the other axis drifts at 0.00005 per pixel from screen
        /// center. Left and right are tested first, so corners use the horizontal rule. For
        /// example, x = 50 at mid-height gives (-0.075, 0, 0) per frame; anywhere outside the bands
        /// gives zero.
        /// </summary>
        public void SetMoveDir()
        {
            if (Input.mousePosition.x < 200)
            {
                _moveDir = new Vector3((200 - Input.mousePosition.x) * -0.0005f,
                    (Input.mousePosition.y - Screen.height / 2f) * 0.00005f, 0);
            }
            else if (Input.mousePosition.x > Screen.width - 200)
            {
                _moveDir = new Vector3((Input.mousePosition.x - (Screen.width - 200)) * 0.0005f,
                    (Input.mousePosition.y - Screen.height / 2f) * 0.00005f, 0);
            }
            else if (Input.mousePosition.y < 200)
            {
                _moveDir = new Vector3((Input.mousePosition.x - Screen.width / 2f) * 0.00005f,
                    (200 - Input.mousePosition.y) * -0.0005f, 0);
            }
            else if (Input.mousePosition.y > Screen.height - 200)
            {
                _moveDir = new Vector3((Input.mousePosition.x - Screen.width / 2f) * 0.00005f,
                    (Input.mousePosition.y - (Screen.height - 200)) * 0.0005f, 0);
            }
            else
            {
                _moveDir = Vector3.zero;
            }
        }
        
        public void ClearMoveDir()
        {
            _moveDir = Vector3.zero;
        }


        /// <summary>
        /// Tweens the virtual camera over 0.5s so targetPos appears at viewport point
        /// (cameraCenterX, cameraCenterY) instead of the center. Ignored during a room change.
        /// </summary>
        public void MoveToTargetPos(Vector3 targetPos, float cameraCenterX = 0.5f, float cameraCenterY = 0.5f)
        {
            if (isChangeRoom)
                return;

            // Fixed camera depth, the same value EnterRoom uses.
            targetPos.z = -10;

            //修正偏移值
            float ratio = Screen.height / Camera_Virture.m_Lens.OrthographicSize / 2;
            // ratio is pixels per world unit: screen height over twice the orthographic size. For
            // example, 1080 px high at size 5 gives 108; with width 1920 and cameraCenterX 0.3,
            // the camera goes (0.2 * 1920) / 108 ≈ 3.56 units right of the target, which then sits
            // at 30% of the width.
            targetPos.x += (0.5f - cameraCenterX) * Screen.width / ratio;
            targetPos.y += (0.5f - cameraCenterY) * Screen.height / ratio;

            // Update stays blocked until this tween completes. A killed earlier tween never runs
            // its completion, so clearing the flag is left to this new tween.
            isMovingToTarget = true;
            Anim_MoveToTarget.Kill(false);
            Anim_MoveToTarget = Camera_Virture.transform.DOMove(targetPos, 0.5f, false).OnComplete(() =>
            {
                isMovingToTarget = false;
            });
        }

        /// <summary>
        /// Checks a world point in viewport space: a point behind the camera (negative z) fails.
        /// Otherwise x and y must lie within the given inclusive bounds, by default the middle two
        /// thirds from 1/6 to 5/6.
        /// </summary>
        public bool IsPosInCameraCenter(Vector3 targetPos, 
            float rangeMinX = 0.1667f, float rangeMaxX = 0.8333f, 
            float rangeMinY = 0.1667f, float rangeMaxY = 0.8333f)
        {
            //if it is not in the screen, return false;
            Vector3 targetPosViewport = Camera_Main.WorldToViewportPoint(targetPos);
            if (targetPosViewport.z < 0) return false;


            //if the object is not in the center of the screen, return false
            if (targetPosViewport.x < rangeMinX || targetPosViewport.x > rangeMaxX ||
                targetPosViewport.y < rangeMinY || targetPosViewport.y > rangeMaxY)
                return false;

            return true;
        }

        /// <summary>
        /// Room ids index colliderRoom from 1. The virtual camera is synced and bounded by the
        /// whole scene while it tweens to targetPos for 0.5s; then the confiner switches to that
        /// room's collider. An id out of range is logged and the scene bounds stay.
        /// </summary>
        public void EnterRoom(int roomID, Vector3 targetPos)
        {
            targetPos.z = -10;
            ResetVirtualCameraPos();

            VirtureCamera_Confiner.m_BoundingShape2D = colliderScene;

            isChangeRoom = true;
            // Cleared here because killing a previous MoveToTargetPos tween skips the completion
            // that would reset it; isChangeRoom blocks input instead.
            isMovingToTarget = false;
            Anim_MoveToTarget.Kill(false);
            Anim_MoveToTarget = Camera_Virture.transform.DOMove(targetPos, 0.5f, false).OnComplete(() =>
            {
                isChangeRoom = false;

                if (roomID > 0 && roomID <= colliderRoom.Length)
                {
                    VirtureCamera_Confiner.m_BoundingShape2D = colliderRoom[roomID - 1];
                }
                else
                {
                    Debug.LogError("未找到房间对应的碰撞体：" + roomID);
                }
            });
        }

        /// <summary>
        /// Syncs the virtual camera and restores whole-scene bounds.
        /// </summary>
        public void ExitRoom()
        {
            ResetVirtualCameraPos();
            VirtureCamera_Confiner.m_BoundingShape2D = colliderScene;
        }

        /// <summary>
        /// Kills anim_Move, then copies the main camera position, so virtual and rendered positions
        /// match before bounds change.
        /// </summary>
        public void ResetVirtualCameraPos()
        {
            anim_Move.Kill(false);
            Camera_Virture.transform.position = Camera_Main.transform.position;
        }

        public void EnterPhotoMode()
        {
            isPhotoMode = true;
        }
        /// <summary>
        /// Leaving photo mode tweens a size above the normal max back to it over 0.5s, blocks input
        /// meanwhile, then saves it. A size within limits is kept.
        /// </summary>
        public void ExitPhotoMode()
        {
            isPhotoMode = false;

            //退出拍照模式时，缩放到最大限制
            if (Camera_Virture.m_Lens.OrthographicSize > cameraSizeLimitMax)
            {
                isScale = true;
                anim_Scale.Kill(false);
                anim_Scale = DOTween.To(() => Camera_Virture.m_Lens.OrthographicSize, (value) =>
                {
                    Camera_Virture.m_Lens.OrthographicSize = value;
                }, cameraSizeLimitMax, 0.5f).OnComplete(() =>
                {
                    isScale = false;
                    SaveCameraSize();
                });
            }
        }

        /// <summary>
        /// Maps the lens size to a 0..1 slider value over min..photo max. With defaults 3 and 10,
        /// size 6.5 gives 0.5.
        /// </summary>
        public float GetPhotoCameraSizeRatio()
        {
            return (Camera_Virture.m_Lens.OrthographicSize - cameraSizeLimitMin) / (cameraSizeLimitMaxPhoto - cameraSizeLimitMin);
        }

        //设置拍照摄像机大小，通过UI滑动条
        public void SetPhotoCameraSize(float ratio)
        {
            // Inverse of GetPhotoCameraSizeRatio: ratio 0.5 gives 6.5 with the defaults. The size
            // is set directly, with no tween and no clamp.
            Camera_Virture.m_Lens.OrthographicSize = cameraSizeLimitMin + ratio * (cameraSizeLimitMaxPhoto - cameraSizeLimitMin);
            SaveCameraSize();
        }


        /// <summary>
        /// Remembers the current size for ExitStarScoreCalculate, zooms to size 8 over 0.5s,
        /// disables gestures and centers the world origin. MoveToTargetPos does not check canMove,
        /// so the move still runs.
        /// </summary>
        public void EnterStarScoreCalculate()
        {
            originCameraSize = Camera_Virture.m_Lens.OrthographicSize;
            anim_Scale.Kill(false);
            anim_Scale = DOTween.To(() => Camera_Virture.m_Lens.OrthographicSize, (value) =>
            {
                Camera_Virture.m_Lens.OrthographicSize = value;
            }, 8, 0.5f).OnComplete(SaveCameraSize);
            canMove = false;
            MoveToTargetPos(Vector3.zero);
        }
        /// <summary>
        /// Tweens back to the size stored by EnterStarScoreCalculate. canMove is restored at once,
        /// but isScale keeps Update blocked until the tween is done.
        /// </summary>
        public void ExitStarScoreCalculate()
        {
            isScale = true;
            anim_Scale.Kill(false);
            anim_Scale = DOTween.To(() => Camera_Virture.m_Lens.OrthographicSize, (value) =>
            {
                Camera_Virture.m_Lens.OrthographicSize = value;
            }, originCameraSize, 0.5f).OnComplete(() =>
            {
                isScale = false;
                SaveCameraSize();
            });
            canMove = true;
        }
    }
}
