/*
 * Saved snapshot of one island NPC: id, position, rotation, anger, attack flag, satisfaction and
 * bubble state. It is built from a JSON save, from a protobuf message or from a live SubNpc, and
 * RefreshInfo copies a live NPC's values back in. AddSatisfaction caps the value at 100, clears
 * the NPC's satisfy bubble when it reaches the cap, and reports the change to the current task.
 */
using UnityEngine;
using Util;
using XPlugin.Data;
using XPlugin.Data.Json;
using UI;
using GameClient;

namespace Game
{
    public class NpcInfo
    {
        public int Id;

        public Vector3 Pos;

        public int Angry;

        public Quaternion Rotation;

        public bool CanAttack;

        public int Satisfaction;

        public NpcBubbleInfo bubbleInfo;

        public NpcInfo(JObject json)
        {
            Id = json["Id"].AsInt();
            Rotation = GALTAVIOUtil.ParseRotation(json["Rotation"].AsString());
            Angry = json["Angry"].AsInt();
            Pos = GALTAVIOUtil.ParsePos(json["Pos"].AsString());
            // A save without these keys still loads: CanAttack defaults to true and Satisfaction
            // to 0.
            CanAttack = json["CanAttack"].OptBool(true);
            Satisfaction = json["Satisfaction"].OptInt(0);
            bubbleInfo = new NpcBubbleInfo(json["Bubble"].OptObject());
        }

        public NpcInfo(SubNpc npc)
        {
            RefreshInfo(npc);
        }

        /// <summary>
        /// Satisfaction is not read from the NPC here, so the value held by this object survives a
        /// refresh. An existing bubble object is updated in place.
        /// </summary>
        public void RefreshInfo(SubNpc npc)
        {
            Id = npc.NpcId;
            Rotation = npc.Model.transform.rotation;
            Angry = npc.npcBehavior.AngryValue;
            Pos = npc.transform.position;
            CanAttack = npc.npcBehavior.CanAttack;

            if (bubbleInfo == null)
            {
                bubbleInfo = new NpcBubbleInfo(npc.currentBubbleType, npc.currentBubbleIconItemId);
            }
            else
            {
                bubbleInfo.type = npc.currentBubbleType;
                bubbleInfo.itemId = npc.currentBubbleIconItemId;
            }
        }

        /// <summary> 用于客户端后端切换 </summary> 
        public NpcInfo(Auth.PbSubIslandNpc pb)
        {
            Id = pb.ID;
            Rotation = GALTAVIOUtil.ParseRotation(pb.Rotation);
            Angry = pb.Angry;
            Pos = GALTAVIOUtil.ParsePos(pb.Pos);
            CanAttack = pb.CanAttack;
            Satisfaction = pb.Satisfaction;
            // A message without a bubble stores a Null bubble, so bubbleInfo is never null after
            // this constructor.
            bubbleInfo = pb.Bubble != null ? new NpcBubbleInfo(pb.Bubble) : new NpcBubbleInfo(SubNpcBubbleType.Null, 0);
        }

        /// <summary> 增加满意度 </summary>
        public void AddSatisfaction(int dif)
        {
            // Example: 95 plus 10 is capped at 100 and clears the bubble, but the task below is
            // still told the full 10.
            Satisfaction = Mathf.Min(100, Satisfaction + dif);
            if (Satisfaction == 100)
            {
                Client.Ins.SubIsland.SubNpcMgr[Id].ClearBubble(SubNpcBubbleType.satisfy);
            }

            Client.Ins.SubTask.TriggerCurTask(ESubTargetType.Satisfy, Id, dif);
        }

    }
}
