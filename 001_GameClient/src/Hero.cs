/*
 * Tracks the hero's position on the island tile grid and plays prop-throwing effects. Each
 * LateUpdate sets the hero canvas's sorting order from its height, then compares the current cell
 * with the last one and raises the enter-cell event only on a change. ThrowProp takes one stone or
 * snowball from the bag and starts DoThrowProp, which turns the hero, plays the attack and spawns
 * a hit effect through InstantiateFx. GetFxParent picks the effect's parent and position, using
 * the same canvas, then renderer, then default order that InstantiateFx uses for sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.Tilemaps;
using XPlugin.Update;
using Random = UnityEngine.Random;
using Game;

public class Hero : Singleton<Hero>
{
    public static ClientEvent HeroEnterNewCell = new ClientEvent();
    
    public Canvas canvas;
    public CanvasGroup canvasGroup;
    //上一个tile格子
    private Vector3Int lastCellPos;
    //临时暂存的CellPos
    private Vector3Int tempPos;

     public Vector3Int CurrentCellPosition
     {
         // Computed from the world position on every read rather than cached, so it reflects the
         // current frame.
         get { return Client.Ins.SubIsland.WorldToCell(transform.position); }
     }


    private void Start()
    {
        // Seeds the last cell with the spawn cell, so no enter-cell event fires for it.
        lastCellPos = CurrentCellPosition;
        
       
    }

    private void LateUpdate()
    {
        //更新层级关系
        canvas.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(transform.position.y);
        
  
        //检查是否移动到新的格子
        CheckCellPos();


    }

   // 检查当前tile格子
    private void CheckCellPos()
    {
        tempPos = CurrentCellPosition;
        if (tempPos != lastCellPos)
        {
            // Updated before the event fires, so each cell change fires once and staying in a cell
            // fires nothing.
            lastCellPos = tempPos;
            //发送事件
            SubIslandModule.HeroEnterCell.Trigger(tempPos);
        }
    }
    
    public void ThrowProp(Vector3 pos, SubItemData itemData, int propIndex)
    {
        switch (itemData.Id)
        {
            case 104:
                //石头
              StartCoroutine(DoThrowProp(pos, itemData, "Stone"));
                // The item leaves the bag as soon as the throw starts, before the animation ends.
                // Ids other than the two cases start no animation and consume nothing.
                Client.Ins.SubBag.AddItem(itemData.Id, -1);
                SubIslandModule.RefreshPropManager.Trigger();
                break;
            case 106:
                //雪球
                StartCoroutine(DoThrowProp(pos, itemData, "SnowBall"));
                Client.Ins.SubBag.AddItem(itemData.Id, -1);
                SubIslandModule.RefreshPropManager.Trigger();
                break;
            default:
                
                break;
        }
    }
    
    /// <summary>
    /// 播放丢道具的动画
    /// </summary>
    /// <param name="pos">道具发射点 泥头</param>
    /// <param name="data"></param>
    /// <param name="type"></param>
    /// <param name="canvas"></param>
    /// <param name="renderer"></param>
    public IEnumerator DoThrowProp(Vector3 pos, SubItemData data, string type, Canvas canvas = null, SpriteRenderer renderer = null)
    {
        Client.Ins.SubIsland.HeroModelFaceTo(pos);
        Client.Ins.SubIsland.SendFsmEvent(CharacterFSM.Event.Attack);
        //模拟一段旋转的动画
        yield return new WaitForSeconds(0.5f);
        //丢的前一秒调用对应道具的hitFX
        var fx = InstantiateFx($"FX/{type}Hit", pos, canvas, renderer);
        // The effect exists for 0.7 seconds after the attack event in total: 0.5 before it spawns
        // and 0.2 before it is destroyed.
        yield return new WaitForSeconds(0.2f);
        // 模拟击中目标点至少停留0.2秒(顺便实现让fx播完)
        Destroy(fx);
    }
    
    //实例化fx
    public GameObject InstantiateFx(string path, Vector3 pos, Canvas canvas = null, SpriteRenderer renderer = null)
    {
        var pair = GetFxParent(pos, canvas, renderer);
        //实例化
        var fx = Instantiate(UResources.Load<GameObject>(path), pair.Key);
        if (fx != null)
        {
            fx.transform.position = pair.Value;
            //设置fx的层级
            if (canvas != null)
            {
                Client.Ins.SubIsland.SetFxSortingOrderInCanvas(fx, canvas);
            }
            else if (renderer != null)
            {
                Client.Ins.SubIsland.SetFxSortingOrder(fx, renderer);
            }
            else
            {
                // Without a canvas or renderer to sort against, each child renderer gets the depth
                // order for pos.y plus its index. With a base of 100, three renderers get 100, 101
                // and 102 and keep their relative stacking.
                var rList = fx.transform.GetComponentsInChildren<Renderer>();
                int order = Client.Ins.SubIsland.CalcSortingOrder(pos.y);
                for (int i = 0; i < rList.Length; i++)
                {
                    rList[i].sortingLayerID = SortingLayer.NameToID("Default");
                    rList[i].sortingOrder = order + i;
                }
                
            }
        }

        return fx;
    }


    /// <summary>
    /// 获取fx应该放的位置（父物体和世界坐标）
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="canvas"></param>
    /// <param name="renderer"></param>
    /// <returns></returns>
    KeyValuePair<Transform, Vector3> GetFxParent(Vector3 pos, Canvas canvas = null, SpriteRenderer renderer = null)
    {
        Transform parent;
        Vector3 fxPos;
        // A canvas takes precedence over a renderer when both are given, matching the sorting
        // choice in InstantiateFx.
        if (canvas != null)
        {
            //放在父物体是这个canvas的物体下
            parent = canvas.transform;
            //同时fx的坐标
            fxPos = pos + new Vector3(0, 0.84f, 0);
        }
        else if (renderer != null)
        {
            //放在父物体是这个renderer的物体下
            parent = renderer.transform;
            //同时fx的位置，要维持在renderer所发射的cell的中心
            Vector3Int propSrcTilePos = Client.Ins.SubIsland.WorldToCell(pos);
            // Snaps the effect to the center of the cell that contains pos, so any offset of pos
            // within that cell is dropped.
            fxPos = Client.Ins.SubIsland.GetObInfoWithCellPos(propSrcTilePos).worldCenterPos;
        }
        else
        {
            //保持fx放在gameMap下
            parent = transform.parent;
            //fx位置不变
            fxPos = pos;
        }

        return new KeyValuePair<Transform, Vector3>(parent, fxPos);
    }
    
}
