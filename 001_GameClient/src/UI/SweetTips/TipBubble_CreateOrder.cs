/*
 * Timed tip bubble that shows two ingredient icons and the resulting item's icon for an order,
 * then invokes a callback once after a given number of seconds. BindData must run first; it sets
 * the sprites and starts the countdown that Update advances each frame.
 */
using UnityEngine;
using System;
using GameClient;
using System.Collections.Generic;

namespace UI.SweetTips
{
    public class TipBubble_CreateOrder : MonoBehaviour
    {
        public Vector2 IconMaxSize = new Vector2(120, 120);
        public GameObject Formula1;
        public GameObject Formula2;
        public GameObject Formula3;

        private bool isCanCalc = false;
        private float totalTimer = 0;
        private int ShowTime;
        private Action CallBack;

        public void BindData(SweetItemData data, int showTime, Action callBack)
        {
            ShowTime = showTime;
            CallBack = callBack;
            List<int> formulaList = data.Formula;

            // formulaList needs at least two entries; each is looked up in SweetInvention and
            // replaced by its icon id, or -1 when not found, which falls back to sprite 310001.
            int icon1 = GetFormulaID(formulaList[0]);
            Formula1.GetComponent<UnityEngine.UI.Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(icon1 > 0 ? icon1 : 310001);
            // Each icon's size is limited to IconMaxSize via ImageScaleHelper after its sprite is
            // set.
            Formula1.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(Formula1.GetComponent<UnityEngine.UI.Image>().sprite, IconMaxSize);

            int icon2 = GetFormulaID(formulaList[1]);
            Formula2.GetComponent<UnityEngine.UI.Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(icon2 > 0 ? icon2 : 310001);
            Formula2.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(Formula2.GetComponent<UnityEngine.UI.Image>().sprite, IconMaxSize);

            // The result icon uses data.Icon directly, with no fallback.
            Formula3.GetComponent<UnityEngine.UI.Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(data.Icon);
            Formula3.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(Formula3.GetComponent<UnityEngine.UI.Image>().sprite, IconMaxSize);

            isCanCalc = true;
        }

        private int GetFormulaID(int formulaID)
        {
            var sweetData = Client.Ins.SweetInvention.GetDataByID(formulaID);
            if (sweetData != null)
            {
                return sweetData.Icon;
            }
            return -1;
        }

        private void Update()
        {
            if (isCanCalc)
            {
                totalTimer += Time.deltaTime;

                // ShowTime is whole seconds compared against accumulated deltaTime; with 0 the
                // callback fires on the first Update after binding.
                if (totalTimer >= ShowTime)
                {
                    //时间到了， 关闭
                    isCanCalc = false;
                    totalTimer = 0;
                    CallBack?.Invoke();
                }
            }
        }

        private void OnDestroy()
        {
            isCanCalc = false;
        }
    }
}
