/*
 * Pops up the world tree banner with a staged entrance and then leads on to the activity dialog.
 * OnUIShow runs the popup effect and then PlayShowAnim.
 */
using DG.Tweening;
using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class TheTreeOfWorldGotDialog : UIBehaviour
    {
        public Transform Main;
        public Image Black;
        public Image ImgBanner;
        public Text TxtTitle;
        public Transform TransBtn;

        private bool _isPlayingAnim;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldGotDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            PlayShowAnim();
        }

        private void PlayShowAnim()
        {
            var seq = DOTween.Sequence();
            ImgBanner.color = new Color(255, 255, 255, 0);
            ImgBanner.transform.localScale = new Vector3(1, 0);
            TxtTitle.color = new Color(255, 255, 255, 0);
            TransBtn.localScale = Vector3.zero;
            _isPlayingAnim = true;


            // The timeline starts with a 1.5 s wait, then the banner fades from 1.5 to 1.7 s and
            // scales from 1.6 to 2.0 s. The title then fades in until 2.3 s and the button grows
            // until 2.6 s, because each Append starts at the end of everything before it.
            seq.AppendInterval(1.5f)
                .Insert(1.5f, ImgBanner.DOFade(1f, 0.2f))
                .Insert(1.6f, ImgBanner.transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutCubic))
                .Append(TxtTitle.DOFade(1, 0.3f))
                .Append(TransBtn.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic)).AppendCallback(() =>
                {
                    _isPlayingAnim = false;
                });
        }


        public void OnClickBtnDetail()
        {
            // As press feedback, the button dips to 0.95 and returns over 0.2 s in total. Only
            // then is the dialog popped and the activity dialog opened.
            TransBtn.DOScale(new Vector3(0.95f, 0.95f), 0.1f).OnComplete(() =>
            {
                TransBtn.DOScale(Vector3.one, 0.1f).OnComplete(() =>
                {
                    UIMod<ModMenu>.Ins.Back();
                    ActivityDialog.Show(true);
                });
            });
        }
    }
}
