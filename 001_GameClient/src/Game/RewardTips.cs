/*
 * A reward bubble showing a reward icon plus one of several state markers; clicks on the bubble go
 * to a stored callback. RefreshInfo shows the bubble, looks up the icon sprite by reward ID, picks
 * the marker set by index and stores the click action. SetTipColor swaps the background and arrow
 * between the normal and the red sprite sets. OnDisable resets them to normal so a reused bubble
 * starts uncoloured.
 */
using GameClient;
using System;
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class RewardTips : SingletonTips
    {
        #region 参数
        public SpriteRenderer RewardIcon;
        public Transform SendGlass;
        public Transform RedPoint;
        public Transform RedPoint_Excle;
        public Transform Tick;
        public Animation redPointDynamicEffect;
        /// <summary>
        /// Looping rotation on SendGlass. It is killed before each rebuild so only one runs at a
        /// time.
        /// </summary>
        Sequence sendGlassTween;

        [Header("红色背景")]
        public SpriteRenderer ImgBG;
        public SpriteRenderer ImgArrow;
        public Sprite spriteBG;
        public Sprite spriteArrow;
        public Sprite spriteBGRed;
        public Sprite spriteArrowRed;
        /// <summary>
        /// Click action passed to RefreshInfo and replaced on each refresh.
        /// </summary>
        Action OnClickBubble;
        #endregion
        #region 核心
        public void RefreshInfo(int rewardID, int index,Action ClickCB)
        {
            Show();
            RewardIcon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteByID(rewardID);
            ShowDifferentTips(index);
            OnClickBubble = ClickCB;
        }

        /// <summary>
        /// Index 0 shows only the icon; 1 adds the red point; 2 hides the icon and shows the
        /// spinning send glass; 3 shows the icon with a tick. Any other index leaves every object
        /// as it was.
        /// </summary>
        private void ShowDifferentTips(int index)
        {
            switch (index)
            {
                default:
                    break;
                case 0:
                    RewardIcon.gameObject.SetActive(true);
                    SendGlass.gameObject.SetActive(false);
                    RedPoint.gameObject.SetActive(false);
                    Tick.gameObject.SetActive(false);
                    break;
                case 1:
                    RewardIcon.gameObject.SetActive(true);
                    SendGlass.gameObject.SetActive(false);
                    RedPoint.gameObject.SetActive(true);
                    Tick.gameObject.SetActive(false);
                    break;
                case 2:
                    RewardIcon.gameObject.SetActive(false);
                    SendGlass.gameObject.SetActive(true);
                    RedPoint.gameObject.SetActive(false);
                    Tick.gameObject.SetActive(false);
                    SendGlassDynamicEffect();
                    break;
                case 3:
                    RewardIcon.gameObject.SetActive(true);
                    SendGlass.gameObject.SetActive(false);
                    RedPoint.gameObject.SetActive(false);
                    Tick.gameObject.SetActive(true);
                    break;
            }
        }

        private void SendGlassDynamicEffect()
        {
            if (sendGlassTween != null) sendGlassTween.Kill();
            sendGlassTween = null;

            // Each loop turns to 180 degrees on Z over 1 s, then waits 1 s. SetLoops(-1) repeats
            // this without end, each loop starting again from the original rotation.
            sendGlassTween = DOTween.Sequence().Insert(0, SendGlass.transform.DOLocalRotate(new Vector3(0, 0, 180), 1)).
                AppendInterval(1).
                SetLoops(-1);
        }

        public override void Despawn()
        {
            base.Despawn();
        }
        #endregion


        /// <summary>
        /// Background and arrow always change together, so the bubble never mixes red and normal
        /// sprites.
        /// </summary>
        public void SetTipColor(bool isRed)
        {
            if (isRed)
            {
                ImgBG.sprite = spriteBGRed;
                ImgArrow.sprite = spriteArrowRed;
            }
            else {
                ImgBG.sprite = spriteBG;
                ImgArrow.sprite = spriteArrow;
            }
        }

        public void OnBubbleClick()
        {
            OnClickBubble?.Invoke();
        }

        /// <summary>
        /// Resetting on disable means the next RefreshInfo starts from the normal colour unless
        /// SetTipColor(true) is called again.
        /// </summary>
        private void OnDisable()
        {
            SetTipColor(false);
        }
    }
}
