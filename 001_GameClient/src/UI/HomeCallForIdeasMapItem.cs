/*
 * Draws one level node on the map board and forwards taps to the board. SetData picks a locked,
 * grey or starred look by comparing the node's level with the module's CurLevel and UnlockLevel.
 * OnClick uses the same comparison to show an unlock tip or call the board's Select with this
 * node's slot index, and the board calls Select(bool) back to toggle the highlight.
 */
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XUI;

namespace UI {
    public class HomeCallForIdeasMapItem : MonoBehaviour, IPointerClickHandler
    {
        [Header("位置")]
        public Image imgPos;
        public Text txtLevel;
        public GameObject goLock;
        public GameObject goSelect;

        [Space(10)]
        [Header("星星")]
        public Transform trStarRoot;

        [Space(10)]
        [Header("字描边颜色")]
        public BetterOutline levelOutline;
        public Color outlineSelect;
        public Color outlineGrey;
        public Color outlineNormal;


        //标记
        private int level;
        private int index;

        public int Level { get => level; }
        private int curLevel { get => Client.Ins.HomeCallForIdeas.CurLevel; }
        private int unlockLevel { get => Client.Ins.HomeCallForIdeas.UnlockLevel; }

        public void SetData(int level, int index)
        {
            this.level = level;
            this.index = index;
            goLock.SetActive(false);
            goSelect.SetActive(false);
            // Levels past the current one are grey without stars; the lock icon appears only once
            // the level also reaches UnlockLevel, so levels between CurLevel and UnlockLevel look
            // grey but unlocked.
            if (curLevel < level)//未通关
            {
                trStarRoot.gameObject.SetActive(false);
                SetPosGrey(true, outlineGrey);
                if(level >= unlockLevel)
                {
                    goLock.SetActive(true);
                }
            }
            else
            {
                trStarRoot.gameObject.SetActive(true);
                trStarRoot.SetLocalPositionY(77.5f);
                SetPosGrey(false, outlineNormal);
                HomeCallForIdeasInfo info = Client.Ins.HomeCallForIdeas.GetLevelInfo(level);
                for (int i = 0; i < trStarRoot.childCount; i++)
                {
                    // Star i lights only when i is below StarNum, e.g. StarNum 2 greys the third
                    // star.
                    bool isGrey = i >= info.StarNum;
                    UGUIGrey.SetGreyMaterail(trStarRoot.GetChild(i).GetComponent<Image>(), isGrey, null);
                }
            }
            txtLevel.text = level.ToString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }

        public void OnClick()
        {
            if (level > curLevel)
            {
                // At or beyond UnlockLevel the tip names the unlock condition through its ITEM_
                // text key; otherwise the level is open but not yet reached.
                if (level >= unlockLevel)
                {
                    var levelData = Client.Ins.HomeCallForIdeas.GetLevelData(level);
                    string text = LocalizedUtil.T("ITEM_"+levelData.UnlockConditions.ToString());
                    CommonTip.Show(LocalizedUtil.T("HomeCallForIdeas_Unlock_1", text));
                }
                else
                {
                    CommonTip.Show(LocalizedUtil.T("HomeCallForIdeas_Unlock_2"));
                }
                return;
            }
            SingleUiBehaviour<HomeCallForIdeasMapBoard>.Ins.Select(index);
            if (Client.Ins.Guide.Guide28.IsStayGuide())
            {
                Client.Ins.Guide.Guide28.CloseOtherPage();
            }
        }

        public void Select(bool isSelect)
        {
            // Unreached levels keep their grey look; selection only raises the star row from 77.5
            // to 212 and swaps the outline colour.
            if (curLevel < level)
            {
                return;
            }
            trStarRoot.SetLocalPositionY(isSelect ? 212f : 77.5f);
            trStarRoot.gameObject.SetActive(true);
            goSelect.SetActive(isSelect);
            SetPosGrey(false, isSelect ? outlineSelect : outlineNormal);
        }

        private void SetPosGrey(bool isGrey, Color outlineColor)
        {
            UGUIGrey.SetGreyMaterail(imgPos, isGrey, null);
            levelOutline.effectColor = outlineColor;
        }
    }
}
