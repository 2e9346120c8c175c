/*
 * UIMod adds name-based calls to UIStack. They load prefabs either through localized resources or
 * from a numbered hotfix asset bundle, then pass them to the stack's Spawn, Cover and Overlay.
 * UIMod<T> gives each subclass a static Ins that is set in Awake and cleared on destroy. UIPage is
 * a linked list of groups that forwards cover and uncover notifications to every item in each
 * group.
 */
using System.Collections.Generic;

using UnityEngine;

namespace XUI
{
	public class UIMod<T> : UIMod where T : UIMod<T>
	{
		protected static T _instance;

		public static new T Ins
		{
			get
			{
				return _instance;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_instance = this as T;
		}

		protected virtual void OnDestroy()
		{
			// The reference is cleared unconditionally, so destroying an older instance also drops
			// the reference a newer instance set.
			_instance = null;
		}
	}

	public class UIMod : UIStack
	{
		#region const, properties

		public string Current
		{
			get;
			private set;
		}

		#endregion

		#region functions

		public virtual GameObject Spawn(string name)
		{
			return Spawn(GetPrefab(name));
		}

		public virtual UIGroup Cover(IEnumerable<string> names, bool destroyBefore = false, params object[] args)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (var name in names)
			{
				list.Add(GetPrefab(name));
			}
			return Cover(list, destroyBefore, args);
		}

		public virtual UIGroup Overlay(IEnumerable<string> names, params object[] args)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (var name in names)
			{
				list.Add(GetPrefab(name));
			}
			return Overlay(list, args);
		}

		public virtual UIGroup OverlayHotFix(IEnumerable<string> names, int assetBundleIndex, params object[] args){
			List<GameObject> list = new List<GameObject>();
			foreach (var name in names){
				list.Add(GetHotFixPrefab(name, assetBundleIndex));
			}

			// Hotfix prefabs enter the same Overlay path as locally loaded ones.
			return Overlay(list, args);
		}

		public static GameObject GetPrefab(string name)
		{
			return XPlugin.Localization.LResources.Load<GameObject>(name);
		}

		public static GameObject GetHotFixPrefab(string name, int assetBundleIndex){
			return Util.GALTAVIOUtil.Load<GameObject>(name, ".prefab", assetBundleIndex);
		}

		#endregion
	}

	public class UIPage : LinkedList<UIGroup>
	{
		public void SendBeenCover()
		{
			foreach (var group in this)
			{
				foreach (var item in group)
				{
					item.SendBeenCover();
				}
			}
		}

		public void SendDeCover()
		{
			foreach (var group in this)
			{
				foreach (var item in group)
				{
					item.SendDeCover();
				}
			}
		}
	}
}
