/*
 * Test singleton that holds effect targets. ShowGoods recreates every item id queued on the game
 * manager and logs each one, then empties the queue and logs the count, so a later call does not
 * recreate the same items.
 */
using FX;
using Game;
using UnityEngine;
using UnityEngine.Events;

public class TestEffect : Singleton<TestEffect>
{
    public Transform coins;

    public Transform energy;

    public Transform experience;

    public UICanvasPool _uiCanvasPool;

    public float x;
    public float y;
    void Start()
    {
        
    }

    public void ShowGoods()
    {
     
        foreach (var itemID in GameManager.Ins.goodsID)
        {
            GameManager.Ins.ReCreateItem(itemID);
            Debug.Log(itemID);
        }

        GameManager.Ins.goodsID.Clear();
        Debug.Log(GameManager.Ins.goodsID.Count);
    }

  
}
