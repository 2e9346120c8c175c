/*
 * Loads side-story configuration and tracks which stories on the current stage are done, which one
 * is in progress and which are waiting, and saves that state to JSON or protobuf. InitData must
 * run first: it builds the step actions and groups every story by map ID into TotalStoryList.
 * InitJson or InitProtobuf then points StoryList at the group for the current stage, restores the
 * per-story flags and registers the task-finish and hero-enter-cell handlers. Those handlers
 * forward to SubIsland.TriggerStory and, for cell entry, also to the task module. Clear, called
 * when leaving the island, unregisters the handlers and drops the in-progress and waiting state.
 */
using System;
using System.Collections.Generic;
using Auth;
using UnityEngine;
using Util;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;
using System.Linq;
using Google.Protobuf;
namespace GameClient
{
    public class SubStoryModule : BaseModule
    {

        /// <summary>
        /// Step actions keyed by their ID; a repeated ID makes Dictionary.Add throw during
        /// InitData.
        /// </summary>
        public Dictionary<int, SubEventActionBase> ActionBaseList = new Dictionary<int, SubEventActionBase>();
        /// <summary>
        /// Stories of the current stage only. InitStoryList assigns the inner dictionary of
        /// TotalStoryList itself, so both hold the same SubStory objects, and flags set through one
        /// are seen through the other.
        /// </summary>
        public Dictionary<int, SubStory> StoryList = new Dictionary<int, SubStory>();
        //总故事列表
        public Dictionary<int, Dictionary<int, SubStory>> TotalStoryList = new Dictionary<int, Dictionary<int, SubStory>>();
        /// <summary>
        /// IDs of stories queued to trigger. The loaders append to it, and Clear swaps in a new
        /// instance, so code holding the old reference keeps the old list.
        /// </summary>
        public ObservableList<int> waitingStoryList = new ObservableList<int>(ObserveType.Subisland);
        /// <summary>
        /// Null when no story is in progress; ToJsonValue writes "Processing" only when this is
        /// set.
        /// </summary>
        public SubStory processingStory ;


        /// <summary>
        /// Read from SubIsland on every access, so it follows stage changes without caching.
        /// </summary>
        int currentStage
        {
            get
            {
                return Client.Ins.SubIsland.CurrentStage;
            }
        }

        /////////////////////////////事件/////////////
        public static ClientEvent SubstoryTrigger = new ClientEvent();
        public static ClientEvent TaskFinishTrigger = new ClientEvent();

        /// <summary>
        /// Reads the step table, then the story table; cb runs synchronously once both are read.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            //动作类初始化 
            JsonLiteDB.TableReader action = db["Fudao_EventStep"].GetReader();
            while (action.Read())
            {
                if (!string.IsNullOrEmpty(action["Step_type"].OptString()))
                {
                    // Step_type is cast to StoryActionType, and that enum member's name is looked
                    // up as a type in the GameClient namespace and built with the row reader as
                    // its constructor argument. Rows with an empty Step_type are skipped.
                    StoryActionType actionType = (StoryActionType)action["Step_type"].AsInt();
                    SubEventActionBase actionB = Activator.CreateInstance(GALTAVIOUtil.GetType("GameClient", actionType.ToString()), action) as SubEventActionBase;
                    ActionBaseList.Add(actionB.ID, actionB);
                }
            }
            //对话事件初始化
            JsonLiteDB.TableReader reader = db["Fudao_Event"].GetReader();
            while (reader.Read())
            {
                SubStory story = new SubStory(reader);
                //根据地图ID分类
                int mapId = story.MapID;
                // Groups stories by MapID; a story ID repeated within one map makes Add throw.
                if (TotalStoryList.ContainsKey(mapId))
                {
                    TotalStoryList[mapId].Add(story.ID, story);
                }
                else
                {
                    var dic = new Dictionary<int, SubStory>();
                    dic.Add(story.ID, story);
                    TotalStoryList.Add(mapId, dic);

                }
            }

            cb?.Invoke();
        }

        public void Ready()
        {

        }

        public void Destroy()
        {
        }




        public EDataType GetDataType()
        {
            return EDataType.SubIsland;
        }


        /// <summary>
        /// Uses the current stage as the key into TotalStoryList, whose keys are MapID values. When
        /// no group exists for the stage, StoryList keeps whatever it held before.
        /// </summary>
        private void InitStoryList()
        {
            if (TotalStoryList.ContainsKey(currentStage))
            {
                StoryList = TotalStoryList[currentStage];
            }
        }

        /// <summary>
        /// Expects the shape written by ToJsonValue: story ID strings mapped to done flags, plus
        /// "Processing" and "Waiting".
        /// </summary>
        public void InitJson(JObject json)
        {

            InitStoryList();
            foreach (var item in StoryList.Values)
            {
                item.InitInfo(json[item.ID.ToString()].OptBool());
            }
            // Raises PassedStage to 1 only when the flag saved under key "23" is set and
            // PassedStage is still 0; a nonzero PassedStage is left alone.
            if (json["23"].OptBool() && Client.Ins.SubPlayer.PassedStage == 0)
            {
                Client.Ins.SubPlayer.PassedStage = 1;
            }
            //进行中的故事
            int processingId = json["Processing"].OptInt(-1);
            // -1 is the fallback when "Processing" is absent, which is how ToJsonValue saves "no
            // story in progress".
            if (processingId != -1)
            {
                processingStory = GetStory(processingId);
            }
            //等待触发的故事
            foreach (var id in json["Waiting"].OptArray())
            {
                // Appends to the current list; it does not replace it.
                waitingStoryList.Add(id.AsInt());
            }
            TaskFinishTrigger.Register(OnTaskFinishEvent);
            SubIslandModule.HeroEnterCell.Register(OnHeroEnterCell);
        }

        public void InitProtobuf(ByteString msg)
        {
           
            // Handlers are registered before the null check, so a save with no story data still
            // gets them.
            InitStoryList();
            TaskFinishTrigger.Register(OnTaskFinishEvent);
            SubIslandModule.HeroEnterCell.Register(OnHeroEnterCell);

            // A null message means no saved data, so every story on the stage starts as not done.
            if (msg == null)
            {
                //没有数据，初始化
                foreach (var story in StoryList.Values)
                {
                    story.InitInfo(false);
                }

                return;
            }
            PbSubStory pb = new PbSubStory();
            pb.MergeFrom(msg);
            // When StoryStat is null, InitInfo is not called for any story.
            if (pb.StoryStat != null)
            {
                foreach (var story in StoryList.Values)
                {
                    string key = story.ID.ToString();
                    if (pb.StoryStat.ContainsKey(key))
                    {

                        // Stories with a saved entry take its flag; stories missing from the map
                        // start as not done.
                        story.InitInfo(pb.StoryStat[key]);
                    }
                    else
                    {
                        story.InitInfo(false);
                    }
                }
            }

            //进行中的故事
            int processingId = pb.Processing;
            // Only -1 counts as none. Any other value, an unset one included, goes through
            // GetStory, which returns null for an ID that is not in StoryList.
            if (processingId != -1)
            {
                processingStory = GetStory(processingId);
              
            }
            //等待触发的故事
            if (pb.Waiting != null)
            {
                foreach (var id in pb.Waiting)
                {
                    waitingStoryList.Add(id);
                }
            }
        }
        /// <summary>
        /// On stage 3 only, when story 216 is done and story 217 is not, places a sprite on cell
        /// (28,-22) and an arrow on cell (29,-21), and registers both with SubIsland by cell.
        /// </summary>
        public void CheckYangPi()
        {
            //岛2特殊逻辑，从阶段2到阶段3 后面新放置羊皮的摊子
            if (Client.Ins.SubIsland.CurrentStage == 3)
            {
                //找出没播放的屌丝剧情
                if (StoryList.TryGetValue(216, out SubStory task216) && StoryList.TryGetValue(217, out SubStory task217))
                {
                    if (task216.HasDone && !task217.HasDone)
                    {
                        Vector3Int pos = new Vector3Int(28, -22, 0);
                        // The world point is lifted by 0.375 units in y; the arrow uses the same
                        // offset.
                        Vector3 wpos = Client.Ins.SubIsland.CellToWorld(pos) + new Vector3(0, 0.375f, 0);
                        int sprId = 402006;
                        GameObject build = new GameObject();
                        SpriteRenderer sr = build.AddComponent<SpriteRenderer>();
                        sr.sprite = Utility.Ins.GetSpriteFromID(sprId);
                        // The "Cloud" layer at order 999999 draws the sprite above any renderer on
                        // that layer with a lower order.
                        sr.sortingLayerID = SortingLayer.NameToID("Cloud");
                        sr.sortingOrder = 999999;
                        build.transform.position = wpos;
                        Client.Ins.SubIsland.AddShowingItem(pos, build);
                        //展示小手
                        Vector3Int arrowPos = new Vector3Int(29, -21, 0);
                        GameObject arrow = Game.ArrowTips.Show(Client.Ins.SubIsland.CellToWorld(arrowPos) + new Vector3(0, 0.375f, 0), 2);
                        Client.Ins.SubIsland.AddShowingArrow(arrowPos, arrow);
                    }
                }
                
            }
        }

        public string ToJsonKey()
        {
            return "ModSubStory";
        }

        /// <summary>
        /// Mirrors InitJson. For example, stories 101 done and 102 not, 102 in progress and 103
        /// waiting give {"101":true,"102":false,"Processing":102,"Waiting":[103]}.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            foreach (var kv in StoryList)
            {
                json.Add(kv.Key.ToString(), kv.Value.HasDone);
            }
            if (processingStory != null)
            {
                json.Add("Processing", processingStory.ID);
            }
            JArray jArray = new JArray();
            foreach (var id in waitingStoryList)
            {
                jArray.Add(id);
            }
            json.Add("Waiting", jArray);
            return json;
        }

        /// <summary>
        /// Same data as ToJsonValue. Processing is not assigned when no story is in progress.
        /// </summary>
        public IMessage ToProtobuf()
        {
            PbSubStory pb = new PbSubStory();
            foreach (var kv in StoryList)
            {
                pb.StoryStat.Add(kv.Key.ToString(), kv.Value.HasDone);
            }
            if (processingStory != null)
            {
                pb.Processing = processingStory.ID;
            }
            foreach (var id in waitingStoryList)
            {
                pb.Waiting.Add(id);
            }
            return pb;
        }

        /// <summary>
        /// 离开岛屿
        /// </summary>
        public void Clear()
        {
            // RemoveAll drops every listener of SubstoryTrigger. The next two lines remove only
            // this module's own handlers.
            SubstoryTrigger.RemoveAll();
            TaskFinishTrigger.Remove(OnTaskFinishEvent);
            SubIslandModule.HeroEnterCell.Remove(OnHeroEnterCell);
            processingStory = null;
            waitingStoryList = new ObservableList<int>(ObserveType.Subisland);

        }


        #region 功能函数
        /// <summary>
        /// Filters the current stage's stories only and returns a new list, which is empty when
        /// none match.
        /// </summary>
        public List<SubStory> GetStoryListByType(SubStoryTriggerType type)
        {
            List<SubStory> stories = new List<SubStory>();
            foreach (var story in StoryList.Values)
            {
                if (story.StoryTriggerType == type)
                {
                    stories.Add(story);

                }
            }
            return stories;
        }

        /// <summary>
        /// Returns null for an ID that is not on the current stage.
        /// </summary>
        public SubStory GetStory(int id)
        {
            StoryList.TryGetValue(id, out SubStory story);
            return story;
        }

        /// <summary>
        /// Returns the first story in the dictionary's enumeration order, or null when the stage
        /// has no stories.
        /// </summary>
        public SubStory GetStageFirstStory()
        {
            if (StoryList.Count > 0)
            {
                return StoryList.Values.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// args[0] is passed unchanged to the story trigger as the completeTask argument.
        /// </summary>
        private void OnTaskFinishEvent(ClientEvent e, object[] args)
        {
            UnityEngine.Debug.LogError("完成任务" + args[0]);
            Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.completeTask, args[0]);
        }

        private void OnHeroEnterCell(ClientEvent e, params object[] args)
        {
            // The unboxing cast requires args[0] to be a boxed Vector3Int, or it throws. The same
            // cell drives the arrivePosition story trigger and the task module's Arrive targets,
            // using its x and y.
            Vector3Int pos = (Vector3Int)args[0];
            Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.arrivePosition, args[0]);
            Client.Ins.SubTask.TriggerCurTask(ESubTargetType.Arrive, pos.x, pos.y);
        }

        #endregion

    }
}
