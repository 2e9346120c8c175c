/*
 * Shows one preview card: a feature's icon, title, unlock conditions and text, plus one of three
 * states (claimed, claimable or locked) read from the feature-manual module. Clicking the reward
 * icon either claims the reward or opens a reward tooltip. A claim fades and collapses the card,
 * then fires EventOnGotPreviewReward so the owning list can move it. The tooltip object is stored
 * on the AnnounceDialog singleton, so all cards share one instance and reparent it under their own
 * reward icon. Init must run before any click, since both click paths read _data.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class PreviewItem : MonoBehaviour
    {
        public Image ImgBG;
        public Image ImgIcon;
        public RectTransform RectBGGoal;
        public Text TxtTitle;
        public GameObject ObjGoalComplete;
        public GameObject ObjGoalUnComplete;
        public Text TxtGoal;
        public Text TxtContent;
        public GameObject ObjReward;
        public GameObject ObjRewardGot;
        public GameObject ObjRedPoint;
        public Image ImgBlackMask;
        public Image ImgRewardGot;
        public Material MatDefaultUI;
        public Material MatGrayUI;
        public CanvasGroup GroupCtrl;
        
        private FeatureManualData _data;
        //用于在奖励发放之前点击奖励图标的时候判断是dotween动画还是弹条件弹窗
        private bool _isCanGetReward;
        /// <summary>
        /// Claim animation, killed in OnDestroy together with its pending steps.
        /// </summary>
        private Sequence _seq;

        /// <summary>
        /// Reads and writes the AnnounceDialog singleton, so whichever card shows the tooltip last
        /// owns it.
        /// </summary>
        private GameObject _objRewardTip
        {
            get => SingleUiBehaviour<AnnounceDialog>.Ins.objRewardTip;
            set => SingleUiBehaviour<AnnounceDialog>.Ins.objRewardTip = value;
        }
        
        void Awake()
        {
            // Lets the dialog close an open tooltip through this card.
            SingleUiBehaviour<AnnounceDialog>.Ins.OnHideReward  += HideRewardTip;
        }
        
        void OnDestroy()
        {
            _seq.Kill();
        }

        public void Init(FeatureManualData data)
        {
            _data = data;
            InitUI();
            RefreshState();
        }

        private void InitUI()
        {
            if (_data.PictureIndexList == null)
            {
                Debug.LogError($"{_data.ID}号资源图数据出错，无法使用");
            }
            else
            {
                // The card icon uses only the first picture index.
                ImgIcon.sprite = Util.GALTAVIOUtil.Load<Sprite>($"FeatureManual_{_data.PictureIndexList[0]}",extension:".png");
            }
            if (_data.TitleIndex == -1)
            {
                Debug.LogError($"{_data.ID}号标题数据出错，无法使用");
                TxtTitle.text = "-1";
            }
            else
            {
                TxtTitle.text = LocalizedUtil.T($"FeatureManual_Title_{_data.TitleIndex}");
            }
            if (_data.UnlockGoal == null)
            {
                Debug.LogError($"{_data.ID}号解锁条件数据出错，无法使用");
                TxtGoal.text = "-1";
            }
            else if (_data.UnlockGoal.Count > 1)   
            {
                // With several conditions the background grows taller (85), and the localized
                // conditions are joined with the conjunction string; two goals give A +
                // conjunction + B.
                RectBGGoal.sizeDelta = new Vector2(RectBGGoal.rect.width, 85f);
                TxtGoal.text = "";
                foreach (var goal in _data.UnlockGoal)
                {
                    var content = LocalizedUtil.T($"FeatureManual_UnlockConditionsType_{goal.Key}",goal.Value);
                    // An empty text marks the first goal, which gets no conjunction in front of
                    // it.
                    if(TxtGoal.text.Equals(""))
                        TxtGoal.text = content;
                    else
                        TxtGoal.text += LocalizedUtil.T($"FeatureManual_UnlockConditionsType_Conjunction") + content;
                }
            }
            else
            {
                // A single condition uses the shorter 65 height and reads only the first entry.
                RectBGGoal.sizeDelta = new Vector2(RectBGGoal.rect.width, 65f);
                TxtGoal.text = LocalizedUtil.T($"FeatureManual_UnlockConditionsType_{_data.UnlockGoal[0].Key}",_data.UnlockGoal[0].Value);
            }

            if (_data.ContentIndexList == null)
            {
                Debug.LogError($"{_data.ID}号文本数据出错，无法使用");
                TxtContent.text = "-1";
            }
            else
            {
                // A rich-text quad tag places an inline image of size 40 before the first text
                // entry.
                var spPic = $"<quad index=0 size=40>";
                TxtContent.text = spPic + LocalizedUtil.T($"FeatureManual_Text_{_data.ContentIndexList[0]}");
            }
        }

        private void RefreshState()
        {
            // The optional visuals are reset first because RefreshState runs again after a claim.
            ObjRedPoint.SetActive(false);
            ImgBlackMask.gameObject.SetActive(false);
            ImgRewardGot.material = MatDefaultUI;
            //领走了
            if (Client.Ins.FeatureManual.IsPreviewRewardGot(_data.ID))
            {
                // Reward already claimed: the goal is marked complete, the claimed badge shows,
                // the card is darkened and the claimed image is grayed.
                _isCanGetReward = false;
                ObjGoalComplete.SetActive(true);
                ObjGoalUnComplete.SetActive(false);
                ObjRewardGot.SetActive(true);
                ObjReward.SetActive(false);
                ImgBlackMask.gameObject.SetActive(true);
                ImgRewardGot.material = MatGrayUI;
            }
            else if (Client.Ins.FeatureManual.IsPreviewUnlock(_data.ID))
            {
                // Unlocked but unclaimed is the only state in which a click claims the reward and
                // the red point shows.
                _isCanGetReward = true;
                ObjGoalComplete.SetActive(true);
                ObjGoalUnComplete.SetActive(false);
                ObjRewardGot.SetActive(false);
                ObjReward.SetActive(true);
                ObjRedPoint.SetActive(true);
            }
            else
            {
                // Still locked: the unmet goal shows, and clicks only open the reward tooltip.
                _isCanGetReward = false;
                ObjGoalComplete.SetActive(false);
                ObjGoalUnComplete.SetActive(true);
                ObjRewardGot.SetActive(false);
                ObjReward.SetActive(true);
            }

        }
        public void SetBG(Sprite sp)
        {
            ImgBG.sprite = sp;
        }

        public void OnClickReward()
        {
            // if we can get it, we don't show reward tips
            if (_isCanGetReward)
            {
                // The flag is cleared before claiming, so further clicks during the animation open
                // the tooltip instead of claiming again.
                _isCanGetReward = false;
                // Grants the rewards and records the claim. It then lowers the preview red-point
                // count by one, refreshes red points and saves upload times for this module and
                // MergeForest.
                Client.Ins.FeatureManual.GetReward(_data.UnlockRewards, ObjReward);
                Client.Ins.FeatureManual.PreviewReward[_data.ID] = true;
                
                FeatureManualModule.EventOnPreviewRedPointChange.Trigger(-1);
                FeatureManualModule.EventOnRefreshRedPoint.Trigger();
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.FeatureManual);
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);

                // The list learns of the claim only when this animation ends.
                PlayDisAppearAnim();
            }
            else
            {
                ShowRewardTip();
            }
            
        }

        // play shrink animation if collect the reward
        private void PlayDisAppearAnim()
        {
            // Fades the card out over 0.2 s, then shrinks its height to zero over another 0.2 s.
            _seq = DOTween.Sequence();
            GroupCtrl.alpha = 1f;
            var initSize = transform.rectTransform().sizeDelta;
            _seq.Append(GroupCtrl.DOFade(0, 0.2f));
            _seq.Append(transform.rectTransform().DOSizeDelta(new Vector2(transform.rectTransform().rect.width, 0), 0.2f));
            // When the animation ends, the list is notified and reparents this card; then alpha
            // and size are restored and the card is redrawn in its claimed state.
            _seq.AppendCallback(() =>
            {
                FeatureManualModule.EventOnGotPreviewReward.Trigger(this);
                GroupCtrl.alpha = 1f;
                transform.rectTransform().sizeDelta = initSize;
                RefreshState();
            });
        }

        private void ShowRewardTip() {
            // Reward ids and amounts are built as parallel lists, in enumeration order.
            List<int> list1 = new List<int>();
            List<int> list2 = new List<int>();
            foreach (KeyValuePair<int, int> p in _data.UnlockRewards) {
                list1.Add(p.Key);
                list2.Add(p.Value);
            }

            // The tip is created once and reused. The added Canvas sorts it at order 90 on the
            // UGUI layer so it draws above the cards, and the GraphicRaycaster lets it receive
            // clicks.
            if (_objRewardTip == null) {
                _objRewardTip = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", ObjReward.transform);
                _objRewardTip.transform.localPosition = new Vector3(0, 50, 0);
                var canvas = _objRewardTip.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingLayerName = "UGUI";
                canvas.sortingOrder = 90;
                _objRewardTip.AddComponent<GraphicRaycaster>();
            }
            // Any running show or hide tween is stopped before the tip is moved under this card's
            // reward icon. It then pops from scale 0 to 1.2 over 0.3 s and settles to 1 over 0.05
            // s.
            _objRewardTip.transform.DOKill();
            _objRewardTip.transform.SetParent(ObjReward.transform);
            _objRewardTip.SetActive(true);
            _objRewardTip.transform.localPosition = new Vector3(0, 50, 0);
            _objRewardTip.transform.localScale = Vector3.zero;
            _objRewardTip.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() => {
                _objRewardTip.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
            });

            var layout = _objRewardTip.GetComponent<Game.ItemSpriteMapTips>().layout.transform;
            // Every layout child except the first is destroyed before new data is bound.
            for (int i = 1; i < layout.childCount; ++i)
            {
                Destroy(layout.GetChild(i).gameObject);
            }
            // The callback passed here hides the tip again.
            _objRewardTip.GetComponent<Game.ItemSpriteMapTips>().BindData_BoxPreView(list1, list2, 5, ()=> {
                HideRewardTip();
            });
        }

        public void HideRewardTip() {
            // Shrinks the tip to zero over 0.3 s, then deactivates it; the object is kept for
            // reuse.
            if (_objRewardTip != null) {
                _objRewardTip.transform.DOKill();
                _objRewardTip.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() => {
                    _objRewardTip.SetActive(false);
                });
            }
        }

        void OnClickCloseTip() {
            HideRewardTip();
        }
    }
}
