/*
 * Overlays the talk-to-talk tip prefab with a tip step, lets GuideTalkTip handle showing it, then
 * starts a coroutine that only waits one frame.
 */
using FX;
using UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;




namespace GameClient
{
    /// <summary>
    /// 新手引导中对话到对话的一小段过渡界面
    /// </summary>
    public class GuideTalkForTalkTip : GuideTalkTip
    {
        public static void Show(int tipStep)
        {
            XUI.UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guide/GuideTalkForTalkTip" }, tipStep);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Started by name, so the string must match the method name.
            StartCoroutine("ResizeCoroutine");
        }

        IEnumerator ResizeCoroutine()
        {
            yield return null;
        }
    }
}
