/*
 * Controls the island camera's zoom and position. Update merges mouse scroll and the latest pinch
 * into one clamped orthographic size, which is saved for the next load. LateUpdate pins the camera
 * to _cameraPos while dragging and moving are allowed. Every assignment to IsCanMove snapshots the
 * camera position into _cameraPos, so scripted moves and shakes set it false, animate freely, then
 * set it true to make the end position stick. The touch helpers switch UI events, world raycasts
 * and camera dragging separately.
 */
using System;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using XUI;
using GameClient;

public class SubIslandCamera : Singleton<SubIslandCamera>
{
    public float dragMoveTime = 0.5f;
    public float endDragMoveTime=0.3f;
    [RenameAttr("地图缩放速度")] public float zoomSpeed = 0.45f;
    [RenameAttr("地图缩放默认值")] public float zoomDefault = 4.3f;
    [RenameAttr("地图最小缩放")] public float zoomMin = 3.0f;
    [RenameAttr("地图最大缩放")] public float zoomMax = 7.5f;
    public bool IsCanMove
    {
        get { return _isCanMove; }
        set
        {
            isTouchDown = false;
            _cameraPos = mainCamera.transform.position;
            _isCanMove = value;
        }
    }
    Vector3 _moveDir = Vector3.zero;
    private bool _isCanMove = true;
    //是否锁定摄影机
    private bool isCanDrag = true;

    public bool IsWorkerMove
    {
        get { return _isWorkerMove; }
        set
        {
            _isWorkerMove = value;
        }
    }
    

    public Camera mainCamera;
    public GameObject eventSystemObj;
    public Physics2DRaycaster caster;
    private float historyCameraSize;


    Sequence _anim_CameraMove;
    public Vector3 _cameraPos;
    private PointerEventData pointerEventData;
    private EventSystem eventSystem;
    private bool _isWorkerMove;
    private bool isTouchDown;
    public bool isTouchDrag;
    public Vector3 curMousePos;
    public Vector3 offsetPos;
    public Vector3 currentVelocity;

    protected override void Awake()
    {
        
        base.Awake();
        IsCanMove = true;
        
        //还原相机的视野
        if (Client.Ins.SubIsland.SavedCameraSize > 0)
        {
            mainCamera.orthographicSize = Client.Ins.SubIsland.SavedCameraSize;
        }
        // Captured after the saved size is restored, so SetCameraZoom percentages are relative to
        // the restored size.
        originSize = mainCamera.orthographicSize;
       
    }

    private float originSize;

    private void Update()
    {
        float dis = Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;

        float pinchDis = 0;

        if (currentPinchGesture != null)
        {
            // A pinch gesture counts for one frame only and is then cleared, so each OnPinch call
            // contributes once.
            pinchDis = currentPinchGesture.deltaPinch * Time.deltaTime * zoomSpeed;
            currentPinchGesture = null;
        }

        float finalDis = pinchDis + dis;
        if (!isCanDrag)
        {
           finalDis = 0;
        }
        // Positive input shrinks the size and zooms in. From 4.3, a scroll axis of 0.1 gives 0.045
        // and a size of 4.255, before clamping to 3..7.5.
        float zoomValue = mainCamera.orthographicSize - finalDis * 1;
        zoomValue = Mathf.Clamp(zoomValue, zoomMin, zoomMax);
        Client.Ins.SubIsland.SavedCameraSize = mainCamera.orthographicSize = zoomValue;
    }

    public Gesture currentPinchGesture;
    public bool isPinching;
    public void OnPinch(Gesture ges)
    {
        currentPinchGesture = ges;

        isPinching = true;
    }  
    
    
    private void LateUpdate()
    {
        if (IsWorkerMove)
        {
            // Worker moves pin the camera even when dragging or moving is switched off.
            SetCameraLimitSize();
        }
        if (!isCanDrag) return;
        if (!IsCanMove) return;
        SetCameraLimitSize();
    }


    private void SetCameraLimitSize()
    {
        mainCamera.transform.position = new Vector3(_cameraPos.x, _cameraPos.y,
            _cameraPos.z);
    }

    public void SetCameraZoom(float percent, float duration, Action cb = null)
    {
        // The target size is originSize × (1 − percent/100). With originSize 5, percent 20 gives 4
        // and percent -20 gives 6.
        DOTween.To(() => mainCamera.orthographicSize, value => mainCamera.orthographicSize = value,
            originSize * (1 + 0.01f * -percent), duration).SetAutoKill(false).SetEase(Ease.Flash).SetTarget(this).OnComplete(() =>
        {
            Client.Ins.SubIsland.SavedCameraSize = mainCamera.orthographicSize;
            cb?.Invoke();
           
        }).Play();
    }
    

    public void Move2Position(Vector3 pos, float time = 0.5f , Action cb = null)
    {
        _anim_CameraMove?.Kill();
        //暂存当前摄影机视野大小
        historyCameraSize = mainCamera.orthographicSize;
        // Setting IsCanMove false stops LateUpdate from pinning the camera during the tween.
        // Setting it true at the end snapshots the arrival point so it sticks.
        IsCanMove = false;
        if (time > 0)
        {
            mainCamera.transform.DOMove(new Vector3(pos.x, pos.y, -10), time)
                .OnComplete(() =>
                {
                    IsCanMove = true;
                    cb?.Invoke();
                });
        }
        else
        {
            // A time of zero or less jumps at once, and z is forced to -10 in both branches.
            mainCamera.transform.position = new Vector3(pos.x, pos.y, -10);
            IsCanMove = true;
            cb?.Invoke();
        }

    }
    
    public void Scale2(float scale = 4.3f, float time = 0.5f , Action cb = null)
    {
        DOTween.To(() => mainCamera.orthographicSize, value => mainCamera.orthographicSize = value, scale, time).OnComplete(() =>
        {
            Client.Ins.SubIsland.SavedCameraSize = mainCamera.orthographicSize;

            cb?.Invoke();
           
        });
    }

    public void Set2Target(Transform target)
    {
        // This does not refresh _cameraPos, so while dragging and moving are allowed, LateUpdate
        // moves the camera back on the next frame.
        mainCamera.transform.position = new Vector3(target.position.x, target.position.y, -10);
    }

    public void SetUITouchEnable(bool enable, bool withCamera = false)
    {
        // Disabling the EventSystem object stops pointer event processing for UI and world objects
        // alike.
        eventSystemObj.SetActive(enable);
        if (SingleUiBehaviour<SubisLandMainDialog>.Ins != null)
        {
            SingleUiBehaviour<SubisLandMainDialog>.Ins.TouchEnable(enable);
        }

        if (withCamera)
        {
            SetCameraCanMove(enable);
        }
    }
    public void SetWorldTouchEnable(bool enable, bool withCamera = false, bool withMainDialog = false)
    {
        // Turning off only the 2D physics raycaster blocks clicks on world sprites while the UI
        // stays usable.
        caster.enabled = enable;
        if (withMainDialog)
        {
            if (SingleUiBehaviour<SubisLandMainDialog>.Ins != null)
            {
                SingleUiBehaviour<SubisLandMainDialog>.Ins.TouchEnable(enable);
            }
        }

        if (withCamera)
        {
            SetCameraCanMove(enable);
        }

    }
    //设置是否可以对摄影机做拖拽的操作
    public void SetCameraCanMove(bool enable)
    {
        // This flag also gates zoom in Update and position pinning in LateUpdate.
        isCanDrag = enable;

    }

    /// <summary>
    /// 震动
    /// </summary>
    /// <param name="onDone"></param>
    public void Shake(Action onDone = null)
    {
        IsCanMove = false;
        // Shakes for 1 second with strength 0.2 and 10 vibrations. IsCanMove is off during the
        // shake and is set again in the callback, which re-snapshots mainCamera's position.
        this.transform.DOShakePosition(1, 0.2f, 10, 90f, false, true).onComplete = (() =>
        {
            IsCanMove = true;
            onDone?.Invoke();
        });
    }

}
