/*
 * Shows a five-star rating popup through the client's dialog queue. On show it plays the popup
 * effect and preselects five stars. Tapping a star sets the score. Committing a score above three
 * opens the store, then the popup closes and the queue is asked for its next entry.
 */
using FX;
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
	public class RateUsDialog : UIBehaviour
	{
		public static void Show()
        {
			Client.Ins.DialogQueue.Enqueue(() => { UIMod<ModMenu>.Ins.Overlay(new[] { "UI/RateUsDialog" }); }, DialogType.First, "RateUsDialog");
		}

        public Transform Main;
        public Image Mask;
        public GameObject BtnReject;
        public Button BtnLike;

        [ReorderableList]
        public GameObject[] stars;

        private int _score;

        public override void OnUIShow(params object[] args)
        {
            Singleton<EffectManager>.Ins.PopupDialogShow(Main,Mask);
            BtnLike.enabled = false;
            OnClickRate(5);
        }

        //刷新星级
        private void RefreshUI()
        {
            for (var i = 0; i < stars.Length; i++)
            {
                // Star i shows when i is below the score, so a score of 3 lights the first three.
                stars[i].gameObject.SetActive(i < _score);
            }
        }

        public void OnClickRate(int score)
        {
            _score = score;
            BtnLike.enabled = true;
            RefreshUI();
        }

        public void OnClickCommit()
        {
            // A score of zero commits nothing and keeps the popup open.
            if (_score == 0) 
                return;

            if (_score > 3)
            {
                Client.Ins.Native.OpenStore();
            }
            
            ExitUI();
        }

        public void OnClickReject()
        {
            ExitUI();
        }

        private void ExitUI()
        {
            // Back and TryDequeue run from the close effect's callback, not at once.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main,Mask,()=>
            {
                UIMod<ModMenu>.Ins.Back(true);
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
    }
}
