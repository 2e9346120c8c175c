/*
 * Two camera sub-event steps: CameraMove pans to a cell parsed from Param, and CameraZoom zooms by
 * a signed amount. Each DoAction waits on the camera's completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;
    using TableReader = XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader;

    public class CameraMove : SubEventActionBase
    {

        private Vector3Int targetPosition;

        public override IEnumerator DoAction()
        {
            var worldPos = Client.Ins.SubIsland.CellToWorld(targetPosition);
            bool moveDone = false;
            // The pan duration is fixed at 2, and the step resumes only after the callback sets
            // moveDone.
            Singleton<SubIslandCamera>.Ins?.Move2Position(worldPos, 2, () => { moveDone = true; });
            yield return new WaitUntil(() => moveDone);
        }

        public CameraMove(TableReader db) : base(db)
        {
            var param = Param.Split(",");
            targetPosition = new Vector3Int(int.Parse(param[0]), int.Parse(param[1]), 0);
        }
    }

    public class CameraZoom : SubEventActionBase
    {
        private int zoomScale;
        private float duration;

        public override IEnumerator DoAction()
        {
            bool done = false;
            Singleton<SubIslandCamera>.Ins.SetCameraZoom(zoomScale, duration, () => done = true);
            yield return new WaitUntil(() => done);
        }

        public CameraZoom(TableReader db) : base(db)
        {
            var param = Param.Split(",");
            // The first value picks the direction: 1 keeps the amount positive and anything else
            // negates it, so "0,3" gives -3 and "1,3" gives 3.
            var ratio = int.Parse(param[0]) == 1 ? 1 : -1;
            zoomScale = int.Parse(param[1]) * ratio;
            // The zoom duration is fixed at 0.5 regardless of Param.
            duration = 0.5f;
        }
    }



}
