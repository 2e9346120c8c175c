/*
 * Shows one of the three podium slots above the leaderboard and opens that player's profile when
 * tapped. HomeStarMainDialog.SetRankData passes whether the entry is the local player, which picks
 * the local name over the entry's. Tapping your own slot or an unbound slot does nothing.
 */
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin;

public class RankTopThreeItem : MonoBehaviour
{
    public Image avatar;
    public Text name;
    public Text score;
    public GameObject VIP;
    public Text TxtVip;

    private HomeStarUserRankData _data;
    
    public void BindData(HomeStarUserRankData rankData,bool isSelf)
    {
        _data = rankData;
        score.text = _data.Score.ToString();
        if (isSelf)
        {
            name.text = Client.Ins.Player.Me.Name;
        }
        else
        {
            name.text = _data.Name;
        }
        Client.Ins.Player.LoadAvatar(avatar, _data.Avatar);
        //设置VIP
        TxtVip.text = string.Format("VIP{0}",_data.VIPLevel);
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
