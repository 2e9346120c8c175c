/*
 * Builds a scrollable list of feature preview cards in three groups: claimable, locked and already
 * claimed. It limits how many of each group are visible so that five cards show once at least five
 * exist. Start fills the three item lists from the feature-manual data, computes the visible
 * counts, then listens for the claim event that PreviewItem fires after its collapse animation.
 * OnGotReward moves the claimed card between lists and adjusts the counts, revealing one more
 * claimable or locked card when the upper section would otherwise shrink. The counters
 * _showCanGetNum, _showLockNum and _showGotNum are the state both passes share.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ContentPreview : MonoBehaviour
    {
        /// <summary>
        /// Parent of every card. Cards are instantiated into it in group order, so sibling order
        /// decides the on-screen order, and ScrollTo moves this transform.
        /// </summary>
        public Transform TransContent;
        /// <summary>
        /// Each card's background is picked by its entry's SequenceIndex modulo the array length,
        /// so indices wrap; with 4 sprites, index 6 uses sprite 2.
        /// </summary>
        public Sprite[] SpItemBG;
        public PreviewItem PrefabPreviewItem;

        /// <summary>
        /// Cards for unlocked previews whose reward is not yet claimed, in instantiation order; the
        /// first _showCanGetNum of them are shown.
        /// </summary>
        private List<PreviewItem> _rewardCanGetItem = new List<PreviewItem>();
        private List<PreviewItem> _lockedItem = new List<PreviewItem>();
        private List<PreviewItem> _rewardGotItem = new List<PreviewItem>();

        /// <summary>
        /// How many cards of each group are active. InitDisplayView sets them and OnGotReward
        /// adjusts them one step at a time; they stay 0 when fewer than five cards exist.
        /// </summary>
        private int _showCanGetNum;
        private int _showLockNum;
        private int _showGotNum;

        private void Start()
        {
            // InitDisplayView reads the lists that InitPreviewItem fills, so this call must come
            // first.
            InitPreviewItem();
            InitDisplayView();
            FeatureManualModule.EventOnGotPreviewReward.Register(OnGotReward);
        }

        private void OnDestroy()
        {
            FeatureManualModule.EventOnGotPreviewReward.Remove(OnGotReward);
        }

        private void ScrollTo(int index)
        {
            var sequence = DOTween.Sequence();
            // Moves the content to an absolute local Y of 350 per index over 0.3 s; index 2 goes
            // to Y 700.
            sequence.Insert(0f, TransContent.DOLocalMoveY(350 * index, 0.3f));
        }

        private void InitDisplayView()
        {
            // With fewer than five cards in total nothing is hidden and every card stays active.
            if (_rewardCanGetItem.Count + _lockedItem.Count + _rewardGotItem.Count < 5)
            {
                return;
            }
            // The default split of the five visible slots is the two most recent claimed cards
            // plus three slots filled from claimable cards, then locked ones.
            _showGotNum = 2;
            var totalLockNum = 3;
            // With fewer than two claimed cards, their unused slots go to the upper groups,
            // claimable first. With got=1, canGet=1 and locked=10 this gives showGot 1, showCanGet
            // 1 and showLock 3.
            if (_rewardGotItem.Count < _showGotNum)
            {
                _showGotNum = _rewardGotItem.Count;
                totalLockNum = 5 - _showGotNum;
                if (_rewardCanGetItem.Count >= totalLockNum)
                {
                    _showCanGetNum = totalLockNum;
                    _showLockNum = 0;
                }
                else
                {
                    _showCanGetNum = _rewardCanGetItem.Count;
                    _showLockNum = totalLockNum - _showCanGetNum;
                }
            }
            else if (_rewardCanGetItem.Count + _lockedItem.Count < totalLockNum)
            {
                // There are not enough claimable and locked cards to fill three slots, so all of
                // them show and extra claimed cards bring the total to five. With got=6, canGet=1
                // and locked=1 this gives showGot 3.
                totalLockNum = _rewardCanGetItem.Count + _lockedItem.Count;
                _showGotNum = 5 - totalLockNum;
                _showCanGetNum = _rewardCanGetItem.Count;
                _showLockNum = _lockedItem.Count;
            }
            else
            {
                // Both sides have enough cards, so the default 2 + 3 split is kept, with claimable
                // cards filling the three upper slots before locked ones.
                _showGotNum = 2;
                totalLockNum = 3;
                if (_rewardCanGetItem.Count >= totalLockNum)
                {
                    _showCanGetNum = totalLockNum;
                    _showLockNum = 0;
                }
                else
                {
                    _showCanGetNum = _rewardCanGetItem.Count;
                    _showLockNum = totalLockNum - _showCanGetNum;
                }
            }

            // Claimable and locked cards are revealed from the front of their lists.
            for (var index = 0; index < _rewardCanGetItem.Count; index++)
            {
                if (index < _showCanGetNum)
                    _rewardCanGetItem[index].gameObject.SetActive(true);
                else
                {
                    _rewardCanGetItem[index].gameObject.SetActive(false);
                }
            }

            for (var index = 0; index < _lockedItem.Count; index++)
            {
                if (index < _showLockNum)
                    _lockedItem[index].gameObject.SetActive(true);
                else
                {
                    _lockedItem[index].gameObject.SetActive(false);
                }
            }

            // Claimed cards are revealed from the end: the first Count - _showGotNum are hidden,
            // so the latest claims show. With 6 claimed and showGot 2, indices 0 to 3 are hidden.
            for (var index = 0; index < _rewardGotItem.Count; index++)
            {
                if (index < _rewardGotItem.Count - _showGotNum)
                {
                    _rewardGotItem[index].gameObject.SetActive(false);
                }
                else
                    _rewardGotItem[index].gameObject.SetActive(true);
            }

            // In the announce dialog's preview mode, the list scrolls by the number of claimable
            // cards.
            if (AnnounceDialog.IsPreview)
            {
                ScrollTo(_rewardCanGetItem.Count);
            }
        }

        private void InitPreviewItem()
        {
            // Unlocked entries are split by whether their reward has been claimed; locked entries
            // form their own group.
            var lockList = Client.Ins.FeatureManual.LockedPreviewData;
            var unlockList = Client.Ins.FeatureManual.UnlockedPreviewData;
            var rewardGotList = new List<FeatureManualData>();
            var rewardCanGetList = new List<FeatureManualData>();

            foreach (var data in unlockList)
            {
                if (Client.Ins.FeatureManual.IsPreviewRewardGot(data.ID))
                {
                    rewardGotList.Add(data);
                }
                else
                {
                    rewardCanGetList.Add(data);
                }
            }

            // Claimable, then locked, then claimed cards are instantiated, which fixes their
            // sibling order under TransContent.
            for (int i = 0; i < rewardCanGetList.Count; i++)
            {
                var previewItem = Instantiate(PrefabPreviewItem, TransContent);
                var bgIndex = rewardCanGetList[i].SequenceIndex;
                previewItem.SetBG(SpItemBG[bgIndex%SpItemBG.Length]);
                previewItem.Init(rewardCanGetList[i]);
                _rewardCanGetItem.Add(previewItem);
            }

            for (int i = 0; i < lockList.Count; i++)
            {
                var previewItem = Instantiate(PrefabPreviewItem, TransContent);
                var bgIndex = lockList[i].SequenceIndex;
                previewItem.SetBG(SpItemBG[bgIndex%SpItemBG.Length]);
                previewItem.Init(lockList[i]);
                _lockedItem.Add(previewItem); 
            }

            for (int i = 0; i < rewardGotList.Count; i++)
            {
                var previewItem = Instantiate(PrefabPreviewItem, TransContent);
                var bgIndex = rewardGotList[i].SequenceIndex;
                previewItem.SetBG(SpItemBG[bgIndex%SpItemBG.Length]);
                previewItem.Init(rewardGotList[i]);
                _rewardGotItem.Add(previewItem);
            }
        }

        /// <summary>
        /// Runs when a card finishes its collapse animation; args[0] is the claimed PreviewItem.
        /// </summary>
        private void OnGotReward(ClientEvent clientEvent = null, object[] args = null)
        {
            var item = (PreviewItem)args[0];
            _rewardCanGetItem.Remove(item);
            _rewardGotItem.Add(item);
            // Detaching and reattaching makes the card the last sibling, so it moves to the end of
            // the claimed group.
            item.transform.SetParent(null);
            item.transform.SetParent(TransContent);
            // The claimed card is already visible, so one is moved from the claimable count to the
            // claimed count.
            _showGotNum++;
            _showCanGetNum--;
            var totalNum = _showCanGetNum + _showLockNum;
            // A refill happens only when the upper section had exactly three visible cards before
            // this claim and more claimable or locked cards exist than are shown. With showCanGet
            // 2 and showLock 1, totalNum is 2 after the claim, and 2 + 1 == 3.
            if (totalNum + 1 == 3 && _rewardCanGetItem.Count + _lockedItem.Count > totalNum)
            {
                // If more than two claimed cards are now counted as visible, the first active one
                // in the list, the oldest shown claim, is hidden.
                if (_showGotNum > 2)
                {
                    for (int i = 0; i < _rewardGotItem.Count; i++)
                    {
                        if (_rewardGotItem[i].gameObject.activeSelf)
                        {
                            _rewardGotItem[i].gameObject.SetActive(false);
                            break;
                        }
                    }
                }

                // Another claimable card is revealed if one is left; otherwise the next locked
                // card is. Continuing the example with 3 claimable cards left, 3 > 2, so
                // showCanGet returns to 2.
                if (_rewardCanGetItem.Count > totalNum)
                {
                    _showCanGetNum++;
                    for (var index = 0; index < _rewardCanGetItem.Count; index++)
                    {
                        if (index < _showCanGetNum)
                            _rewardCanGetItem[index].gameObject.SetActive(true);
                        else
                        {
                            _rewardCanGetItem[index].gameObject.SetActive(false);
                        }

                    }
                }
                else
                {
                    _showLockNum++;
                    for (var index = 0; index < _lockedItem.Count; index++)
                    {
                        if (index < _showLockNum)
                            _lockedItem[index].gameObject.SetActive(true);
                        else
                        {
                            _lockedItem[index].gameObject.SetActive(false);
                        }
                    }
                }

            }
        }
    }
}
