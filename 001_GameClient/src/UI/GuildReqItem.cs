/*
 * Shows one guild help entry. Crop entries show the bag amount of the item as "X<n>", every other
 * type shows a countdown to finishTime, and OrderSpeed entries add a character icon when the order
 * module returns one. A click passes this item to onSelect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class GuildReqItem : MonoBehaviour
	{
		public Image ImgIcon;
		public Image CharacterIcon;
		public Text TxtNum;
		public CommonCountDownBanner CountDown;
		public Action<GuildReqItem> onSelect;
		public GameClient.GuildHelpData data;
		private GameClient.GuildHelpType helpType;
		public GameObject goSelect;

		public void Refresh(GameClient.GuildHelpType type, GameClient.GuildHelpData _data)
		{
			helpType = type;
			data = _data;

			if (helpType == GameClient.GuildHelpType.Crop)
			{
				TxtNum.gameObject.SetActive(true);
				CountDown.gameObject.SetActive(false);
				TxtNum.text = "X" + GameClient.Client.Ins.Bag.AcquireItemInfo(data.itemId).Amount.ToString();
			}
			else
			{
				CountDown.gameObject.SetActive(true);
				TxtNum.gameObject.SetActive(false);
				CountDown.SetEndTime(data.finishTime);
			}
			data.LoadIcon(ImgIcon);
			// Hidden by default so a reused item doesn't keep an earlier entry's character icon.
			// Note that this check reads data.type rather than the type argument.
			CharacterIcon.gameObject.SetActive(false);
			if (data.type == GameClient.GuildHelpType.OrderSpeed)
			{
				Sprite icon = GameClient.Client.Ins.Order.GetCharacterIcon(data.gameInfoUid);
				if (icon != null)
				{
					CharacterIcon.sprite = icon;
					CharacterIcon.gameObject.SetActive(true);
				}
			}
		}

		public void OnClick()
		{
			// onSelect must be assigned before any click, since it is invoked without a null
			// check.
			onSelect(this);
		}

		public void OnSelect()
		{
		}

		public void OnUnSelect()
		{
		}


	}
}
