/*
 * Walks the player through SweetHelpDialog step by step. Each CheckGuide call builds the current
 * Step's overlay: the base-item and friend scroll areas, a friend gift, the gift tag, the drag
 * area or the save button, with talk sequences 128–130 between them. The NextGuide overloads call
 * UpStep and rerun CheckGuide when invoked. Step 4 passes straight on to step 5, and steps 6–9
 * toggle scroll dragging and drag icons in pairs. Any step after 9 shows TrDragIcons again and
 * ends the guide.
 */
using System;
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace GameClient
{
	public class Guide26 : BaseGuide
	{
		public static string GuideName => "26";

		public Guide26() => GuideKey = GuideName;

		public override void CheckGuide()
		{
			// IsActive is set first, so the nested NextGuide in step 4 passes its check.
			IsActive = true;

			var step = Step;
			switch (step)
			{
				case 0:
					guideData = Client.Ins.Guide.GetGuideDataByID(128, 128);
					index = 0;
					CheckTalkGuideStep();
					break;
				case 1:
				{
					CloseOtherPage();

					var left = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.FriendPanel.BaseItemScroll.gameObject;
					var leftPos = GetUGUIPos(left);
					var leftSize = left.transform.rectTransform().sizeDelta;
					// Steps 1–3 draw the highlight 30 smaller in each dimension, so a 500×600
					// scroll gives 470×570.
					BlackRectTipMask.Show(leftPos, leftSize.x - 30, leftSize.y - 30, true);

					GuideTalkTip.Show(21);
					break;
				}
				case 2:
				{
					CloseOtherPage();

					var right = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.FriendPanel.FriendScroll.gameObject;
					var rightPos = GetUGUIPos(right);
					var rightSize = right.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(rightPos, rightSize.x - 30, rightSize.y - 30, true);

					GuideTalkTip.Show(22);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(-200);
					break;
				}
				case 3:
				{
					CloseOtherPage();

					// Targets the first child of ObjGuideFriendGift, and GuideHand gets the same
					// position as both of its arguments.
					var gift = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.FriendPanel.ObjGuideFriendGift.transform.GetChild(0).gameObject;
					var giftPos = GetUGUIPos(gift);
					var giftSize = gift.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(giftPos, giftSize.x - 30, giftSize.y - 30);

					GuideTalkTip.Show(23);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(-200);

					var handPos = new Vector3(-100, -85, 0);
					GuideHand.Show(handPos, handPos);
					break;
				}
				case 4:
				{
					CloseOtherPage();

					// Step 4 shows nothing. It clears overlays and calls NextGuide, which
					// increments Step and runs step 5 within this same call.
					NextGuide();
					break;
				}
				case 5:
				{
					CloseOtherPage();

					guideData = Client.Ins.Guide.GetGuideDataByID(129, 129);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 6:
				{
					CloseOtherPage();
					
					var box = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins;
					// Base-item dragging is off for step 6. Step 7 turns it back on and hides
					// TrDragIcons before talk 130.
					box.FriendPanel.BaseItemScroll.Parameters.DragEnabled = false;

					var btnObj = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.ObjGiftTag;
					var btnPos = GetUGUIPos(btnObj);
					BlackTipMask.Show(btnPos, 1);

					GuideTalkTip.Show(24);
					break;
				}
				case 7:
				{
					CloseOtherPage();
					
					var box = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins;
					box.FriendPanel.BaseItemScroll.Parameters.DragEnabled = true;
					box.GiftPanel.TrDragIcons.gameObject.SetActive(false);
			
					guideData = Client.Ins.Guide.GetGuideDataByID(-1, 130);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 8:
				{
					CloseOtherPage();

					// Step 8 shows TrDragIcons and hides each ObjDrag object, and step 9 reverses
					// both, so these steps stay paired.
					XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.GiftPanel.TrDragIcons.gameObject.SetActive(true);
					
					foreach (var go in XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.GiftPanel.ObjDrag)
					{
						go.SetActive(false);
					}

					var drag = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.ObjContent;
					var dragPos = GetUGUIPos(drag);
					var dragSize = drag.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(dragPos, dragSize.x - 30, dragSize.y - 30);

					GuideHand.Show(new Vector3(-30, -90), new Vector3(-20, 120));
					GuideTalkTip.Show(25);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(370);
					break;
				}
				case 9:
				{
					CloseOtherPage();

					XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.GiftPanel.TrDragIcons.gameObject.SetActive(false);
					
					foreach (var go in XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.GiftPanel.ObjDrag)
					{
						go.SetActive(true);
					}

					var btn = XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.ObjSave;
					var btnPos = GetUGUIPos(btn);
					var btnSize = btn.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(btnPos, btnSize.x + 10, btnSize.y + 10);

					GuideTalkTip.Show(26);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(-200);
					
					Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 2, 0, false,0,-170);

					break;
				}
				default:
				{
					// Shows TrDragIcons again after step 9 hid it, then ends the guide.
					XUI.SingleUiBehaviour<SweetHelpDialog>.Ins.GiftPanel.TrDragIcons.gameObject.SetActive(true);
					EndGuide();
					break;
				}
			}
		}

		public override void EndGuide()
		{
			base.EndGuide();

			// After these flags, IsGuideEnd returns true. The IsStayGuide, IsLessGuide and
			// IsMoreGuide checks return false, and every NextGuide overload does nothing.
			IsActive = false;
			IsEnd = true;
			CloseOtherPage();
			Singleton<GameManager>.Ins.ClearItemMoveStateInGuide(true);
			Client.Ins.DialogQueue.TryDequeue();
			Client.Ins.SaveLocalGameData(false);
		}

		public void CloseOtherPage()
		{
			// Runs five teardown passes. Every overlay except TipsManager is checked for existence
			// before use.
			for (var i = 0; i < 5; i++)
			{
				if (XUI.SingleUiBehaviour<GuideHand>.Ins)
				{
					XUI.SingleUiBehaviour<GuideHand>.Ins.StopHandAction();
				}

				if (XUI.SingleUiBehaviour<GuideTalkTip>.Ins)
				{
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
				}

				if (XUI.SingleUiBehaviour<BlackRectTipMask>.Ins)
				{
					XUI.SingleUiBehaviour<BlackRectTipMask>.Ins.CloseDialog();
				}

				if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
				{
					XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
				}
				
				Singleton<TipsManager>.Ins.DespawnUITip();
			}
		}

		public bool IsGuideEnd()
		{
			return IsEnd;
		}

		public bool IsStayGuide()
		{
			return IsActive;
		}

		public bool IsStayGuide(int step)
		{
			return IsActive && Step == step;
		}

		public bool IsStayGuide(int step1, int step2)
		{
			return IsActive && (Step == step1 || Step == step2);
		}

		public bool IsStayGuide(int step1, int step2, int step3)
		{
			return IsActive && (Step == step1 || Step == step2 || Step == step3);
		}

		public bool IsLessGuide(int step)
		{
			// IsLessGuide(3) is true while active at steps 0 through 3.
			return IsActive && Step <= step;
		}

		public bool IsMoreGuide(int step)
		{
			return IsActive && Step >= step;
		}

		public bool IsMoreGuide(int step, int step1)
		{
			return IsActive && (Step >= step && Step <= step1);
		}

		/// <summary>
		/// Each advance overload checks IsActive, and a matching Step where one is given, before
		/// UpStep and CheckGuide. The Action overloads run cb without changing Step.
		/// </summary>
		public void NextGuide()
		{
			if (IsActive)
			{
				UpStep();
				CheckGuide();
			}
		}

		public void NextGuide(int step)
		{
			if (IsActive && Step == step)
			{
				UpStep();
				CheckGuide();
			}
		}

		public void NextGuide(int step, int step1)
		{
			if (IsActive && (Step == step || Step == step1))
			{
				UpStep();
				CheckGuide();
			}
		}

		public void NextGuide(int step, int step1, int step2)
		{
			if (IsActive && (Step == step || Step == step1 || Step == step2))
			{
				UpStep();
				CheckGuide();
			}
		}

		public void NextGuide(Action cb)
		{
			if (IsActive && cb != null)
			{
				cb();
			}
		}

		public void NextGuide(int step, Action cb)
		{
			if (IsActive && Step == step && cb != null)
			{
				cb();
			}
		}
	}
}
