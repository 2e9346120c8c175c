/*
 * Scene singleton that holds the pool and the prefabs that Worker spawns from. On Start it calls
 * InitWorkerWhenLoad on each worker in the client's queue, so loaded workers clear their mid-work
 * flag.
 */
using UnityEngine;
using GameClient;
using PelveLor;

namespace Game
{
    public class WorkerManager : Singleton<WorkerManager>
    {
        public Pool WorkerPool;
        public GameObject WorkerPerfab;
        public GameObject FastWorkerPerfab;
        
        private void Start()
        {
            foreach (var item in Client.Ins.Worker.worksQuene)
            {
                item.InitWorkerWhenLoad();
            }
        }

    }
}
