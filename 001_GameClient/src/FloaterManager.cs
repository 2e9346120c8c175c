/*
 * Spawns floating goods bubbles and star bubbles just past the top-left corner of the main camera
 * view, each on a delayed timer. CreateGoods checks the level and refresh gates, rescheduling
 * itself when a refresh is not yet allowed. It then queues a batch of goods and tries a colorful
 * star, plus an optional star when enough common stars have been collected. Each goods item is
 * picked from unlocked ingredient chains, spawned as pooled Items, and replaced by one pooled
 * FlotageGoodsBubble that is registered with GameManager. The spawn methods use the camera cached
 * by CreateGoods or GMCreateGoods and return early while it is null.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClient;
using Game;
using XUI;
using Random = UnityEngine.Random;

public class FloaterManager : Singleton<FloaterManager>
{
    /// <summary>
    /// These are the candidate goods IDs. A candidate joins GoodsList once any sprite-map item
    /// state for it reports unlocked.
    /// </summary>
    private List<int> Ingredients = new List<int>() { 110101, 110201, 110301, 110401, 110501 };

    public GameObject PrefabColorfulStar;
    public GameObject PrefabOptionalStar;

    /// <summary>
    /// Entries here are only ever added, never removed, so the pool of goods only grows.
    /// </summary>
    private List<int> GoodsList = new List<int>();

    /// <summary>
    /// Stays null until CreateGoods or GMCreateGoods looks up the main camera.
    /// </summary>
    private Camera camera;

    /// <summary>
    /// This count is static, so it is shared by all instances. CreateGoods resets it to the batch
    /// size, while GMCreateGoods and the star creators add to it.
    /// </summary>
    public static int CreateGoodsCount;

    /// <summary>
    /// Once true, the colorful-star creators skip spawning. This class only ever sets it to true.
    /// </summary>
    [System.NonSerialized]
    public bool IsShowingColorfulStar = false;

    [System.NonSerialized]
    public bool IsShowingOptionalStar;

    /// <summary>
    /// A debug variant of CreateGoods. It skips the level and refresh gates, adds to
    /// CreateGoodsCount instead of resetting it, and spawns a colorful star without the
    /// CanCreateColorfulStar check.
    /// </summary>
    public void GMCreateGoods()
    {
        camera = GameObject.FindGameObjectWithTag("MainCamera").gameObject.GetComponent<Camera>();

        int createCount = 5;
        bool createOptional = false;
        if (Client.Ins.Flotage.ColorfulStarGotCount < 3)//玩家捞起的随机五彩星数量小于时
        {
            createCount = 5;
        }
        // With 20 or more common stars collected, the batch shrinks from 5 goods to 3, and one
        // optional star is queued as well.
        if (Client.Ins.Flotage.CommonStarGotCount >= 20)//玩家捞起彩色泡泡累计数量大于时
        {
            //额外增加1个可选五彩星
            createCount = 3;
            createOptional = true;
        }

        CreateGoodsCount += createCount;

        for (int i = 0; i < createCount; i++)
        {
            // The integer Random.Range excludes its maximum, so a FlotageInterTime of 10 gives
            // delays from 5 to 9. Each goods bubble gets its own delay.
            int randomTime = UnityEngine.Random.Range(Client.Ins.Config.FlotageInterTime - 5, Client.Ins.Config.FlotageInterTime);
            Utility.Ins.Delay(()=> 
            {
                FlyItemForMultiply(GetGoodsID());
            },randomTime);
        }
        GMCreateColorfulStar();
        // The optional star waits the full FlotageInterTime, which is longer than any goods delay,
        // so it appears after the goods.
        if(createOptional)
        {
            int time = Client.Ins.Config.FlotageInterTime;
            Utility.Ins.Delay(()=> 
            {
                CreateOptionalStar();
            }, time);
        }
    }

    public void CreateGoods()
    {
        // Below level 6 the method returns without rescheduling, so nothing retries until
        // CreateGoods is called again.
        if (Client.Ins.Experience.NowLevel < 6)
        {
            return;
        }

        if (!Client.Ins.Flotage.IsFloaterCanRefresh())
        {
            var nextTime = Client.Ins.Flotage.GetNextCreateTime();
            // Calls itself again after the time GetNextCreateTime returns, repeating until a
            // refresh is allowed.
            Singleton<Utility>.Ins.Delay(() => { CreateGoods(); }, nextTime);
            return;
        }


        camera = GameObject.FindGameObjectWithTag("MainCamera").gameObject.GetComponent<Camera>();



        int createCount = 5;
        bool createOptional = false;
        if (Client.Ins.Flotage.ColorfulStarGotCount < 3)//玩家捞起的随机五彩星数量小于时
        {
            createCount = 5;
        }
        if (Client.Ins.Flotage.CommonStarGotCount >= 20)//玩家捞起彩色泡泡累计数量大于时
        {
            //额外增加1个可选五彩星
            createCount = 3;
            createOptional = true;
        }

        // The count is set, not added, so each real batch starts the tally again.
        CreateGoodsCount = createCount;

        for (int i = 0; i < createCount; i++)
        {
            int randomTime = UnityEngine.Random.Range(Client.Ins.Config.FlotageInterTime - 5, Client.Ins.Config.FlotageInterTime);
            Utility.Ins.Delay(()=> 
            {
                FlyItemForMultiply(GetGoodsID());
            },randomTime);
        }
        CreateColorfulStar();
        if(createOptional)
        {
            int time = Client.Ins.Config.FlotageInterTime;
            Utility.Ins.Delay(()=> 
            {
                CreateOptionalStar();
            }, time);
        }
    }

    /// <summary>
    /// For each candidate not yet listed, this scans its sprite-map states and adds the candidate
    /// at the first unlocked one.
    /// </summary>
    private void GetIngredients()
    {
        for (int i = 0; i < Ingredients.Count; i++)
        {
            if (!GoodsList.Contains(Ingredients[i]))
            {
                var t = Client.Ins.SpriteMap.GetSpriteMapItemsState(Ingredients[i]);
                foreach (SpriteMapItemState i1 in t.Values)
                {
                    if (i1.IsUnLock)
                    {
                        if (GoodsList.Contains(Ingredients[i]))
                        {
                            break;
                        }

                        GoodsList.Add(Ingredients[i]);
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// The unlocked list is refreshed before each pick, and then a random entry is chosen. An empty
    /// list logs an error.
    /// </summary>
    private int GetGoodsID()
    {
        GetIngredients();
        if (GoodsList.Count == 0)
        {
            Debug.LogError("当前未解锁任何作物链!");
        }

        return GoodsList[Random.Range(0, GoodsList.Count)];
    }

    //二次创建泡泡
    public void CreateGoodsAgain()
    {
        FlyItemForMultiply(GetGoodsID());
    }

    private void FlyItemForMultiply(int id)
    {
        FlyItemForMultiply(new List<int>() { id });
    }

    /// <summary>
    /// Looks up each ID's item type and level, then spawns them all at one random position past the
    /// top-left corner.
    /// </summary>
    public void FlyItemForMultiply(List<int> idList)
    {
        if (camera == null)
        {
            return;
        }

        Vector3 randomPos = GetCurrentCreatePos();

        List<MergeForestItemType> tList = new List<MergeForestItemType>();
        List<int> lList = new List<int>();
        for (int i = 0; i < idList.Count; i++)
        {
            var data = Client.Ins.MergeForest.GetItemDataFromIdMap(idList[i]);
            tList.Add(data.itemType);
            lList.Add(data.level);
        }

        FlyItemForMultiply(tList, lList, new List<int>(), randomPos);
    }

    /// <summary>
    /// An empty nums list is passed on. If types and levels differ in length, an error is logged
    /// and nothing spawns.
    /// </summary>
    public void FlyItemForMultiply(List<MergeForestItemType> types, List<int> levels, List<int> nums, Vector3 spawnPos)
    {
        if (types.Count != levels.Count)
        {
            Debug.LogError("参数传入错误, 数目不一致");
            return;
        }

        Item first = SpawnItemForMultiply(types, levels, nums, spawnPos);
    }

    /// <summary>
    /// Spawns and initializes one pooled Item per type and level pair, then turns them into a
    /// single bubble. The returned first is the last Item spawned. A failed data lookup logs an
    /// error and returns null before CreateBubble runs.
    /// </summary>
    private Item SpawnItemForMultiply(List<MergeForestItemType> types, List<int> levels, List<int> nums, Vector3 spawnPos)
    {
        if (types.Count != levels.Count)
        {
            Debug.LogError("参数传入错误, 数目不一致");
            return null;
        }

        Item first = null;
        List<Item> itemList = new List<Item>();
        for (int i = 0; i < types.Count; i++)
        {
            var data = Client.Ins.MergeForest.GetItemDataFromMap(levels[i], types[i]);
            if (data == null)
            {
                Debug.LogError("初始化失败，加载不到对应数据");
                return null;
            }

            //spawn item
            Singleton<GameManager>.Ins.LoadPrefabByShape(data.shape, out GameObject obj);

            first = Singleton<GameManager>.Ins.ObjectPool.Spawn(obj, spawnPos).GetComponent<Item>();
            first.Init(levels[i], types[i]);
            itemList.Add(first);
            first.SetColor(false);
        }

        CreateBubble(itemList);
        return first;
    }


    /// <summary>
    /// Every Item is despawned, and one bubble is spawned at the position of the first Item. Both
    /// branches do this in the same way. The bubble is initialized with each Item's data in list
    /// order. The Contains check stops a reused pooled bubble from being registered twice.
    /// </summary>
    public FlotageGoodsBubble CreateBubble(List<Item> items)
    {
        FlotageGoodsBubble first = null;
        if (items.Count == 1)
        {
            Singleton<GameManager>.Ins.ObjectPool.Despawn(items[0].gameObject);
            first = Singleton<GameManager>.Ins.ObjectPool.Spawn(Singleton<GameManager>.Ins.FlotateBubblePrefab, items[0].transform.position).GetComponent<FlotageGoodsBubble>();
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
            {
                Singleton<GameManager>.Ins.ObjectPool.Despawn(items[i].gameObject);
            }
            first = Singleton<GameManager>.Ins.ObjectPool.Spawn(Singleton<GameManager>.Ins.FlotateBubblePrefab, items[0].transform.position).GetComponent<FlotageGoodsBubble>();
        }
        List<MergeForestItemData> datas = new List<MergeForestItemData>();
        foreach (var item in items)
        {
            datas.Add(Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID));
        }

        first.Init(datas);

        if (!Singleton<GameManager>.Ins.FlyGoodsBubbleList.Contains(first))
        {
            Singleton<GameManager>.Ins.FlyGoodsBubbleList.Add(first);
        }

        return first;
    }

    public Vector3 GetCurrentCreatePos()
    {
        // The corner is found from viewport point (0,1). If it maps to (-5, 8), x falls in -9 to
        // -5 and y in 8 to 12, so objects appear at or beyond the top-left corner of the view.
        Vector3 topLeftPos = camera.ViewportToWorldPoint(new Vector2(0, 1));//顶点坐标
        float x = Random.Range(topLeftPos.x - 4, topLeftPos.x); //让生成的物体有一个横向位置
        float y = Random.Range(topLeftPos.y, topLeftPos.y + 4); //让生成的物体有一个纵向位置
        return new Vector3(x, y, 0);
    }

    //创建稀有泡泡
    public void CreateColorfulStar()
    {
        // A colorful star is spawned only when Flotage allows it, the camera is cached and no
        // colorful star is marked as showing. The star also adds one to CreateGoodsCount.
        if (!Client.Ins.Flotage.CanCreateColorfulStar())
        {
            return;
        }

        if (camera == null)
        {
            return;
        }

        if (IsShowingColorfulStar == false)
        {
            IsShowingColorfulStar = true;
            CreateGoodsCount += 1;
            Vector3 randomPos = GetCurrentCreatePos();
            var curObj = Singleton<GameManager>.Ins.ObjectPool.Spawn(PrefabColorfulStar, randomPos);
            curObj.SetActive(true);
        }
    }

    /// <summary>
    /// The debug version skips the Flotage check.
    /// </summary>
    private void GMCreateColorfulStar()
    {
        if (camera == null)
        {
            return;
        }

        if (!IsShowingColorfulStar)
        {
            IsShowingColorfulStar = true;
            CreateGoodsCount += 1;
            Vector3 randomPos = GetCurrentCreatePos();
            var GO = Singleton<GameManager>.Ins.ObjectPool.Spawn(PrefabColorfulStar, randomPos);
            GO.SetActive(true);
        }
    }

    /// <summary>
    /// Queued by both create methods when the common-star threshold is met. It only spawns when the
    /// camera is cached and no optional star is marked as showing.
    /// </summary>
    private void CreateOptionalStar() //可选稀有泡泡
    {
        if (camera == null)
        {
            return;
        }

        if (!IsShowingOptionalStar)
        {
            IsShowingOptionalStar = true;
            CreateGoodsCount += 1;
            Vector3 randomPos = GetCurrentCreatePos();
            var GO = Singleton<GameManager>.Ins.ObjectPool.Spawn(PrefabOptionalStar, randomPos);
            GO.SetActive(true);
        }
    }
}
