/*
 * Describes a shell prop whose cooldown is the integer in the side island's SpecialValueDic under
 * "Land2AutoRefreshTime". Its visibility, tile position and respawn time are copied from a shell
 * protobuf message.
 */
using UI;
using Util;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class ShellPropInfo : MerchantPropInfo
    {
        public ShellPropInfo(int id) : base(id)
        {
            cd = int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2AutoRefreshTime"]);
        }

        public void InitProtobuf(Auth.PbSubIslandShell pb)
        {
            isShowing = pb.IsShowing;
            tilePos = GALTAVIOUtil.ParsePosInt(pb.Pos);
            respawnTime = pb.RespawnTime;
        }
    }
}
