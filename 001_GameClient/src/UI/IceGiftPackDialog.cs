/*
 * Shows the ice gift pack offer as a queued popup, sells it through an IAP product, then swaps to
 * a reward view and grants the items. Show only enqueues the overlay. OnUIShow snapshots home Exp,
 * collects the gift trim IDs and fills the icons. OnBtnBuy runs the purchase, and on success
 * BuySuccess grants the rewards and stops the countdown. OnBtnGoOn plays the per-icon effects and
 * the Exp gained since the snapshot, and OnUIClose hands the dialog queue on.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
public class IceGiftPackDialog : UIBehaviour
{
	[SerializeField]
	Text txtTimer;
	[SerializeField]
	Image imgMask;
	[SerializeField]
	Transform trContent;
	[SerializeField]
	GameObject goItems;
	[SerializeField]
	Image[] imgIcons;
	[SerializeField]
	GameObject prefabStar;
	[SerializeField]
	GameObject prefabLight;

	[SerializeField]
	Transform trRewardContent;

	IAPProduct _iAPProduct;

	int oriExp;

	public static void Show()
	{
		// Opening is deferred to the client dialog queue; OnUIClose calls TryDequeue so the next
		// queued dialog can run.
		Client.Ins.DialogQueue.Enqueue(() =>
			   {
				   UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/IceGiftPack/IceGiftPackDialog" });
			   },
			   DialogType.First, "冰雪礼包", false);
	}

	public override void OnUIShow(params object[] args)
	{
		base.OnUIShow(args);

		Singleton<AudioManager>.Ins.ShowDialogAudioClip();

		trRewardContent.gameObject.SetActive(false);
		// Taken before any purchase, so OnBtnGoOn can show only the Exp gained while this dialog
		// was open.
		oriExp = Client.Ins.Home.Vo.Exp;

		Singleton<EffectManager>.Ins.PopupDialogShow(trContent, imgMask);

		_iAPProduct = Client.Ins.IAP.GetProduct(ProductEnum.IceGiftPack);

		// Rebuilt on each show: every trim entry whose IsVIP equals 3 is a gift, in key order, and
		// icon i shows giftID[i].
		giftID = new List<int>();
		foreach (var id in Client.Ins.Home.Config.TrimDataDict.Keys)
		{
			var data = Client.Ins.Home.Config.TrimDataDict[id];
			if (data.IsVIP == 3)
			{
				giftID.Add(data.ID);
			}
		}
		if (giftID.Count < imgIcons.Length)
		{
			Debug.LogError("礼包少于8个");
		}

		for (int i = 0; i < imgIcons.Length; i++)
		{
			var img = imgIcons[i];
			img.sprite = Client.Ins.Home.GetTrimData(giftID[i]).GetResourceSprite();
			img.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img.sprite, new Vector2(150, 150));
			var go = Instantiate(prefabStar, img.transform.parent);
			go.transform.localPosition = Vector3.zero;
		}
	}

	public override void OnUIClose()
	{
		base.OnUIClose();

		Client.Ins.DialogQueue.TryDequeue();
	}

	//关闭对话框
	public void OnBtnClose()
	{
		Singleton<EffectManager>.Ins.PopupDialogClose(trContent, imgMask, () =>
			{
				UIMod<ModMenu>.Ins.Back(true);
			});
	}

	public void OnBtnBuy()
	{
		if (_iAPProduct == null) return;

		WaitTip.Show(false);
		_iAPProduct.Consumable((JArray goods) =>
			{
				WaitTip.Hide();
				if (goods == null || goods.Count <= 0)
				{
					CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
					return;
				}

				//隐藏界面；显示奖励
				trContent.gameObject.SetActive(false);
				trRewardContent.gameObject.SetActive(true);
				// SetParent keeps world position by default, so localPosition is set afterwards;
				// sibling index 2 fixes its draw order.
				goItems.transform.SetParent(trRewardContent);
				goItems.transform.SetSiblingIndex(2);

				goItems.transform.localPosition = new Vector3(255, -54);
				// Pop animation: starts at 0.8 scale, grows to 1.2 in 0.15s, then settles to 1 in
				// 0.2s.
				trRewardContent.localScale = Vector3.one * 0.8f;
				trRewardContent.DOScale(Vector3.one * 1.2f, 0.15f).OnComplete(() =>
				{
					trRewardContent.DOScale(Vector3.one, 0.2f);
				});
				foreach (var img in imgIcons)
				{
					var go = Instantiate(prefabLight, img.transform.parent);
					go.SetActive(true);
					go.transform.localPosition = Vector3.zero;
				}

				BuySuccess();
			}, false);

	}

	public void OnBtnGoOn()
	{
		// Exp gained since OnUIShow, e.g. 120 at open and 150 now gives 30; the Exp effect plays
		// only once, from the first icon's callback, and only when the gain is positive.
		int deltaExp = Client.Ins.Home.Vo.Exp - oriExp;
		for (int i = 0; i < imgIcons.Length; i++)
		{
			int index = i;
			Singleton<EffectManager>.Ins.ShowDecorationEffect(giftID[i], imgIcons[i].transform, () =>
			{
				if (deltaExp > 0 && index == 0)
				{
					EffectManager3D.Ins.AddHomeExpEffect(MainDialog.Ins.trans_EffAddExp.position,
							deltaExp, null, MainDialog.Ins.transform);
				}
			});
		}

		UIMod<ModMenu>.Ins.Back(true);
	}

	void BuySuccess()
	{
		Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Pop_up);
		// Stops Update from calling RefreshTime, so the countdown can no longer close the dialog
		// while the reward view is up.
		isSuccess = true;
		var activty = Client.Ins.Activity;
		activty.IceGiftStartTime = 0;
		activty.IsBuyIceGift = true;
		activty.IsOpenIceGift = false;

		//添加奖励
		foreach (var id in giftID)
		{
			Client.Ins.Home.AddOneTrim(id);
		}
		Client.Ins.MergeForest.AddBubbleItem(510200, 3);

		Singleton<Game.GameManager>.Ins.RefreshSpawnShopUI();
	}

	bool isSuccess;
	void Update()
	{
		if (isSuccess) return;
		RefreshTime();
	}

	void RefreshTime()
	{
		// Remaining time is the activity end stamp minus the current stamp; at or below zero the
		// dialog backs out.
		long leftTime = Client.Ins.Activity.IceGiftEndTime - DateTimeExt.ToTimeStamp(System.DateTime.Now);
		if (leftTime <= 0)
		{
			UIMod<ModMenu>.Ins.Back(true);
		}
		txtTimer.text = SUtility.Kit_NumToHour(leftTime);
	}

	List<int> giftID = new List<int>();
}
}
