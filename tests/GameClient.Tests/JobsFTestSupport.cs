using System;
using System.IO;
using UnityEngine;
using UnityEngine.Tilemaps;
using XPlugin.Data.Json;
using XPlugin.Update;

namespace GameClient.Tests
{
    /// <summary>
    /// Section F side-island map as the island scene builds it: the stage's tables fed to the modules (HandBuiltDWorld),
    /// stage 1's Up map file (one obstacle a row: id;dataId;x), SubIslandModule.InitJson, the scene's map manager
    /// (its Awake registers the tilemaps), each obstacle's tile set by SubislandMapMgr.SetTile, then the map's
    /// own path refresh. The map is one row of cells x 0..4; the hero stands at (0,0).
    /// </summary>
    internal sealed class JobsFIsland : IDisposable
    {
        public const string BuildCols = "ID,Build_name,Build_type,Build_res,Stamina,Next_build,CanRevive,ReviveInterval,Land_cell,Feet,Drop_item,BuildCost";

        public readonly HandBuiltDWorld W;
        public readonly SubislandMapMgr MapMgr;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jobsF-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// builds: Land2Build rows (BuildCols); obstacles: "id;dataId;x" on row y 0; tasks/conditions: Land2Task and
        /// Land2Conditions rows; steps/events: the stage's story steps (ID;Step_type;"Step_type_par") and stories
        /// (ID;"Step";Trigger_type;"Trigger_type_par"), on stage 1.
        /// </summary>
        public JobsFIsland(string[] builds, string[] obstacles, string[] tasks = null, string[] conditions = null,
            string[] steps = null, string[] events = null)
        {
            W = new HandBuiltDWorld(string.Join(",",
                    HandBuiltClient.Tab("Land2Item", "ID,Name,Item_type,Desc,Img", "2001;\"Wood\";2;\"\"", "9001;\"Shell\";2;\"\""),
                    HandBuiltClient.Tab("Land2Task", "ID,Task_class,Map_id,Reward,Conditions", tasks ?? new string[0]),
                    HandBuiltClient.Tab("Land2Conditions", "ID,Con_type,Con_max,Record,Task_id,Type_par", conditions ?? new string[0]),
                    HandBuiltClient.Tab("Fudao_EventStep", "ID,Step_type,Step_type_par,Map", Stage(steps)),
                    HandBuiltClient.Tab("Fudao_Event", "ID,Step,Trigger_type,Trigger_type_par,Map", Stage(events)),
                    HandBuiltClient.Tab("Land2Build", BuildCols, builds),
                    HandBuiltClient.Tab("SpecialValue", "Key,Value", "\"ItemRefreshTime\";\"60\"", "\"HoneyRestoreTime\";\"60\"",
                        "\"Land2EnergyBoxAD\";\"1,2\"", "\"Land2PhyUplimit\";\"100\"", "\"Land2PhyRestoreTime\";\"60\"", "\"Land2PhyInit\";\"20\"", "\"Land2EnergyRestorePoint\";\"100\"",
                        "\"Land2AutoRefreshItem\";\"9001\"", "\"Land2AutoRefreshTime\";\"60\""),
                    HandBuiltClient.Tab("MerchantItem", "MapId,Items"),
                    HandBuiltClient.Tab("Fudao_Map", "ID,HeadImg,MapBounds,CloudBounds,StartPoint", "1;1;\"0,0,0,5,1,1\";\"0,0,0,0,0,0\";\"0,0,0\""),
                    HandBuiltClient.Tab("Fudao_Produce", "Level,DataId"),
                    HandBuiltClient.Tab("FireExtraDrop", "ItemId")),
                "SubItem", "SubBag", "SubTask", "SubPlayer", "SubIsland", "SubStory", "SubGuide");
            W.Managers();

            // The island's own map: the stage's Up map (extra parameters "{}"); the prefabs its handlers spawn are the shipped ones.
            var up = "id,dataId,localPos,tilePos,rotation,unlockId,worldPos,extraParam\n";
            foreach (var o in obstacles)
            {
                var c = o.Split(';');
                up += c[0] + "," + c[1] + ",\"(0,0,0)\",\"(" + c[2] + ",0,0)\",\"(0,0,0)\",0,\"(" + c[2] + ",0,0)\",{}\n";
            }
            Write("StreamingAssets/Outputs/UpMap/map_Up_1.csv", up);
            Util.GALTAVIOUtil.mapPath = _dir + "/StreamingAssets/Outputs/";

            var island = W.Client.SubIsland;
            W.Client.SubPlayer.Me = new SubMeInfo();
            island.CurrentStage = 1;
            island.InitJson(new JObject());
            W.Client.SubStory.InitJson(new JObject());

            // The scene: camera, path finder, effect parent, and the map manager (its Start, the whole map
            // load with hero and NPCs, stays off: the obstacle part of it is done below).
            W.Build<SubIslandCamera>();
            Keep(EngineHost.Build("AstarPath", "Pathfinding.AstarPath"));
            island.tips = Keep(new GameObject("tips")).transform;
            MapMgr = W.Build<SubislandMapMgr>();
            MapMgr.enabled = false;
            foreach (var b in builds)
            {
                // Each building's RuleTile spawns its obstacle object (as the tile assets hold it).
                var template = Keep(EngineHost.Build("Obstacle" + b.Split(';')[0], "GameClient.ObstacleBase",
                    "UnityEngine.SpriteRenderer", "UnityEngine.PolygonCollider2D", "UnityEngine.EventSystems.EventTrigger"));
                var body = new GameObject("realBody");
                body.AddComponent<PolygonCollider2D>();
                body.transform.SetParent(template.transform, false);
                template.GetComponent<ObstacleBase>().SRenderer.sprite = new Sprite();
                template.SetActive(false);
                UResources.Load<RuleTile>("RuleTiles/" + b.Split(';')[0]).m_DefaultGameObject = template;
            }
            foreach (var info in island.ObstaclesInfos.Values)
                MapMgr.SetTile(info);
            MapMgr.PathRefresh();
        }

        public SubIslandModule Island => W.Client.SubIsland;

        private static string[] Stage(string[] rows)
        {
            return Array.ConvertAll(rows ?? new string[0], r => r + ";1");
        }

        private readonly System.Collections.Generic.List<GameObject> _objects = new System.Collections.Generic.List<GameObject>();

        private GameObject Keep(GameObject go)
        {
            _objects.Add(go);
            return go;
        }

        private void Write(string rel, string text)
        {
            var path = Path.Combine(_dir, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Dispose()
        {
            foreach (var go in _objects)
                if (go != null) UnityEngine.Object.DestroyImmediate(go);
            W.Client.SubStory.Clear();
            W.Client.SubGuide.Clear();
            SubEventManager.Ins = null;
            SubIslandModule.ObstacleCheckState.RemoveAll();
            SubIslandModule.itemChangeEvent.RemoveAll();
            W.Dispose();
            Util.GALTAVIOUtil.mapPath = Application.streamingAssetsPath + "/Outputs/";
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }
}
