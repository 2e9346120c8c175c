/*
 * Tracks two flags for one entry, unlocked and reward claimed, and converts them to and from JSON
 * (as 0/1 integers) and a protobuf message (as booleans). Every assignment to either flag calls
 * Client.Ins.SetAndSaveLocalUploadTime with the SpriteMap module, including assignments made by
 * the constructors.
 */
using Google.Protobuf;
using XPlugin.Data.Json;

namespace GameClient
{
    public class SpriteMapInfo
    {
        private bool isUnLock;
        private bool isGetReward;
        public bool IsUnLock
        {
            get => isUnLock;
            // The save call runs even when the new value equals the old one, so repeating
            // SetUnLock still records an upload time.
            set
            {
                isUnLock = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SpriteMap);
            }
        }
        public bool IsGetReward
        {
            get => isGetReward;
            set
            {
                isGetReward = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SpriteMap);
            }
        }

        public SpriteMapInfo(bool isUnLock, bool isGetReward)
        {
            IsUnLock = isUnLock;
            IsGetReward = isGetReward;
        }
        public void SetUnLock()
        {
            IsUnLock = true;
        }
        public void GetReward()
        {
            IsGetReward = true;
        }

        #region 序列化相关
        /// <summary>
        /// Any nonzero integer under "Open" or "Reward" counts as true, and a value OptInt cannot
        /// read falls back to 0, which gives false.
        /// </summary>
        public SpriteMapInfo(JObject json)
        {
            IsUnLock = json["Open"].OptInt(0) != 0;
            IsGetReward = json["Reward"].OptInt(0) != 0;
        }
        public SpriteMapInfo(Auth.PbSpriteMapInfo pb)
        {
            IsUnLock = pb.Open;
            IsGetReward = pb.Reward;
        }

        public JObject TOJson()
        {
            return new JObject
            {
                ["Open"] = IsUnLock ? 1 : 0,
                ["Reward"] = IsGetReward ? 1 : 0
            };
        }

        public Auth.PbSpriteMapInfo ToProtobuf()
        {
            return new Auth.PbSpriteMapInfo
            {
                Open = IsUnLock,
                Reward = IsGetReward
            };
        }
        #endregion
    }
}
