/*
 * Runs sub-island stories one at a time as a scene singleton. A story still in progress at load is
 * resumed once the map has loaded. StartEvent marks a story as processing, saves that, disables
 * world touch and plays its actions in order. StoryEnd clears that state, restores touch, fires
 * the end triggers and starts the next queued story. Stories requested while one is running are
 * queued by ID.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using XPlugin.Data.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using GameClient;
using UI;
using System.Collections;
using DG.Tweening;

namespace GameClient
{
    public class SubEventManager : MonoBehaviour
    {
        public static SubEventManager Ins;
        public Transform Camera;

        public bool IsDoingStory;
        private void Awake()
        {
            // The first instance wins; later instances leave Ins unchanged.
            if (Ins == null)
            {
                Ins = this;
            }
        }

        void Start()
        {
            if (Client.Ins.SubStory.processingStory != null)
            {
                StartCoroutine(LoadEvent());
            }
            SubGuideModule.OnAddTask.Register(OnAddTask);
        }
        private void OnDestroy()
        {
            SubGuideModule.OnAddTask.Remove(OnAddTask);
        }

        void OnAddTask(ClientEvent e, params object[] args)
        {
            // args[0] must be a boxed int, otherwise the cast throws.
            if ((int)args[0] == 124)
            {
                BubbleTipDialog.Show(19);
            }
        }

        IEnumerator LoadEvent()
        {
            yield return new WaitUntil(() => Client.Ins.SubIsland.loadMapDone);
            StartEvent(Client.Ins.SubStory.processingStory);
        }
        /// <summary>
        /// 开始事件
        /// </summary>
        public void StartEvent(SubStory story)
        {
            if (story == null || IsDoingStory)
            {
                if(IsDoingStory)
                {
                    Debug.LogError("事件" + Client.Ins.SubStory.processingStory.ID + "正在进行,无法开始事件：" + story.ID);
                    // Queues the request unless it is the running story or is already waiting, so
                    // each story ID is queued at most once.
                    if(Client.Ins.SubStory.processingStory.ID != story.ID && !Client.Ins.SubStory.waitingStoryList.Contains(story.ID))
                    {
                        Client.Ins.SubStory.waitingStoryList.Add(story.ID);
                    }
                }
                return;
            }
            IsDoingStory = true;
            StatEvent.SubIslandStory.Trigger("story_id", story.ID, "map_id", story.MapID);
            //关闭通用点击
            Singleton<SubIslandCamera>.Ins.SetWorldTouchEnable(false, true, true);

            // Saving processingStory lets Start resume this story after a restart.
            Client.Ins.SubStory.processingStory = story;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubStory);

            StartCoroutine(DoStartEvent(story));
        }
        IEnumerator DoStartEvent(SubStory story)
        {
            Debug.LogError("事件开始:" + story.ID);
            if (Guide23.firstEnterSubisland && story.ID == 1)
            {
                new StatEvent("SubIsland_Dialogue_1").Trigger();
                Guide23.firstEnterSubisland = false;
            }
            foreach (var action in story.ActionList)
            {
                // Each action runs to completion before the next one begins.
                yield return StartCoroutine(action.DoAction());
            }
            StoryEnd(story);
        }
        void StoryEnd(SubStory story)
        {
            story.StoryEnd();

            Client.Ins.SubStory.processingStory = null;
            IsDoingStory = false;
            //打开通用点击
            Singleton<SubIslandCamera>.Ins.SetWorldTouchEnable(story.ID > 6, true, true);
            // The queue below is read only if nothing set IsDoingStory again during these end
            // triggers.
            Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.storyEnd, story.ID);
            SubIslandModule.StoryEnd.Trigger(story.ID);
            Debug.LogError("事件结束:" + story.ID);
            Client.Ins.SaveDataSub();

            switch (story.ID)
            {
                case 12:
                    BubbleTipDialog.Show(18);
                    break;
                case 18:
                    SubisLandShopDialog.Show(SubIslandShopOpenType.MainScene);
                    break;
                case 210:
                    Client.Ins.SubPlayer.UnlockFishing = true;
                    Client.Ins.SubIsland.CheckShowFishingBubble();
                    break;
                default:
                    break;
            }

            if (Client.Ins.SubStory.waitingStoryList.Count > 0 && !IsDoingStory)
            {
                // Only the head of the queue starts here; the rest wait for later story ends.
                StartEvent(Client.Ins.SubStory.GetStory(Client.Ins.SubStory.waitingStoryList[0]));
                Client.Ins.SubStory.waitingStoryList.RemoveAt(0);
            }
        }
    }
}
