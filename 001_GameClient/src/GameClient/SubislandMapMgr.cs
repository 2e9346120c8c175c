/*
 * Scene component that builds the sub-island map. On Awake it registers itself and its tilemaps
 * with Client.Ins.SubIsland and may disable world touch; on Start it loads the stage background
 * and edge, fills clouds over unrevealed cells, places obstacle tiles with their build and output
 * bubbles, then hands off to NPC, cloud-unlock, task-prop, ornament and merchant setup. After
 * loading it fires LoadMapDataDone and waits for the module's loadMapDone flag before replaying
 * side-task guide events. It also answers path queries through a Seeker, rescans the A* graph
 * after map changes and removes obstacle tiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Auth;
using DG.Tweening;
using NaughtyAttributes;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using XPlugin;
using XPlugin.Data.Json;
using XPlugin.Update;

namespace GameClient
{
    public class SubislandMapMgr : MonoBehaviour
    {
        // 图层方式统一为这3层
        public Tilemap upMap;
        public Tilemap floorMap;
        public Tilemap unlockMap;
        /// <summary>
        /// UnlockMgr reaches this tilemap through Client.Ins.SubIsland.MapMgr to fade and clear
        /// cloud tiles.
        /// </summary>
        public Tilemap cloudMap;
        
        /// <summary>
        /// Looked up lazily on the first PathRefresh rather than assigned in the inspector.
        /// </summary>
        AstarPath pathFinder;
        public Seeker fakeFinderSeeker;
        
        public Tilemap map1;
        public Transform HeroCameraTr;
        public Transform ornamentParent;
        //级别越高的在越前面
        public SpriteRenderer mapBg;
        public SpriteRenderer clickBg;
        public SubIslandMap cameraDrag;
        //用来显示当前级别的地图边缘
        [ReorderableList] public GameObject[] mapEdgeArray;


        private void Awake()
        {
            // Registration happens in Awake so these references exist before Start runs LoadMap,
            // whose cloud unlocking reads cloudMap through MapMgr.
            Client.Ins.SubIsland.MapMgr = this;
            Client.Ins.SubIsland.upMap = upMap;
            Client.Ins.SubIsland.floorMap = floorMap;
            Client.Ins.SubIsland.cloudMap = cloudMap;

            // With no guide running, touch is left unchanged unless the stage's first story exists
            // and is unfinished; while a guide runs, touch is always disabled.
            if (Client.Ins.SubGuide.inProcessingGuideId == 0)
            {
                var firstStory = Client.Ins.SubStory.GetStageFirstStory(); //有主线（初级交流）不打开触控
                if (firstStory == null || firstStory.HasDone) return;
            }
            Singleton<SubIslandCamera>.Ins.SetWorldTouchEnable(false);
        }

        private void Start()
        {
            // LoadMap runs synchronously before OnLoadMapDone, so all tiles and bubbles exist when
            // LoadMapDataDone fires.
            LoadMap();
            OnLoadMapDone();
        }

        private void LoadMap(Action cb = null)
        {
            SetMapEdge();
            cameraDrag.Init();//设置地图移动边缘
            // Both renderers share one image loaded by name, e.g. stage 2 loads "map2" with a .png
            // extension.
            clickBg.sprite=mapBg.sprite = Util.GALTAVIOUtil.Load<Sprite>("map" + Client.Ins.SubIsland.CurrentStage, ".png"); //地图图片
            
            var mapCloudbounds = Client.Ins.SubIsland.CurrentMapData.CloudBounds;
            // Bounds are walked inclusively on both axes; a cell gets a cloud only if its packed
            // ID is absent from HasRemovedCloud, so revealed cells stay clear after a reload.
            for (int x = mapCloudbounds.xMin; x <= mapCloudbounds.xMax; x++)
            {
                for (int y = mapCloudbounds.yMin; y <= mapCloudbounds.yMax; y++)
                {
                    var tempPos = new Vector3Int(x, y, 0);
                    if (!Client.Ins.SubIsland.HasRemovedCloud.Contains(Util.GALTAVIOUtil.Vector3IntToId(tempPos)))
                    {
                        SetCloudTile(new Vector3Int(x, y, 0));
                    }
                }
            }

            Client.Ins.SubIsland.InitHeroSpawn(HeroCameraTr); //初次对戏的位置
            foreach (var info in Client.Ins.SubIsland.ObstaclesInfos.Values)
            {
                if (info == null) continue;
                // SetTile returns null when the rule tile or the ObstacleBase script is missing,
                // and each branch below checks for that.
                var xx=SetTile(info);
                var type = info.Data.ObstacleType;
                //创建一级建造气泡
                if (type == SubIslandBuildType.HalfBuild && xx != null)
                {
                    var buildBubble = Instantiate(Resources.Load("BuildBubble") as GameObject, transform);
                    if (xx.SRenderer.sprite == null)
                    {
                        // A missing sprite is loaded by obstacle ID; if that also fails, the error
                        // is logged and the rest of this obstacle's setup, including its output
                        // bubble and fade, is skipped.
                        xx.SRenderer.sprite = Util.GALTAVIOUtil.Load<Sprite>(xx._info.Data.ID.ToString(), ".png");
                    }

                    if (xx.SRenderer.sprite == null)
                    {
                        //找不到需要检查生成
                        Debug.LogError("找不到"+xx._info.Data.ID.ToString()+"资源图？");
                        continue;
                    }
                    // The bubble sits at the obstacle's y plus the sprite height plus 0.4: an
                    // obstacle at y 3 with a sprite 2 units tall puts it at y 5.4.
                    var tempPos = new Vector3(xx.transform.position.x,
                        xx.transform.position.y + xx.SRenderer.sprite.bounds.size.y + 0.4f, 0);
                    
                    buildBubble.transform.position = tempPos;
                    var bubble = buildBubble.GetComponent<BuildBubble>();
                    //设置渲染排序为速修+1
                    if (bubble != null)
                    {
                        // Sorting order one above the obstacle draws the bubble over it; the same
                        // position is stored as the obstacle's outputPos.
                        bubble.Init(info.ID,xx.SRenderer.sortingOrder+1);
                        Client.Ins.SubIsland.buildBubbles[info.ID] = bubble;
                        Client.Ins.SubIsland.ObstaclesInfos[info.ID].outputPos = tempPos;
                    }
                }
                //创建收取气泡
                if (type is SubIslandBuildType.HalfBuild or SubIslandBuildType.ProductBuild)
                {
                    if (xx != null)
                    {
                        var buildOutputBubble =
                            Instantiate(Resources.Load("BuildOutputBubble") as GameObject, transform);
                        var tempPos = new Vector3(xx.transform.position.x,
                            xx.transform.position.y + (xx.SRenderer.sprite.bounds.size.y) + 0.4f, 0);
                        buildOutputBubble.transform.position = tempPos;
                        var bubbleScript = buildOutputBubble.GetComponent<BuildOutputBubble>();

                        if (bubbleScript != null)
                        {
                            Client.Ins.SubIsland.ObstaclesInfos[info.ID].outputPos = tempPos;
                            bubbleScript.Fresh(info.ID,xx.SRenderer.sortingOrder+1);
                            Client.Ins.SubIsland.buildOutputBubbles.Add(info.ID, bubbleScript);
                            bubbleScript.Hide();
                        }
                    }
                }

                //能改变建筑id的建筑
                if (type == SubIslandBuildType.CanChangeBuild)
                {
                    xx?.fadeStart();
                }

                //燃放场
                if (info.Data.ID == 129)
                {
                    xx?.fadeStart();
                }
            }
            
            foreach (var info in Client.Ins.SubIsland.NotRewardedProducts)
            {
                // Runs after every obstacle is placed, since each pending reward shows on an
                // output bubble created above; the indexer needs a bubble for every listed
                // buildId.
                Client.Ins.SubIsland.buildOutputBubbles[info.buildId].Show(info.reward.Data.Id);
            }
            Client.Ins.SubIsland.SubNpcMgr.LoadNpc();
            // InitCloud reveals the initial unlock area, and SpecialUnlock then calls the module's
            // PathRefresh, so obstacles must already be on the map.
            Client.Ins.SubIsland.unlockMgr.InitCloud();
            Client.Ins.SubIsland.CheckBuildRepair();

            LoadTaskProp();
            LoadOrnaments();
            
            //更新商人咒书数据
            Client.Ins.SubIsland.LoadMerchantItem();
            Client.Ins.SubIsland.CheckShowFishingBubble();
            // Repeats every second; Clear removes it by the same callback.
            Singleton<Utility>.Ins.AddUpdateTimer(1.0f, Client.Ins.SubIsland.RefreshMerchantItem);
            Client.Ins.SubIsland.InitStageMgr();
            
            Client.Ins.SubStory.CheckYangPi();
            cb?.Invoke();
        }

        /// <summary>
        /// 地图第一层颜色色块显示
        /// </summary>
        void SetMapEdge()
        {
            foreach (var edge in mapEdgeArray)
            {
                // Only the edge named after the current stage stays active, e.g. "stage3" at stage
                // 3; all others are hidden.
                edge.SetActive(
                    edge.name.Equals("stage" + Client.Ins.SubIsland.CurrentStage)
                    );
            }
        }

        void LoadOrnaments()
        {
            foreach (var ornamentInfo in Client.Ins.SubIsland.OrnamentDic)
            {
                // Each ornament's prefab comes from the rule tile named by its data ID and is
                // placed at its dictionary key; the prefab must carry an OrnamentBase.
                var obj = Instantiate(
                    UResources.Load<RuleTile>("RuleTiles/" + ornamentInfo.Value.data.ID).m_DefaultGameObject,
                    ornamentParent);
                obj.transform.position = ornamentInfo.Key;
                obj.GetComponent<OrnamentBase>().Init(ornamentInfo.Value);
            }
        }
        
        void LoadTaskProp()
        {
            foreach (var propInfo in Client.Ins.SubIsland.subTaskPropInfoList.Values)
            {
                Client.Ins.SubIsland.SpawnTaskProp(propInfo.tilePos, propInfo.propItemId);
            }
        }
        
        public void SetCloudTile(Vector3Int pos)
        {
            // Random.Range with int arguments excludes the upper bound, giving cloud1 to cloud3.
            int cloudID = UnityEngine.Random.Range(1, 4); //1-3
            RuleTile cloudRuleTile = UResources.Load<RuleTile>("RuleTiles/" + "cloud" + cloudID);
            if (cloudRuleTile != null)
            {
                cloudMap.SetTile(pos, cloudRuleTile);
                return;
            }

            //找不到需要检查生成
            Debug.LogError("cloudNull:" + cloudID);
        }
        
        public ObstacleBase SetTile(ObstacleInfo info)
        {
            ObstacleBase obAA = null;
            // Setting the rule tile makes the tilemap spawn the obstacle prefab, which
            // GetInstantiatedObject then returns for initialization.
            RuleTile ruleTile = UResources.Load<RuleTile>("RuleTiles/" + info.Data.ID);
            if (ruleTile != null)
            {
                var tilePos = info.tilePos;
                upMap.SetTile(tilePos, ruleTile);
                var ins = upMap.GetInstantiatedObject(tilePos);
                var script = ins?.GetComponent<ObstacleBase>();
                if (script != null)
                {
                    script.Init(info);
                    obAA = script;
                }
                else if (info.Data.ID != 9999)
                {
                    Debug.LogError(info.Data.ID.ToString() + "预制体没有ObstleBase脚本？");
                }

                // A produce tip is created whenever the data has AutoProduce, even when the script
                // was missing and null is returned.
                if (info.Data.AutoProduce != null) 
                    Client.Ins.SubIsland.CreateProduceTip(info.ID);
            }
            else
            {
                //找不到需要检查生成
                Debug.LogError("TileNull:" + info.Data.ID);
            }
            
            return obAA;
        }
        
        
        public void SearchPath(Vector3 destination, Action<bool> cb, Vector3? withPosition = null)
        {
            destination.z = 0;
            // The hero's position is used as-is, while a supplied start is flattened to z 0.
            var initial = withPosition.HasValue ? withPosition.Value : Singleton<Hero>.Ins.transform.position;
            if (withPosition.HasValue) initial.z = 0;
            fakeFinderSeeker.StartPath(initial, destination,
                path =>
                {
                    var result = path as ABPath;
                    // Success means the computed end point equals the destination under Vector3's
                    // approximate equality; a path stopping at a nearer reachable point reports
                    // false.
                    cb?.Invoke((result.endPoint == destination));
                });
        }

        public void OnClickEnterScene()
        {
            SceneManager.LoadSceneAsync("SubIslandScene");
        }
        
        public void RemoveObstacle(Vector3Int pos)
        {
            // The prefab is destroyed before the tile is cleared, while GetInstantiatedObject can
            // still find it.
            Destroy(upMap.GetInstantiatedObject(pos));
            upMap.SetTile(pos, null);
        }
        
        public void PathRefresh(bool withMapTable = true)
        {
            // With withMapTable, the area table is created on first use and its refresh callback
            // re-checks every obstacle's state; the A* scan runs right after the request, not
            // inside that callback.
            if (pathFinder == null)
            {
                pathFinder = FindObjectOfType<AstarPath>();
            }

            if (withMapTable)
            {
                if (Client.Ins.SubIsland.mapAreaTable == null)
                {
                    Client.Ins.SubIsland.mapAreaTable = new Game.MapAreaTable();
                }

                Client.Ins.SubIsland.mapAreaTable.RefreshPath(() =>
                    {
                        foreach (var ob in Client.Ins.SubIsland.ObstacleBaseDic.Values)
                        {
                            ob.CheckState();
                        }
                    });
            }
            pathFinder.Scan();
            Client.Ins.SubIsland.CheckShowFishingBubble();
            Client.Ins.SubIsland.CheckMerchantItemShow();
        }
        public void	OnClickRoad()
        {
            Client.Ins.SubIsland.ClickCell();
        }

        public void OnLoadMapDone()
        {
            SubIslandModule.LoadMapDataDone.Trigger();
            StartCoroutine(AfterLoad());
        }

        IEnumerator AfterLoad()
        {
            // Polls each frame until the module's loadMapDone flag is true; side-task guide events
            // are only replayed when no guide is running.
            yield return new WaitUntil(() => Client.Ins.SubIsland.loadMapDone);

            if (Client.Ins.SubGuide.inProcessingGuideId == 0)
            {
                foreach (var subTaskInfo in Client.Ins.SubTask.ViceTaskinfos)
                {
                    SubGuideModule.OnAddTask.Trigger(subTaskInfo.ID);
                }
            }
        }

        public void Clear()
        {
            // Removes the merchant refresh timer that LoadMap registered.
            Singleton<Utility>.Ins.RemoveUpdateTimer(1, Client.Ins.SubIsland.RefreshMerchantItem);
        }
    }
}
