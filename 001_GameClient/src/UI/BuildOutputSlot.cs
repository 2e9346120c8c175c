/*
 * Drives one production slot's UI: the item icon, the empty add placeholder, a progress slider
 * with countdown text, and a paid force-finish button. SetData binds a ProduceInfo and subscribes
 * to its onStartProduce event. Update then recomputes progress, remaining time and force-finish
 * cost every frame until the info reports done. ProduceDone clones the icon for the caller, resets
 * the slot to empty and unsubscribes. ForceDone charges the cost Update last computed, or nothing
 * when that cost is zero.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BuildOutputSlot : MonoBehaviour
    {
        public ProduceInfo produceInfo;
        public Image icon;
        public Image add;
        public TweenAlpha tweenAlpha;
        public Slider timeSilder;
        public Text timeText;
        public Button forceDoneBtn;
        public TweenScale tweenScale;
        public Text forceDoneText;

        /// <summary>
        /// Holds the cost from the previous Update. The initial -1 makes the first computed value
        /// count as a change, which triggers a layout rebuild.
        /// </summary>
        private int forceDoneCost = -1;

        // 展示可以生产出来的东西
        public void WillProduceShow(SubItemData data, bool selected)
        {
            icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(data.Img);
            icon.color = Color.white;
            icon.gameObject.SetActive(selected);
            tweenAlpha.enabled = selected;
            timeSilder.gameObject.SetActive(false);
            forceDoneBtn.gameObject.SetActive(false);
        }

        // 主要是UI刷新逻辑，根据info来刷新是显示空的add还是显示物品icon
        public void SetData(ProduceInfo info)
        {
            if(info == null) return;
            produceInfo = info;
            // Each call adds a handler; ProduceDone and OnDisable are where it is removed.
            produceInfo.onStartProduce += OnStartProduce;
            if (!info.hasDone)
            {
                ProducingShow();
            }
            icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(info.reward.Data.Img);
        }
        
        // 物品生产时信息显示，显示物品icon，生产进度条，倒计时，GG按钮等
        public void ProducingShow()
        {
            tweenAlpha.enabled = false;
            icon.color = Color.white;
            timeSilder.value = 0;
            timeText.text = "";
            icon.gameObject.SetActive(true);
            add.gameObject.SetActive(false);
            // The slider and force button appear only while the info reports IsProducing.
            // Otherwise they wait for the onStartProduce event, which calls ShowProducingAni.
            if (produceInfo.IsProducing)
            {
                ShowProducingAni();
            }
        }

        //播放物品生产进度条闪烁动画
        private void ShowProducingAni()
        {
            if (!timeSilder.gameObject.activeSelf)
            {
                timeSilder.gameObject.SetActive(true);
            }

            if (!forceDoneBtn.gameObject.activeSelf)
            {
                forceDoneBtn.gameObject.SetActive(true);
            }
            tweenScale.enabled = true;
        }

        // 还什么东西都没有生产时显示的ui
        private void EmptyShow()
        {
            icon.gameObject.SetActive(false);
            add.gameObject.SetActive(true);
            tweenAlpha.enabled = false;
            timeSilder.gameObject.SetActive(false);

        }

        // 物品生产完成，隐藏倒计时，GG按钮，显示add，返回生产完成的物品
        public Transform ProduceDone()
        {
            // The clone is made before the icon is hidden, so the returned copy still shows the
            // item sprite while the slot reverts to the add placeholder.
            var newGo = Instantiate(icon.gameObject, transform);
            icon.transform.DOKill();
            tweenScale.enabled = false;
            icon.gameObject.SetActive(false);
            add.gameObject.SetActive(true);
            timeSilder.gameObject.SetActive(false);
            forceDoneBtn.gameObject.SetActive(false);
            produceInfo.onStartProduce -= OnStartProduce;
            produceInfo = null;
            // Resetting to -1 makes the first cost computed for the next bound item count as a
            // change.
            forceDoneCost = -1;
            return newGo.transform;
        }

        private void OnStartProduce()
        {
            ShowProducingAni();
        }

        private void Update()
        {
            // 设置倒计时以及时间进度条
            if (produceInfo != null && produceInfo.EndTime > 0 && !produceInfo.hasDone)
            {
                // 强制完成器所需费用是否需要刷新
                var needFreshForceDoneHorLayout = false;
                // 距离物品生产完成剩余的时间
                var time = produceInfo.EndTime - TimeUtil.Timestamp;
                // 生产进度条刷新
                timeSilder.value = 1 - (float) time / produceInfo.reward.Data.ProduceTime;
                // Example: a ProduceTime of 600 with 150 seconds left gives a slider value of
                // 0.75. ts holds the same remaining seconds for the cost rounding below.
                var ts = new System.TimeSpan(0, 0, (int)time);
                // 倒计时刷新
                timeText.text = time.Kit_Num_Total_Hours_Min_Sec_Auto();
                #region 强制完成器所需费用
                int nextForceDoneCost;
                // 强制完成器需要的费用是以5分钟为单位的，比如活动剩余时间为1秒种，则强制完成需要消耗设定的费用的一次比如10钻，价格为1*10=10钻；
                // 如果剩余时间为301秒，则强制完成需要消耗的费用为1*10 + 1*10 = 20钻，以此类推
                if (!Client.Ins.SubIsland.firstProduceDone)   // 第一次生产时强制完成不需要花钻石
                    nextForceDoneCost = 0;
                else
                {
                    // Worked: 301 seconds is about 5.02 minutes, and dividing by 5 gives 1.003,
                    // which rounds up to 2. The cost is therefore twice the Land2FinishPrice
                    // value. The dictionary lookup and int.Parse throw if that entry is missing or
                    // not numeric.
                    nextForceDoneCost = Mathf.CeilToInt((float) ts.TotalMinutes / 5.0f) * int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2FinishPrice"]);
                }
                if (nextForceDoneCost != forceDoneCost)
                {
                    needFreshForceDoneHorLayout = true;
                }

                forceDoneCost = nextForceDoneCost;
                // A cost of zero, as on the first production, shows the text from the key's T()
                // lookup instead of a number.
                forceDoneText.text = forceDoneCost>0?forceDoneCost.ToString():"UI_BUILDOUTPUTSLOT_UPDATE_2".T();
                #endregion

                // 调整刷新强制完成器所需费用的Layout排版
                if (needFreshForceDoneHorLayout)
                {
                    // The layout is rebuilt only when the cost changed, since a different number
                    // of digits can change the button's horizontal layout.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(forceDoneBtn.transform as RectTransform);
                }
            }
        }

        public void CheckIsProducing()
        {
            // Shows the empty placeholder when nothing is bound or the bound item is done;
            // otherwise the slot is left as it is.
            if (produceInfo == null || produceInfo.hasDone)
            {
                EmptyShow();
            }
        }

        public void ForceDone()
        {
            if (produceInfo != null)
            {
                // forceDoneCost=0的情况是第一次生成，不需要消耗钱
                if (forceDoneCost == 0)    
                {
                    produceInfo.ForceProduceDone();
                }
                else
                {
                    // 尝试消耗钻石，成功的话强制完成
                    if (Client.Ins.Player.SpendDiamond(forceDoneCost))
                    {
                        // If SpendDiamond returns false, nothing happens and the slot keeps
                        // counting down.
                        produceInfo.ForceProduceDone();
                    }
                }
            }
            
        }

        public void OnDisable()
        {
            // produceInfo stays bound here; only the event handler is dropped.
            if (produceInfo != null)
                produceInfo.onStartProduce -= OnStartProduce;
        }
    }
}
