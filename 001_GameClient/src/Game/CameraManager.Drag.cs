using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Dragging the home camera: the view follows the finger (a drag of one screen height moves
    /// the camera by twice the orthographic size), easing over dragMoveTime per drag event; on
    /// release it glides on by the last drag step over endDragMoveTime. The confiner keeps the
    /// virtual camera inside the scene.
    /// </summary>
    public partial class CameraManager
    {
        private Vector3 lastDragStep;

        private Vector3 ScreenDeltaToWorld(Vector2 delta)
        {
            float ratio = Screen.height / Camera_Virture.m_Lens.OrthographicSize / 2;
            if (ratio <= 0)
                return Vector3.zero;
            return new Vector3(delta.x / ratio, delta.y / ratio, 0);
        }

        public void OnDargCamera(Gesture gesture)
        {
            lastDragStep = -ScreenDeltaToWorld(gesture.deltaPosition);
            targetPos += lastDragStep;
            targetPos.z = Camera_Virture.transform.position.z;
            anim_Move.Kill(false);
            anim_Move = Camera_Virture.transform.DOMove(targetPos, dragMoveTime, false);
        }

        public void OnDragCameraEnd(Gesture gesture)
        {
            targetPos += lastDragStep;
            targetPos.z = Camera_Virture.transform.position.z;
            lastDragStep = Vector3.zero;
            anim_Move.Kill(false);
            anim_Move = Camera_Virture.transform.DOMove(targetPos, endDragMoveTime, false).SetEase(Ease.OutQuad);
        }
    }
}
