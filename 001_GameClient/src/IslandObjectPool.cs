/*
 * Keeps two Unity ObjectPools of GameObjects, one for reward items and one for 3D collect tips,
 * cloned from editor-set prefabs as children of this object. Taking an item out activates it and
 * releasing it deactivates it. The pools are built in Awake, so they are null before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.Pool;

public class IslandObjectPool : MonoBehaviour
{
    public GameObject RewardItem;
    public GameObject CollecetTipItem3D;

    [NonSerialized]
    public ObjectPool<GameObject> RewardItemPool;

    [NonSerialized]
    public ObjectPool<GameObject> CollectTipPool;

    public void Awake()
    {
        // No destroy callback or size limits are passed, so the library defaults for capacity and
        // collection checks apply.
        RewardItemPool = new ObjectPool<GameObject>(CreateRewardItem, GetRewardItem, ReleaseRewardItem);
        CollectTipPool = new ObjectPool<GameObject>(CreateCollectTip, GetCollectTip, ReleaseCollectTip);
    }

    /***************************************************Reward Order 订单奖励点****************************************************/
    GameObject CreateRewardItem()
    {
        // Activating on creation as well as in the get callback covers prefabs that are saved
        // inactive.
        GameObject item = UnityEngine.Object.Instantiate(RewardItem, this.transform);
        item.gameObject.SetActive(true);
        return item;
    }

    void GetRewardItem(GameObject gameObject)
    {
        gameObject.gameObject.SetActive(true);
    }

    void ReleaseRewardItem(GameObject gameObject)
    {
        gameObject.gameObject.SetActive(false);
    }

    /***************************************************Collect Tip 3D 采集提示****************************************************/

    GameObject CreateCollectTip()
    {
        GameObject item = UnityEngine.Object.Instantiate(CollecetTipItem3D, this.transform);
        item.gameObject.SetActive(true);
        return item;
    }

    void GetCollectTip(GameObject gameObject)
    {
        gameObject.gameObject.SetActive(true);
    }

    void ReleaseCollectTip(GameObject gameObject)
    {
        gameObject.gameObject.SetActive(false);
    }
}
