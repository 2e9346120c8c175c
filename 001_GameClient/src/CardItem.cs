/*
 * Shows one card in the card-draw dialog. BindData or BindDataTemp sets the card's data, icon and
 * HP text. The card flips face down or face up with DOTween Y rotations and wobbles while it waits
 * to be picked. OnClickChoice only acts while Client.Ins.Physical.ClickCard is true, and
 * ChoiceCard clears that flag, so each opening of the dialog accepts a single pick. After the
 * flip, a guide pick plays the attached Animation; otherwise PhysicalCardDialog.ShowLucky takes
 * over.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameClient;

public class CardItem : MonoBehaviour
{   

    #region UI组件

    public GameObject Back;
    public GameObject Centent;
    public Image Img_cardIcon;
    public Image Img_Back;
    public Text Text_hpAmount;
    public Sprite GrayBack;
    public Sprite[] sprites;
    #endregion

    #region 变量
    private PhysicalCardData _card;
    private int reverse = 1;

    private float shakeTime;
    private Tween Tween;

    #endregion

    #region 初始化

    /// <summary>
    /// 绑定数据
    /// </summary>
    /// <param name="cardData"></param>
    public void BindData(PhysicalCardData cardData = null)
    {
        // With no data passed, a card is drawn from the physical module; during the active Guide5
        // step the card with ID 7 is used instead.
        if(cardData == null)
        {
            if (Client.Ins.Guide.IsGuiding &&Client.Ins.Guide.Guide5.IsActive)
            {
                _card = Client.Ins.Physical.GetCardDataByID(7);
            }
            else
            {
                _card = Client.Ins.Physical.GetCardData();
            }
            
        }
        else
        {
            _card = cardData;
        }
        int i = _card.CardId;
        // CardId is 1-based: a card with ID 3 shows sprites[2]. An ID of 0, or one above
        // sprites.Length, throws.
        Img_cardIcon.sprite = sprites[i - 1];
        Text_hpAmount.text = _card.HPAmount.ToString();
    }

    /// <summary>
    /// 绑定数据
    /// </summary>
    /// <param name="count"></param>
    /// <param name="tempCards"></param>
    public void BindDataTemp(int count, List<PhysicalCardData> tempCards)
    {
        // count indexes tempCards directly, so it must be below tempCards.Count.
        _card = tempCards[count];
        int i = _card.CardId;
        Img_cardIcon.sprite = sprites[i - 1];
        Text_hpAmount.text = _card.HPAmount.ToString();
    }
    #endregion

    #region 逻辑

    public void HideCard(Action back = null)
    {
        // There are two 0.1 s half-turns. At 90° the card is edge-on, and the faces are swapped
        // there so the swap is not seen. back is invoked at that moment, as the second half-turn
        // starts, not when it ends.
        transform.DOLocalRotate(new Vector3(0, 90, 0), 0.1f).SetEase(Ease.Linear).OnComplete(() =>
         {
             Back.transform.localRotation = new Quaternion(0, -180, 0, 0);
             transform.DOLocalRotate(new Vector3(0, 180, 0), 0.1f).SetEase(Ease.Linear);
             Centent.SetActive(false);
             Back.SetActive(true);
             back?.Invoke();
         }
        );
    }
    /// <summary>
    /// 选择卡片
    /// </summary>
    public void ChoiceCard()
    {
        // The flag is cleared first so later clicks on any card are ignored.
        // PhysicalCardDialog.OnUIClose sets it back to true.
        Client.Ins.Physical.ClickCard = false;
        //新手引导过程中每次点击一张卡片增加引导顺序
        if (Client.Ins.Physical.IsGuidingCard)
        {
            // Only in guide mode is the reward granted here at once. The event makes the dialog
            // gray out the other cards. Otherwise the reward waits for the lucky panel.
            Client.Ins.Physical.RecordGetCardValue(_card.CardId);
            PhysicalModule.ReceivePhysicalStrengthCard.Trigger(this);
            Client.Ins.Player.AddEnergyFly(_card.HPAmount, transform != null, transform);
        }

        StopShake();

        // Turns edge-on in 0.2 s, shows the front at that point, then turns back to 0 in 0.1 s.
        // Only after this does the guide animation or the lucky panel start.
        transform.DOLocalRotate(new Vector3(0, 90, transform.rotation.z), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
        {
            transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.Linear).OnComplete(() =>
            {
                // IsGuidingCard still holds its value from above. Clearing it here, after the
                // flip, means the guide branch runs once.
                if (Client.Ins.Physical.IsGuidingCard)
                {
                    Client.Ins.Physical.IsGuidingCard = false;
                    //引导动画
                    gameObject.GetComponent<Animation>().Play();
                }
                else
                {
                    PhysicalCardDialog.Ins.ShowLucky(this);
                }
            });
            Centent.SetActive(true);
            Back.SetActive(false);
        });
        // These run at once, before the flip animation finishes.
        CheckGuideCard();
        Client.Ins.SaveLocalGameData();

    }
    
    public void CheckGuideCard()
    {
        Client.Ins.Guide.Guide5.CheckChoiceCard();
    }
    public void ChoiceReceiveCard()
    {
        StopShake();
        // Same flip as ChoiceCard but with no reward or callback; the dialog uses it to reveal
        // cards that were already received.
        transform.DOLocalRotate(new Vector3(0, 90, transform.rotation.z), 0.2f).SetEase(Ease.Linear).OnComplete(() =>
        {
            transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f).SetEase(Ease.Linear);
            Centent.SetActive(true);
            Back.SetActive(false);
        });
    }

    public void UnChoice()
    {
        Img_Back.sprite = GrayBack;
    }

    public void Shaking(bool isFlop = true)
    {
        // Each call picks a wobble period of 0.9–1.8 s and a random first tilt direction.
        shakeTime = UnityEngine.Random.Range(0.9f, 1.8f);
        float a = UnityEngine.Random.Range(0f, 1f);
        reverse = a > 0.5 ?  1 : -1 ;
        StartCoroutine(StartRotate(isFlop));
    }

    IEnumerator StartRotate(bool isFlop)
    {
        // isFlop true keeps Y at 180, face down as HideCard left it. false keeps Y at 0, face up,
        // as the lucky card uses.
        int rotateY = isFlop? 180 : 0;
        while (true) 
        {
            // Each step tilts Z by 0–7 degrees (the int Random.Range excludes 8) and flips the
            // sign for the next step. The loop only ends when StopShake stops the coroutines.
            Tween =  transform.DOLocalRotate(new Vector3(0, rotateY, reverse * UnityEngine.Random.Range(0,8)), shakeTime);
            reverse *= -1; 
            yield return new WaitForSeconds(shakeTime); 
        }
    }

    public void StopShake()
    {
        // The current tween and the loop are stopped so no new tilt starts, then Z eases back to 0
        // in 0.1 s.
        Tween.Kill();
        StopAllCoroutines();
        transform.DOLocalRotate(new Vector3(transform.rotation.x, transform.rotation.y, 0), 0.1f);
    }

    #endregion

    #region 组件事件

    public void OnClickChoice()
    {
        if (!Client.Ins.Physical.ClickCard)
        {
            return;
        }
        ChoiceCard();
    }

    #endregion

    #region Get
    public PhysicalCardData GetCardData()
    {
        return _card;
    }
    #endregion
}
