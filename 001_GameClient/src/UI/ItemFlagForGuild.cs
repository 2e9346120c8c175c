/*
 * Grid cell for one flag. It loads the flag icon and shows its mark when its ID matches
 * SelectFlagDialog's SelectedFlagId. A click stores its ID there and fires EventChangeFlag. Each
 * enabled cell listens for that event, so all of them re-check their marks.
 */
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
	public class ItemFlagForGuild : SimpleCellView
	{
		public GameObject selected;
		public Image      icon;

		private FlagData _data;

		private void OnEnable()
		{
			FlagModule.EventChangeFlag.Register(OnEvent);
		}

		private void OnDisable()
		{
			FlagModule.EventChangeFlag.Remove(OnEvent);
		}

		public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
		{
			_data = data as FlagData;

			_data.LoadIcon(icon);

			OnEvent();
		}

		private void OnEvent(ClientEvent eve = null, params object[] args)
		{
			bool isSelected = _data != null && _data.ID == SingleUiBehaviour<SelectFlagDialog>.Ins.SelectedFlagId;
			selected.SetActive(isSelected);
		}

		public void OnClickSelf()
		{
			SingleUiBehaviour<SelectFlagDialog>.Ins.SelectedFlagId = _data.ID;
			FlagModule.EventChangeFlag.Trigger();
		}
	}
}
