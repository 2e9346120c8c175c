/*
 * Holds one story loaded from a table row: its map, its trigger type with parsed trigger
 * parameters, and the ordered actions to play. The actions are taken from
 * Client.Ins.SubStory.ActionBaseList, which must already be filled when a story is constructed.
 * InitInfo registers CheckTrigger with the shared SubstoryTrigger while the story is unfinished.
 * Each delivered event is matched against the type, the current map and the parameters, and a
 * match starts the story through SubEventManager. StoryEnd marks the story done and unregisters
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using Util;

namespace GameClient 
{
    public class SubStory
    {
        public int ID;
        public int MapID;
        public SubStoryTriggerType StoryTriggerType;
        /// <summary>
        /// Contents depend on StoryTriggerType: cell positions, integers, or a string cell id
        /// followed by an integer, as built by ParseParam.
        /// </summary>
        public ArrayList Param;
        public bool HasDone;
        public List<SubEventActionBase> ActionList = new List<SubEventActionBase>();

        public SubStory(JsonLiteDB.TableReader db)
        {
            ID = db["ID"].AsInt();
            SetData(db["Step"].ToString());

            StoryTriggerType = (SubStoryTriggerType)db["Trigger_type"].AsInt();
            // ParseParam switches on StoryTriggerType, so the type must be assigned before this
            // call.
            Param = ParseParam(db["Trigger_type_par"].ToString());

            MapID = db["Map"].AsInt();
        }

        private void SetData(string s)
        {
            // A "Step" value such as "12,13,14" yields three actions, played in that order.
            var list = s.Split(',');
            foreach (var t in list)
            {
                var stepId = int.Parse(t);

                // The action objects are shared instances from ActionBaseList, indexed by step id,
                // not per-story copies.
                SubEventActionBase eb = Client.Ins.SubStory.ActionBaseList[stepId];
                ActionList.Add(eb);
            }
        }

        public void InitInfo(bool done)
        {
            HasDone = done;
            if (!HasDone)
            {
                // While unfinished, the story receives every event sent through SubstoryTrigger;
                // InitInfo(true) unregisters it instead.
                SubStoryModule.SubstoryTrigger.Register(CheckTrigger);
            }
            else
            {
                SubStoryModule.SubstoryTrigger.Remove(CheckTrigger);
            }
        }

        private ArrayList ParseParam(string p)
        {
            var list = new ArrayList();
            // Types with no case here, such as storyFirstStart, get an empty list.
            switch (StoryTriggerType)
            {
                case SubStoryTriggerType.breakObstacle:
                    list.AddRange(p.GetTilePosListFromString());
                    break;
                case SubStoryTriggerType.arrivePosition:
                    list.AddRange(p.GetTilePosListFromString());
                    break;
                case SubStoryTriggerType.completeTask:
                    // For example, "3,5" gives the tasks [3, 5]; all of them must be done before
                    // the story triggers.
                    foreach (var s in p.Split(','))
                    {
                        list.Add(int.Parse(s));
                    }
                    
                    break;
                case SubStoryTriggerType.characterFuryUpon:
                    var tmpArr = p.Split(',');
                    list.Add(int.Parse(tmpArr[0])); // npc ID
                    list.Add(int.Parse(tmpArr[1])); // 怒气
                    break;
                case SubStoryTriggerType.storyEnd:
                    list.Add(int.Parse(p));
                    break;
                case SubStoryTriggerType.getItem:
                    list.Add(int.Parse(p));
                    break;
                case SubStoryTriggerType.guideEnd:
                    list.Add(int.Parse(p));
                    break;
                case SubStoryTriggerType.repairBuild:
                    // param 0 修理的物体的ID
                    // param 1 修好的状态
                    var specialArr = p.Split('|');
                    // The format is "x,y|state". The cell is stored as its string id so it can be
                    // compared with the id that repairBuild events carry in args[1].
                    list.Add(specialArr[0].ParsePosInt().Vector3IntToId());
                    list.Add(int.Parse(specialArr[1]));
                    break;
            }

            return list;
        }

        private void CheckTrigger(ClientEvent e, object[] args)
        {
            if (HasDone)
                return;

            // args[0] is always the trigger type; the meaning of later arguments depends on that
            // type.
            if (StoryTriggerType != (SubStoryTriggerType)args[0])
                return;

            // Stories only trigger on the stage they belong to.
            if (MapID != Client.Ins.SubIsland.CurrentStage)
            {
                return;
            }

            var passed = false;
            switch (StoryTriggerType)
            {
                case SubStoryTriggerType.storyFirstStart:
                    passed = true;
                    break;
                case SubStoryTriggerType.breakObstacle:
                    Vector3Int v = (Vector3Int)args[1];
                    // Only the first listed cell is compared, even if more were parsed.
                    passed = ((Vector3Int)Param[0] == v);
                    break;
                case SubStoryTriggerType.arrivePosition:
                    // 到达目标点的
                    var cp = (Vector3Int)args[1];
                    // z is cleared so that only x and y must match a listed cell; Contains
                    // compares the boxed Vector3Int values by equality.
                    cp.z = 0;
                    passed = Param.Contains(cp);
                    break;
                case SubStoryTriggerType.completeTask:
                    var tid = (int)args[1];
                    // With Param [3,5], finishing task 3 while task 5 is still open does not pass.
                    // Finishing task 5 afterwards does pass, because every listed task is then
                    // done.
                    if (Param.Contains(tid))
                    {
                        passed = true;
                        foreach (var t in Param)
                        {
                            if (!Client.Ins.SubTask.TaskHasDone((int)t))
                            {
                                passed = false;
                                break;
                            }
                        }
                    }

                    break;
                case SubStoryTriggerType.characterFuryUpon:
                    var npcId = (int)args[1];
                    var newValue = (int)args[2];

                    // Passes once the named NPC's new value reaches or exceeds the threshold from
                    // Param[1].
                    passed = (npcId == (int)Param[0]) && (newValue >= (int)Param[1]);
                    break;
                case SubStoryTriggerType.storyEnd:
                    passed = ((int)args[1] == (int)Param[0]);
                    break;
                case SubStoryTriggerType.getItem:
                    passed = ((int)args[1] == (int)Param[0]);
                    break;
                case SubStoryTriggerType.guideEnd:
                    passed = ((int)args[1] == (int)Param[0]);
                    break;
                case SubStoryTriggerType.repairBuild:
                    var id = (string)args[1];
                    var state = (int)args[2];
                    passed = (id == (string)Param[0]) && (state == (int)Param[1]);
                    break;
            }

            if (passed)  
            {
                // HasDone is not changed here; it becomes true only when StoryEnd runs.
                SubEventManager.Ins.StartEvent(this);
            }
        }
        
        public void StoryEnd()
        {
            HasDone = true;
            // Unregistering stops further event checks, and HasDone also makes CheckTrigger return
            // early.
            SubStoryModule.SubstoryTrigger.Remove(CheckTrigger);
        }
    }
}
