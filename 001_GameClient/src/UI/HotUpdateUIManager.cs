/*
 * Reaches UI code by name at runtime. ShowUIDialog resolves a class in the UI namespace through
 * GALTAVIOUtil.GetType and calls its Show method, and GetPrefab loads a prefab from a given asset
 * bundle.
 */
using System;
using System.Reflection;
using Google.Protobuf;
using HybridCLR;
using UnityEngine;
using Object = UnityEngine.Object;
using NaughtyAttributes;
using Util;

/// <summary>
/// 热更DLL调用
/// </summary>
namespace UI
{
    public class HotUpdateUIManager
    {
        public static void ShowUIDialog(string className, params object[] args)
        {
            var type = GALTAVIOUtil.GetType("UI", className);
            // Invoking with a null target works only if Show is static. The args must also match
            // Show's parameters, or Invoke throws.
            type.GetMethod("Show").Invoke(null, args);
        }


        public static GameObject GetPrefab(string name, int assetBundleIndex)
        {
            return GALTAVIOUtil.Load<GameObject>(name, ".prefab", assetBundleIndex);
        }
    }
}
