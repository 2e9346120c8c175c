/*
 * An obstacle that opens when stones or snowballs are thrown at it. Each prop adds its
 * ZiplinePoint to _info.openProgressPoint until the total reaches 100. A slider shows the
 * progress. It fades in on a throw, tweens to the new value, and fades out 3 s after the last
 * throw. When the progress completes, the build is upgraded.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient {
    public class ObstacleShallow : ObstacleBase {
        /// <summary>
        /// The slider value is progress / 100, so 100 points fill it.
        /// </summary>
        const int OpenNeedPoints = 100;
        public Slider ProgressSlider;
        public Canvas SliderCanvas;
        public CanvasGroup SliderCanvasGroup;

        public override void Start() {
            base.Start ();
            SliderCanvasGroup.alpha = 0;
            SliderCanvas.gameObject.SetActive (false);
            // The slider canvas is drawn just above the obstacle sprite.
            SliderCanvas.sortingOrder = SRenderer.sortingOrder + 1;
            RefreshProgress();
        }

        public override void UseStone(SubItemData prop, Vector3 pos, int propIndex) {
            StartCoroutine(DoThrowProp(prop, "Stone", pos, propIndex));
        }

        public override void UseSnowBall(SubItemData prop, Vector3 pos, int propIndex) {
            StartCoroutine(DoThrowProp(prop, "SnowBall", pos, propIndex));
        }

        protected virtual IEnumerator DoThrowProp(SubItemData prop, string type, Vector3 pos, int propIndex)
        {
            yield return StartCoroutine(ThrowProp(prop, type, pos));
            bool openDone = false;
            // Props are spent before the slider shows, so the tween starts from the new total.
            openDone = GetNeedItemAmountAndUse(prop);
            yield return SliderFadeIn();
            // This callback runs only when the progress tween completes. If openProgressPoint has
            // no value, no tween starts and the callback does not run.
            RefreshProgress(() => {
                if (openDone) {
                    OpenDone();
                }
                Client.Ins.SubIsland.OnUseProp (propIndex);
                Client.Ins.SaveDataSub();
            });
            RefreshPropMgr();
        }

        protected virtual void OpenDone() {
            Client.Ins.SubIsland.UpgradeBuild(_info.ID);
        }

        void CostProp(int itemId, int amount)
        {
            Client.Ins.SubBag.AddItem(itemId, -amount);
        }

        /// <summary>
        /// One throw spends as many props as are needed to finish, limited to what the bag holds.
        /// For example, with progress 40, ZiplinePoint 25 and 5 in the bag: need = ceil(60 / 25) =
        /// 3, cost = 3, progress becomes 115, and it returns true. Nothing is spent when
        /// ZiplinePoint is 0 or the progress has no value.
        /// </summary>
        protected bool GetNeedItemAmountAndUse(SubItemData prop)
        {
            if (prop.ZiplinePoint!=0 && _info.openProgressPoint!=null)
            {
                int num = (int)Client.Ins.SubBag[prop.Id].Amount;
                var needNum = Mathf.CeilToInt((OpenNeedPoints - _info.openProgressPoint.GetValueOrDefault()) / (float)prop.ZiplinePoint);
                var costNum = Mathf.Min(num, needNum);
                _info.openProgressPoint+=(prop.ZiplinePoint*costNum);
                CostProp(prop.Id, costNum);
                
                if (_info.openProgressPoint >= OpenNeedPoints)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        
        protected void RefreshPropMgr() {
            Client.Ins.SubIsland.RefreshMainPropManager();
        }

        /// <summary>
        /// Sets the "Icon" image under the slider's parent to the prop's sprite, then yields for
        /// one frame.
        /// </summary>
        protected IEnumerator ChangeSliderIcon(SubItemData prop) {
            if (prop != null)
            {
                var iconTr = ProgressSlider.transform.parent.Find("Icon");
                if (iconTr != null && iconTr.TryGetComponent<Image>(out var icon))
                {
                    icon.sprite = Singleton<Utility>.Ins.GetSpriteSubIsLandByID(prop.Img);
                }
            }

            yield return null;
        }

        protected void RefreshProgress(System.Action cb = null) {
            if (_info.openProgressPoint.HasValue)
            {
                // Animates from the slider's current value to the new fraction over 0.5 s.
                DOTween.To(value => { ProgressSlider.value = value; }, ProgressSlider.value, (_info.openProgressPoint.Value/100f), 0.5f).onComplete= () =>
                {
                    cb?.Invoke();
                };
            }
        }

        protected IEnumerator SliderFadeIn() {
            // The fade-in runs only when the slider is fully hidden. Each call then pushes the
            // fade-out back to 3 s later.
            if (SliderCanvasGroup.alpha == 0) {
                SliderCanvas.gameObject.SetActive (true);
                var tween = SliderCanvasGroup.DOFade (1, 0.2f);
                yield return tween.WaitForCompletion ();
            }
            if (IsInvoking ("SliderFadeOut")) {
                CancelInvoke ("SliderFadeOut");
            }
            Invoke ("SliderFadeOut", 3f);
        }

        void SliderFadeOut() {
            // The canvas is deactivated only after the fade finishes.
            SliderCanvasGroup.DOFade (0, 0.2f).onComplete = () => { SliderCanvas.gameObject.SetActive (false); };
        }
    }
}
