/*
 * Renders one sweet task in a scroll list and handles claiming its reward. UpdateCell lights the
 * icon when progress reaches the target, formats the progress label, and starts a looping shake on
 * the reward icon. OnClickReward either shows a hint bubble or requests the reward, then flies the
 * returned sweets' icons into the reward box.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using OSA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetTaskItemUI : SimpleCellView
    {
        public Image ImgLight;
        public Image ImgIcon;
        public Text TxtName;
        public Text TxtDesc;
        public Transform Reward;
        public Transform RewardChoose;
        public Transform RewardBox;
        public Transform RewardGot;
        private SweetTaskInfo _data;

        /// <summary>
        /// Cells are reused by the scroller, so any existing shake sequence is killed before a new
        /// one may start.
        /// </summary>
        private Sequence IconShakeAni;
        public Vector2 IconMaxSize = new Vector2(120f, 120f);

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _data = data as SweetTaskInfo;
            _data.Data.LoadIcon(ImgIcon);
            //点亮
            ImgLight.gameObject.SetActive(_data.Rate >= _data.Data.Par && _data.State != TaskState.Rewarded);
            RewardGot.gameObject.SetActive(_data.State == TaskState.Rewarded);
            Reward.gameObject.SetActive(_data.State != TaskState.Rewarded);

            // A target of 1 shows only the name. Other targets append progress, so Rate 3 with Par
            // 5 gives "Name (3/5)".
            string name = _data.Data.Par == 1 ? LocalizedUtil.T(_data.Data.Name)
                : string.Format("{0} ({1}/{2})", LocalizedUtil.T(_data.Data.Name), _data.Rate, _data.Data.Par);
            TxtName.text = name;
            TxtDesc.text = LocalizedUtil.T(_data.Data.Des);

            IconShakeAni?.Kill();
            if (ImgLight.gameObject.activeSelf)
            {
                IconShakeAni = DOTween.Sequence();
                // One step is a sixtieth of a second. The rotations take 8 + 14 + 12 + 8 + 6 = 48
                // steps and the pause adds 12, so each loop lasts 60 steps, which is one second,
                // and it repeats forever.
                float step = 1f / 60;
                IconShakeAni.Append(Reward.DOLocalRotate(new Vector3(0, 0, 12), 8 * step))
                    .Append(Reward.DOLocalRotate(new Vector3(0, 0, -12), 14 * step))
                    .Append(Reward.DOLocalRotate(new Vector3(0, 0, 10), 12 * step))
                    .Append(Reward.DOLocalRotate(new Vector3(0, 0, -8), 8 * step))
                    .Append(Reward.DOLocalRotate(new Vector3(0, 0, 0), 6 * step))
                    .AppendInterval(12 * step)
                    .SetLoops(-1)
                    .SetEase(Ease.Linear);
            }
        }

        public void OnClickReward()
        {
            if (_data.State == TaskState.Rewarded)
            {
                return;
            }

            // Unfinished tasks only show a hint bubble at the reward icon and send no request.
            if (_data.Rate < _data.Data.Par)
            {
                InventionModule.SweetUpTaskBubbleEvent?.Trigger(Reward.position, "Task");
                return;
            }

            // 引导 ：完成任务
            Client.Ins.Guide.Guide25.NextGuide(5);

            // The callback indexes sweetList for every child of RewardChoose, so the returned list
            // needs at least that many entries. Each icon is sized within IconMaxSize before it is
            // cloned.
            Client.Ins.SweetInvention.GetTaskReward(_data.ID, null, sweetList =>
            {
                for (int i = 0; i < RewardChoose.childCount; i++)
                {
                    RewardChoose.GetChild(i).GetComponent<Image>()
                        .sprite = Utility.Ins.GetSpriteByID(sweetList[i].Icon);
                    RewardChoose.GetChild(i).GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(
                        RewardChoose.GetChild(i).GetComponent<Image>().sprite, IconMaxSize);
                    // 特效
                    GameObject clone = EffectManager.Ins.UIPool.Spawn(RewardChoose.GetChild(i).gameObject);
                    clone.transform.position = RewardChoose.GetChild(i).position;
                    
                    // The effect canvas is raised to sorting order 30 while a clone flies to
                    // RewardBox, and dropped back to 10 when that clone's flight ends.
                    EffectManager.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 30;
                    EffectManager.Ins.DOBackForward(clone.transform, RewardBox, () =>
                    {
                        Destroy(clone);
                        EffectManager.Ins.UIPool.GetComponent<Canvas>().sortingOrder = 10;
                    });
                }
            });

            // Fired right after the request is sent, without waiting for the reward callback.
            InventionModule.SweetTaskEvent.Trigger();
        }
    }
}
