/*
 * Celebration dialog for rebuilding or upgrading a terrain building. Show overlays it with a
 * building ID. OnUIShow picks the sprite and unlock order for the next star, or for index 0, and
 * an intro tween brings the parts in. Singleton<Game.SmoothFollow>.Ins.IsCanMove is false while
 * the dialog is open and set back to true in OnUIClose, which also runs and clears CallBack.
 * Closing plays a one-shot outro tween that pops the overlay, runs the given callback, advances
 * the shared dialog queue and calls the audio manager's dialog-close clip method.
 */
using DG.Tweening;
using GameClient;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class TerrainBuildingUpgradeSuccessDialog : SingleUiBehaviour<TerrainBuildingUpgradeSuccessDialog>
    {
        int BuildingID;
        TerrainBuildingInfo BuildingInfo;

        /// <summary>
        /// 背景
        /// </summary>
        public Image BlackBG;
        /// <summary>
        /// 建筑
        /// </summary>
        public RectTransform Trans_building;
        /// <summary>
        /// 右边人Node
        /// </summary>
        Vector2 pos_Human;
        /// <summary>
        /// 右边人
        /// </summary>
        public RectTransform Trans_Human;
        /// <summary>
        /// 底部对象Node
        /// </summary>
        Vector2 pos_BottomObjects;
        /// <summary>
        /// 底部对象
        /// </summary>
        public RectTransform Trans_BottomObjects;
        /// <summary>
        /// 继续
        /// </summary>
        public Text Txt_Continue;

        /// <summary>
        /// 关闭中
        /// </summary>
        bool isClosed;

        /// <summary>
        /// 渐变动画
        /// </summary>
        Sequence anim_Fade;

        public Image img_Building;
        public GameObject obj_textRebuild;
        public GameObject obj_textUpgrade;
        public Image img_Order;
        public Vector2 OrderMaxSize = new Vector2(80f, 96f);

        public Action CallBack;

        /// <summary>
        /// Holds the group returned by the latest Overlay call; every Show overwrites it.
        /// </summary>
        static UIGroup uiGroup;
        public static void Show(int buildingID)
        {
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/TerrainBuildingUpgradeSuccessDialog" }, buildingID);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;

            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Rebuild);
            BuildingID = (int)args[0];
            BuildingInfo = GameClient.Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(BuildingID);
            TerrainBuildingData data = Client.Ins.TerrainBuilding.GetTerrainBuildingData(BuildingID);
            Sprite sp;
            int OrderID;
            // A building that already has an NPC gets the upgrade text and the assets at Star + 1.
            // For example, Star 2 reads SpriteLv[3] and UnlockOrderID[3]. Any other state gets the
            // rebuild text and index 0.
            if (BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
            {
                obj_textRebuild.SetActive(false);
                obj_textUpgrade.SetActive(true);
                // Star + 1 must be a valid index into both SpriteLv and UnlockOrderID.
                sp = Utility.Ins.GetSpriteByResourcesID(data.SpriteLv[BuildingInfo.Star + 1]);
                OrderID = data.UnlockOrderID[BuildingInfo.Star + 1];
            }
            else
            {
                obj_textRebuild.SetActive(true);
                obj_textUpgrade.SetActive(false);
                sp = Utility.Ins.GetSpriteByResourcesID(data.SpriteLv[0]);
                OrderID = data.UnlockOrderID[0];
            }
            img_Building.sprite = sp;
            // Resizes the building image to the newly assigned sprite.
            img_Building.SetNativeSize();


            int ResourceID = Client.Ins.Order.GetOrderData(OrderID).SpriteID;
            Sprite orderSp = Utility.Ins.GetSpriteByResourcesID(ResourceID);
            img_Order.sprite = orderSp;
            // The order icon is sized to fit within OrderMaxSize, which defaults to 80 by 96,
            // using ImageScaleHelper.
            img_Order.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(orderSp, OrderMaxSize, false);
            ShowAnim();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // Restores the flag cleared in OnUIShow. CallBack is cleared after it runs, so a later
            // open does not fire it again.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
            CallBack?.Invoke();
            CallBack = null;
        }

        /// <summary>
        /// 打开动画
        /// </summary>
        public void ShowAnim()
        {
            isClosed = false;
            // Designed positions are captured before the 800-unit offset, so the intro tweens back
            // to them and the outro targets 800 units below them.
            pos_Human = Trans_Human.anchoredPosition;
            pos_BottomObjects = Trans_BottomObjects.anchoredPosition;
            var color = Txt_Continue.color;
            // Only the local copy's alpha changes here; it is written back to Txt_Continue a few
            // lines below.
            color.a = 0;
            BlackBG.color = Color.clear;
            Trans_building.localScale = Vector3.zero;
            Trans_Human.anchoredPosition += new Vector2(0, -800);
            Trans_BottomObjects.anchoredPosition += new Vector2(0, -800);
            Txt_Continue.color = color;
            this.anim_Fade = DOTween.Sequence();
            // Intro timeline: the building scales to 1.1 over 0.4 s and settles at 1 by 0.55 s.
            // The background, human and bottom objects animate in parallel from 0 to 0.4 s. The
            // continue text fades in from 0.4 to 0.6 s.
            this.anim_Fade.Append(Trans_building.DOScale(1.1f, 0.4f)).Append(Trans_building.DOScale(1f, 0.15f))
                .Insert(0, BlackBG.DOFade(0.6f, duration: 0.4f))
                .Insert(0, Trans_Human.DOAnchorPos(pos_Human, duration: 0.4f))
                .Insert(0, Trans_BottomObjects.DOAnchorPos(pos_BottomObjects, duration: 0.4f))
                .Insert(0.4f, Txt_Continue.DOFade(1f, duration: 0.2f));
        }

        /// <summary>
        /// 关闭动画
        /// </summary>
        public void CloseAnim(Action cb = null)
        {
            // isClosed is reset only by ShowAnim, so after the first close every later call just
            // logs and returns.
            if (isClosed)
            {//保证关闭触发一次
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Killing the intro lets the outro start from whatever values the intro had reached.
            this.anim_Fade.Kill();
            this.anim_Fade = DOTween.Sequence();
            // Outro timeline: the building pops to 1.1 in 0.15 s, then shrinks to 0 by 0.55 s. The
            // other parts fade and slide 800 units down starting at 0.15 s. OnComplete fires when
            // the whole sequence ends.
            this.anim_Fade.Append(Trans_building.DOScale(1.1f, 0.15f)).Append(Trans_building.DOScale(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, duration: 0.4f))
                .Insert(0.15f, Trans_Human.DOAnchorPos(pos_Human + new Vector2(0, -800), duration: 0.4f))
                .Insert(0.15f, Trans_BottomObjects.DOAnchorPos(pos_BottomObjects + new Vector2(0, -800), duration: 0.4f))
                .Insert(0.15f, Txt_Continue.DOFade(0, duration: 0.2f))
                .OnComplete(() =>
                {
                    // The overlay is popped before cb runs and before TryDequeue advances the
                    // shared dialog queue.
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                    Client.Ins.DialogQueue.TryDequeue();
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                });
        }


        public void OnBtnCloseClick()
        {
            CloseAnim(null);
        }
    }
}
