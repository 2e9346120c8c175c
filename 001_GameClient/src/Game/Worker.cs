/*
 * Tracks one worker's state and work position and drives its pooled animation prefab. Work raises
 * the module's out-worker count, records the position and, unless the worker is hidden, spawns a
 * prefab 0.3 to the right of it. WorkDone undoes this: it returns the prefab to the pool, sets the
 * state to Idle and re-queues the worker with a change event. The fast-worker path spawns a
 * separate prefab and re-queues through FastWorkEnQuene without touching the count. Positions are
 * saved as integers in hundredths.
 */
using static GameClient.WorkerModule;
using XPlugin.Data.Json;
using GameClient;
using UnityEngine;
using Spine.Unity;
using PelveLor;

namespace Game
{
    public class Worker
    {
        public WorkerState State;
        /// <summary>
        /// Set when a worker is loaded in the Working state; InitWorkerWhenLoad clears it.
        /// </summary>
        bool _isWorkFinish;
        
        SkeletonAnimation WorkerSpine;
        WorkerSpine _WorkerSpine;
        public GameObject WorkerPrefab;
        /// <summary>
        /// Position kept for saving and reset to zero when the work is done.
        /// </summary>
        Vector3 _workPos = Vector3.zero; 
        public Worker()
        {
            State = WorkerState.Init;
        }

        public void Work(Vector3 workPos, bool isHideWorker, int sortOrder, Transform target = null,bool isBuild=false)
        {
            // Counted even when the worker is hidden, so each Work needs a matching WorkDone to
            // keep the count balanced.
            GameClient.WorkerModule.OutWorkerNum++;
            _workPos = workPos;

            if (!isHideWorker)
            {
                WorkerPrefab = Singleton<WorkerManager>.Ins.WorkerPool.Spawn
                (
                    Singleton<WorkerManager>.Ins.WorkerPerfab,
                    workPos + new Vector3(0.3f, 0f, 0f)//工人资源位置偏移量
                );

                // Sorting order 20000 on the first child's mesh draws the worker above the scene.
                WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000;
                _WorkerSpine = WorkerPrefab.GetComponent<WorkerSpine>();
                // false here marks a normal worker; the fast-worker path passes true.
                _WorkerSpine.ShowWorker(isBuild, sortOrder, false);

                if (target != null)
                {
                    // Parenting to the target keeps the worker moving with it.
                    WorkerPrefab.transform.SetParent(target);
                }
            }
        }

        /// <summary>
        /// Once WorkerPrefab is null, repeated calls do nothing.
        /// </summary>
        public void CancelAnim()
        {
            if (WorkerPrefab != null)
            {
                Singleton<WorkerManager>.Ins.WorkerPool.Despawn(WorkerPrefab);
                WorkerPrefab = null;
            }
        }

        public void InitWorkerWhenLoad()
        {
            if (_isWorkFinish)
            {
                _isWorkFinish = false;
            }
        }

        public Worker(JToken json)
        {
            // State falls back to Init when missing. Coordinates are stored in hundredths, so a
            // saved 150 loads as 1.5.
            State = json["State"].OptEnum(WorkerState.Init);
            {
                _workPos = new Vector3(
                    json["PosX"].OptInt() / 100f,
                    json["PosY"].OptInt() / 100f,
                    json["PosZ"].OptInt() / 100f
                    );
            }

            if (State == WorkerState.Working)
            {
                // A worker loaded in the Working state has no prefab; this flag marks that it was
                // mid-work when saved.
                _isWorkFinish = true;
            }
        }
      
        public virtual void SaveData(JObject eachItem)
        {
            eachItem["State"] = (int)State;
            // Floor rounds toward negative infinity: x = 1.237 saves 123, and x = -0.005 saves -1,
            // which loads back as -0.01.
            eachItem["PosX"] = (int)(Mathf.Floor(_workPos.x * 100));
            eachItem["PosY"] = (int)(Mathf.Floor(_workPos.y * 100));
            eachItem["PosZ"] = (int)(Mathf.Floor(_workPos.z * 100));
        }

        /// <summary>
        /// Count, position, prefab and state are all reset before queuing, so handlers of the
        /// change event see an idle worker.
        /// </summary>
        public void WorkDone(Worker worker)
        {
            GameClient.WorkerModule.OutWorkerNum--;
            _workPos = Vector3.zero;
            CancelAnim();
            State = WorkerState.Idle;

            //入队，并触发工人状态改变
            Client.Ins.Worker.WorkerEnQuene(worker);
            GameClient.WorkerModule.WorkerOnChangeEvent.Trigger();
        }

        /// <summary>
        /// Unlike Work, this leaves OutWorkerNum and _workPos unchanged and always uses the
        /// fast-worker prefab.
        /// </summary>
        public void EmployFastWorker(Vector3 workPos, int sortOrder, Transform target = null)
        {
            WorkerPrefab = Singleton<WorkerManager>.Ins.WorkerPool.Spawn
            (
                Singleton<WorkerManager>.Ins.FastWorkerPerfab,
                workPos + new Vector3(0.3f, 0f, 0f)//工人资源位置偏移量
            );

            WorkerPrefab.transform.GetChild(0).GetComponent<MeshRenderer>().sortingOrder = 20000;
            _WorkerSpine = WorkerPrefab.GetComponent<WorkerSpine>();
            _WorkerSpine.ShowWorker(false, sortOrder, true);

            if (target != null)
            {
                WorkerPrefab.transform.SetParent(target);
            }
        }

        public void FastWorkDone()
        {
            CancelAnim();

            //入队，并触发工人状态改变
            Client.Ins.Worker.FastWorkEnQuene(this);
            GameClient.WorkerModule.WorkerOnChangeEvent?.Trigger();
        }
    }
}
