/*
 * Visuals for a snowman NPC model. It plays or hides a set of collision particle systems. It also
 * shows the flower object while the linked NpcState is idle or walking and hides it when either
 * state is left. The state callbacks are added in OnEnable and removed in OnDisable, so state must
 * be assigned before the object is enabled.
 */
using DG.Tweening;
using GameClient;
using System;
using UnityEngine;

namespace Game
{
    public class SnowManModel : MonoBehaviour
    {
        public ParticleSystem[] particles;

        private bool showingParticle;

        public NpcState state;

        public GameObject flower;

        /// <summary>
        /// 播放碰撞粒子
        /// </summary>
        public void ShowParticle(Action cb = null)
        {
            foreach (var particle in particles)
            {
                particle.gameObject.SetActive(true);
                particle.Play();
            }

            // Lets HideParticle deactivate the particles only after a ShowParticle call.
            showingParticle = true;
            // The callback runs as soon as playback starts, not when the particles finish.
            cb?.Invoke();
        }

        /// <summary>
        /// 隐藏碰撞粒子
        /// </summary>
        public void HideParticle(Action cb = null)
        {
            if (showingParticle)
            {
                foreach (var particle in particles)
                {
                    particle.gameObject.SetActive(false);
                }
            }
            // The callback runs whether or not anything was hidden.
            cb?.Invoke();
        }

        private void OnEnable()
        {
            state.onIdleEnter += OnIdleEnter;
            state.onIdleLeave += OnIdleLeave;
            state.onWalkEnter += OnWalkEnter;
            state.onWalkLeave += OnWalkLeave;
        }

        private void OnDisable()
        {
            state.onIdleEnter -= OnIdleEnter;
            state.onIdleLeave -= OnIdleLeave;
            state.onWalkEnter -= OnWalkEnter;
            state.onWalkLeave -= OnWalkLeave;
        }

        private void OnIdleEnter()
        {
            flower.SetActive(true);
        }

        private void OnIdleLeave()
        {
            flower.SetActive(false);
        }

        private void OnWalkEnter()
        {
            flower.SetActive(true);
        }

        private void OnWalkLeave()
        {
            flower.SetActive(false);
        }
    }
}
