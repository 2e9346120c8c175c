/*
 * Walks a character along a list of local-space points, turning it to face each leg. It switches
 * the state machine between running and idle, then turns it to a fixed 180° yaw before calling
 * back.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using UnityEngine;

namespace UI
{
    public class HomeCallForIdeasXhm : MonoBehaviour
    {
        public CharacterState XhmState;
        private List<Vector3> pos;

        /// <summary>
        /// Removes the first entry of the caller's own list. If the last remaining point is within
        /// 1 unit of the current position, it calls back at once without moving. Any tweens on the
        /// body and the root are killed before the run starts.
        /// </summary>
        public void RunTo(List<Vector3> pos, Action cb)
        {
            pos.RemoveAt(0);
            if (pos.Count > 0 && Vector3.Distance(base.transform.localPosition, pos[pos.Count - 1]) < 1f)
            {
                cb?.Invoke();
                return;
            }
            XhmState.transform.DOKill();
            base.transform.DOKill();
            XhmState.fsm.processEvent(CharacterFSM.Event.Run_to_position);
            this.pos = pos;
            // Each leg lasts 1/Count seconds, so the whole path takes about one second. Example: 4
            // points means 0.25 s per leg. An empty list calls back with no movement.
            MoveTo(0, 1f / pos.Count, delegate
            {
                XhmState.fsm.processEvent(CharacterFSM.Event.Reach_position);
                XhmState.fsm.processEvent(CharacterFSM.Event.EnterStandIdle);
                XhmState.transform.DORotate(new Vector3(0f, 180f, 0f), 0.2f).OnComplete(delegate
                {
                    cb?.Invoke();
                });
            });
        }

        /// <summary>
        /// Chains itself through each tween's OnComplete, one leg per call, until posIndex passes
        /// the end. Then it invokes cb.
        /// </summary>
        private void MoveTo(int posIndex, float time, Action cb)
        {
            if (posIndex >= pos.Count)
            {
                cb?.Invoke();
                return;
            }
            Vector3 vector = pos[posIndex];
            Vector2 v = vector - base.transform.localPosition;
            // Yaw comes from the XY direction, and z is dropped. Moving right gives -90, which
            // becomes 90. Moving left gives 90, which becomes 270. Straight up stays 0.
            float num = Vector2.SignedAngle(Vector2.up, v);
            if (num < 0f)
            {
                num = 0f - num;
            }
            else if (num > 0f)
            {
                num = 360f - num;
            }
            XhmState.transform.eulerAngles = new Vector3(0f, num, 0f);
            base.transform.DOLocalMove(vector, time).OnComplete(delegate
            {
                MoveTo(posIndex + 1, time, cb);
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Stops any running move or turn before snapping. This sets the world position, while
        /// RunTo moves in local space.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            XhmState.transform.DOKill();
            base.transform.DOKill();
            base.transform.position = pos;
        }
    }
}
