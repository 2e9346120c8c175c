/*
 * Popup shown when the world tree rank drops. Show does not open it directly but queues it in the
 * dialog queue. OnUIShow reads the previous rank from args, runs the shared popup effect, and
 * fills the before and now rank icons and labels. It then plays a timed reveal. Close taps are
 * ignored while the reveal runs and after the first close. The close effect then goes back in the
 * menu and lets the queue open its next dialog.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;

public class TheTreeOfWorldRankDownDialog : UIBehaviour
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

    private bool _isPlayingAnim;
    private bool _isClosing;
    private WorldTreeRank preRank;

    public static void Show(WorldTreeRank r)
    {
        // The rank is captured by the lambda and reaches OnUIShow as args[0] when the queue runs
        // it.
        Client.Ins.DialogQueue.Enqueue(() => {UIMod<UI.ModMenu>.Ins.Overlay("UI/TheTreeOfWorld/TheTreeOfWorldRankDownDialog", r);}, DialogType.First, "世界树升级");
    }


    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // args[0] must be a WorldTreeRank, since the cast is not checked.
        preRank = (WorldTreeRank)args[0];
        Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
        InitUI();
        PlayShowAnim();
    }

    void InitUI()
    {
        WorldTreeRank now = Client.Ins.WorldTree.CurRank;
        WorldTreeRankData data = Client.Ins.WorldTree.GetRankDataByRank(now);
        WorldTreeRank preR = preRank;//上一次的段位
        // When the stored rank's value ends in 6, say 26, the shown previous rank becomes now plus
        // 5 instead.
        if ((int)preR % 10 == 6)
            preR = now + 5;
        WorldTreeRankData preData = Client.Ins.WorldTree.GetRankDataByRank(preR);

        // Main-rank sprites are named by RankMain's int value, sub-rank sprites by Rank's int
        // value, both from the same atlas.
        ImgRankNow.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int) data.RankMain}");
        ImgRankSubNow.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int)data.Rank}");
        ImgRankBefore.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int) preData.RankMain}");
        ImgRankSubBefore.sprite = UResources.Load<Atlas>("Atlas/WorldTreeRank").GetSprite($"{(int)preData.Rank}");

        // The label is the localized main-rank name with RankSub appended.
        TxtRankNow.text = LocalizedUtil.T($"WorldTreeRank_{(int) data.RankMain}") + data.RankSub;
        TxtRankBefore.text = LocalizedUtil.T($"WorldTreeRank_{(int) preData.RankMain}") + preData.RankSub;
        // A previous rank of Supreme1 shows no sub icon and no sub number.
        if (preR == WorldTreeRank.Supreme1)//最强王者
        {
            ImgRankSubBefore.gameObject.SetActive(false);
            TxtRankBefore.text = LocalizedUtil.T($"WorldTreeRank_{(int) preData.RankMain}");
        }
    }

    void PlayShowAnim()
    {
        // Everything starts invisible so the sequence can reveal it piece by piece.
        ImgBGRank.color = new Color(255, 255, 255, 0);
        ImgRankBefore.color = new Color(255, 255, 255, 0);
        ImgRankSubBefore.color = new Color(255, 255, 255, 0);
        ImgRankNow.color = new Color(255, 255, 255, 0);
        ImgRankSubNow.color = new Color(255, 255, 255, 0);
        TxtRankBefore.color = new Color(255, 255, 255, 0);
        TxtRankNow.color = new Color(255, 255, 255, 0);

        // The background starts collapsed to zero height and grows to full height with an
        // InOutBack ease.
        ImgBGRank.transform.localScale = new Vector3(1, 0);        
        TransArrow1.localScale = Vector3.zero;
        TransArrow2.localScale = Vector3.zero;
        TransArrow3.localScale = Vector3.zero;
        TransTxtContinue.localScale = Vector3.zero;

        var sequence = DOTween.Sequence();
        _isPlayingAnim = true;

        // Timeline: 1s wait, background 1.0–1.5s, previous rank 1.6–1.9s, arrows at 2.0, 2.1 and
        // 2.2s, current rank 2.5–2.8s, continue prompt 3.3–3.5s. The callback clears the flag only
        // when the sequence ends.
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

            .Insert(3.3f, TransTxtContinue.DOScale(Vector3.one, 0.2f)) //点击继续

            .AppendCallback(() => { _isPlayingAnim = false; });
    }

    public void OnClickClose()
    {
        if (_isPlayingAnim)
            return;
        if(_isClosing)
            return;
        // Set before the close effect runs, so taps during it cannot call Back or TryDequeue a
        // second time.
        _isClosing = true;
        Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
        {
            UIMod<UI.ModMenu>.Ins.Back();
            // Runs after Back so the next queued dialog opens once this one is gone.
            Client.Ins.DialogQueue.TryDequeue();
        });

    }
}
