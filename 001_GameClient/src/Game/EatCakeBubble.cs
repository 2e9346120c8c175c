/*
 * Drives the cake's speech bubble. It shows the cake count as text and as a shader progress value,
 * the time until the next cake and, at a friend's home, an eat button that turns gray once eaten
 * today or when no cakes are left. Cake binds itself through Init and pushes count and timer
 * updates; the bubble pops in and out with DOTween scale sequences. Eating goes through
 * Client.Ins.Home, then redraws through the bound Cake, grants energy and advances the cake guide.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using GameClient;

namespace Game
{
    public class EatCakeBubble : MonoBehaviour
    {
        public SpriteRenderer BubbleBG;
        public GameObject obj_CakeNum;
        public GameObject obj_RecoveryTime;
        public GameObject obj_EatButton;
        //好友家吃蛋糕
        public GameObject obj_EatBtnNormal;
        public GameObject obj_EatBtnGray;

        public TextMeshPro txtCakeNum;
        public SpriteRenderer imgCakeNum;
        public TextMeshPro txtRecoveryTime;


        /// <summary>
        /// Set by Init. OnBtnEatClick calls back into it, so Init must run before the button can be
        /// used.
        /// </summary>
        private Cake cake;

        private Sequence anim_Scale;

        public void Init(Cake curCake)
        {
            cake = curCake;
            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// Each frame, sizes the background sprite to the content rect height plus 0.54 and shifts
        /// the rect up so it stays placed inside the grown background.
        /// </summary>
        void Update()
        {
            var bg = BubbleBG.GetComponent<RectTransform>();
            var height = bg.rect.height + 0.54f;
            BubbleBG.size = new Vector2(bg.rect.width, height);
            bg.anchoredPosition = new Vector2(0, (height - 0.10612245f * height) / 2 + 0.15f);
        }

        /// <summary>
        /// Writes "cur/max" and sets the material's _Progress to their float ratio; for example, 3
        /// and 5 give "3/5" and 0.6. The eat button state is set only at someone else's home.
        /// </summary>
        public void SetCakeNume(int curTime, int maxTime)
        {
            txtCakeNum.text = curTime.ToString() + "/" + maxTime.ToString();
            float progress = (float)curTime / maxTime;
            imgCakeNum.material.SetFloat("_Progress", progress);


            //计算蛋糕吃否可以点击
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                // The button is gray when the friend's cake was already eaten today or none is
                // left, and normal otherwise.
                if (Client.Ins.Home.Vo.FriendCakeEatToday || curTime == 0)
                {
                    obj_EatBtnNormal.SetActive(false);
                    obj_EatBtnGray.SetActive(true);
                }
                else
                {
                    obj_EatBtnNormal.SetActive(true);
                    obj_EatBtnGray.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Picks the friend's or your own recovery time, depending on whose home is shown.
        /// </summary>
        public void RefreshRecoveryTime()
        {
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                txtRecoveryTime.text = SUtility.Kit_NumToTimeFull(Client.Ins.Home.Vo.FriendCakeRecoveryTime);
            }
            else
            {
                txtRecoveryTime.text = SUtility.Kit_NumToTimeFull(Client.Ins.Home.Vo.cakeRecoveryTime);
            }
        }

        //**********************气泡播放************************
        public void ShowBubble(System.Action callBack = null)
        {
            // If the bubble is already open, returns without replaying the animation and without
            // invoking callBack.
            if (transform.gameObject.activeSelf) return;

            anim_Scale.Kill(false);
            transform.gameObject.SetActive(true);

            // Pops from zero to 1.3 in 0.3s, then settles to 1 in 0.1s; callBack runs after both,
            // 0.4s in.
            transform.localScale = Vector3.zero;

            anim_Scale = DOTween.Sequence();
            anim_Scale.Append(transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.3f))
                .Append(transform.DOScale(Vector3.one, 0.1f))
                .OnComplete(() =>
                {
                    callBack?.Invoke();
                });
        }

        /// <summary>
        /// Shrinks to zero over 0.3s and deactivates only at the end, so until then ShowBubble sees
        /// the bubble as active and returns.
        /// </summary>
        public void HideBubble()
        {
            anim_Scale?.Kill(false);
            anim_Scale = DOTween.Sequence();
            anim_Scale.Append(transform.DOScale(Vector3.zero, 0.3f))
                .OnComplete(() =>
                {
                    transform.gameObject.SetActive(false);
                });
        }

        public void OnBtnEatClick()
        {
            // Runs after EatFriendCake reports success. It redraws count and timer, raises the
            // eat-count event, and flies the energy set by CakeStrength for the friend's level
            // from the cake. Then it refreshes cake info again, raises the visit task event,
            // advances the guide and saves local game data.
            Client.Ins.Home.EatFriendCake(() =>
            {
                cake.RefreshCakeNum();
                RefreshRecoveryTime();
                HomeModel.EventOnRefreshEatCakeNum?.Trigger();

                //领取体力飞到体力框
                var homeLevel = Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.FriendLevel);
                int energyNum = homeLevel.CakeStrength;
                Client.Ins.Player.AddEnergyFly(energyNum, cake.transform != null, cake.transform);

                Client.Ins.Home.RefreshCakeInfo(() =>
                {
                    cake.RefreshCakeNum();
                    RefreshRecoveryTime();
                });

                Debug.LogError("去好友家吃蛋糕");
                TaskEvent.EvnetVisitFriends.Trigger(-2);


                //好友家蛋糕气泡剧情引导
                NextGuiding();

                Client.Ins.SaveLocalGameData();
            });
        }

        private void HideAllGuideDialogs()
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                //隐藏黑色遮罩
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }

                //隐藏所有tips提示
                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }


            }
        }

        /// <summary>
        /// At cake guide step 20, small step 13 (the step that Cake.HideTips keeps the bubble open
        /// for), clears guide overlays and moves Guide21 one step on.
        /// </summary>
        private void NextGuiding()
        {
            //蛋糕引导
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                int smallStep = Client.Ins.Guide.NowGuidingSmallStep(20);
                if (smallStep == 13)
                {
                    //好友家蛋糕气泡剧情引导
                    HideAllGuideDialogs();
                    Client.Ins.Guide.Guide21.UpStep(1);
                    Client.Ins.Guide.Guide21.CheckGuide();
                }
            }
        }
    }
}
