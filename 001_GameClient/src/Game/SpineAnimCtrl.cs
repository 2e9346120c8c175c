/*
 * Drives a Spine character's idle loop. Idle_1 plays looping; after 10 seconds a coroutine plays
 * Idle_2 once, and its Complete callback restarts Idle_1, which schedules the next switch.
 * OrderCompleteAnimation cancels the pending switch, plays Order_Complete_Name once on the given
 * track, then returns to the same cycle.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

namespace Game{
	public class SpineAnimCtrl : Singleton<SpineAnimCtrl>{
		public SkeletonAnimation Character;

		public string Idle_1_Name = "";
		public string Idle_2_Name = "";
		public string Order_Complete_Name = "";

		void Start(){
			// Looks on this object first, then on its first child. GetChild(0) needs at least one
			// child when the root itself has no SkeletonAnimation.
			Character = transform.GetComponent<SkeletonAnimation>();
			if(Character == null){
				Character = transform.GetChild(0).GetComponent<SkeletonAnimation>();
				
			}

			DefaultAnimation(Idle_1_Name, true, 0);
		}

		private void DefaultAnimation(string AnimationName,bool is_Looping,int index){
			if(Character == null){
				return;
			}
			Character.loop = is_Looping;
			Character.state.SetAnimation(index, AnimationName, is_Looping);
			if(AnimationName == ""){
				return ;
			}
			StartCoroutine( ChangeAnimation1(Idle_2_Name, 10f,index));
		}
		
		private IEnumerator ChangeAnimation1(string AnimationName,float _time, int index) {
			yield return new WaitForSeconds(_time);
			if(Character == null){
				yield break;
			}
			if(AnimationName == ""){
				yield break;
			}
			Character.state.SetAnimation(index, AnimationName, false).Complete += delegate {
				DefaultAnimation(Idle_1_Name,true,0);
			};
		
		}
		
		/// <summary>
		/// 制作完成动作
		/// </summary>
		/// <param name="AnimationName"></param>
		/// <param name="index"></param>
		public void OrderCompleteAnimation(string AnimationName,int index){
			if(Character == null){
				return;
			}
			StopAllCoroutines();
			AnimationName = Order_Complete_Name;
			if(AnimationName == ""){
				return;
			}
			Character.state.SetAnimation(index, AnimationName, false).Complete += delegate {
				DefaultAnimation(Idle_1_Name,true,0);
			};
		}
		
		
	}
}
