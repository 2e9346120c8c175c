/*
 * Makes the LayoutGroup on this object lay out again one frame after a request. A request made
 * while the object is inactive waits until it is next enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// 刷新Layout的UI显示
	/// </summary>
	public class LayoutRefreshAutoSize : MonoBehaviour
	{
		public bool needAutoRefresh = true;
		private LayoutGroup layoutGroup;
		private bool refreshTemp = false;


		private void OnEnable()
        {
			// A refresh requested while inactive runs now that the object is enabled.
			if(refreshTemp)
            {
				RefreshLayout();
				refreshTemp = false;
			}

			if(needAutoRefresh)
            {
				RefreshLayout();
            }
		}

		/// <summary>
		/// 启动刷新coroutine，等1帧(主要是因为可能同时打开多个带有该组件的父子UI，需要等待父UI先刷新)
		/// </summary>
		public void RefreshLayout()
        {
			if(gameObject.activeInHierarchy)
            {
				StartCoroutine(DelayRefresh());
            }
            else
            {
				refreshTemp = true;
            }
        }

		private IEnumerator DelayRefresh()
		{
			yield return 0;

			if(gameObject.activeInHierarchy)
            {
				layoutGroup = GetComponent<LayoutGroup>();
				// Turning the LayoutGroup off and on again makes Unity redo the layout of its
				// children.
				layoutGroup.enabled = false;
				layoutGroup.enabled = true;
			}

        }
	}
}
