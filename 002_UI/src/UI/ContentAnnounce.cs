/*
 * Shows the first Announce entry from the feature manual, with one reward that can be claimed once
 * per client version. The claim is stored by adding the current config version to
 * FeatureManual.VersionReward. Claiming grants the rewards, saves local data, lowers the announce
 * red point count and stamps upload times.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using System;
using System.Linq;
using DG.Tweening;

namespace UI
{
    public class ContentAnnounce : MonoBehaviour
    {
        public Text TxtContent;
        public GameObject ObjReward;
        public GameObject ObjRewardOpen;

        public GameObject ObjRedPoint;

        private FeatureManualData _announceData;

        private void Start()
        {
            // Expects at least one Announce entry and uses only the first.
            _announceData = Client.Ins.FeatureManual.GetDataByType(FeatureType.Announce)[0];

            InitAnnounceContent();
            RefreshRewardState();
        }

        private void InitAnnounceContent()
        {
            // The key is FeatureManual_Text_ plus the first content index, so index 3 gives
            // FeatureManual_Text_3.
            TxtContent.text = string.Format("FeatureManual_Text_{0}", _announceData.ContentIndexList[0]).T();
        }

        private void RefreshRewardState()
        {
            ObjRedPoint.SetActive(false);

            string currentVersion = Client.Ins.Config.Version;
            // A claim for the current version shows the opened reward. Otherwise the closed reward
            // shakes and carries a red point.
            if (Client.Ins.FeatureManual.VersionReward.Contains(currentVersion))
            {
                ObjReward.SetActive(false);
                ObjRewardOpen.SetActive(true);
            }
            else
            {
                ObjReward.SetActive(true);
                ObjRewardOpen.SetActive(false);

                ObjRedPoint.SetActive(true);
                PlayRewardShaking();
            }
        }

        public void OnClickGetReward()
        {
            Client.Ins.FeatureManual.GetReward(_announceData.UnlockRewards, ObjReward);
            ObjReward.SetActive(false);
            ObjRewardOpen.SetActive(true);

            ObjRedPoint.SetActive(false);

            Client.Ins.FeatureManual.VersionReward.Add(Client.Ins.Config.Version);
            Client.Ins.SaveLocalGameData(false);

            // Passes -1 to the announce red point change event, then triggers a full red point
            // refresh.
            FeatureManualModule.EventOnAnnounceRedPointChange.Trigger(-1);
            FeatureManualModule.EventOnRefreshRedPoint.Trigger();

            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.FeatureManual);
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
        }

        private Sequence rewardShaking;
        
        /// <summary>
        /// The previous sequence is killed so repeat calls don't stack. The steps rotate to 12,
        /// -12, 10, -8 and 0 degrees over 8, 14, 12, 8 and 6 frames at 1/60 s each, 0.8 s in total.
        /// A 1 s pause follows, and the whole sequence loops forever.
        /// </summary>
        private void PlayRewardShaking()
        {
            rewardShaking?.Kill();
            rewardShaking = DOTween.Sequence();
            
            float frame = 1 / 60f;

            rewardShaking.Append(ObjReward.transform.DOLocalRotate(new Vector3(0, 0, 12), 8 * frame))
                .Append(ObjReward.transform.DOLocalRotate(new Vector3(0, 0, -12), 14 * frame))
                .Append(ObjReward.transform.DOLocalRotate(new Vector3(0, 0, 10), 12 * frame))
                .Append(ObjReward.transform.DOLocalRotate(new Vector3(0, 0, -8), 8 * frame))
                .Append(ObjReward.transform.DOLocalRotate(new Vector3(0, 0, 0), 6 * frame))
                .AppendInterval(frame * 60).SetLoops(-1).SetEase(Ease.Linear);
        }
    }
}
