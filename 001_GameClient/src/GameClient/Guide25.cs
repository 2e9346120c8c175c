/*
 * Walks the player through the sweet-invention activity one numbered step at a time. Each
 * CheckGuide call reads Step and builds that step's UI: a talk sequence, a dimming mask with an
 * arrow, hand or talk tip around one element, or an automatic action. The NextGuide overloads call
 * UpStep and rerun CheckGuide, so other code moves the guide on when the player acts. Most steps
 * first clear the previous overlays through CloseOtherPage, and several steps lock a scroll view
 * that a later step unlocks. Any step past 17 ends the guide and saves local data.
 */
using System;
using DG.Tweening;
using Game;
using OSA;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace GameClient
{
	public class Guide25 : BaseGuide
	{
		public static string GuideName => "25";

		public Guide25() => GuideKey = GuideName;

		/// <summary>
		/// Sets IsActive on every call, so the NextGuide calls that follow pass their IsActive
		/// check. Talk steps set guideData, reset index to 0, then call CheckTalkGuideStep.
		/// </summary>
		public override void CheckGuide()
		{
			IsActive = true;

			var step = Step;
			switch (step)
			{
				case 0:
					guideData = Client.Ins.Guide.GetGuideDataByID(121, 121);
					index = 0;
					CheckTalkGuideStep();
					break;
				case 1:
				{
					var activityBtn = XUI.SingleUiBehaviour<MainDialog>.Ins.activity.gameObject;
					BlackTipMask.Show(GetUGUIPos(activityBtn), 1);
					Singleton<TipsManager>.Ins.InitArrowUI(activityBtn.transform, 7, 0, false, 0, -270);
					break;
				}
				case 2:
				{
					CloseOtherPage();
					Client.Ins.SweetInvention.Init101TaskProto();
					// Mask and arrow are built inside the Show callback, after the dialog opens.
					// This step turns off vertical scrolling of SRLeftView, and step 3 turns it
					// back on.
					UI.ActivityDialog.Show(() =>
					{
						XUI.SingleUiBehaviour<ActivityDialog>.Ins.SRLeftView.vertical = false;
						
						var activityBtn = XUI.SingleUiBehaviour<ActivityDialog>.Ins.SweetTab;
						var activityPos = GetUGUIPos(activityBtn);
						var activitySize = activityBtn.transform.rectTransform().sizeDelta;
						// The mask is smaller than the tab, so a 300×200 tab gives 210×130.
						// HideMask then hides the mask, and the arrow still points at the tab.
						BlackRectTipMask.Show(activityPos, activitySize.x - 90, activitySize.y - 70);
						XUI.SingleUiBehaviour<BlackRectTipMask>.Ins.HideMask();
						Singleton<TipsManager>.Ins.InitArrowUI(activityBtn.transform, 4, 0, false, 0, -270);
					});
					break;
				}
				case 3:
				{
					CloseOtherPage();

					XUI.SingleUiBehaviour<ActivityDialog>.Ins.SRLeftView.vertical = true;
					
					guideData = Client.Ins.Guide.GetGuideDataByID(-1, 122);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 4:
					CloseOtherPage();

					var sweetTask = XUI.SingleUiBehaviour<ActivityDialog>.Ins.CurrentShowActivity[ActivityType.SweetInvention].activityPrefab as SweetActivityPrefab;
					var taskBtn = sweetTask!.TaskScroll.gameObject;
					var taskPos = GetUGUIPos(taskBtn);
					var taskSize = taskBtn.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(taskPos, taskSize.x, taskSize.y, true);

					GuideTalkTip.Show(17);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(-200);
					break;
				case 5:
					CloseOtherPage();

					sweetTask = XUI.SingleUiBehaviour<ActivityDialog>.Ins.CurrentShowActivity[ActivityType.SweetInvention].activityPrefab as SweetActivityPrefab;
					// Narrows step 4's whole-TaskScroll highlight to its first child, so the
					// scroll needs at least one child here.
					taskBtn = sweetTask!.TaskScroll.transform.GetChild(0).gameObject;
					taskPos = GetUGUIPos(taskBtn);
					taskSize = taskBtn.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(taskPos, taskSize.x, taskSize.y);
					GuideTalkTip.Show(18);
					XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(-200);
					
					Singleton<TipsManager>.Ins.InitArrowUI(taskBtn.transform, 4, 0, false,0,-400);

					break;
				case 6:
				{
					CloseOtherPage();

					// If ActivityDialog is not open, WaitForSweetInvention reopens it after a
					// GameManager delay. It then picks the SweetInvention tab before calling
					// ShowTaskGotoGuide. Otherwise the goto button is highlighted at once.
					if (XUI.SingleUiBehaviour<ActivityDialog>.Ins == null)
					{
						WaitForSweetInvention();
					}
					else
					{
						ShowTaskGotoGuide();
					}

					break;
				}
				case 7:
				{
					var sweetTask2 = XUI.SingleUiBehaviour<ActivityDialog>.Ins.CurrentShowActivity[ActivityType.SweetInvention].activityPrefab as SweetActivityPrefab;
					// Turns task dragging back on after ShowTaskGotoGuide turned it off in step 6.
					sweetTask2!.TaskScroll.Parameters.DragEnabled = true;

					InventionModule.SweetBookEvent?.Trigger();
					
					guideData = Client.Ins.Guide.GetGuideDataByID(-1, 123);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 8:
				{
					CloseOtherPage();

					var bagObj = XUI.SingleUiBehaviour<SweetBagDialog>.Ins.ObjContent;
					var bagPos = GetUGUIPos(bagObj);
					var bagSize = bagObj.transform.rectTransform().sizeDelta;
					// Mask is 30 larger in each dimension, so 400×300 becomes 430×330. Step 10
					// uses the same mask with both hand points moved 142 left, from -231 to -373
					// and from 53 to -89.
					BlackRectTipMask.Show(bagPos, bagSize.x + 30, bagSize.y + 30);
					GuideHand.Show(new Vector3(-231, 260), new Vector3(53, 260));
					break;
				}
				case 9:
				{
					CloseOtherPage();

					guideData = Client.Ins.Guide.GetGuideDataByID(-1, 124);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 10:
				{
					CloseOtherPage();

					InventionModule.SweetRefreshEvent?.Trigger();

					var bagObj = XUI.SingleUiBehaviour<SweetBagDialog>.Ins.ObjContent;
					var bagPos = GetUGUIPos(bagObj);
					var bagSize = bagObj.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(bagPos, bagSize.x + 30, bagSize.y + 30);
					GuideHand.Show(new Vector3(-373, 260), new Vector3(-89, 260));
					break;
				}
				case 11:
				{
					CloseOtherPage();

					InventionModule.SweetBookEvent?.Trigger();
					break;
				}
				case 12:
				{
					CloseOtherPage();

					guideData = Client.Ins.Guide.GetGuideDataByID(125, 125);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 13:
				{
					var scrollObj = XUI.SingleUiBehaviour<SweetBagDialog>.Ins.BagScroll.gameObject;
					var scrollPos = GetUGUIPos(scrollObj);
					var scrollSize = scrollObj.transform.rectTransform().sizeDelta;
					BlackRectTipMask.Show(scrollPos, scrollSize.x + 30, scrollSize.y + 30);
					// Step 13 advances itself after Utility.Delay with 2. NextGuide does nothing
					// if the guide went inactive in the meantime.
					Singleton<Utility>.Ins.Delay(() => NextGuide(), 2);
					break;
				}
				case 14:
				{
					CloseOtherPage();

					Client.Ins.SweetInvention.SaveSweetData();
					
					guideData = Client.Ins.Guide.GetGuideDataByID(-1, 126);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 15:
				{
					var bookScroll = XUI.SingleUiBehaviour<SweetBagDialog>.Ins.BookScroll;
					// BookScroll dragging stays off until step 16 turns it back on. This mask sits
					// at a fixed position rather than one read from a UI element.
					bookScroll.Parameters.DragEnabled = false;
					var btnPos = new Vector3(-580, -340);
					BlackTipMask.Show(btnPos, 1);
					break;
				}
				case 16:
				{
					var bookScroll2 = XUI.SingleUiBehaviour<SweetBagDialog>.Ins.BookScroll;
					bookScroll2.Parameters.DragEnabled = true;
					
					CloseOtherPage();
					XUI.SingleUiBehaviour<SweetBagDialog>.Ins.CloseDialog();
					
					// Sets Reward on the GetBook1001 entry after SweetBagDialog closes and before
					// talk 127 loads.
					Client.Ins.SweetInvention.GetBook1001().Reward = true;
					
					guideData = Client.Ins.Guide.GetGuideDataByID(127, 127);
					index = 0;
					CheckTalkGuideStep();
					break;
				}
				case 17:
				{
					CloseOtherPage();
					
					var sweetTask3 = XUI.SingleUiBehaviour<ActivityDialog>.Ins.CurrentShowActivity[ActivityType.SweetInvention].activityPrefab as SweetActivityPrefab;
					sweetTask3!.OnClickTip();
					break;
				}
				// Any Step other than 0–17 ends the guide.
				default:
					EndGuide();
					break;
			}

			void WaitForSweetInvention()
			{
				Singleton<GameManager>.Ins.Delay(() => UI.ActivityDialog.Show(() =>
				{
					XUI.SingleUiBehaviour<ActivityDialog>.Ins.ChooseTab(ActivityType.SweetInvention);
					ShowTaskGotoGuide();
				}));
			}
		}

		public override void EndGuide()
		{
			base.EndGuide();

			// SetStart(false) sets isEnd and clears IsActive, so every later IsStayGuide,
			// IsMoreGuide and NextGuide check fails.
			SetStart(false);
			CloseOtherPage();
			Singleton<GameManager>.Ins.ClearItemMoveStateInGuide(true);
			Client.Ins.DialogQueue.TryDequeue();
			Client.Ins.SaveLocalGameData(false);
		}

		public void SetStart(bool flag = true)
		{
			isEnd = !flag;
			IsActive = flag;
		}

		public void CloseOtherPage()
		{
			// Runs five teardown passes. Each overlay singleton is checked for existence before
			// use, so overlays that are not open are skipped.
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
				
				if (Singleton<TipsManager>.Ins)
				{
					Singleton<TipsManager>.Ins.DespawnUITip();
				}
				
				if (XUI.SingleUiBehaviour<BlackTipMask>.Ins)
				{
					XUI.SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
				}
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

		public bool IsMoreGuide(int step)
		{
			return IsActive && Step >= step;
		}

		public bool IsMoreGuide(int step, int step1)
		{
			// The range is inclusive, so IsMoreGuide(4, 6) is true while active at steps 4, 5 and
			// 6.
			return IsActive && (Step >= step && Step <= step1);
		}

		public void NextGuide()
		{
			if (IsActive)
			{
				UpStep();
				CheckGuide();
			}
		}

		/// <summary>
		/// Advances only when Step matches a given value, so a call that belongs to another step is
		/// ignored.
		/// </summary>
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

		/// <summary>
		/// Runs cb when active but never calls UpStep or CheckGuide, so Step stays unchanged.
		/// </summary>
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

		/// <summary>
		/// Turns off TaskScroll dragging, which step 7 turns back on, and highlights ObjBtnGoto
		/// with talk tip 19 and an arrow.
		/// </summary>
		void ShowTaskGotoGuide()
		{
			var sweetTask = XUI.SingleUiBehaviour<ActivityDialog>.Ins.CurrentShowActivity[ActivityType.SweetInvention].activityPrefab as SweetActivityPrefab;
			sweetTask!.TaskScroll.Parameters.DragEnabled = false;

			var btn = sweetTask.ObjBtnGoto;
			var btnPos = GetUGUIPos(btn);
			var btnSize = btn.transform.rectTransform().sizeDelta;
			BlackRectTipMask.Show(btnPos, btnSize.x, btnSize.y);
			GuideTalkTip.Show(19);
			XUI.SingleUiBehaviour<GuideTalkTip>.Ins.ResetTalkPos(150);
			
			Singleton<TipsManager>.Ins.InitArrowUI(btn.transform, 2, 0, false,0,-180);
		}
	}
}
