/*
 * Drives the newbie task panel: a row of level tabs, the task lines for the selected level, a
 * progress bar and a reward chest. Refresh reads all of its state from Client.Ins.Tasks. It picks
 * the selected tab, sets each tab's state and red dot, rebuilds the task lines and updates the
 * chest. Tapping a reached, unclaimed tab changes the selection and refreshes. Tapping the chest
 * claims the reward when progress is full; otherwise it toggles a reward preview that a coroutine
 * hides after 2.5 seconds. The arrays selects, redHots and rewardSprs are indexed in the same
 * order as the level list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using DG.Tweening;

namespace UI
{
    public class NewbieTaskPrefab : ActivityPrefab
    {
        [RenameAttr("内容区域")]
        public Transform content;
        [RenameAttr("新手任务行")]
        public GameObject newbieTaskLinePre;
        [RenameAttr("按钮s")]
        public State[] selects;
        [RenameAttr("按钮红点s")]
        public GameObject[] redHots;
        [RenameAttr("进度条文本")]
        public Text progressText;
        [RenameAttr("进度条")]
        public RectTransform progressBar;
        [RenameAttr("宝箱图片s")]
        public Sprite[] rewardSprs;
        [RenameAttr("宝箱图片s2")]
        public Sprite[] rewardSprs2;
        [RenameAttr("宝箱")]
        public Image rewardIcon;
        [RenameAttr("宝箱动画")]
        public Animation rewardAnim;
        [RenameAttr("宝箱光")]
        public GameObject rewardLight;
        public Transform rewardMask;
        [RenameAttr("奖励内容区域")]
        public RectTransform rewardContent;
        [RenameAttr("奖励预制体")]
        public GameObject chargeItem;

        /// <summary>
        /// _select is an index into _levels, not a level value. It persists between refreshes, so
        /// the last chosen tab stays selected.
        /// </summary>
        private int _select = 0;
        /// <summary>
        /// Levels, reward tables and claim flags are read from the task module on every access, so
        /// they always reflect its current data.
        /// </summary>
        private int[] _levels { get { return Client.Ins.Tasks.newbieTaskLevels; } }
        /// <summary>
        /// Maps a level to its reward pairs, each read in OnTouchAward as {reward type, amount}.
        /// </summary>
        private Dictionary<int, int[][]> rewards { get { return Client.Ins.Tasks.newbieRewards; } }
        private Dictionary<int, bool> _newbieRewardGets { get { return Client.Ins.Tasks.newbieRewardGets; } }
        /// <summary>
        /// _showReward tracks whether the preview under rewardMask is open, and _closeRewardRoutine
        /// holds the pending auto-close coroutine, if any.
        /// </summary>
        private bool _showReward = false;
        private Coroutine _closeRewardRoutine;
        public override void Refresh()
        {
            base.Refresh();
            //显示第一个没领取的任务
            if (_newbieRewardGets[_levels[_select]])
            {
                for (int i = 0; i < _levels.Length; i++)
                {
                    if (!_newbieRewardGets[_levels[i]])
                    {
                        _select = i;
                        //不是最后一个且未达到领取进度
                        if (Client.Ins.Experience.NowLevel >= _levels[i])
                        {
                            break;
                        }
                        else
                        {
                            _select = i - 1;
                            if (_select >= 0)
                            {
                                break;
                            }
                            else
                            {
                                _select = 0;
                                break;
                            }
                        }

                    }
                }
            }

            // Tab states are set as follows: 1 for the selected reached tab, 3 for reached and
            // claimed, 0 for reached but unclaimed, and 2 for levels above the player's level.
            for (int i = 0; i < _levels.Length; i++)
            {
                if (Client.Ins.Experience.NowLevel >= _levels[i])
                {
                    if (_select == i)
                    {
                        selects[i].stateChange(1);
                    }
                    else
                    {
                        if (_newbieRewardGets[_levels[i]])
                        {
                            selects[i].stateChange(3);
                        }
                        else
                        {
                            selects[i].stateChange(0);
                        }
                    }
                }
                else
                {
                    selects[i].stateChange(2);
                }
            }

            // A red dot shows when CheckAllNewbieTaskHaveComplete flags that index, or when
            // progress is full (pro[0] == pro[1]) and the reward is unclaimed. The result array is
            // indexed like _levels.
            var haveComplete = Client.Ins.Tasks.CheckAllNewbieTaskHaveComplete();
            var progress = Client.Ins.Tasks.GetNewbieTaskProgress();
            for (int i = 0; i < haveComplete.Length; i++)
            {
                var have = haveComplete[i];
                redHots[i].SetActive(have);
                if (!have)
                {
                    int[] pro = progress[_levels[i]];
                    if (pro[0] == pro[1] && !_newbieRewardGets[_levels[i]])
                    {
                        redHots[i].SetActive(true);
                    }
                }

            }

            // 选中得当前等级的任务列表详情
            var infos = Client.Ins.Tasks.GetNewbieTaskInfosByLevel()[_levels[_select]];
            // The task lines are rebuilt from scratch. The template is enabled only while cloning
            // so the copies start active, and the list is then scrolled back to its top.
            content.DestroyAllChildren();
            newbieTaskLinePre.SetActive(true);
            for (int i = 0; i < infos.Count; i++)
            {
                GameObject go = Instantiate(newbieTaskLinePre, content);
                var line = go.GetComponent<NewbieTaskLine>();
                line?.Fresh(infos[i]);
            }
            newbieTaskLinePre.SetActive(false);
            content.localPosition = new Vector3(content.localPosition.x, 0f, content.localPosition.z);

            // 设置进度条
            int[] p = progress[_levels[_select]];
            progressText.text = $"{p[0]}/{p[1]}";
            // Bar width grows linearly with completed/required across a full width of 695. For
            // example, 3/4 gives 521.25 at a fixed height of 46.
            float _ = (float)p[0] / p[1];
            progressBar.sizeDelta = new Vector2(695f * _, 46f);

            // When progress is full and unclaimed, the chest glows and animates with the
            // rewardSprs sprite. When full and claimed, it uses rewardSprs2 with no glow.
            // Otherwise it uses rewardSprs with no glow or animation.
            if (p[0] == p[1] && !_newbieRewardGets[_levels[_select]])
            {
                rewardLight.SetActive(true);
                rewardIcon.sprite = rewardSprs[_select];
                rewardAnim.Play();
            }
            else if (p[0] == p[1] && _newbieRewardGets[_levels[_select]])
            {
                rewardLight.SetActive(false);
                rewardIcon.sprite = rewardSprs2[_select];
                rewardAnim.Stop();
            }
            else
            {
                rewardLight.SetActive(false);
                rewardIcon.sprite = rewardSprs[_select];
                rewardAnim.Stop();
            }
        }

        /// <summary>
        /// Taps are ignored for levels the player hasn't reached and for levels already claimed, so
        /// a claimed tab can't be selected this way.
        /// </summary>
        public void OnTouchTitle(int index)
        {
            if (Client.Ins.Experience.NowLevel >= _levels[index])
            {
                if (!_newbieRewardGets[_levels[index]])
                {
                    _select = index;
                    Refresh();
                }
            }
        }

        public void OnTouchAward()
        {
            // Progress is re-read rather than cached, so the claim check uses the task module's
            // current counts.
            int[] pro = Client.Ins.Tasks.GetNewbieTaskProgress()[_levels[_select]];
            if (pro[0] == pro[1])
            {
                // GetNewbieReward receives the chest's transform. Refresh then re-evaluates the
                // selection, which moves off this level once the level is marked claimed.
                Client.Ins.Tasks.GetNewbieReward(_levels[_select], rewardIcon.transform);
                Refresh();
            }
            else
            {
                // Any pending auto-close is cancelled first, so an old timer can't hide a newly
                // opened preview early.
                _showReward = !_showReward;
                if (_closeRewardRoutine != null)
                {
                    StopCoroutine(_closeRewardRoutine);
                    _closeRewardRoutine = null;
                }
                if (_showReward)
                {
                    // Opening the preview starts a 2.5 second auto-close and builds one ChargeItem
                    // per reward pair in the level's table.
                    _closeRewardRoutine = StartCoroutine(CloseRewardPanel(2.5f));
                    rewardContent.DestroyAllChildren();
                    int[][] reward = rewards[_levels[_select]];
                    for (int i = 0; i < reward.Length; i++)
                    {
                        ChargeEnum type = (ChargeEnum)reward[i][0];
                        int num = reward[i][1];
                        GameObject go = Instantiate(chargeItem, rewardContent);
                        go.GetComponent<ChargeItem>()?.Fresh(type, num);
                    }
                }
                rewardMask.gameObject.SetActive(_showReward);
            }
        }

        /// <summary>
        /// Hides the preview after the delay only if it is still open.
        /// </summary>
        private IEnumerator CloseRewardPanel(float time)
        {
            yield return new WaitForSeconds(time);
            if (_showReward)
            {
                _showReward = !_showReward;
                rewardMask.gameObject.SetActive(_showReward);
            }
        }
    }
}
