/*
 * Runs a snowman NPC whose anger value drives a progress bar, whether it can be attacked, and a
 * random wander. Init sets anger and the pathfinding graph from the island stage and starts a
 * 5-second check loop. While attackable and in angryIdle, it walks an L-shaped path to a random
 * cell in a 4 by 4 box and re-arms the check at the end. Stones raise anger and snowballs lower
 * it. At zero it goes idle, stops being attackable and fades its bar. Every hit consumes the prop,
 * refreshes NPC info, advances the anger task and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game;
using GameClient;
using Pathfinding;
using UnityEngine;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

public class Snowman : NpcBehaviour
{
    public Canvas canvas;
    public SpriteRenderer progressBg;
    public SpriteRenderer progress;
    public SpriteRenderer icon;
    /// <summary>
    /// Origin (10, -19) with size 4 by 4, so xMax is 14 and yMax is -15. The wander picks x from 10
    /// to 13 and y from -19 to -16.
    /// </summary>
    private BoundsInt moveBounds = new BoundsInt(10, -19, 0, 4, 4, 0);

    private SnowManModel snowManModel;

    public GameObject sliderObj;

    private Coroutine walkCoroutine;

    private Coroutine checkWalkCoroutine;

    public override void Init(int id, Game.NpcState state)
    {
        base.Init(id, state);
        State.onAngryEnter += OnAngryEnter;
        State.onAngryIdleLeave += OnAngryIdleLeave;
        
        snowManModel = State.transform.GetComponent<SnowManModel>();
        
        if (Client.Ins.SubIsland.CurrentStage == 1)
        {
            if (Client.Ins.SubIsland.SpecialValueDic.ContainsKey("Land2SnowMonsterHPInit"))
            {
                // The value is a config string parsed with int.Parse, so a non-numeric entry
                // throws here.
                AngryValue = int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2SnowMonsterHPInit"]);
            }
            //岛2的时候 雪人可以移动 可以攻击
            transform.GetComponent<Seeker>().graphMask = GraphMask.FromGraphName("SnowManGraph");
            CanAttack = true;
            
            
        }
        else
        {
            //岛1的时候 雪人被固定 不可以攻击
            AngryValue = 0;
            CanAttack = false;
            transform.GetComponent<Seeker>().graphMask = GraphMask.FromGraphName("Grid Graph");
        }

        CheckWalk();
    }

    public void OnAngryEnter()
    {
        snowManModel.ShowParticle();
        sliderObj.SetActive(true);
    }

    public void OnAngryIdleLeave()
    {
    }

    public void Update()
    {
        // Bar width scales linearly with anger out of 100. An anger of 50 gives 1.21 × 0.5 =
        // 0.605.
        progress.size = new Vector2(1.21f * ((float)AngryValue / 100), 0.28f);
    }

    public void LateUpdate()
    {
        //调整层级
        int sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(transform.position.y);
        canvas.sortingOrder = sortingOrder;
        // The bar pieces sit one, two and three orders above the canvas, so background, fill and
        // icon stack in that order and follow the snowman's depth.
        progressBg.sortingOrder = sortingOrder + 1;
        progress.sortingOrder = sortingOrder + 2;
        icon.sortingOrder = sortingOrder + 3;
    }

    public override void BeHit(SubItemData data, int propIndex)
    {
        Debug.Log("雪怪被砸中" + data.Name);

        bool hit = false;
        if (data.Id == 104 && CanAttack) //石头
        {
            hit = true;
            StopMove();
            State.EnterState(NpcAniState.hit);

            // Anger rises only if the result stays within 100. From 90 it reaches 100, but from 95
            // it stays at 95 and no fury story triggers.
            if (CanAttack && AngryValue+10<=100)
            {
                AngryValue += 10;
                Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.characterFuryUpon, 500001, AngryValue);
            }
            
        }
        else if (data.Id == 106)//雪球
        {
            hit = true;
            StopMove();
            State.EnterState(NpcAniState.hit);
            // A snowball lowers anger by 30, clamped at 0, so 40 becomes 10 and then 0. This works
            // even when attacks are off.
            AngryValue -= 30;
            if (AngryValue < 0)
            {
                AngryValue = 0;
                
            }

        

            if (AngryValue == 0)
            {
                // At zero anger the snowman waits out the hit animation, goes idle, stops being
                // attackable and fades its bar. NPC info is refreshed again after the 0.2-second
                // half turn.
                StartCoroutine(EnterIdle());

                CheckCanAttack();
                

                snowManModel.transform.DORotate(new Vector3(0, 180, 0), 0.2f).onComplete = () =>
                {
                    Client.Ins.SubIsland.RefreshNpcInfo(npcId);
                }; 
                
            }
            
           

        } 
        
        // Any prop other than the two handled ids leaves hit false, so nothing is consumed, saved
        // or reported.
        if (hit)
        {
            Client.Ins.SubIsland.RefreshNpcInfo(npcId);
            //剔除此道具
            Client.Ins.SubBag.AddItem(data.Id, -1);
            SubIslandModule.RefreshPropManager.Trigger();
            
            //触发继续
            Client.Ins.SubTask.TriggerCurTask(ESubTargetType.Anger, 500001, AngryValue);
            
            Client.Ins.SubIsland.OnUseProp(propIndex);
            Client.Ins.SaveDataSub();
            
            
        }
        
        
    }

    IEnumerator EnterIdle()
    {
        if (State.currentState == NpcAniState.hit)
        {
            //如果当前是在hit动画中 则必须等到hit动画走完才可以转换到待机
            yield return new WaitUntil((() => State.currentState != NpcAniState.hit));
        
        }

        State.EnterState(NpcAniState.idle);
        snowManModel.HideParticle();

    }


    private void OnDestroy()
    {
        State.onAngryEnter -= OnAngryEnter;
        State.onAngryIdleLeave -= OnAngryIdleLeave;
    }

    private void CheckCanAttack()
    {
        if (CanAttack)
        {
            CanAttack = false;
            StartCoroutine(Fade(SubEventActionBase.FadeType.FadeOut, 1f));
        }
    }

    public override void Hide()
    {
        progressBg.color -= new Color(0,0,0,1);
        icon.color -= new Color(0,0,0,1);
        progress.color -= new Color(0,0,0,1);
    }

    public override IEnumerator Fade(SubEventActionBase.FadeType type, float duration)
    {
        var tween1 = progressBg.DOFade((float)type, duration);
        var tween2 = icon.DOFade((float)type, duration);
        var tween3 = progress.DOFade((float)type, duration);
        yield return tween1.WaitForCompletion();
    }

    public override void OnInitInfo(NpcInfo info)
    {
        if (info.CanAttack == false)
        {
            Hide();
        }
        
        if (AngryValue>0)
        {
            State.EnterState(NpcAniState.angry);
        }
    }

    private void CheckWalk()
    {
        // Stopping any pending check first keeps a single 5-second timer, so repeated calls
        // restart it instead of stacking.
        if (checkWalkCoroutine != null)
        {
            StopCoroutine(checkWalkCoroutine);
        }
        checkWalkCoroutine = StartCoroutine(DoCheckWalk());
    }

    IEnumerator DoCheckWalk()
    {
        yield return new WaitForSeconds(5);
        checkWalkCoroutine = null;
        if (CanAttack)
        {
            if (State.currentState == NpcAniState.angryIdle)
            {
                StartRandomWalk();
            }
            else
            {
                CheckWalk();
            }
        }
        else
        {
            // Once attacks are off the loop ends here and speed returns to 3, the value
            // StartRandomWalk lowers to 1.
            subNpc.aILerp.speed = 3;
        }
    }

    private void StartRandomWalk()
    {
        Vector3Int targetCell = CalcTargetTilePos();
        subNpc.aILerp.speed = 1;

        walkCoroutine = StartCoroutine(StartWalk(CalcTargetWorldPosList(targetCell)));

    }

    IEnumerator StartWalk(List<Vector3> posList)
    {
        foreach (var pos in posList)
        {
            bool moveDone = false;
            subNpc.SpecialMoveTo(pos, () =>
            {
                // This callback runs for each waypoint. Only at the final one, and only while
                // still angry, does the snowman re-enter angryIdle and re-arm the walk check.
                moveDone = true;
                //如果到达终点 判断是否需要再次走动样板
                if (pos == posList.Last() && AngryValue > 0)
                {
                    State.EnterState(NpcAniState.angryIdle);
                    CheckWalk();
                }
            });
            yield return new WaitUntil((() => moveDone));
        }
        
    }
    
    void StopMove()
    {
        subNpc.StopMove();
        if (walkCoroutine!=null)
        {
            StopCoroutine(walkCoroutine);
        }
        CheckWalk();
    }
    
    Vector3Int CalcTargetTilePos()
    {
        Vector3Int min = new Vector3Int(moveBounds.xMin, moveBounds.yMin, 0);
        Vector3Int max = new Vector3Int(moveBounds.xMax, moveBounds.yMax, 0);
        int x = Random.Range(min.x, max.x);
        int y = Random.Range(min.y, max.y);
        Vector3Int heroPos = Client.Ins.SubIsland.WorldToCell(transform.position);
        
        // Rejects targets fewer than 3 cells (Manhattan) from this object's current cell, and the
        // corner (13, -19), then retries recursively. From (11, -18), the target (12, -17) is at
        // distance 2 and is drawn again.
        if (Mathf.Abs(heroPos.x - x)+Mathf.Abs(heroPos.y-y)<3 || (x == moveBounds.xMax - 1 && y==moveBounds.yMin))
        {
            return CalcTargetTilePos();
        }
        else
        {
            return new Vector3Int(x, y, 0);

        }
    }

    List<Vector3> CalcTargetWorldPosList(Vector3Int targetPos)
    {
        List<Vector3> targetPosList = new List<Vector3>();
        Vector3Int selfPos = Client.Ins.SubIsland.WorldToCell(transform.position);
        // The first waypoint keeps the current row and moves to the target column. The second,
        // added only when the rows differ, moves along that column, which gives an L-shaped path.
        targetPosList.Add(Client.Ins.SubIsland.CellToWorld(new Vector3Int(targetPos.x, selfPos.y, 0)));
        if (targetPos.y != selfPos.y)
        {
            targetPosList.Add(Client.Ins.SubIsland.CellToWorld(new Vector3Int(targetPos.x, targetPos.y, 0)));
        }

        return targetPosList;
    }
    
    

  

   

  
}
