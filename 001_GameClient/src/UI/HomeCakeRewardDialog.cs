/*
 * Shows the rewards from friends who ate the player's cakes, one page per EatCakeInfo. OnUIShow
 * takes the pending list and replaces it with an empty one, so rewards show once. It then rolls
 * the first page's points and starts the box-open animation, whose events reveal the item and the
 * Continue button. Continue runs DelayCloseCoroutine, which flies point icons to the home board's
 * counter, then either moves to the next page or closes the dialog. Points are credited in
 * RefreshPage; the fly animation only counts the board's displayed value up to the credited total.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
	public class HomeCakeRewardDialog : UIBehaviour
	{
		public static Vector2 RewardItemFixedSize = new Vector2(187, 187);
		public CakeRewardItem CakeRewardItemsArr;
		public RectTransform Trans_RewardStartPos;
		public Image img_FriendHead;
		public Text txt_FriendName;
		public Text txt_RewardLeftNum;

		private int totalPage;
		private int curPage;
		private int curPageRewardNum;
		private List<GameClient.EatCakeInfo> tempEatCakeInfo;

		public ParticleSystem FX_Box;
		public ParticleSystem FX_Reward;
		public Animator Anim_BoxOpen;
		public GameObject BtnContinue;
		public GameObject LightBG;
		private Sequence Anim_LightBG;
		/// <summary>
		/// PointNum is this page's rolled amount; PrePointNum is the exchange total before
		/// crediting it, and the board counter starts from it.
		/// </summary>
		private int PointNum;
		private int PrePointNum;
		/// <summary>
		/// True while DelayCloseCoroutine runs, so further Continue taps don't start a second run.
		/// </summary>
		private bool AnimFinish;
		private int totalExchangePoint;
		public Text MyDecoratePoint;
		public GameObject FlyAnimTarget;
		public GameObject FlyAnimObject;
		public GameObject EffectFather;
		private TweenerCore<int, int, NoOptions> animNumScroll;
		private TweenerCore<int, int, NoOptions> animNumScroll2;

		private Canvas _canvas;

		public static void Show()
		{
			UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/HomeCakeRewardDialog" });
		}

		public override void OnUIShow(params object[] args)
		{
			base.OnUIShow(args);
			Singleton<AudioManager>.Ins.ShowDialogAudioClip();
			tempEatCakeInfo = GameClient.Client.Ins.Home.Vo.eatCakeRewardInfoList;
			GameClient.Client.Ins.Home.Vo.eatCakeRewardInfoList = new List<GameClient.EatCakeInfo>();
			totalPage = tempEatCakeInfo.Count;
			curPage = 0;
			RefreshPage();
			// Starts with the item hidden and no animation; OnAnimOpenFinish reveals it later.
			SetItemState(false, false);
			StartAnim();
		}

		public void RefreshPage()
		{
			CakeRewardItemsArr.gameObject.SetActive(true);
			GameClient.HomeLevelData curLevelData = GameClient.Client.Ins.Home.GetLevelData(tempEatCakeInfo[curPage].EatCakeLevel);
			// The int overload of Range excludes its max, hence the +1. For example, min 3 and max
			// 5 gives 3, 4 or 5.
			PointNum = UnityEngine.Random.Range(curLevelData.CakeRewardNumMin, curLevelData.CakeRewardNumMax + 1);
			CakeRewardItemsArr.TxtNum.text = string.Format("X{0}", PointNum);
			PrePointNum = GameClient.Client.Ins.Home.Vo.ExchangePoint;
			// Points are credited as soon as the page is built, before any animation; the total
			// read just above is the counter's starting value.
			GameClient.Client.Ins.Home.AddExchangePointNoRefresh(PointNum);
			txt_FriendName.text = tempEatCakeInfo[curPage].Name;
			GameClient.Client.Ins.Player.LoadAvatar(img_FriendHead, tempEatCakeInfo[curPage].Avatar);
			// Pages left after this one: with 3 pages, page 0 shows 2.
			txt_RewardLeftNum.text = string.Format(LocalizedUtil.T("UI_HOMECAKEREWARDDIALOG_REFRESHPAGE"), totalPage - curPage - 1);

			FX_Box.Play();
			Anim_LightBG.Kill();
			Anim_LightBG = DOTween.Sequence();
			LightBG.transform.localScale = new Vector3(0, 1, 1);
			// The light background collapses to zero width, then widens over 0.3 s after a 1.45 s
			// wait.
			Anim_LightBG.AppendInterval(1.45f).Append(LightBG.transform.DOScaleX(1, 0.3f));
		}

		public void OnBtnContinueClick()
		{
			if (!AnimFinish)
			{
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
			// Each RefreshPage call rolls and credits a new PointNum for the current curPage.
			RefreshPage();
		}

		public void SetItemState(bool isShow, bool needAnim = true)
		{
			CakeRewardItemsArr.SetScale(isShow, needAnim);
			// FlyAnim runs on every state change, hiding included, so the icon always restarts
			// near the reward start position.
			CakeRewardItemsArr.FlyAnim(Trans_RewardStartPos.position);
		}

		private void HideAllGuideDialogs()
		{
			if (GameClient.Client.Ins.Guide.IsGuiding)
			{
				if (GameClient.BlackTipMask.Ins)
				{
					GameClient.BlackTipMask.Ins.CloseDialog();
				}
				if (Singleton<TipsManager>.Ins)
				{
					Singleton<TipsManager>.Ins.DespawnUITip();
				}
			}
		}

		private void NextGuiding()
		{
			if (GameClient.Client.Ins.Guide.IsGuiding)
			{
				int stepId = GameClient.Client.Ins.Guide.NowGuidingBigStep;
				// Only at guide step 20, sub-step 17 does closing this dialog clear guide overlays
				// and move guide 21 on one step.
				if (stepId == 20 && GameClient.Client.Ins.Guide.NowGuidingSmallStep(stepId) == 17)
				{
					this.HideAllGuideDialogs();
					GameClient.Client.Ins.Guide.Guide21.UpStep(1);
					GameClient.Client.Ins.Guide.Guide21.CheckGuide();
				}
			}
		}

		public IEnumerator ExchangePointFlyAnim(int animNum)
		{
			// Target value for the board counter; the exchange total already includes this page's
			// points.
			int nowExchangePoint = GameClient.Client.Ins.Home.Vo.ExchangePoint;
			totalExchangePoint = PrePointNum;
			// Each run repoints the counter text and the fly target at the home main board,
			// overwriting the inspector values.
			MyDecoratePoint = HomeMainBoard.Ins.text_Per;
			FlyAnimTarget = HomeMainBoard.Ins.img_Per.gameObject;

			Vector3 _startPos = FlyAnimObject.transform.position;
			Vector3 _endPos = FlyAnimTarget.transform.position;
			Vector3 _B = Vector3.Lerp(_startPos, _endPos, 0.5f);
			// The control point sits 5 units below the midpoint, so icons dip before reaching the
			// target.
			_B.y -= 5.0f;
			Vector3[] waypoints = new Vector3[30];
			for (int i = 0; i < waypoints.Length; i++)
			{
				float t = (float)(i + 1) / waypoints.Length;
				waypoints[i] = FX.EffectManager3D.BezierMath2(_startPos, _B, _endPos, t);
			}

			for (int i = 0; i < animNum; i++)
			{
				int index = i;
				GameObject animObj = Instantiate(FlyAnimObject, EffectFather.transform);
				animObj.transform.position = _startPos;
				// Each iteration restarts the tween that counts the item's number down to 0 over
				// 0.1 × (animNum − 1) s. With 8 icons that is 0.7 s.
				animNumScroll2.Kill();
				animNumScroll2 = DOTween.To(() => PointNum, (x) =>
				{
					PointNum = x;
					CakeRewardItemsArr.TxtNum.text = PointNum.ToString();
				}, 0, 0.1f * (animNum - 1));
				animObj.transform.DOPath(waypoints, 0.6f, PathType.Linear).OnComplete(() =>
				{
					// Only the first icon to arrive starts the board counter tween, from
					// PrePointNum up to nowExchangePoint. Every icon plays the sound and destroys
					// its copy.
					if (index == 0)
					{
						animNumScroll.Kill();
						animNumScroll = DOTween.To(() => totalExchangePoint, (x) =>
						{
							totalExchangePoint = x;
							MyDecoratePoint.text = totalExchangePoint.ToString();
						}, nowExchangePoint, 0.1f * (animNum - 1));
					}
					Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.lockBreak);
					Destroy(animObj);
				});
				animObj.transform.DOScale(Vector3.one * 0.5f, 0.6f);
				// One icon spawns every 0.1 s, so with 8 icons the loop ends after 0.8 s, while
				// the last icon lands at 1.3 s.
				yield return new WaitForSeconds(0.1f);
			}
		}

		private IEnumerator DelayCloseCoroutine()
		{
			AnimFinish = true;
			// The extra Canvas draws the board's permutation node 32 sorting orders above this
			// dialog while the icons fly; it is removed at the end.
			AutoAddCanvas();

			yield return ExchangePointFlyAnim(8);
			yield return new WaitForSeconds(0.5f);
			// If more pages remain, curPage advances and the box animation restarts with the item
			// hidden and the light collapsing. Otherwise the dialog closes and the guide may
			// advance.
			if (curPage < totalPage - 1)
			{
				curPage++;
				StartAnim();
				SetItemState(false);
				Anim_LightBG.Kill();
				Anim_LightBG = DOTween.Sequence();
				Anim_LightBG.Append(LightBG.transform.DOScaleX(0, 0.25f));
			}
			else
			{
				UIMod<ModMenu>.Ins.Back(true);
				NextGuiding();
			}
			Singleton<AudioManager>.Ins.CloseDialogAudioClip();
			autoRemoveCanvas();
			AnimFinish = false;
		}

		private void AutoAddCanvas()
		{
			Transform _t = HomeMainBoard.Ins.permutation;
			// Adds a new Canvas on each call, and needs a Canvas on this dialog to copy the
			// sorting layer and order from.
			_canvas = _t.gameObject.AddComponent<Canvas>();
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
