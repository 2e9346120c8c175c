/*
 * Calls the menu module's Back, passing the destroy flag, when this object is clicked or, on
 * Android, when Escape (the back key) is pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using XUI;

namespace UI
{
	/// <summary>
	/// 关闭UI的按钮，关闭后会自动返回上一个UI
	/// </summary>
	public class MenuBackBtn : MonoBehaviour, IPointerClickHandler
	{
		//是否在关闭时摧毁
		[System.NonSerialized]
		public bool destroy = true; 

		public void OnPointerClick(PointerEventData eventData)
		{
			UIMod<ModMenu>.Ins.Back(destroy);
		}

		private void Update(){
			if(Application.platform == RuntimePlatform.Android){
				if(Input.GetKeyDown(KeyCode.Escape)){
					UIMod<ModMenu>.Ins.Back(destroy);
				}
			}
		}
	}
}
