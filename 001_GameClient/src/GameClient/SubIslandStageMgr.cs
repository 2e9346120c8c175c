/*
 * Watches whether the current sub-island map's win condition is met and applies the stage-clear
 * results once. On construction it either passes the stage at once or, for a story-end win type,
 * subscribes to the StoryEnd event and rechecks on every trigger. OnPassStage records progress,
 * grants stage-specific avatars, revives removed obstacles and raises OnPassStage. Clear must be
 * called to drop the subscription.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameClient
{
    public class SubIslandStageMgr
    {
        ClientEvent passStageListener;

        SubIslandMapData mapData
        {
            // Read on every access, so each check uses the map that is current at that moment.
            get { return Client.Ins.SubIsland.CurrentMapData; }
        }

        public SubIslandStageMgr()
        {
            Init();
        }

        void Init()
        {
            InitListener();

            if (!CheckStagePass())
            {
                // 注册事件，收到事件后 passStageListener 必不为空
                passStageListener?.Register(OnEvent);
            }
            else
            {
                OnPassStage();
            }
        }

        void InitListener()
        {
            // Only the story-end win type gets a listener; for other types passStageListener stays
            // null and the null-conditional calls do nothing.
            if (mapData.WinType == SubIslandWinType.StoryEnd)
            {
                passStageListener = GameClient.SubIslandModule.StoryEnd;
            }
        }

        bool CheckStagePass()
        {
            // 达成通关要求
            // 获胜类型为“剧情结束” 并且故事已结束
            if (mapData.WinType == SubIslandWinType.StoryEnd)
            {
                // For this win type, WinParam must parse as the story id.
                var id = int.Parse(mapData.WinParam);
                return Client.Ins.SubStory.GetStory(id).HasDone;
            }
            return false;
        }

        void OnEvent(ClientEvent e, params object[] args)
        {
            if (CheckStagePass())
            {
                // Unsubscribes first, so later StoryEnd triggers no longer reach this instance.
                passStageListener?.Remove(OnEvent);
                OnPassStage();
            }
        }

        void OnPassStage()
        {
            // Runs only when the map id is beyond the recorded progress, so passing an
            // already-cleared stage grants nothing again.
            if (Client.Ins.SubPlayer.PassedStage < mapData.Id)
            {
                var stageId = Client.Ins.SubPlayer.PassedStage = mapData.Id;

                switch (stageId)
                {
                    case 1:
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.SnowMonster);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Snowman1);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Monkey);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Merchant);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.WolfWizard);
                        break;
                    case 2:
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.SkierMan);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.SkierWoman);
                        break;
                    case 3:
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Squirrel);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Eskimos);
                        Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Professor);
                        break;
                }

                Debug.LogError("通关了");
                var removedObstaclesInfos = Client.Ins.SubIsland.RemovedObstacleInfos;
                // The IDs are copied into a list first, so the loop does not enumerate the
                // dictionary while obstacles revive.
                foreach (var id in removedObstaclesInfos.Values.ToList().ConvertAll(info => info.ID))
                {
                    var info = Client.Ins.SubIsland.GetObstacleInfo(id);
                    info.StartRevive();
                }
                GameClient.SubIslandModule.OnPassStage.Trigger(mapData.Id);
            }
        }

        public void Clear()
        {
            passStageListener?.Remove(OnEvent);
        }
    }
}
