/*
 * Base behaviour for an NPC identified by the id set in Init; subNpc, npcInfo and Satisfaction
 * look that id up on every access. Subclasses override the empty virtual hooks. BeThrownProp plays
 * the hero's throw and then passes the hit to BeHit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class NpcBehaviour : MonoBehaviour
    {
        [NonSerialized] public NpcState State;
        [NonSerialized] public int AngryValue;
        [NonSerialized] public bool CanAttack;

        protected int npcId;
        public SubNpc subNpc => Client.Ins.SubIsland.SubNpcMgr[npcId];
        NpcInfo npcInfo => Client.Ins.SubIsland.GetNpcInfo(npcId);
        public virtual void Init(int id, NpcState state)
        {
            npcId = id;
            State = state;
        }

        public virtual void BeHit(SubItemData data, int propIndex)
        {
        }

        public void BeThrownProp(SubItemData data, int propIndex)
        {
            // Item 104 is thrown as Stone and item 106 as SnowBall; any other item id is ignored
            // and BeHit is not called.
            switch (data.Id)
            {
                case 104:
                    StartCoroutine(ThrowProp(data, propIndex, "Stone"));
                    break;
                case 106:
                    StartCoroutine(ThrowProp(data, propIndex, "SnowBall"));
                    break;
            }
        }

        IEnumerator ThrowProp(SubItemData data, int propIndex, string type)
        {
            // BeHit runs only after the hero's throw coroutine finishes, and this object needs a
            // SubNpc component to supply its canvas.
            yield return Singleton<Hero>.Ins.DoThrowProp(transform.position, data, type, transform.GetComponent<SubNpc>().canvas);
            BeHit(data, propIndex);
        }

        public int Satisfaction => npcInfo.Satisfaction;

        public virtual void OnClick()
        {
            Debug.LogError("OnClick");
        }

        public virtual IEnumerator Fade(SubEventActionBase.FadeType type, float duration)
        {
            // The default implementation finishes after one frame.
            yield return null;
        }

        public virtual void Hide()
        {
        }
        
        public virtual void OnInitInfo(NpcInfo info)
        {
            
        }
    }
}
