/*
 * Popup shown when the world tree rank rises. It is queued through Show like the rank-down dialog.
 * OnUIShow takes the rank from args, then fills the before and now ranks, builds the reward list,
 * and plays a timed reveal. InitReward reads the rewards between that rank and the current one. It
 * shows the first two as fixed items and shows avatar rewards only the first time a main rank is
 * reached, recording that in MaxRank. Close taps are blocked during the reveal and after the first
 * close. Closing goes back in the menu and lets the queue open its next dialog.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;

public class TheTreeOfWorldRankUpDialog : UIBehaviour
{
    public Transform Main;
    public Image Black;

    public Image ImgBGRank;
    public Image ImgRankBefore;
    public Image ImgRankNow;
    public Image ImgRankSubBefore;
    public Image ImgRankSubNow;
    public Text TxtRankBefore;
    public Text TxtRankNow;

    public Transform TransArrow1;
    public Transform TransArrow2;
    public Transform TransArrow3;
    public Transform TransTxtContinue;

    public CanvasGroup GroupReward;
    public Transform TransRewardContent;
    public TreeRankRewardItem PrefabRewardItem;

    private bool _isPlayingAnim;
    private bool _isClosing;
    /// <summary>
    /// Holds the rank passed to Show, which InitUI treats as the previous rank.
    /// </summary>
    private WorldTreeRank curRank;

    public static void Show(WorldTreeRank r)
    {
        Client.Ins.DialogQueue.Enqueue(() => {UIMod<UI.ModMenu>.Ins.Overlay("UI/TheTreeOfWorld/TheTreeOfWorldRankUpDialog", r);}, DialogType.First, "世界树升级");
    }


    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        curRank = (WorldTreeRank) args[0];
        Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
        InitUI();
        InitReward();
        PlayShowAnim();
    }

    private void InitUI()
    {
        WorldTreeRank now = Client.Ins.WorldTree.CurRank;
        WorldTreeRankData data = Client.Ins.WorldTree.GetRankDataByRank(now);
        WorldTreeRank preR = curRank;//上一次的段位
        // When the passed rank's value ends in 0, say 30, the shown previous rank becomes now
        // minus 6 instead.
        if ((int) preR % 10 == 0)
            preR = now - 6;
        WorldTreeRankData preData = Client.Ins.WorldTree.GetRankDataByRank(preR);

        ImgRankNow.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int) data.RankMain}");
        ImgRankSubNow.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int) data.Rank}");
        ImgRankBefore.sprite =
            UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int)preData.RankMain}");
        ImgRankSubBefore.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int) preData.Rank}");

        TxtRankNow.text = LocalizedUtil.T($"WorldTreeRank_{(int) data.RankMain}") + $"{data.RankSub}";
        TxtRankBefore.text = LocalizedUtil.T($"WorldTreeRank_{(int)preData.RankMain}") + $"{preData.RankSub}";

        // The current rank Supreme1 shows no sub icon, and its label drops the sub number.
        if (now == WorldTreeRank.Supreme1)//最强王者
        {
            ImgRankSubNow.gameObject.SetActive(false);
            TxtRankNow.text = LocalizedUtil.T($"WorldTreeRank_{(int) data.RankMain}");
        }
    }

    private void InitReward()
    {
        WorldTreeRankData curRankData = Client.Ins.WorldTree.GetRankDataByRank(Client.Ins.WorldTree.CurRank);

        // Missing rank data only logs and builds no rewards; the empty reward group still fades
        // in.
        if (curRankData == null)
        {
            Debug.Log($"当前段位数据出错：{Client.Ins.WorldTree.CurRank}");
            return;
        }

        // The reward list covers the span from the passed rank to the current rank.
        var data = Client.Ins.WorldTree.GetTreeRewardData(curRank, Client.Ins.WorldTree.CurRank);

        bool first = false;

        for (int i = 0; i < data.Count; i++)
        {
            var item = Instantiate(PrefabRewardItem, TransRewardContent);
            item.gameObject.SetActive(true);

            // The first two entries are counts for the fixed items 1 and 2. Entries from the third
            // on are avatar ids shown with a count of 1.
            if(i == 0)
                item.Init(1, data[i]);
            else if (i == 1)
                item.Init(2, data[i]);
            else
            {
                // Avatar entries show only when the player's recorded max main rank is below the
                // current one; otherwise the spawned cell is hidden.
                if (Client.Ins.Player.MaxRank < (int) curRankData.RankMain)//达到了新的主段位
                {
                    first = true;
                    item.Init(data[i], 1, true);
                }
                else
                    item.gameObject.SetActive(false);
            }
        }

        // Updated after the loop, so every avatar entry in this pass compares against the old
        // MaxRank, and later dialogs for the same main rank hide them.
        if (first)
            Client.Ins.Player.MaxRank = (int) curRankData.RankMain;
    }

    private void PlayShowAnim()
    {
        ImgBGRank.color = new Color(255, 255, 255, 0);
        ImgRankBefore.color = new Color(255, 255, 255, 0);
        ImgRankSubBefore.color = new Color(255, 255, 255, 0);
        ImgRankNow.color = new Color(255, 255, 255, 0);
        ImgRankSubNow.color = new Color(255, 255, 255, 0);
        TxtRankBefore.color = new Color(255, 255, 255, 0);
        TxtRankNow.color = new Color(255, 255, 255, 0);
        GroupReward.alpha = 0;

        ImgBGRank.transform.localScale = new Vector3(1, 0);
        TransArrow1.localScale = Vector3.zero;
        TransArrow2.localScale = Vector3.zero;
        TransArrow3.localScale = Vector3.zero;
        TransTxtContinue.localScale = Vector3.zero;
        GroupReward.transform.localScale = Vector3.zero;

        var sequence = DOTween.Sequence();
        _isPlayingAnim = true;

        // Same timeline as the rank-down dialog, plus the reward group at 3.3–3.6s. The continue
        // prompt moves to 3.8–4.0s.
        sequence.AppendInterval(1)//等弹窗
            .Insert(1, ImgBGRank.DOFade(1, 0.2f))
            .Insert(1.1f, ImgBGRank.transform.DOScale(new Vector3(1, 1), 0.4f).SetEase(Ease.InOutBack))

            .Insert(1.6f, ImgRankBefore.DOFade(1, 0.3f))
            .Insert(1.6f, ImgRankSubBefore.DOFade(1, 0.3f))
            .Insert(1.6f, TxtRankBefore.DOFade(1, 0.3f))

            .Insert(2f, TransArrow1.DOScale(Vector3.one, 0.1f))   //箭头出现
            .Insert(2.1f, TransArrow2.DOScale(Vector3.one, 0.1f))
            .Insert(2.2f, TransArrow3.DOScale(Vector3.one, 0.1f))

            .Insert(2.5f, ImgRankNow.DOFade(1, 0.3f))      //当前段位
            .Insert(2.5f, ImgRankSubNow.DOFade(1, 0.3f))
            .Insert(2.5f, TxtRankNow.DOFade(1, 0.3f))

            .Insert(3.3f, GroupReward.DOFade(1, 0.3f))     //奖励
            .Insert(3.3f, GroupReward.transform.DOScale(Vector3.one, 0.3f))

            .Insert(3.8f, TransTxtContinue.DOScale(Vector3.one, 0.2f)) //点击继续

            .AppendCallback(() => { _isPlayingAnim = false; });
    }

    public void OnClickClose()
    {
        if (_isPlayingAnim)
            return;
        if (_isClosing)
            return;
        // Set before the close effect, so repeated taps cannot run Back or TryDequeue twice.
        _isClosing = true;
        Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
        {
            UIMod<UI.ModMenu>.Ins.Back();
            Client.Ins.DialogQueue.TryDequeue();
        });
    }
}
