/*
 * Fills a recycled grid cell of the world tree ranking from a WorldTreeUserRankData: the rank
 * badge or number, the reward box, the name, the score, a VIP tag, and an avatar loaded
 * asynchronously. The cell keeps the bound data so the preview and click handlers act on the row
 * it currently shows.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using Google.Protobuf.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TheTreeRankItem : OSA.SimpleCellView
    {
        public Image RankImg;
        public Image HeadImg;
        public Image BGImg;
        [RenameAttr("排行宝箱奖励")]
        public Image RewardsBoxImg;
        public Transform RewardsBox;
        public Text Text_Rank;
        public Text Text_Name;
        public Text Text_Score;
        public GameObject VIP;
        public Text TxtVip;
        private WorldTreeUserRankData _data;
        private bool _loadSuccess;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            _data = (WorldTreeUserRankData)data;

            Text_Rank.text = _data.Rank.ToString();
            // Ranks 1 to 3 show a badge sprite instead of the number and hide the background;
            // higher ranks show the number.
            Text_Rank.gameObject.SetActive(_data.Rank > 3);
            RankImg.gameObject.SetActive(_data.Rank <= 3);
            BGImg.enabled = _data.Rank > 3;
            if (_data.Rank <= 3)
            {
                RankImg.sprite = Utility.Ins.GetGameSpriteByResourcesName("Rank" + _data.Rank.ToString());
            }

            LoadRewardImg(_data.Rank);
            Text_Name.text = _data.Name;
            Text_Score.text = _data.Score.ToString();
            _loadSuccess = false;
            // Cells are reused, so the callback keeps the data it was started for. It drops its
            // sprite if the cell has since been bound to another row or has already received a
            // sprite.
            var boundData = _data;
            Client.Ins.Player.LoadAvatar(HeadImg, _data.Avatar, (sprite) =>
            {
                if (HeadImg == null || _loadSuccess || _data != boundData) return;
                _loadSuccess = true;
                HeadImg.sprite = sprite;
            });
            TxtVip.text = $"VIP{_data.VIPLevel}";
            VIP.SetActive(_data.VIPLevel > 0);
        }

        private void LoadRewardImg(int Rank)
        {
            // Ranks 1 to 6 each have their own box sprite; any other rank reuses the rank 6
            // sprite.
            if (Rank == 1)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300604);
            }
            else if (Rank == 2)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300605);
            }
            else if (Rank == 3)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300606);
            }
            else if (Rank == 4)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300607);
            }
            else if (Rank == 5)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300608);
            }
            else if (Rank == 6)
            {
                RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300609);
            }
            else { RewardsBoxImg.sprite = Utility.Ins.GetSpriteByResourcesID(300609); }
            RewardsBoxImg.SetNativeSize();
        }

        public void RankRewardPreView()
        {
            int _Rank = _data.Rank;
            WorldTreeRewardData TreeRewardData = Client.Ins.WorldTree.GetRankingReward(_Rank);
            Debug.Log(TreeRewardData);
            // Raises the reward event with this rank's reward data and the box transform.
            TheTreeOfWorldModule.EventTreeRankReward.Trigger(TreeRewardData, RewardsBox);
        }

        public void OnClickSelf()
        {
            // Clicking your own row does nothing; any other row opens that user's info.
            if (_data.ID == Client.Ins.Player.Me.ID) return;
            UserInfoDialog.Show(_data, true);
        }
    }
}
