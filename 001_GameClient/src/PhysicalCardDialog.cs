/*
 * A dialog that deals a row of face-down cards, shuffles them and lets the player flip one, then
 * offers a tripled reward. OnUIShow registers GetCard on ReceivePhysicalStrengthCard, starts the
 * CreateCard coroutine and logs lottery stats; OnUIClose removes the handler and re-enables card
 * clicks. CreateAllCard builds a real set of cards and a look-alike set under CreatePosTemp; the
 * look-alike set is shown while the cards are dealt. After the shuffle, received cards turn face
 * up and the rest wobble until CardItem.ChoiceCard calls ShowLucky. Its buttons pay diamonds or
 * show an ad for triple HP, or take the base HP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UI;
using GameClient;
using XUI;
public class PhysicalCardDialog : SingleUiBehaviour<PhysicalCardDialog>
{
    #region UI组件
    public GameObject CardItemPrefab;
    public Transform CreatePos;
    public Transform CreatePosTemp;
    public List<Transform> CardPos = new List<Transform>();
    public Transform StartPos;
    public Transform LeftPos;
    public Transform RightPos;
    public GameObject Btn_Back;
    public GameObject DisableClick;
    public CanvasGroup GroupMain;
    public GameObject ObjLuckyX3;
    public Transform TransLuckyCardPos;
    public Transform TransLuckyTitle;
    public Transform TransLuckyBtn;
    public GameObject ObjBtnAds;
    public GameObject ObjBtnDiamond;
    public Text TxtDiamond;
    public Text TxtLuckyBtnCancel;
    public GameObject ObjLuckParticle;
    #endregion

    #region 变量

    /// <summary>
    /// _cardItem holds the clickable cards, one per CardPos slot. _receivedcardItem is the subset
    /// already taken earlier. _cardItemTemp holds the display copies used during the deal.
    /// </summary>
    private List<CardItem> _cardItem = new List<CardItem>();
    private List<CardItem> _receivedcardItem = new List<CardItem>();
    private List<CardItem> _cardItemTemp = new List<CardItem>();
    private CardItem _luckyCardItem;

    #endregion

    #region 初始化
    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/PhysicalCardDialog");
    }
    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Removed again in OnUIClose, so the handler only lives while the dialog is open.
        PhysicalModule.ReceivePhysicalStrengthCard.Register(GetCard);
        Init();
        
        AudioManager.Ins.ShowDialogAudioClip();
        DotPlayLottery();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        PhysicalModule.ReceivePhysicalStrengthCard.Remove(GetCard);
        Client.Ins.Physical.ClickCard = true;
    }

    public void Init()
    {
        Btn_Back.SetActive(false);
        // DisableClick stays active until CreateCard finishes, blocking picks during the
        // animation.
        DisableClick.SetActive(true);
        ObjLuckyX3.SetActive(false);
        CreateItem();
    }

    public void CreateItem()
    {
        StartCoroutine(CreateCard());
    }
    IEnumerator CreateCard()
    {
        // CreateAllCard hides CreatePos, so only the temp copies are seen during this first deal.
        CreateAllCard();
        for (int i = 0; i < _cardItem.Count; i++)
        {
            // Both sets move to the same slot, 0.05 s apart per card. With n received cards (n no
            // more than CardPos.Count), both lists hold CardPos.Count cards, so every index here
            // is valid.
            _cardItem[i].gameObject.transform.DOMove(CardPos[i].position, 0.1f);
            _cardItemTemp[i].gameObject.transform.DOMove(CardPos[i].position, 0.1f);
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(1);
        // Swaps which set is shown; the real cards sit exactly where the copies were.
        CreatePos.gameObject.SetActive(true);
        CreatePosTemp.gameObject.SetActive(false);
        for (int i = 0; i < _cardItem.Count; i++)
        {
            // Each card turns face down and, once edge-on, slides to StartPos, gathering all cards
            // into one stack.
            ReadyShuffling(_cardItem[i]);
        }
        yield return new WaitForSeconds(0.25f);
        for (int i = 0; i < _cardItem.Count; i++)
        {

            // Each card swings left, takes a random sibling index that changes the stacking order,
            // swings right and returns to StartPos. The cards start 0.02 s apart.
            StartShuffling(_cardItem[i]);
            yield return new WaitForSeconds(0.02f);
        }

        // Reordering the list makes the deal below send each card, received ones included, to a
        // random slot.
        List<CardItem> list = Utility.ArrayRandomSort(_cardItem);
        _cardItem = list;

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < CardPos.Count; i++)
        {
            _cardItem[i].transform.DOMove(CardPos[i].position, 0.2f);
        }
        yield return new WaitForSeconds(0.2f);

        // Cards taken before turn face up in their new slots; the others stay face down.
        for (int i = 0; i < _receivedcardItem.Count; i++)
        {
            _receivedcardItem[i].ChoiceReceiveCard();
        }
        yield return new WaitForSeconds(0.1f);
        // 卡片创建完成显示返回按钮 手指引导

        if (Client.Ins.Guide.CheckOpenGuidePhysicalCardContinue())
        {
            Btn_Back.SetActive(false);
        }
        else
        {
            Btn_Back.SetActive(true);
        }
        DisableClick.SetActive(false);
        for (int i = 0; i < _cardItem.Count; i++)
        {
            // Only cards not yet received wobble, marking them as the ones to choose from.
            if(!_receivedcardItem.Contains(_cardItem[i]))
            { 
                _cardItem[i].Shaking();
            }
        }

    }

    #endregion

    #region 逻辑
    /// <summary>
    /// 打乱准备
    /// </summary>
    /// <param name="cardItem"></param>
    void ReadyShuffling(CardItem cardItem)
    {
        AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Dialogue);
        // The back face is shown right away, before HideCard's own swap at its halfway point.
        cardItem.Centent.gameObject.SetActive(false);
        cardItem.Back.gameObject.SetActive(true);

        cardItem.HideCard(() =>
        {
            cardItem.transform.DOMove(StartPos.position, 0.2f);
        }
        );
    }
    void StartShuffling(CardItem cardItem)
    {

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(cardItem.GetComponent<Transform>().DOMove(LeftPos.position, 0.1f));//左移
        mySequence.AppendCallback(delegate { cardItem.transform.SetSiblingIndex(UnityEngine.Random.Range(0, _cardItem.Count)); });
        mySequence.Append(cardItem.GetComponent<Transform>().DOMove(RightPos.position, 0.2f));//右移1
        mySequence.Append(cardItem.GetComponent<Transform>().DOMove(StartPos.position, 0.1f));

    }

    /// <summary>
    /// 做不可点击处理
    /// </summary>
    /// <param name="card"></param>
    void CardGray(CardItem card)
    {
        // Every card stops wobbling, the picked one too; all others get the gray back.
        for (int i = 0; i < _cardItem.Count; i++)
        {
            _cardItem[i].StopShake();
            if (_cardItem[i] != card)
            {
                _cardItem[i].UnChoice();
            }
        }
    }

    private void CreateAllCard()
    {
        CreatePos.gameObject.SetActive(false);
        CreatePosTemp.gameObject.SetActive(true);

        // Each received card gets a clickable card and a matching temp copy.
        List<PhysicalCardData> curPhysicalCardDatas = Client.Ins.Physical.GetReceivedCardData();
        for (int i = 0; i < curPhysicalCardDatas.Count; i++)
        {
            var cardItem = Instantiate(CardItemPrefab, CreatePos);
            cardItem.gameObject.name = i.ToString();
            cardItem.GetComponent<CardItem>().BindData(curPhysicalCardDatas[i]);
            _cardItem.Add(cardItem.GetComponent<CardItem>());
            _receivedcardItem.Add(cardItem.GetComponent<CardItem>());
            cardItem.SetActive(true);

            var cardItemTemp = Instantiate(CardItemPrefab, CreatePosTemp);
            cardItemTemp.gameObject.name = i.ToString();
            cardItemTemp.GetComponent<CardItem>().BindData(curPhysicalCardDatas[i]);
            _cardItemTemp.Add(cardItemTemp.GetComponent<CardItem>());
            cardItemTemp.SetActive(true);
        }
        // The remaining slots get fresh draws from BindData(). For example, 6 slots with 2
        // received gives 4 draws.
        for (int i = 0; i < CardPos.Count - curPhysicalCardDatas.Count; i++)
        {
            var cardItem = Instantiate(CardItemPrefab, CreatePos);
            cardItem.gameObject.name = i.ToString();
            cardItem.GetComponent<CardItem>().BindData();
            _cardItem.Add(cardItem.GetComponent<CardItem>());
            cardItem.SetActive(true);
        }

        List<PhysicalCardData> curPhysicalCardDatasTemp = Client.Ins.Physical.GetTempAllCards();
        // These copies come from GetTempAllCards, not from the draws above. That list needs at
        // least as many entries as empty slots, since BindDataTemp indexes it from 0.
        for (int i = 0; i < CardPos.Count - curPhysicalCardDatas.Count; i++)
        {
            var cardItem = Instantiate(CardItemPrefab, CreatePosTemp);
            cardItem.gameObject.name = i.ToString();
            cardItem.GetComponent<CardItem>().BindDataTemp(i, curPhysicalCardDatasTemp);
            _cardItemTemp.Add(cardItem.GetComponent<CardItem>());
            cardItem.SetActive(true);
        }
    }

    /// <summary>
    /// 翻开已领取卡片
    /// </summary>
    void FlipReceivedCard()
    {
    }

    #endregion

    #region 组件事件
    public void OnClickBack()
    {
        UIMod<ModMenu>.Ins.Back();

        AudioManager.Ins.CloseDialogAudioClip();

    }

    /// <summary>
    /// 点击卡片事件
    /// </summary>
    /// <param name="clientEvent"></param>
    /// <param name="args"></param>
    void GetCard(ClientEvent clientEvent, params object[] args)
    {
        // Only a CardItem sender counts. GetReward and the cancel path trigger the event with the
        // dialog itself, so those calls return here.
        CardItem card = args.Length > 0 ? args[0] as CardItem : null;
        if (card == null)
        {
            return;
        }
        if(!Btn_Back.activeSelf)
        {
            // Once a card is taken the back button appears, and DisableClick blocks any further
            // input.
            Btn_Back.SetActive(true);
        }

        DisableClick.SetActive(true);
        CardGray(card);
    }

    private void DotPlayLottery()
    {
        // The counter goes up on every opening. An event is sent only when playedDateReal is 1–7;
        // other days log nothing.
        Client.Ins.Shop.ShopLotteryTimes++;
        switch (Client.Ins.Game.playedDateReal)
        {
            case 1:StatEvent.Lottery_Claim_Day1?.Trigger("lottery_day1_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 2:StatEvent.Lottery_Claim_Day2?.Trigger("lottery_day2_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 3:StatEvent.Lottery_Claim_Day3?.Trigger("lottery_day3_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 4:StatEvent.Lottery_Claim_Day4?.Trigger("lottery_day4_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 5:StatEvent.Lottery_Claim_Day5?.Trigger("lottery_day5_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 6:StatEvent.Lottery_Claim_Day6?.Trigger("lottery_day6_times",Client.Ins.Shop.ShopLotteryTimes);break;
            case 7:StatEvent.Lottery_Claim_Day7?.Trigger("lottery_day7_times",Client.Ins.Shop.ShopLotteryTimes);break;
        }
    }
    

    public void ShowLucky(CardItem cardItem)
    {
        Btn_Back.SetActive(false);
        _luckyCardItem = cardItem;
        ObjLuckyX3.SetActive(true);
        int diamond = _luckyCardItem.GetCardData().Diamond;
        // A Diamond price above 0 shows the diamond button; 0 or less shows the ad button. Exactly
        // one of the two is active.
        ObjBtnAds.SetActive(diamond <= 0);
        TxtDiamond.text = diamond.ToString();
        ObjBtnDiamond.SetActive(!ObjBtnAds.activeSelf);
        TransLuckyTitle.localScale = Vector3.zero;
        TransLuckyBtn.localScale = Vector3.zero;
        // Alpha 0 hides the cancel text until the fade to 1 near the end of the sequence.
        TxtLuckyBtnCancel.color = new Color(255, 255, 255, 0);
        // Keeps the world position so the card can fly into the lucky panel and stay visible after
        // GroupMain is hidden.
        cardItem.transform.SetParent(TransLuckyCardPos, true);
        ObjLuckParticle.SetActive(false);
        // Timeline: from 0 to 1 s the card moves and scales to 1.8. From 0.5 to 1 s the main group
        // fades out, then hides and the particles start. The title pops from 1.2 to 1.8 s, the
        // button from 1.8 to 2.4 s, and the cancel text fades in from 2.4 to 2.9 s. Then the card
        // begins wobbling face up.
        Sequence mySequence = DOTween.Sequence();
        mySequence.Insert(0, cardItem.transform.DOMove(TransLuckyCardPos.position, 1f).SetEase(Ease.OutBounce));
        mySequence.Insert(0, cardItem.transform.DOScale(new Vector3(1.8f, 1.8f), 1f));//卡片放大变到到屏幕中间
        mySequence.AppendInterval(0.2f);
        mySequence.Insert(0.5f, GroupMain.DOFade(0, 0.5f).OnComplete(delegate
        {
            GroupMain.gameObject.SetActive(false);
            ObjLuckParticle.SetActive(true);
        }));
        mySequence.Insert(1.2f, TransLuckyTitle.DOScale(new Vector3(1.1f, 1.1f), 0.4f));//中奖字样动画
        mySequence.Append(TransLuckyTitle.DOScale(Vector3.one,0.2f));//中奖字样动画
        mySequence.Append(TransLuckyBtn.DOScale(new Vector3(1.1f, 1.1f), 0.4f));//按钮动画
        mySequence.Append(TransLuckyBtn.DOScale(Vector3.one, 0.2f));//按钮动画
        mySequence.Append(TxtLuckyBtnCancel.DOFade(1,0.5f));//领取奖励按钮渐显
        mySequence.AppendCallback(delegate {
            cardItem.Shaking(false);
        });

    }

    /// <summary>
    /// Grants three times the card's HP, records the card, saves and closes the dialog.
    /// </summary>
    void GetReward()
    {


        Client.Ins.Physical.RecordGetCardValue(_luckyCardItem.GetCardData().CardId);
        PhysicalModule.ReceivePhysicalStrengthCard.Trigger(this); //行为收卡
        Client.Ins.Player.AddEnergyFly(_luckyCardItem.GetCardData().HPAmount * 3, _luckyCardItem.transform != null, _luckyCardItem.transform);
        Client.Ins.SaveLocalGameData();
        UIMod<ModMenu>.Ins.Back();
        AudioManager.Ins.CloseDialogAudioClip();
    }
    public void OnClickBtnLucky()
    {
        int diamond = _luckyCardItem.GetCardData().Diamond;
        if (diamond > 0)
        {
            // If SpendDiamond returns false nothing happens and the panel stays open.
            if (Client.Ins.Player.SpendDiamond(diamond))
            {
                GetReward();
            }
        }
        else
        {
            // GetReward is passed as the ad callback, so the reward comes only through that
            // callback.
            Utility.Ads_ShowVideo(GetReward, "", null);
        }
    }

    /// <summary>
    /// Same steps as GetReward but with the card's base HP instead of three times it.
    /// </summary>
    public void OnClickBtnLuckyCancel()
    {
        Client.Ins.Physical.RecordGetCardValue(_luckyCardItem.GetCardData().CardId);
        PhysicalModule.ReceivePhysicalStrengthCard.Trigger(this); //行为收卡
        Client.Ins.Player.AddEnergyFly(_luckyCardItem.GetCardData().HPAmount , _luckyCardItem.transform != null, _luckyCardItem.transform);
        Client.Ins.SaveLocalGameData();
        UIMod<ModMenu>.Ins.Back();
        AudioManager.Ins.CloseDialogAudioClip();

    }

    #endregion
}
