/*
 * Once, in Awake, calls the parameterless instance method named by FuncName on InvokeTarget
 * through reflection. Its bool result activates or deactivates the listed targets, or this object
 * when the list is empty, and a false Show inverts the result.
 */
using System.Reflection;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 根据返回的bool值，在隐藏和显示状态间进行切换
	/// </summary>
	public class ShowByFunc : MonoBehaviour
	{
        public bool Show = true;
        public MonoBehaviour InvokeTarget;
        public string FuncName;

        public GameObject[] Targets;

        private void Awake()
        {
            // A missing target or name leaves everything as it is; a missing method or a non-bool
            // result is logged and also changes nothing.
            if (InvokeTarget == null || string.IsNullOrEmpty(FuncName))
            {
                return;
            }

            var method = InvokeTarget.GetType().GetMethod(FuncName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (method == null)
            {
                Debug.LogError($"ShowByFunc: {InvokeTarget.GetType()}.{FuncName} not found!");
                return;
            }

            var v = method.Invoke(InvokeTarget, new object[0]);

            if (!(v is bool))
            {
                Debug.LogError($"ShowByFunc: {InvokeTarget.GetType()}.{FuncName} should return bool!");
                return;
            }

            var result = (bool)v;

            if (!Show)
                result = !result;

            if (Targets.Length == 0)
            {
                gameObject.SetActive(result);
                return;
            }

            foreach (var target in Targets)
            {
                target.SetActive(result);
            }

        }
    }
}
