/*
 * Keeps one instance list per prefab, plus a reverse map from each spawned instance to its list so
 * that Despawn knows where to return it. Spawn activates the instance and calls OnUISpawned on its
 * pool components. Despawn hands the instance back to its list and calls OnUIDespawn, then either
 * destroys it or deactivates it and parents it under this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XUI{
	public class UIPool : Singleton<UIPool>{
		/// <summary>
		/// prefab与拿该prefab实例化出来的ins的对象池
		/// </summary>
		private Dictionary<GameObject, UIPoolObjList> _prefabToList;
	
		/// <summary>
		/// Ins与拿该Ins被进行实例化的pool的对象池
		/// </summary>
		private Dictionary<GameObject, UIPoolObjList> _insToList;

		#region functions

		protected virtual void Awake(){
			_prefabToList = new Dictionary<GameObject, UIPoolObjList>();
			_insToList = new Dictionary<GameObject, UIPoolObjList>();
		}
	
		public void Clean(bool destroy){
			foreach (var item in _prefabToList.Values){
				item.Clean(destroy);
			}
			// Clearing both maps forgets every tracked instance, so later Despawn calls on those
			// instances do nothing.
			_prefabToList.Clear();
			_insToList.Clear();
		}

		public GameObject Spawn(GameObject prefab){
			// 记录下对象池的预制名和ins名称。
			UIPoolObjList list;
			if (!_prefabToList.TryGetValue(prefab, out list)){
				list = new UIPoolObjList();
				_prefabToList.Add(prefab, list);
			}

			GameObject ins = list.Spawn(prefab, transform);
			_insToList.Add(ins, list);
		
			ins.SetActive(true);
			// 调用spawn函数
			foreach (var poolBehaviour in ins.GetComponents<IUIPoolBehaviour>()){
				poolBehaviour.OnUISpawned();
			}

			return ins;
		}

		public void Despawn(GameObject ins, bool destroy){
			if (ins == null) return;
			UIPoolObjList list;
			// Instances this pool did not spawn, or has already despawned, are ignored.
			if (!_insToList.TryGetValue(ins, out list)){
				return;
			}
		
			list.Despawn(ins, destroy);
			_insToList.Remove(ins);

			// 调用despawn函数
			foreach (var poolBehaviour in ins.GetComponents<IUIPoolBehaviour>()){
				poolBehaviour.OnUIDespawn();
			}

			if (destroy){
				Destroy(ins);
			} else{
				ins.SetActive(false);
				ins.transform.SetParent(transform);
			}
		}

		#endregion
	}
}
