/*
 * A friend entry built from server JSON on top of BaseUserInfo, adding presence, cake counters and
 * like flags.
 */
namespace GameClient
{
    public class FriendData : BaseUserInfo
    {
        public bool Status;

        /// <summary>
        /// -1 表示在线
        /// </summary>
        public long OfflineTime;
        public int StealCakeNum;
        public int CakeNum;
        public long AccessTime;
        public bool Apply;
        public bool NPC;
        /// <summary>
        /// 已经吃过他蛋糕了
        /// </summary>
        public bool EAT;
        public bool MeLike;
        public bool TargetLike;
        public bool TargetLikeReward;

        public FriendData(XPlugin.Data.Json.JObject obj):base(obj)
        {
            // offlineTime, status and stealCakeNum use the As* accessors, and the remaining fields
            // use Opt*.
            OfflineTime = obj["offlineTime"].AsLong();
            Status = obj["status"].AsBool();
            StealCakeNum = obj["stealCakeNum"].AsInt();
            Apply = obj["apply"].OptBool();
            AccessTime = obj["accessTime"].OptLong();
            CakeNum = obj["cakeNum"].OptInt();
            NPC = obj["npc"].OptBool();
            EAT = obj["eat"].OptBool();
            VIPLevel = obj["vipLevel"].OptInt();
            // The like flags are stored as integers, and only 1 counts as true.
            MeLike= obj["meLike"].OptInt()==1;
            TargetLike= obj["targetLike"].OptInt()==1;
            TargetLikeReward = obj["targetLikeReward"].OptInt() == 1;
        }

        /// <summary>
        /// Changes only the local count. Nothing is sent from here.
        /// </summary>
        public void EatCake()//吃一个蛋糕
        {
            CakeNum -= 1;
        }

    }
}
