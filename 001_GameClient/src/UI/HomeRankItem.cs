/*
 * Scroller cell for one leaderboard row. UpdateCell runs each time the cell is bound to a row's
 * data. Ranks 1 to 3 show a badge image in place of the number and hide the background, and the
 * avatar loads asynchronously. A click opens the player's info dialog unless the row is the
 * player's own.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HomeRankItem : SimpleCellView
    {
        public Image RankImg;
        public Image HeadBg;
        public Image HeadImg;
        public Image BGImg;
        public Text Text_Rank;
        public Text Text_Name;
        public Text Text_Score;

        public GameObject VIP;
        public Text TxtVip;
            
        private HomeStarUserRankData _data;
        /// <summary>
        /// Makes sure only the first avatar result for the current binding is applied.
        /// </summary>
        private bool _loadSuccess = false;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            _data = (HomeStarUserRankData) data;
            Text_Rank.text = _data.Rank.ToString();
            Text_Rank.gameObject.SetActive(_data.Rank > 3);
            RankImg.gameObject.SetActive(_data.Rank <= 3);
            BGImg.enabled = _data.Rank > 3;
            if (_data.Rank <= 3)
            {
                RankImg.sprite = Utility.Ins.GetGameSpriteByResourcesName("HomeRank" + _data.Rank);
                RankImg.SetNativeSize();
            }
            // An empty name leaves the previous text on the reused cell.
            if (!string.IsNullOrEmpty(_data.Name))
            {
                Text_Name.text = _data.Name;
            }
            Text_Score.text = _data.Score.ToString();
            _loadSuccess = false;
            if (_data.Avatar != null)
            {
                // Captures this binding's data; if the cell is rebound before the avatar arrives,
                // _data no longer matches and the late sprite is dropped.
                var boundData = _data;
                Client.Ins.Player.LoadAvatar(HeadImg,_data.Avatar,sprite =>
                {
                    if(HeadImg == null || _loadSuccess || _data != boundData)
                        return;
                    _loadSuccess = true;
                    HeadImg.sprite = sprite;
                });
            }
            TxtVip.text = $"VIP{_data.VIPLevel}";
            VIP.SetActive(_data.VIPLevel > 0);
        }

        public void OnClickSelf()
        {
            //点击自己
            if (_data.ID == Client.Ins.Player.Me.ID)
                return;
            UserInfoDialog.Show(_data,true);
        }
    }
}
