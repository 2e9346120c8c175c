/*
 * Overlays an unlock notice that pops in its icon and text. On Continue it flies the icon along a
 * curve to the home board's call-for-ideas entry, closes itself and then runs the callback given
 * to Show.
 */
using System;
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using XUI;
using UnityEngine.UI;

namespace UI
{
    public class HomeCallForIdeasUnlockDialog : UIBehaviour
    {
        public Image BlackBG;
        public GameObject Content;
        public Text txtUnlock;
        public Text txtContinue;
        public GameObject BtnContinue;
        public Transform Icon;
        private Action cb;

        /// <summary>
        /// cb is passed to Overlay as the only argument and read back as args[0] in OnUIShow.
        /// </summary>
        public static void Show(Action cb)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/HomeCallForIdeas/HomeCallForIdeasUnlockDialog" }, cb);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            cb = (Action)args[0];
            ShowAnim();
        }

        /// <summary>
        /// Icon and text each grow to 1.2 and settle to 1, one after the other. The continue text
        /// and button stay hidden until the sequence ends, so the flight cannot start during the
        /// pop-in.
        /// </summary>
        public void ShowAnim()
        {
            txtUnlock.transform.localScale = Vector3.zero;
            txtContinue.gameObject.SetActive(false);
            BtnContinue.SetActive(false);
            Icon.localScale = Vector3.zero;
            DOTween.Sequence().Append(Icon.DOScale(1.2f, 0.4f)).Append(Icon.DOScale(1f, 0.1f))
                .Append(txtUnlock.transform.DOScale(1.2f, 0.4f))
                .Append(txtUnlock.transform.DOScale(1f, 0.1f))
                .OnComplete(delegate
                {
                    txtContinue.gameObject.SetActive(true);
                    BtnContinue.SetActive(true);
                });
        }

        public void OnBtnContinueClick()
        {
            // Clears the background and hides the content so only the flying icon stays visible.
            BlackBG.color = Color.clear;
            Content.SetActive(false);
            Vector3 position = Icon.transform.position;
            // Needs a live HomeMainBoard, whose goCallForIdeas object is the flight target.
            Vector3 position2 = SingleUiBehaviour<HomeMainBoard>.Ins.goCallForIdeas.transform.position;
            // The curve's control point sits halfway between start and target, raised 5 units, so
            // the path arcs upward.
            Vector3 p = Vector3.Lerp(position, position2, 0.5f);
            p.y += 5f;
            Vector3[] array = new Vector3[30];
            for (int i = 0; i < array.Length; i++)
            {
                // t runs from 1/30 to 1. The first point is already past the start, and the last
                // point is exactly the target.
                float t = (float)(i + 1) / array.Length;
                array[i] = FX.EffectManager3D.BezierMath2(position, p, position2, t);
            }
            Icon.DOScale(0.385f, 0.6f);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Landing);
            // Scaling to 0.385 and the path both take 0.6 s. When the path ends the dialog is
            // popped first and cb is invoked after that.
            Icon.DOPath(array, 0.6f).OnComplete(delegate
            {
                UIMod<ModMenu>.Ins.Back(true);
                cb?.Invoke();
            });
        }
    }
}
