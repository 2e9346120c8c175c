/*
 * Fills one leaderboard row from a HomeStarUserRankData and opens that player's profile on click.
 * UpdateCell keeps the data for OnClickSelf, which does nothing before the first bind or on the
 * local player's own row.
 */
using GameClient;
using OSA;
using Spine.Unity;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin;

public class RankMessageItem : SimpleCellView
{
    public Sprite[] rankBG;
    public Text rank;
    public Image avatar;
    public Image AvatarFrame;
    public Text name;
    public Text score;
    public GameObject VIP;
    public Text TxtVip;
    
    private HomeStarUserRankData _data;
    
    public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
    {
        // Callers must pass a HomeStarUserRankData: the cast gives null for anything else, and
        // every line below reads it.
        _data = data as HomeStarUserRankData;
        //是否是自己
        bool isSelf = Client.Ins.Player.Me.ID == _data.ID;
        gameObject.transform.GetComponent<Image>().sprite=isSelf?rankBG[1]:rankBG[0];
        rank.text = _data.Rank.ToString();
        score.text = _data.Score.ToString();
        if (isSelf)
        {
            name.text = Client.Ins.Player.Me.Name;
        }
        else
        {
            name.text = _data.Name;
        }
        Client.Ins.Player.LoadAvatar(avatar,_data.Avatar);
        // Frame IDs below 900000 are replaced by the Heard value of the second default avatar
        // entry, so a frame of 0 shows that default frame.
        Client.Ins.Player.LoadAvatar(AvatarFrame,_data.AvatarFrame<900000?Client.Ins.Player.AvatarDefaultList[1].Data.Heard:_data.AvatarFrame);
        //设置VIP
        TxtVip.text = string.Format("VIP{0}", _data.VIPLevel);
        VIP.SetActive(_data.VIPLevel > 0);
    }

    //点击查看
    public void OnClickSelf()
    {
        if (_data == null || _data.ID == Client.Ins.Player.Me.ID)
        {
            return;
        }
        UserInfoDialog.Show(_data);
    }
}
