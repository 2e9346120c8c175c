/*
 * A single-instance dialog for one terrain building, with an order tab and a storehouse tab. Show
 * opens it through ModMenu's Cover with the building ID. OnUIShow reads that ID, opens the order
 * tab, locks camera movement and starts the pop-in animation. The tab handlers swap content,
 * button look and title, and step the Guide29 tutorial. Closing goes through CloseAnim, which
 * reuses the resting positions captured by ShowAnim; when it finishes it pops the UI, runs the
 * callback and plays the close sound.
 */
using System;
using DG.Tweening;
using GameClient;
using XUI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TerrainBuildingProcessingDialog : SingleUiBehaviour<TerrainBuildingProcessingDialog>
    {
        public TerrainBuildingOrderContent OrderContent;
        public TerrainBuildingProcessContent StorehouseContent;
        public Transform TrBtnOrder;
        public Transform TrBtnProcess;
        [SerializeField] private Sprite[] ItemSprites;  //18开始对应的item图标
        public Text TxtTitle;
        public GameObject ObjGuideRect;
        public GameObject ObjGuideClose;

        /// <summary>
        /// Set from the first Cover argument in OnUIShow.
        /// </summary>
        public int enterBuildingID;

        public GameObject tips;

        //打开关闭界面动画
        [Header("显示和关闭动画")]
        public RectTransform trans_LeafLU;
        /// <summary>
        /// The pos_* fields hold the resting positions read in ShowAnim before the offsets are
        /// applied. CloseAnim slides each element out relative to them.
        /// </summary>
        private Vector2 pos_LeafLU;
        public RectTransform trans_LeafLD;
        private Vector2 pos_LeafLD;
        public RectTransform trans_LeafRD;
        private Vector2 pos_LeafRD;
        public RectTransform trans_BtnClose;
        private Vector2 pos_BtnClose;
        public Image BlackBG;

        public CanvasGroup content_Normal;

        /// <summary>
        /// Stops CloseAnim from running twice. ShowAnim resets it.
        /// </summary>
        private bool isClosed = false;

        /// <summary>
        /// The sequence now playing, open or close. CloseAnim kills it before it builds its own.
        /// </summary>
        private Sequence anim_Fade;

        public static void Show(int BuildingID)
        {
            // While an instance exists, a second Show does nothing.
            if (Ins != null)
            {
                return;
            }
            UIMod<ModMenu>.Ins.Cover(new string[] { "UI/TerrainBuildingProcessingDialog" }, false, BuildingID);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // args[0] must be the int that Show passed to Cover, or the cast throws.
            enterBuildingID = (int) args[0];
            // Every open starts on the order tab, and this also advances guide step 7.
            OnBtnOrderClick();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            ShowAnim();

            // If the tutorial is waiting at step 1, it moves on half a second after the dialog
            // opens.
            if (Client.Ins.Guide.Guide29.IsStayGuide(1))
            {
                Singleton<Utility>.Ins.Delay(() =>
                {
                    Client.Ins.Guide.Guide29.NextGuide(1);
                }, 0.5f);
            }
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);

            //以防在制造界面操作后，改变右侧物品栏的状态
            if(StorehouseContent.gameObject.activeSelf)
            {
                StorehouseContent.Refresh();
            }

            // Camera movement is locked again on resume, because a page that covered this one can
            // unlock it when it closes.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // While the tutorial waits at step 13, the camera stays locked after closing.
            if (!Client.Ins.Guide.Guide29.IsStayGuide(13))
            {
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
            }
        }

        public void OnBtnClose()
        {
            // At guide step 13 the other page is closed right away. The guide moves past 13 only
            // in the callback, after the close animation has finished.
            if(Client.Ins.Guide.Guide29.IsStayGuide(13))
            {
                Client.Ins.Guide.Guide29.CloseOtherPage();
            }

            CloseAnim(() =>
            {
                Client.Ins.DialogQueue.TryDequeue();
                Client.Ins.Guide.Guide29.NextGuide(13);
            });
        }

        public void OnBtnSearch()
        {
            // Only one arrow tip is shown at a time, so a click is ignored while the previous tip
            // is still active.
            if (tips != null && tips.activeSelf == true)
                return;
            // The returned tip points at the process tab button and is kept so that
            // OnBtnStorehouseClick can hide it.
            tips = Singleton<TipsManager>.Ins.InitArrowUI(TrBtnProcess, 3, 2, false, 0, -200, null);
        }

        public void OnBtnOrderClick()
        {
            OrderContent.gameObject.SetActive(true);
            StorehouseContent.gameObject.SetActive(false);
            OrderContent.Init();
            ChangeBtnState(TrBtnOrder, true);
            ChangeBtnState(TrBtnProcess, false);
            TxtTitle.text = LocalizedUtil.T("TerrainBuildingProcessingDialog_Title1");

            Client.Ins.Guide.Guide29.NextGuide(7);
        }

        public void OnBtnStorehouseClick()
        {
            // Switching to the storehouse hides the search tip, if one was created.
            if (tips != null) tips.SetActive(false);
            OrderContent.gameObject.SetActive(false);
            StorehouseContent.gameObject.SetActive(true);
            StorehouseContent.Init();
            ChangeBtnState(TrBtnOrder, false);
            ChangeBtnState(TrBtnProcess, true);
            TxtTitle.text = LocalizedUtil.T("TerrainBuildingProcessingDialog_Title2");

            Client.Ins.Guide.Guide29.NextGuide(2);
        }

        private void ChangeBtnState(Transform btn ,bool select)
        {
            // Each tab button has two children: child 0 is the selected look and child 1 the
            // unselected one, and exactly one of them is active.
            btn.GetChild(0).gameObject.SetActive(select);
            btn.GetChild(1).gameObject.SetActive(!select);
        }

        //料理的图标，根据料理的id取出对应的图标，传给order
        public Sprite GetItemSprite(int id)
        {
            // Item id 18 gives ItemSprites[0] and id 25 gives ItemSprites[7]; an id below 18 or
            // past the array end throws.
            return ItemSprites[id - 18];
        }

        public void ShowAnim()
        {
            isClosed = false;

            // The content starts at zero scale and fully transparent, and the background starts
            // clear.
            content_Normal.transform.localScale = Vector3.zero;
            content_Normal.alpha = 0f;
            BlackBG.color = Color.clear;

            // Resting positions must be read before the offsets below are added, or the tweens
            // would return to the offset spots.
            pos_LeafLU = trans_LeafLU.anchoredPosition;
            pos_LeafLD = trans_LeafLD.anchoredPosition;
            pos_LeafRD = trans_LeafRD.anchoredPosition;
            pos_BtnClose = trans_BtnClose.anchoredPosition;

            // Each leaf starts 150 units out diagonally toward its own corner, and the close
            // button starts 200 units higher.
            trans_LeafLU.anchoredPosition = trans_LeafLU.anchoredPosition + new Vector2(-150, 150);
            trans_LeafLD.anchoredPosition = trans_LeafLD.anchoredPosition + new Vector2(-150, -150);
            trans_LeafRD.anchoredPosition = trans_LeafRD.anchoredPosition + new Vector2(150, -150);
            trans_BtnClose.anchoredPosition += new Vector2(0, 200);

            anim_Fade = DOTween.Sequence();

            // The scale overshoots to 1.14, dips to 0.92, rises to 1.04 and settles at 1 over
            // 0.6s. The fade, the dim to 0.6 alpha and the leaf slides run together in the first
            // 0.4s. The close button drops to 60 below rest by 0.4s and springs back over 0.15s.
            anim_Fade
                .Append(content_Normal.transform.DOScale(1.14f, 0.3f))
                .Append(content_Normal.transform.DOScale(0.92f, 0.12f))
                .Append(content_Normal.transform.DOScale(1.04f, 0.1f))
                .Append(content_Normal.transform.DOScale(1, 0.08f))
                .Insert(0, content_Normal.DOFade(1, 0.4f))

                .Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                .Insert(0, trans_LeafLU.DOAnchorPos(pos_LeafLU, 0.4f))
                .Insert(0, trans_LeafLD.DOAnchorPos(pos_LeafLD, 0.4f))
                .Insert(0, trans_LeafRD.DOAnchorPos(pos_LeafRD, 0.4f))
                .Insert(0, trans_BtnClose.DOAnchorPos(pos_BtnClose + new Vector2(0, -60), 0.4f))

                .Insert(0.4f, trans_BtnClose.DOAnchorPos(pos_BtnClose, 0.15f))
                ;
        }

        public void CloseAnim(Action cb = null)
        {
            //避免重复点击多次关闭界面的情况
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            isClosed = true;
            // The open sequence is killed first, so a close started mid-open does not fight it.
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            // The content swells to 1.1 over 0.15s and then shrinks to 0. Meanwhile everything
            // fades and slides back to the ShowAnim offsets, ending at 0.55s.
            anim_Fade
                .Append(content_Normal.transform.DOScale(1.1f, 0.15f))
                .Append(content_Normal.transform.DOScale(0, 0.4f))
                .Insert(0.15f, content_Normal.DOFade(0, 0.4f))

                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .Insert(0.15f, trans_LeafLU.DOAnchorPos(pos_LeafLU + new Vector2(-150, 150), 0.4f))
                .Insert(0.15f, trans_LeafLD.DOAnchorPos(pos_LeafLD + new Vector2(-150, -150), 0.4f))
                .Insert(0.15f, trans_LeafRD.DOAnchorPos(pos_LeafRD + new Vector2(150, -150), 0.4f))
                .Insert(0.15f, trans_BtnClose.DOAnchorPos(pos_BtnClose + new Vector2(0, 200), 0.4f))
                .OnComplete(() =>
                {
                    // Back is called before the callback, so the callback's dequeue and guide step
                    // run after this dialog is popped.
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                })
                ;
        }
    }
}
