/*
 * Shows a reward dialog that grants points per like. It credits the exchange points at once, plays
 * a box-opening sequence, and on Continue flies reward icons to the point counter before closing.
 * Show overlays the prefab with the like count. OnUIShow computes and credits the reward in
 * RefreshPage, hides the reward item and triggers the box animation, and OnAnimOpenFinish reveals
 * the item and the Continue button. The close coroutine runs ExchangePointFlyAnim, which counts
 * the reward down while counting the player's total up from the value saved before crediting.
 * Meanwhile a temporary Canvas lifts the main board's counter above this dialog.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using System.Collections;
using GameClient;
using FX;

namespace UI
{
    public class HomeLikeRewardDialog : UIBehaviour
    {
        public CakeRewardItem CakeRewardItemsArr;

        public RectTransform Trans_RewardStartPos;
        public static Vector2 RewardItemFixedSize = new Vector2(187, 187);
        private int curPageRewardNum;

        public Image img_FriendHead;
        public Text txt_FriendName;
        public Text txt_RewardLeftNum;

        public ParticleSystem FX_Box;
        public ParticleSystem FX_Reward;

        public Animator Anim_BoxOpen;
        public GameObject BtnContinue;

        public GameObject LightBG;
        Sequence Anim_LightBG;

        public GameObject ObjFlower;
        public GameObject ObjImgFlower;
        public Text TxtFlower;

        /// <summary>
        /// PointNum is this dialog's reward and is counted down to 0 during the flight. PrePointNum
        /// is the total before crediting and is where the count-up starts.
        /// </summary>
        private int PointNum;
        private int PrePointNum;
        /// <summary>
        /// True while the close coroutine runs, so repeated Continue taps do not start it a second
        /// time.
        /// </summary>
        private bool AnimFinish;
        private int LikeNum;
        private int totalExchangePoint;
        public Text MyDecoratePoint;
        public GameObject FlyAnimTarget;
        public GameObject FlyAnimObject;
        public GameObject EffectFather;


        /// <summary>
        /// Kept so that a restarted count tween can kill the previous one instead of both writing
        /// to the same label.
        /// </summary>
        private TweenerCore<int, int, DG.Tweening.Plugins.Options.NoOptions> animNumScroll;
        private TweenerCore<int, int, DG.Tweening.Plugins.Options.NoOptions> animNumScroll2;

        public static void Show(int num)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/HomeLikeRewardDialog" }, new object[] { num });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            // args[0] is the like count that Show passes in.
            LikeNum = (int)args[0];
            RefreshPage();
            SetItemState(false, false);
            StartAnim();
        }

        public void RefreshPage()
        {
            CakeRewardItemsArr.gameObject.SetActive(true);
            HomeLevelData levelData = Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level);
            // The reward is the level's per-like amount times the like count: 5 per like with 3
            // likes gives 15, shown as X15. Every call of RefreshPage adds PointNum to the stored
            // points.
            PointNum = levelData.LikeRewardNum * LikeNum;

            CakeRewardItemsArr.TxtNum.text = $"X{PointNum}";
            // Saved before the add so the counter can animate from the old total.
            PrePointNum = Client.Ins.Home.Vo.ExchangePoint;
            Client.Ins.Home.AddExchangePointNoRefresh(PointNum);

            ObjFlower.SetActive(false);
            FX_Box.Play();
            // Killing the old sequence keeps two light animations from overlapping. After a 1.45 s
            // delay the light grows horizontally from zero to full width over 0.3 s.
            Anim_LightBG?.Kill();
            Anim_LightBG = DOTween.Sequence();
            LightBG.transform.localScale = new Vector3(0, 1, 1);
            Anim_LightBG.AppendInterval(1.45f).Append(LightBG.transform.DOScaleX(1, 0.3f));

        }
        
        public void OnBtnContinueClick()
        {
            if (!AnimFinish)
            {
                // The coroutine is started by name, so renaming DelayCloseCoroutine breaks this
                // call without a compile error.
                StartCoroutine("DelayCloseCoroutine");
            }
        }

        public void StartAnim()
        {
            FX_Reward.Stop();
            BtnContinue.SetActive(false);
            Anim_BoxOpen.SetTrigger("Open");
        }

        public void OnAnimOpenFinish()
        {
            FX_Reward.Play();
            BtnContinue.SetActive(true);
            SetItemState(true);
        }
        public void OnAnimScaleFinish()
        {
            RefreshPage();
        }

        public void SetItemState(bool isShow, bool needAnim = true)
        {
            CakeRewardItemsArr.SetScale(isShow, needAnim);
            CakeRewardItemsArr.FlyAnim(Trans_RewardStartPos.position);
        }

        public IEnumerator ExchangePointFlyAnim(int animNum)
        {
            totalExchangePoint = PrePointNum;
            MyDecoratePoint = SingleUiBehaviour<HomeMainBoard>.Ins.text_Per;
            // In the player's own home the icons fly to the main board's point icon and text.
            // Otherwise this dialog's flower counter is shown and used as the target.
            if (!Client.Ins.Home.Vo.isNoMyHome)
            {
                FlyAnimTarget = SingleUiBehaviour<HomeMainBoard>.Ins.img_Per.gameObject;
            }
            else
            {
                ObjFlower.SetActive(true);
                FlyAnimTarget = ObjImgFlower;
                TxtFlower.text = Client.Ins.Home.Vo.ExchangePoint.ToString();
                MyDecoratePoint = TxtFlower;
            }
            var nowExchangePoint = Client.Ins.Home.Vo.ExchangePoint;
            var startPos = FlyAnimObject.transform.position;
            var endPos = FlyAnimTarget.transform.position;
            var bezierPos = Vector3.Lerp(startPos, endPos, 0.5f);
            // The control point is the midpoint lowered by 5 units, which gives a shallow downward
            // curve.
            bezierPos.y -= 5f;

            var bezierPosList = new Vector3[30];
            for (int i = 0; i < bezierPosList.Length; i++)
            {
                // t runs from 1/30 to 1, so the path ends exactly at the target and leaves out the
                // start point, where each clone already sits.
                float t = (float)(i + 1) / bezierPosList.Length;
                bezierPosList[i] = FX.EffectManager3D.BezierMath2(startPos, bezierPos, endPos, t);
            }

            for (int i = 0; i < animNum; i++)
            {
                // Copied on each iteration so each completion callback sees its own index.
                int index = i;
                var animObj = Instantiate(FlyAnimObject, EffectFather.transform);
                animObj.transform.position = startPos;

                animNumScroll2?.Kill();
                // Restarted at each launch, this tween counts the reward label from its current
                // value to 0 over 0.1 × (animNum − 1) seconds, which is 0.7 s for 8 icons.
                animNumScroll2 = DOTween.To(() => PointNum, x =>
                {
                    PointNum = x;
                    CakeRewardItemsArr.TxtNum.text = PointNum.ToString();
                }, 0, 0.1f * (animNum - 1));
                
                animObj.transform.DOPath(bezierPosList, 0.6f).OnComplete(() =>
                {
                    // Only the first arrival starts the total's count-up, from PrePointNum to the
                    // new total over the same duration.
                    if (index == 0)
                    {
                        animNumScroll?.Kill();
                        animNumScroll = DOTween.To(() => totalExchangePoint, x =>
                        {
                            totalExchangePoint = x;
                            MyDecoratePoint.text = totalExchangePoint.ToString();

                        }, nowExchangePoint, 0.1f * (animNum - 1));
                    }
                    Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.lockBreak);
                    Destroy(animObj);
                });
                animObj.transform.DOScale(Vector3.one * 0.5f, 0.6f);
                // Launches are 0.1 s apart. Each clone flies for 0.6 s while shrinking to half
                // size, then plays a sound and is destroyed.
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator DelayCloseCoroutine()
        {
            AnimFinish = true;
            AutoAddCanvas();
            // Yielding the enumerator runs the flight as a nested coroutine. After the last
            // launch, its final 0.1 s wait plus the 0.5 s below add up to the 0.6 s flight.
            yield return ExchangePointFlyAnim(8);
            
            yield return new WaitForSeconds(0.5f);

            UIMod<ModMenu>.Ins.Back();

            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            autoRemoveCanvas();
            // Cleared last, so Continue works again the next time the dialog is shown.
            AnimFinish = false;
        }

        private Canvas _canvas;
        /// <summary>
        /// Adds a Canvas to the main board's permutation object, in this dialog's sorting layer and
        /// 32 orders above it, so the target counter draws over the dialog. autoRemoveCanvas
        /// destroys it after the dialog closes.
        /// </summary>
        private void AutoAddCanvas()
        {
            Transform homeMainBoardB = SingleUiBehaviour<HomeMainBoard>.Ins.permutation;
            _canvas = homeMainBoardB.gameObject.AddComponent<Canvas>();
            _canvas.overrideSorting = true;
            _canvas.sortingLayerName = transform.GetComponent<Canvas>().sortingLayerName;
            _canvas.sortingOrder = transform.GetComponent<Canvas>().sortingOrder + 32;
        }

        private void autoRemoveCanvas()
        {
            if (_canvas)
            {
                Destroy(_canvas);
            }
        }
        
    }
}
