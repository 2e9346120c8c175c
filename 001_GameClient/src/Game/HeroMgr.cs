/*
 * Hands the hero's pathing component to SubIsland and shows the hero on a RawImage, using its own
 * camera that renders into a texture. Awake registers both the AILerp and this object, Start
 * initialises the lerp and builds the render texture, and OnDestroy stops the lerp. The fade
 * methods tween the RawImage's alpha.
 */
using System;
using DG.Tweening;
using GameClient;
using Pathfinding;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.UI;
using RectTransform = UnityEngine.RectTransform;

namespace Game
{
    public class HeroMgr : MonoBehaviour
    {
        public AILerp ailerp;
        private Transform heroTr;
        private Seeker seeker;
        public Vector2 moveBounds;

        public static HeroMgr Ins;
        public RawImage image;
        public Camera heroCamera;
        public Camera fishingHeroCamera;
        private void Awake()
        {
            // Only the first instance becomes Ins, but later instances still register themselves
            // with SubIsland below.
            if (Ins == null)
            {
                Ins = this;
            }

            Client.Ins.SubIsland.aILerp = ailerp;
            Client.Ins.SubIsland.heroMgr = this;
        }

        void Start()
        {
            Client.Ins.SubIsland.InitaILerp();
            InitHeroRT();
        }

        private void OnDestroy()
        {
            Client.Ins.SubIsland.StopLerp();
        }

        public void FadeInAndOutAnim()
        {
            image.DOKill();
            image.DOColor(new Color(1, 1, 1, 0.5f), 0.5f).OnComplete(() =>
            {
                image.DOColor(new Color(1, 1, 1, 1f), 0.5f);
            });
        }

        public void FadeIn(Action cb = null)
        {
            image.DOKill();
            // Tweens down to 0.3 alpha, then snaps straight to fully transparent before the
            // callback runs.
            image.DOColor(new Color(1, 1, 1, 0.3f), 0.5f).OnComplete(() =>
            {
                image.color = new Color(1, 1, 1, 0f);
                cb?.Invoke();
            });
           
        }
        public void FadeOut(Action cb = null)
        {
            image.DOColor(new Color(1, 1, 1, 1), 0.5f).OnComplete(() =>
            {
                cb?.Invoke();
            });
        }

        public void InitHeroRT()
        {
            var rt = new RenderTexture(new RenderTextureDescriptor(512, 512, RenderTextureFormat.ARGB32, 24)
            {
                depthStencilFormat = GraphicsFormat.D24_UNorm_S8_UInt, autoGenerateMips = false
            });
            // The 512x512 ARGB32 target, with a 24-bit depth and 8-bit stencil buffer, falls back
            // to the platform's default colour format where ARGB32 is unsupported.
            if (!SystemInfo.SupportsRenderTextureFormat(rt.format))
                rt.format = RenderTextureFormat.Default;
         
            rt.name = "HeroRT";
            heroCamera.targetTexture = rt;
            image.texture = rt;
        }


    }
}
