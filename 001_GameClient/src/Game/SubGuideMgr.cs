/*
 * Runs island tutorial guides as coroutines. Awake registers this component with the island. Start
 * resumes a guide saved as in progress once the map has loaded. StartGuide records the id as in
 * progress and marks it current, then runs the guide's action to completion. Afterwards the
 * in-progress id is cleared and the finish event fires.
 */
using GameClient;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class SubGuideMgr : MonoBehaviour
    {
        public int GuideIndex;

        private void Awake()
        {
            Client.Ins.SubIsland.subGuideMgr = this;
        }

        private void Start()
        {
            if (Client.Ins.SubGuide.inProcessingGuideId != 0)
            {
                StartCoroutine(DoStartGuide());
            }
        }

        private void OnEvent(ClientEvent e, params object[] args)
        {
        }

        IEnumerator DoStartGuide()
        {
            // Without this wait, a resumed guide would start before loadMapDone is set.
            yield return new WaitUntil(() => Client.Ins.SubIsland.loadMapDone == true);
            StartGuide(Client.Ins.SubGuide.inProcessingGuideId);
        }

        public void StartGuide(SubGuide guide)
        {
            Client.Ins.SubGuide.inProcessingGuideId = guide.Id;
            StartCoroutine(DoStartGuide(guide));
        }

        public void StartGuide(int id)
        {
            // Unknown ids are ignored.
            SubGuide guide = Client.Ins.SubGuide[id];
            if (guide != null)
                StartGuide(guide);
        }

        IEnumerator DoStartGuide(SubGuide guide)
        {
            Debug.LogError("GuideStart"+ guide.Id);
            Client.Ins.SubGuide.currentGuideId = guide.Id;
            yield return guide.DoAction();
            EndGuide(guide);
        }

        void EndGuide(SubGuide guide)
        {
            // Cleared before the finish event fires, so a listener that starts the next guide
            // keeps its own in-progress id.
            Client.Ins.SubGuide.inProcessingGuideId = 0;
            Debug.LogError("GuideEnd" + guide.Id);
            SubGuideModule.GuideFinish.Trigger(guide.Id);
            // Guides with an id above 6 re-enable every kind of world touch on the island camera
            // when they end.
            if (guide.Id > 6)
            {
                // 引导总结
                //这个引导设置为0,终止引导,是有问题的,没有引导了,必须允许拖动
                Singleton<SubIslandCamera>.Ins.SetWorldTouchEnable(true, true, true);
            }
        }
    }
}
