/*
 * Shows a crop collection tip with a countdown, its diamond cost and a segmented health bar.
 * RefreshInfo fills it in and subscribes to the hide-tips event. Update counts leftTime down each
 * frame and despawns at zero, and confirming opens the speed-up window with the time left. Despawn
 * runs its cleanup once: it unsubscribes and kills the blink tween.
 */
using DG.Tweening;
using GameClient;
using Game;
using TMPro;
using UI;
using UnityEngine;

public class PickTips : SingletonTips
{
    /// <summary>
    /// Seen in editor.
    /// </summary>
    public Transform LineManager;
    public SpriteRenderer HPBarDown;
    public SpriteRenderer HPBarUp;

    public TextMeshPro text_Time;
    public TextMeshPro text_TimeMonth;
    public TextMeshPro text_Energy;

    public GameObject _imgTimeNoMonth;
    public GameObject _imgTimeMonth;

    private Transform Target;
    private BaseGoods goods;
    private int pickEnergy;
    private Tweener blink;
    private bool hasDespawn = false;

    private float leftTime;
    private int diamondNum;

    /// <summary>
    /// Example: 3 collections in total with 2 left draws 2 divider lines and sets the bars to 1/3
    /// and 2/3. hasDespawn is cleared so a reused tip can despawn again.
    /// </summary>
    public void RefreshInfo(BaseGoods _goods, float time, int leftCollectTime, int totalCollectTime)
    {
        Show();
        goods = _goods;
        SetTimeState();
        RefresTimeLeftText(time);
        MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        SetLinePos(totalCollectTime - 1);
        SetHpProgress((float)(leftCollectTime - 1) / totalCollectTime,(float)leftCollectTime/totalCollectTime);
        SetAnim();
        hasDespawn = false;
        leftTime = time;
    }

    /// <summary>
    /// Exactly one time image and one time text are active, chosen by the activity's StartDance
    /// flag.
    /// </summary>
    void SetTimeState()
    {
        _imgTimeMonth.SetActive(Client.Ins.Activity.StartDance);
        _imgTimeNoMonth.SetActive(!Client.Ins.Activity.StartDance);

        text_TimeMonth.gameObject.SetActive(Client.Ins.Activity.StartDance);
        text_Time.gameObject.SetActive(!Client.Ins.Activity.StartDance);
    }

    private void Update()
    {
        leftTime -= Time.deltaTime;
        RefresTimeLeftText(leftTime);

        if (leftTime <= 0)
        {
            Despawn();
        }
    }

    /// <summary>
    /// leftTime is passed to the window before Despawn runs.
    /// </summary>
    public override void ClickOnConfirm()
    {
        base.ClickOnConfirm();
        SpeedCropWindow.Show(goods, leftTime);
        Despawn();
    }

    private void RefresTimeLeftText(float time)
    {
        text_Time.text = SUtility.Kit_NumToTime(time);
        text_TimeMonth.text = SUtility.Kit_NumToTime(time);
        // Recomputed from the time left on every frame, so the cost shown follows the countdown.
        diamondNum = SUtility.DiamonedByLeftTime(time);
        text_Energy.text = diamondNum.ToString();
    }

    /// <summary>
    /// halfWidth holds the whole rect width, split into count+1 equal parts centred on zero: width
    /// 120 with count 2 puts lines at -20 and 20. It needs at least count children, and children
    /// past count are not touched here.
    /// </summary>
    private void SetLinePos(int count)
    {
        LineManager.gameObject.SetActive(count > 0);
        float halfWidth = LineManager.GetComponent<RectTransform>().rect.width;

        for (int i = 0; i < count; i++)
        {
            var _line = LineManager.GetChild(i);
            _line.gameObject.SetActive(true);
            _line.transform.localPosition = new Vector3(halfWidth / (count + 1) * (i + 1) - halfWidth / 2, 0, 0);
        }
    }

    /// <summary>
    /// Each bar's shader reads _Progress from a per-renderer property block, so the shared material
    /// is left unchanged.
    /// </summary>
    private void SetHpProgress(float upValue, float downValue)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        HPBarUp.GetPropertyBlock(block);
        block.SetFloat("_Progress", upValue);
        HPBarUp.SetPropertyBlock(block);

        MaterialPropertyBlock downblock = new MaterialPropertyBlock();
        HPBarDown.GetPropertyBlock(downblock);
        downblock.SetFloat("_Progress", downValue);
        HPBarDown.SetPropertyBlock(downblock);
    }

    void SetAnim()
    {
        HPBarDown.color = new Color(1, 1, 1, 1);
        // Endless yoyo between full and half alpha that runs until Despawn kills it.
        blink = HPBarDown.DOFade(0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    private void EventHideTip(ClientEvent eventId, params object[] arguments)
    {
        Despawn();
    }

    /// <summary>
    /// The hasDespawn guard turns repeat calls from the timer, confirm and hide event into no-ops.
    /// </summary>
    public override void Despawn()
    {
        if (hasDespawn)
            return;
        hasDespawn = true;
        base.Despawn();
        MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
        blink?.Kill();
    }
}
