/*
 * Overlay shown while connecting, with a looping spinner and dots that scale up one after another.
 * The static connectGroup stops Show from stacking a second overlay, and OnUIClose clears it so
 * the next Show works.
 */
using System;
using DG.Tweening;
using Game;
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using XUI;
using Object = UnityEngine.Object;

namespace UI
{
    public class ConnectDialog : SingleUiBehaviour<ConnectDialog>
    {
        public Transform loading;

        [ReorderableList] public Transform[] points;
        [NonSerialized] public static UIGroup connectGroup;

        void Start()
        {
            var loadSeq = DOTween.Sequence();
            // Uses two half-turns rather than one turn to -360, because the default rotate mode
            // takes the shortest path and would not turn at all.
            loadSeq.Append(loading.DOLocalRotate(new Vector3(0, 0, -180), 0.5f).SetEase(Ease.Linear));
            loadSeq.Append(loading.DOLocalRotate(new Vector3(0, 0, -360), 0.5f).SetEase(Ease.Linear));
            loadSeq.SetLoops(-1);

            var pointSeq = DOTween.Sequence();
            for (int i = 0; i < points.Length; i++)
            {
                var  point = points[i];
                pointSeq.Append(point.DOScale(1.6f, 0.4f));
            }
            pointSeq.SetLoops(-1);
        }

        public static void Show()
        {
            if (connectGroup != null)
                return;
            connectGroup = UIMod.Ins.Overlay("UI/ConnectDialog");
        }

        public static void Hide()
        {
            if (Ins != null)
                UIMod.Ins.Back();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            connectGroup = null;
        }
    }
}
