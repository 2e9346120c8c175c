/*
 * Single-instance dialog for picking a flag. Show passes the done callback and the current flag
 * id, which OnUIShow reads as args[0] and args[1]. The dialog fills the map list and reloads the
 * flag list whenever EventChangeMapTag fires while it is enabled. Flag cells write SelectedFlagId;
 * Confirm passes it to the callback and closes, while Close drops it.
 */
using GameClient;
using System;
using System.Collections.Generic;
using UnityEngine;
using XUI;

namespace UI
{
	public class SelectFlagDialog : SingleUiBehaviour<SelectFlagDialog>
	{
		public OSA.SimpleScroller MapScroll;
		public OSA.SimpleScroller FlagScroll;

		private Action<int> OnSelectFlag;
		public int SelectedFlagId;

		private void OnEnable()
		{
			FlagModule.EventChangeMapTag.Register(OnChangeMapId);
		}
		
		private void OnDisable()
		{
			FlagModule.EventChangeMapTag.Remove(OnChangeMapId);
		}

		public static void Show(Action<int> onDone, int _selectedFlag)
		{
			UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guild/SelectFlagDialog" }, onDone, _selectedFlag);
		}

		public override void OnUIShow(params object[] args)
		{
			base.OnUIShow(args);
			OnSelectFlag = (Action<int>)args[0];

			// Reset before InitUI, so the flag list built there is for the reset map selection.
			Client.Ins.Flag.ResetSelectMapId();
			SelectedFlagId = (int)args[1];

			this.InitUI();
		}

		public override void OnUIClose()
		{
			base.OnUIClose();
		}

		private void InitUI()
		{
			var datas = Client.Ins.Flag.GetWorldMapDatas();
			MapScroll.SetDatas(datas);
			OnChangeMapId();
		}

		private void OnChangeMapId(ClientEvent even = null, params object[] args)
		{
			var datas = Client.Ins.Flag.GetFlagDatas();
			FlagScroll.SetDatas(datas);
		}

		public void OnClickClose()
		{
			UIMod<ModMenu>.Ins.Back(true);
		}

		public void OnClickConfirm()
		{
			OnSelectFlag?.Invoke(SelectedFlagId);
			OnClickClose();
		}
	}
}
