/*
 * Shows a stage's detail popup: background, name and description, material entries with
 * tap-to-show bubbles, and revival countdowns for a passed stage. Show opens it with the stage id,
 * OnUIShow builds everything once, and Update ticks each countdown every frame. Material entries
 * are numbered from 1, so a lastClickIndex of 0 means no bubble is open. Entering either returns
 * to the main dialog for the current stage, or saves, leaves and loads the scene for the chosen
 * one.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using Util;
using XUI;

namespace UI
{
    public class SubStageDetailDialog : SingleUiBehaviour<SubStageDetailDialog>
    {
        public Transform contentTr;
        public Transform countDownParent;
        public Image mainBg;
        private int stageId;
        private Dictionary<int, SubStageDetailMaterial> materialDic = new Dictionary<int, SubStageDetailMaterial>();
        private List<SubStageCountDownItem> countDownItemList = new List<SubStageCountDownItem>();
        private int lastClickIndex;

        public Text descText;
        public Text title;

        public GameObject countDownPrefab;
        public GameObject materialPrefab;

        public Transform mainBody;

        public static void Show(int stageId)
        {
            // A second Show while one is open is ignored.
            if (SingleUiBehaviour<SubStageDetailDialog>.Ins != null)
                return;
            UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/SubStageDetailDialog", stageId);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            stageId = (int) args[0];
            SetData();
            // The zero-length first tween snaps the body to scale 0, so the 0.4 second grow always
            // starts from nothing.
            DOTween.Sequence().Append(mainBody.DOScale(0, 0f)).Append(mainBody.DOScale(1, 0.4f));
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        private SubIslandMapData mapData;
        void SetData()
        {
            // mapData must be set here first because SetText reads it.
            mapData = Client.Ins.SubIsland.MapDataDic[stageId];
            // 设置地图背景
            mainBg.sprite = GALTAVIOUtil.Load<Sprite>("stageIcon" + stageId);
            SetMaterialData();
            SetCountDowns();
            SetText();

        }

        void SetCountDowns()
        {
            
            // 如果该关卡还没有通过，则不显示倒计时
            if (!Client.Ins.SubIsland.GetStageHasPassed(stageId))
                return;
            // 获取当前关卡的角色冷却时间的信息
            var data = ChooseLevelsDialog.Ins.GetRevivingItemInfos(stageId);
            // 不存在则不显示
            if(data == null)
                return;
            // 创建倒计时时间框
            foreach (var reviveInfo in data.Values)
            {
                // Creates one countdown item per reviving entry; ChooseLevelsDialog.Ins must exist
                // for the lookup above.
                var countDownItem = Instantiate(countDownPrefab, countDownParent).GetComponent<SubStageCountDownItem>();
                countDownItem.SetData(reviveInfo);
                countDownItemList.Add(countDownItem);
            }
        }

        void SetText()
        {
            title.text = Client.Ins.SubIsland.GetSubIslandMapLocalizedName(mapData.NameId);
            descText.text = Client.Ins.SubIsland.GetSubStageDescLocalizedName(mapData.MapDescId);
        }

        void Update()
        {
            // Countdown items refresh every frame; for an unpassed stage the list is empty and
            // this does nothing.
            RefreshCountDown();
        }

        void RefreshCountDown()
        {
            foreach (var subStageCountDownItem in countDownItemList)
            {
                subStageCountDownItem.SetTime();
            }
        }

        void SetMaterialData()
        {
            var list = Client.Ins.SubIsland.MapDataDic[stageId].GetStageDetailMaterials();
            var index = 0;
            foreach (var subItemData in list)
            {
                // Incremented before use, so three materials get keys 1, 2 and 3.
                index++;
                var material = Instantiate(materialPrefab, contentTr).GetComponent<SubStageDetailMaterial>();
                material.SetData(subItemData, index);
                materialDic.Add(index, material);
            }
        }

        public void ShowMaterialBubble(int index)
        {
            // Clicking the open entry again does nothing. After HideAllMaterialBubble the index is
            // 0, so any entry can reopen.
            if(lastClickIndex == index)return;
            HideLastMaterial();
            lastClickIndex = index;
            materialDic[index].ShowBubble();
        }

        void HideLastMaterial()
        {
            // Zero means none is open, so the first click hides nothing.
            if (lastClickIndex > 0)
            {
                materialDic[lastClickIndex].HideBubble(.2f);
            }
            
        }

        public void HideAllMaterialBubble()
        {
            foreach (var mDic in materialDic.Values)
            {
                mDic.HideBubble(.2f);
            }

            lastClickIndex = 0;
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back(true);
        }

        public void OnClickEnter()
        {
            // For the stage already loaded, this just returns to the main dialog group without
            // reloading.
            if (stageId == Client.Ins.SubIsland.CurrentStage)
            {
                UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup,true);
                return;
            }
            // Dialog showing stays disabled until the load callback re-enables it, whatever
            // isSuccess is.
            ModMenu.ChangeCanShowDialogEvent.Trigger(false);
            if (Singleton<TipsManager>.Ins)
                Singleton<TipsManager>.Ins.DespawnUITip();
            if (SingleUiBehaviour<BlackTipMask>.Ins)
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            Singleton<InputManager>.Ins.IsTouchOnUI = true;
            Debug.Log("切换副岛");
            UIMod<ModMenu>.Ins.BackTo(null, true);
            Client.Ins.SubIsland.aILerp.enabled = false;

            Client.Ins.SaveDataSub();    // 切换岛屿时保存数据
            Client.Ins.LeaveSubIsland();
            LoadingDialog.OnShow();
            LoadingDialog.Ins.StartLoad("SubislandScene", LoadingScene.SubislandScene,  (isSuccess) =>
            {
                ModMenu.ChangeCanShowDialogEvent.Trigger(true);
            }, stageId, true);
        }
        
    }
}
