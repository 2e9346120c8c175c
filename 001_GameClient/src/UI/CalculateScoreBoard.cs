/*
 * Plays the scoring sequence for a finished star design room, then shows the result screen with
 * rank, best mark and restart/back buttons. Show opens the board through the menu module with four
 * arguments, which OnUIShow reads back in order before starting CalculateAnim. CalculateAnim runs
 * the four categories (base, style, special, prosperity) one after another through MidFlyToSlider,
 * SliderAnim, SliderDisappear and LeftItemFlyBack. It then starts ScoreAnim, which captures a 16:9
 * screenshot, flies each category into the final panel and counts the totals. All scores are read
 * from HomeStarDesignManager.Ins, and the jump button uses jumpIndex to skip ahead one phase at a
 * time.
 */
using System.Collections;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    /// <summary>
    /// Every phase runs as a coroutine on this component, so StopAllCoroutines in OnBtnJumpClick
    /// cancels whichever phase is running.
    /// </summary>
    public class CalculateScoreBoard : UIBehaviour
    {
        /// <summary>
        /// Defaults to true and is recomputed in OnUIShow as true when HomeCallForIdeasManager.Ins
        /// is null; OnBtnBackClick uses it to pick which board opens after the home scene loads.
        /// </summary>
        protected bool isStarDesign = true;

        /// <summary>
        /// Values unpacked from the Show arguments: best and upRank decide whether ObjBest and
        /// ObjRankUpBG appear, and times is the attempt count that sets the restart price.
        /// </summary>
        protected bool best;
        private int upRank;
        private int curRank;
        private int times;

        public GameObject ContentCalculate;
        public GameObject ContentScore;

        public GameObject MidIcon;        
        public GameObject MidIcon_FX;
        public Image MidIcon_Image;
        public Sprite Sprite_BigBase;
        public Sprite Sprite_BigStyle;
        public Sprite Sprite_BaseSpecial;
        public Sprite Sprite_Prosperity;
        /// <summary>
        /// Start position of the middle icon, captured in CalculateAnim before any fly moves it, so
        /// MidFlyToSlider can put the icon back there for each category.
        /// </summary>
        protected Vector3 OriginPos_MidIcon;
        public GameObject SliderIconPos;

        public GameObject SliderRoot;
        public Slider SlideDown;
        public Slider SlideUp;
        public Slider SlideRed;
        public Text SlideTxtScore;
        public SliderColor SliderColor_Base;
        public SliderColor SliderColor_Style;
        public SliderColor SliderColor_Special;
        public SliderColor SliderColor_Prosperity;
        public Color OutlineColor_Red;
        /// <summary>
        /// Resting position of the slider root, restored by SliderAnim at the start of every
        /// category.
        /// </summary>
        protected Vector3 OriginPos_Slider;

        [Header("结算界面，左侧元素")]
        public CalculateScoreLeftItem LeftScore_Base;
        public CalculateScoreLeftItem LeftScore_Style;
        public CalculateScoreLeftItem LeftScore_Special;
        public CalculateScoreLeftItem LeftScore_Prosperity;
        /// <summary>
        /// Slots of the four left-hand score items, recorded before the items are hidden so
        /// LeftItemFlyBack can arc each one home after its slider pass.
        /// </summary>
        protected Vector3 OriginPos_ScoreBase;
        protected Vector3 OriginPos_ScoreStyle;
        protected Vector3 OriginPos_ScoreSpecial;
        protected Vector3 OriginPos_ScoreProsperity;

        [Header("拍照")]
        public Image ShotMask;
        public RawImage RawImgScreenShot;

        [Header("得分界面，左侧元素")]
        public GameObject prefabScoreEffect;
        public GameObject LeftBase;
        public GameObject LeftBase_ImgText;
        public GameObject LeftStyle;
        public GameObject LeftStyle_ImgText;
        public GameObject LeftSpecial;
        public GameObject LeftSpecial_ImgText;
        public GameObject LeftProsperity;
        public GameObject LeftProsperity_ImgText;

        [Header("得分界面，右侧得分")]
        public CalculateScoreFinalItem FinalScore_Base;
        public CalculateScoreFinalItem FinalScore_Style;
        public CalculateScoreFinalItem FinalScore_Special;
        public CalculateScoreFinalItem FinalScore_Prosperity;
        public Text TxtTotalScore;
        /// <summary>
        /// Running sum of the categories already flown in ScoreAnim; each ScoreIconFlyToFinal call
        /// counts TxtTotalScore up from the old sum to the new one.
        /// </summary>
        protected int curTotalScore;

        public GameObject ObjBest;
        public GameObject ObjRankUpBG;
        public GameObject RankFlyStartPos;  
        public Text TxtRank;
        public Text TxtRankUp;

        public GameObject ObjBtns;
        public GameObject BtnRestart;
        public Text TxtRestart;
        public GameObject BtnRestartDiamond;
        public Text TxtRestartDiamond;

        [Header("跳过")]
        public GameObject GoJump;
        /// <summary>
        /// Stays 0 while CalculateAnim runs; ScoreAnim raises it to 1, and OnBtnJumpClick reads it
        /// to choose between starting ScoreAnim and jumping to ScoreEnd.
        /// </summary>
        protected int jumpIndex;
        
        /// <summary>
        /// Latest category and total count-up tweens, kept so ScoreEnd can kill them.
        /// </summary>
        private Tween _tween_txt1;
        private Tween _tween_txt2;
        /// <summary>
        /// Rank text colour saved by ScoreAnim before it makes the text transparent; null until
        /// ScoreAnim has run.
        /// </summary>
        private Color? _rankOriginColor;
        /// <summary>
        /// Cropped screenshot currently shown in RawImgScreenShot; ScreenShot16_9 destroys the
        /// previous one when a new capture replaces it.
        /// </summary>
        private Texture2D _shotTex;

        //打开得分界面
        public static void Show(bool best, int upRank, int curRank, int times)
        {
            // The argument order best, upRank, curRank, times must match OnUIShow, which casts
            // args[0] to args[3] by position and would throw on a mismatched type.
            UIMod<ModMenu>.Ins.Cover(new string[] { "UI/HomeStarDesign/CalculateScoreBoard" }, false, new object[] { best, upRank, curRank, times });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            Singleton<CameraManager>.Ins.EnterStarScoreCalculate();

            isStarDesign = HomeCallForIdeasManager.Ins == null;

            best = (bool)args[0];
            upRank = (int)args[1];
            curRank = (int)args[2];
            times = (int)args[3];

            TxtRank.text = curRank.ToString();
            // The rank-up text is only set for a positive gain; values of 100 or more collapse to
            // "99+", so a gain of 150 shows as 99+.
            if (upRank > 0)
            {
                if (upRank < 100) TxtRankUp.text = upRank.ToString();
                else TxtRankUp.text = "99+";
            }
            // The first three attempts are free: with times = 1 the label is formatted with 2 and
            // 3. From times = 3 on, the diamond button shows (times - 2) * 50 capped at 300, so 3
            // costs 50, 8 costs 300 and 10 still costs 300; OnBtnRestartClick charges the same
            // formula.
            if (times < 3)
            {
                BtnRestart.SetActive(true);
                BtnRestartDiamond.SetActive(false);
                TxtRestart.text = string.Format(LocalizedUtil.T("HomeSDScore_Restart"), 3 - times, 3);
            }
            else
            {
                BtnRestart.SetActive(false);
                BtnRestartDiamond.SetActive(true);
                TxtRestartDiamond.text = ((times - 2) * 50 <= 300 ? (times - 2) * 50 : 300).ToString();
            }
            StartCoroutine(CalculateAnim());
        }

        protected IEnumerator CalculateAnim()
        {
            ContentCalculate.SetActive(true);
            ContentScore.SetActive(false);
            // The +#;-#;+0 format gives every value an explicit sign: 12 becomes +12, -5 stays -5
            // and 0 becomes +0.
            LeftScore_Base.TxtScore.text = HomeStarDesignManager.Ins.ScoreBase.ToString("+#;-#;+0");
            LeftScore_Style.TxtScore.text = HomeStarDesignManager.Ins.ScoreStyle.ToString("+#;-#;+0");
            LeftScore_Special.TxtScore.text = HomeStarDesignManager.Ins.ScoreSpecial.ToString("+#;-#;+0");
            LeftScore_Prosperity.TxtScore.text = HomeStarDesignManager.Ins.ScoreProsperity.ToString("+#;-#;+0");

            // Positions are read before anything is hidden or moved, since every later fly returns
            // to these values.
            OriginPos_MidIcon = MidIcon.transform.position;
            OriginPos_Slider = SliderRoot.transform.position;
            OriginPos_ScoreBase = LeftScore_Base.transform.position;
            OriginPos_ScoreStyle = LeftScore_Style.transform.position;
            OriginPos_ScoreSpecial = LeftScore_Special.transform.position;
            OriginPos_ScoreProsperity = LeftScore_Prosperity.transform.position;
            LeftScore_Base.gameObject.SetActive(false);
            LeftScore_Style.gameObject.SetActive(false);
            LeftScore_Special.gameObject.SetActive(false);
            LeftScore_Prosperity.gameObject.SetActive(false);

            SliderRoot.SetActive(false);
            //base
            yield return StartCoroutine(MidFlyToSlider(Sprite_BigBase, LeftScore_Base));
            // ShineAnim's return value is passed as the slider's count-up duration for this
            // category.
            var sliderTime = HomeStarDesignManager.Ins.ShineAnim(ShineType.Base);
            yield return StartCoroutine(SliderAnim(HomeStarDesignManager.Ins.ScoreBase, sliderTime, SliderColor_Base));
            // Each category runs the same steps in order: the icon flies to the slider and becomes
            // the left item, the slider counts up, a 0.5 s hold, the slider pulses and fades, and
            // the item flies back to its slot.
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(SliderDisappear());
            yield return StartCoroutine(LeftItemFlyBack(LeftScore_Base, OriginPos_ScoreBase));

            //style
            yield return StartCoroutine(MidFlyToSlider(Sprite_BigStyle, LeftScore_Style));
            sliderTime = HomeStarDesignManager.Ins.ShineAnim(ShineType.Style);
            yield return StartCoroutine(SliderAnim(HomeStarDesignManager.Ins.ScoreStyle, sliderTime, SliderColor_Style));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(SliderDisappear());
            yield return StartCoroutine(LeftItemFlyBack(LeftScore_Style, OriginPos_ScoreStyle));
            //special
            yield return StartCoroutine(MidFlyToSlider(Sprite_BaseSpecial, LeftScore_Special));
            sliderTime = HomeStarDesignManager.Ins.ShineAnim(ShineType.Special);
            yield return StartCoroutine(SliderAnim(HomeStarDesignManager.Ins.ScoreSpecial, sliderTime, SliderColor_Special));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(SliderDisappear());
            yield return StartCoroutine(LeftItemFlyBack(LeftScore_Special, OriginPos_ScoreSpecial));
            //prosperity
            yield return StartCoroutine(MidFlyToSlider(Sprite_Prosperity, LeftScore_Prosperity));
            sliderTime = HomeStarDesignManager.Ins.ShineAnim(ShineType.Prosperity);
            yield return StartCoroutine(SliderAnim(HomeStarDesignManager.Ins.ScoreProsperity, sliderTime, SliderColor_Prosperity));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(SliderDisappear());
            yield return StartCoroutine(LeftItemFlyBack(LeftScore_Prosperity, OriginPos_ScoreProsperity));

            // The jump button is hidden during the short gap before ScoreAnim, which shows it
            // again after raising jumpIndex.
            GoJump.SetActive(false);

            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ScoreAnim());
        }
        /// <summary>
        /// Pops the large category icon in at the middle, then flies it along a curve to
        /// SliderIconPos while shrinking, and swaps it there for the left score item.
        /// </summary>
        protected IEnumerator MidFlyToSlider(Sprite icon, CalculateScoreLeftItem scoreItem)
        {
            MidIcon.SetActive(true);
            MidIcon_FX.SetActive(true);
            MidIcon_Image.gameObject.SetActive(true);
            // The icon is reset to its captured start each time, since the previous category's fly
            // left it at the slider.
            MidIcon.transform.position = OriginPos_MidIcon;
            MidIcon_Image.sprite = icon;
            MidIcon_Image.SetNativeSize();
            MidIcon.transform.localScale = Vector3.zero;
            // The pop-in takes 0.4 s to scale 1.1, then 0.1 s back to 1; the 0.6 s wait lets it
            // settle before the FX is hidden.
            MidIcon.transform.DOScale(1.1f, 0.4f).OnComplete(() => MidIcon.transform.DOScale(1f, 0.1f));
            yield return new WaitForSeconds(0.6f);
            MidIcon_FX.SetActive(false);

            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.ScoreSingleStart);
            Vector3 startPos = MidIcon.transform.position;
            Vector3 endPos = SliderIconPos.transform.position;
            // The control point is the midpoint pushed by (-4, -2), bending the path left and
            // down.
            Vector3 midPos = Vector3.Lerp(startPos, endPos, .5f) + new Vector3(-4, -2, 0);
            Vector3[] path = new Vector3[30];
            // Thirty points are sampled at t = 1/30 up to 30/30, so the first point is already
            // past the start and the last lands on endPos.
            for (int i = 0; i < path.Length; i++)
            {
                float t = (i + 1) / (float)path.Length;
                path[i] = EffectManager3D.BezierMath2(startPos, midPos, endPos, t);
            }

            // Shrinking to 0.33 and the 0.5 s path run together and finish with the 0.5 s wait
            // below.
            MidIcon.transform.DOScale(0.33f, 0.5f);
            MidIcon.transform.DOPath(path, 0.5f, PathType.Linear, PathMode.TopDown2D, 10).OnComplete(() =>
            {
                // On arrival the left item takes the icon's place with its background hidden;
                // LeftItemFlyBack later moves it home and shows the background.
                scoreItem.transform.position = SliderIconPos.transform.position;
                scoreItem.HideBG();
                scoreItem.gameObject.SetActive(true);
                MidIcon.SetActive(false);
            });
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Shows the slider for one category and counts SlideTxtScore from 0 to score over
        /// animTime. Positive scores fill the bars in laps of 1000 points; zero or negative scores
        /// show the red slider and red outline with only the count, which runs downward for a
        /// negative score.
        /// </summary>
        protected IEnumerator SliderAnim(int score, float animTime, SliderColor sliderColor)
        {
            SliderRoot.SetActive(true);
            // Position, scale and alpha are reset because SliderDisappear left the root scaled and
            // faded to 0 after the previous category.
            SliderRoot.transform.position = OriginPos_Slider;
            SliderRoot.transform.localScale = Vector3.one;
            SliderRoot.GetComponent<CanvasGroup>().alpha = 1;
            SlideTxtScore.text = "0";

            if (score > 0)
            {
                // Both bars start at 0.05 rather than 0, so a small fill stays visible from the
                // start.
                float MinSilderValue = 0.05f;
                SlideDown.gameObject.SetActive(true);
                SlideUp.gameObject.SetActive(true);
                SlideRed.gameObject.SetActive(false);
                SlideDown.value = MinSilderValue;
                SlideUp.value = MinSilderValue;
                SlideTxtScore.gameObject.GetComponent<BetterOutline>().effectColor = sliderColor.OutlineColor;
                DOTween.To(() => 0, (value) =>
                {
                    SlideTxtScore.text = value.ToString();
                }, score, animTime).SetEase(Ease.Linear);

                // Each 1000 points is one full lap. For score 2500 and animTime 2: singleTime =
                // 0.8 s per lap, circleTime = 2 laps, endvalue = 500/1000 * 0.95 + 0.05 = 0.525,
                // and the remaining 2 - 1.6 = 0.4 s fills the last partial lap.
                float singleTime = 1000 * animTime / score;
                float endvalue = score % 1000 / 1000f * (1 - MinSilderValue) + MinSilderValue;
                // Integer division: scores under 1000 give 0 laps, so the whole animTime goes to
                // the partial fill below.
                var circleTime = score / 1000;

                int i = 0;
                // Per lap, SlideUp fills from 0.05 to 1, then SlideDown is set full with that
                // lap's sprite, so the finished colour stays underneath while the next lap fills
                // on top with the next sprite; sprites cycle through SliderFillColor by lap index.
                for (; i < circleTime; i++)
                {
                    SlideUp.value = MinSilderValue;
                    SlideUp.fillRect.GetComponent<Image>().sprite = sliderColor.SliderFillColor[i % sliderColor.SliderFillColor.Length];
                    var anim = SlideUp.DOValue(1, singleTime).SetEase(Ease.Linear);
                    yield return new WaitForSeconds(singleTime);
                    // The lap tween is killed after its wait so it cannot keep driving SlideUp
                    // once the next lap resets it.
                    anim.Kill();
                    SlideDown.value = 1;
                    SlideDown.fillRect.GetComponent<Image>().sprite = sliderColor.SliderFillColor[i % sliderColor.SliderFillColor.Length];
                }

                // Here i equals circleTime, so the final partial lap continues the sprite
                // sequence.
                var left = animTime - singleTime * circleTime;
                SlideUp.value = MinSilderValue;
                SlideUp.fillRect.GetComponent<Image>().sprite = sliderColor.SliderFillColor[i % sliderColor.SliderFillColor.Length];
                SlideUp.DOValue(endvalue, left).SetEase(Ease.Linear);
                yield return new WaitForSeconds(left);
            }
            else
            {
                SlideDown.gameObject.SetActive(false);
                SlideUp.gameObject.SetActive(false);
                SlideRed.gameObject.SetActive(true);
                SlideTxtScore.gameObject.GetComponent<BetterOutline>().effectColor = OutlineColor_Red;
                DOTween.To(() => 0, (value) =>
                {
                    SlideTxtScore.text = value.ToString();
                }, score, animTime).SetEase(Ease.Linear);

                yield return new WaitForSeconds(animTime);
            }
        }

        /// <summary>
        /// Pulses the slider twice in four 0.2 s scale steps, then fades it over 0.5 s; the 1.3 s
        /// wait covers both the 0.8 s pulse and the fade before the root is deactivated.
        /// </summary>
        protected IEnumerator SliderDisappear()
        {
            DOTween.Sequence().
                Append(SliderRoot.transform.DOScale(1.1f, 0.2f)).
                Append(SliderRoot.transform.DOScale(1f, 0.2f)).
                Append(SliderRoot.transform.DOScale(1.1f, 0.2f)).
                Append(SliderRoot.transform.DOScale(1f, 0.2f)).
                OnComplete(() => SliderRoot.GetComponent<CanvasGroup>().DOFade(0, 0.5f));
            yield return new WaitForSeconds(1.3f);
            SliderRoot.SetActive(false);
        }

        /// <summary>
        /// Returns a left item along an upward arc, with the control point lifted by 4, over 0.6 s,
        /// then shows its background over 0.4 s, waiting for each part.
        /// </summary>
        protected IEnumerator LeftItemFlyBack(CalculateScoreLeftItem scoreItem, Vector3 targetPos)
        {
            Vector3 startPos = scoreItem.transform.position;
            Vector3 endPos = targetPos;
            Vector3 midPos = Vector3.Lerp(startPos, endPos, .5f) + new Vector3(0, 4, 0);
            Vector3[] path = new Vector3[30];
            for (int i = 0; i < path.Length; i++)
            {
                float t = (i + 1) / (float)path.Length;
                path[i] = EffectManager3D.BezierMath2(startPos, midPos, endPos, t);
            }
            scoreItem.transform.DOPath(path, 0.6f, PathType.Linear, PathMode.TopDown2D, 10);
            yield return new WaitForSeconds(0.6f);
            scoreItem.ShowBG(0.4f);
            yield return new WaitForSeconds(0.4f);
        }

        /// <summary>
        /// Second phase: flashes the screenshot, flies each category into the final panel and
        /// counts the totals, then reveals the best and rank-up marks and the buttons.
        /// </summary>
        protected virtual IEnumerator ScoreAnim()
        {
            // Once jumpIndex is raised here, a jump press goes to ScoreEnd instead of restarting
            // this phase.
            jumpIndex++;
            GoJump.SetActive(true);
            ContentCalculate.SetActive(false);

            FinalScore_Base.TxtScore.text = "0";
            FinalScore_Style.TxtScore.text = "0";
            FinalScore_Special.TxtScore.text = "0";
            FinalScore_Prosperity.TxtScore.text = "0";
            TxtTotalScore.text = "0";
            curTotalScore = 0;
            ObjBest.SetActive(false);
            ObjRankUpBG.SetActive(false);

            // The rank text is hidden through alpha only, so its layout is kept and the saved
            // colour can be put back after the category flies.
            _rankOriginColor = TxtRank.color;
            Color color = TxtRank.color;
            color.a = 0;
            TxtRank.color = color;

            ObjBtns.SetActive(false);

            //Taken Screen Shot 
            ScreenShot16_9();
            // The mask goes from 0.8 to 1 alpha over 0.12 s, ContentScore is switched on while
            // fully covered, and the mask then fades out over 0.48 s; the 1 s wait outlasts this
            // 0.6 s flash before the mask is hidden.
            ShotMask.gameObject.SetActive(true);
            ShotMask.color = new Color(1, 1, 1, 0.8f);
            ShotMask.DOFade(1, 0.12f).OnComplete(() =>
            {
                ContentScore.SetActive(true);
                ShotMask.DOFade(0, 0.48f);
            });

            yield return new WaitForSeconds(1);
            ShotMask.gameObject.SetActive(false);

            //3 test item fly
            LeftBase_ImgText.SetActive(false);
            // Each category hides its label and then flies; the calls are awaited so the counts
            // and the running total advance one category at a time.
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftBase, FinalScore_Base, HomeStarDesignManager.Ins.ScoreBase));
            LeftStyle_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftStyle, FinalScore_Style, HomeStarDesignManager.Ins.ScoreStyle));
            LeftSpecial_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftSpecial, FinalScore_Special, HomeStarDesignManager.Ins.ScoreSpecial));
            LeftProsperity_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftProsperity, FinalScore_Prosperity, HomeStarDesignManager.Ins.ScoreProsperity));

            TxtRank.color = _rankOriginColor.Value;
            
            //3 best / rank up
            if (best || upRank > 0)
            {
                // The best mark pops in while the rank-up badge arcs from RankFlyStartPos to its
                // laid-out position; one 0.5 s wait covers both because they run together.
                if (best)
                {
                    ObjBest.SetActive(true);
                    ObjBest.transform.localScale = Vector3.zero;
                    ObjBest.transform.DOScale(1.1f, 0.4f).OnComplete(() => ObjBest.transform.DOScale(1f, 0.1f));
                }
                if (upRank > 0)
                {
                    ObjRankUpBG.SetActive(true);
                    Vector3 startPos = RankFlyStartPos.transform.position;
                    Vector3 endPos = ObjRankUpBG.transform.position;
                    Vector3 midPos = Vector3.Lerp(startPos, endPos, .5f) + new Vector3(0, 4, 0);
                    Vector3[] path = new Vector3[30];
                    for (int i = 0; i < path.Length; i++)
                    {
                        float t = (i + 1) / (float)path.Length;
                        path[i] = EffectManager3D.BezierMath2(startPos, midPos, endPos, t);
                    }
                    // The end point was read before the badge is moved to the start, so the badge
                    // flies back to where the layout placed it.
                    ObjRankUpBG.transform.position = startPos;
                    ObjRankUpBG.transform.DOPath(path, 0.5f, PathType.Linear, PathMode.TopDown2D, 10);
                }
                yield return new WaitForSeconds(0.5f);
            }

            GoJump.SetActive(false);

            //4 btn
            ObjBtns.SetActive(true);

            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.SettlementOver);

            Time.timeScale = 1;
        }

        /// <summary>
        /// Shows the final layout at once: switches on the score content, hides the flying icons
        /// and mask, and writes every final number from HomeStarDesignManager, with the total taken
        /// from ScoreTotal.
        /// </summary>
        protected virtual void ScoreEnd()
        {
            ContentScore.SetActive(true);
            ShotMask.gameObject.SetActive(false);
            LeftBase.SetActive(false);
            LeftStyle.SetActive(false);
            LeftSpecial.SetActive(false);
            LeftProsperity.SetActive(false);

            if (ObjRankUpBG!=null)
            {
                ObjRankUpBG.SetActive(upRank > 0);
            } 
            // The count-up tweens are killed first so that a still-running one cannot overwrite
            // the final values written below.
            _tween_txt1?.Kill();
            _tween_txt2?.Kill();
            FinalScore_Base.TxtScore.text = HomeStarDesignManager.Ins.ScoreBase + "";
            FinalScore_Style.TxtScore.text = HomeStarDesignManager.Ins.ScoreStyle + "";
            FinalScore_Special.TxtScore.text = HomeStarDesignManager.Ins.ScoreSpecial + "";
            TxtTotalScore.text = HomeStarDesignManager.Ins.ScoreTotal + "";
            FinalScore_Prosperity.TxtScore.text = HomeStarDesignManager.Ins.ScoreProsperity + "";
            ObjBest.SetActive(best);
            // Only ScoreAnim hides the rank; an override that never hid it keeps its colour.
            if (_rankOriginColor.HasValue) TxtRank.color = _rankOriginColor.Value;
            ObjBtns.SetActive(true);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.SettlementOver);
        }

        //小设计截图
        protected void ScreenShot16_9()
        {
            // Renders the main camera into a screen-sized RenderTexture, reads it back and crops
            // the centred 16:9 region into RawImgScreenShot. The world canvas is deactivated first
            // so it is absent from the render; this method does not switch it back on.
            HomeStarDesignManager.Ins.CanvasWorld.gameObject.SetActive(false);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Photograph);
            int width = Screen.width;
            int height = Screen.height;
            RenderTexture rt = new RenderTexture(width, height, 24);
            Singleton<CameraManager>.Ins.Camera_Main.targetTexture = rt;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            Singleton<CameraManager>.Ins.Camera_Main.Render();
            RenderTexture.active = rt;
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            // The camera target and active RenderTexture are cleared so the camera draws to the
            // screen again, and the temporary texture is then destroyed.
            Singleton<CameraManager>.Ins.Camera_Main.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);

            int height16_9;
            int width16_9;
            // Integer maths picks the largest 16:9 box that fits. For 1920x1080, 1920 / 16 * 9 =
            // 1080 fits, giving 1920x1080. For 2340x1080, 2340 / 16 * 9 = 1314 is taller than the
            // screen, so the width becomes 1080 / 9 * 16 = 1920 and startWidth = (2340 - 1920) / 2
            // = 210.
            if (height >= width / 16 * 9)
            {
                width16_9 = width;
                height16_9 = width / 16 * 9;
            }
            else
            {
                width16_9 = height / 9 * 16;
                height16_9 = height;
            }
            int startWidth = (width - width16_9) / 2;
            int startHeight = (height - height16_9) / 2;

            // The crop is copied into its own texture so the full-size read-back can be destroyed.
            Texture2D callRImgTex = new Texture2D(width16_9, height16_9, TextureFormat.ARGB32, false);
            Color[] allPixels = tex.GetPixels(startWidth, startHeight, width16_9, height16_9);
            callRImgTex.SetPixels(allPixels);
            callRImgTex.Apply();
            Destroy(tex);

            if (_shotTex != null) Destroy(_shotTex);
            _shotTex = callRImgTex;
            RawImgScreenShot.texture = callRImgTex;
        }

        /// <summary>
        /// Bursts a category icon into its final score: plays an effect at the icon, shrinks the
        /// icon away, sends five clones to the score text, then counts the category and the running
        /// total up over 0.6 s.
        /// </summary>
        protected IEnumerator ScoreIconFlyToFinal(GameObject flyIcon, CalculateScoreFinalItem finalItem, int score)
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.ScoringSingle);
            GameObject effect = Instantiate(prefabScoreEffect, transform);
            effect.transform.position = flyIcon.transform.position;
            effect.SetActive(true);
            flyIcon.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                flyIcon.SetActive(false);
            });
            yield return new WaitForSeconds(0.5f);

            // Clones are made after flyIcon has shrunk to zero, so each one grows to 0.47 while
            // moving out to a random point within 1.6 of the icon on each axis; the 0.2 s move,
            // 0.1 s delay and 0.6 s path add up to 0.9 s, inside the 1 s wait.
            for (int i = 0; i < 5; i++)
            {
                GameObject target = Instantiate(flyIcon, transform);
                target.SetActive(true);
                float x = Random.Range(-1f, 1f);
                float y = Random.Range(-1f, 1f);
                Vector3 startPos = target.transform.position + new Vector3(1.6f * x, 1.6f * y, 0);
                Vector3 endPos = finalItem.TxtScore.transform.position;
                // The control point sits a third of the way along and is raised or lowered by 5 *
                // y, so clones scattered upward curve up and those scattered downward curve down.
                Vector3 midPos = Vector3.Lerp(startPos, endPos, 0.33f) + new Vector3(0, 5 * y, 0);
                Vector3[] path = new Vector3[30];
                for (int j = 0; j < path.Length; j++)
                {
                    float t = (j + 1) / (float)path.Length;
                    path[j] = EffectManager3D.BezierMath2(startPos, midPos, endPos, t);
                }
                target.transform.DOScale(0.47f, 0.2f);
                target.transform.DOMove(startPos, 0.2f).OnComplete(() =>
                {
                    target.transform
                        .DOPath(path, 0.6f, PathType.Linear, PathMode.TopDown2D, 10)
                        .OnComplete(() => target.SetActive(false))
                        .SetDelay(0.1f);
                });
            }
            yield return new WaitForSeconds(1f);

            //Score Add Anim
            int startTotalScore = curTotalScore;
            curTotalScore += score;
            // The category counts up from 0, while the total carries on from the previous sum:
            // with curTotalScore 120 and score 30, the total runs from 120 to 150.
            _tween_txt1 = DOTween.To(() => 0, (value) =>
            {
                finalItem.TxtScore.text = value.ToString();
            }, score, 0.6f);
            _tween_txt2 = DOTween.To(() => startTotalScore, (value) =>
            {
                TxtTotalScore.text = value.ToString();
            }, curTotalScore, 0.6f);
            if (score > 0)
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.FractionMus);
            }
            yield return new WaitForSeconds(0.6f);

        }

        /// <summary>
        /// IsCanDesiRoom reports through its callback whether another attempt is allowed. If it is,
        /// the price matches the label set in OnUIShow (0 for the first three attempts), and the
        /// board is left only after both the balance check and SpendDiamond succeed. If not, a tip
        /// is shown and the home scene is loaded.
        /// </summary>
        public virtual void OnBtnRestartClick()
        {
            Client.Ins.HomeDesign.IsCanDesiRoom((isCan) =>
            {
                if (isCan)
                {
                    int costAmount = 0;
                    if (times >= 3)
                    {
                        costAmount = (times - 2) * 50 <= 300 ? (times - 2) * 50 : 300;
                    }

                    if (Client.Ins.Player.Diamond < costAmount)
                    {
                        CommonTip.Show(LocalizedUtil.T("UI_GAME_TIP_DIAMOND_NOTENUOUGH"));
                        return;
                    }

                    if (Client.Ins.Player.SpendDiamond(costAmount))
                    {
                        // Order: leave the scoring camera, close this board, reset the room, then
                        // open the decorate board.
                        Singleton<CameraManager>.Ins.ExitStarScoreCalculate();
                        UIMod<ModMenu>.Ins.Back(true);
                        HomeStarDesignManager.Ins.ResetRoom();
                        HomeStarDecorateBoard.Show();
                    }
                }
                else 
                {
                    CommonTip.Show(LocalizedUtil.T("HomeStar_TodayEnd"));
                    UIMod<ModMenu>.Ins.BackTo(null, true);
                    LoadingDialog.OnShow();
                    SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene);
                }
            });
        }

        /// <summary>
        /// Returns to the home scene; only after a successful load, and only if HomeMainBoard
        /// exists, it opens the star design dialog, or the call-for-ideas map when isStarDesign is
        /// false.
        /// </summary>
        public virtual void OnBtnBackClick()
        {
            UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene,
              (isSuccess) =>
              {
                  if (isSuccess && SingleUiBehaviour<HomeMainBoard>.Ins)
                  {
                      if (isStarDesign) SingleUiBehaviour<HomeMainBoard>.Ins.OpenHomeStarDesignMainDialog();
                      else HomeCallForIdeasMapBoard.Show();
                  }
              }, 1, true);
        }

        /// <summary>
        /// Two-stage skip keyed on jumpIndex. At 0 it cancels the calculate coroutines and starts
        /// ScoreAnim, which raises jumpIndex to 1; at 1 it cancels ScoreAnim and shows the final
        /// layout. Tweens already started are not coroutines and keep running.
        /// </summary>
        public void OnBtnJumpClick() {
            GoJump.SetActive(false);
            //跳过动画
            if (jumpIndex == 0)
            {
                StopAllCoroutines();
                StartCoroutine(ScoreAnim());
            }
            //结束动画
            else if (jumpIndex == 1) 
            {
                StopAllCoroutines();
                ScoreEnd();
            }
        }

        //修改轴心
        public void ChangePivot(RectTransform rectTransform, Vector2 newPivot)
        {
            // Changes the pivot without moving the rect by holding its lower-left corner fixed.
            // With size (200,100), pivot (0.5,0.5) and anchoredPosition (0,0), positionToStayAt is
            // (-100,-50); switching to pivot (0,0) gives anchoredPosition (-100,-50), so the
            // corner stays put.
            Vector2 oldPivot = rectTransform.pivot;
            Vector2 positionToStayAt = rectTransform.anchoredPosition - oldPivot * rectTransform.sizeDelta;
            rectTransform.pivot = newPivot;
            rectTransform.anchoredPosition = newPivot * rectTransform.sizeDelta + positionToStayAt;
        }
    }
}
