/*
 * Fills a recipe tooltip with an item's name, production time, owned count and one
 * SubBuildItemIcon per required material. Icon instances are reused across calls.
 */
using System;
using System.Collections.Generic;
using GameClient;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SubBuildItemTip : Singleton<SubBuildItemTip>
    {
        public RectTransform IconTr;
        public GameObject IconPrefab;
        public Text NameText;
        public Text TimeText;
        public Text AmountText;

        private List<SubBuildItemIcon> icons = new List<SubBuildItemIcon>();
        public void SetData(SubItemData data)
        {
            NameText.text = Client.Ins.SubIsland.GetSubItemLocalizedName(data.Id);
            var ts = new TimeSpan(0, 0, data.ProduceTime);
            // ProduceTime is in seconds; 3725 formats as 01:02:05.
            TimeText.text = ts.ToString(@"hh\:mm\:ss");
            AmountText.text = "UI_SUBBUILDITEMTIP_SETDATA".T() + ":" + Client.Ins.SubBag.GetSubitemCount(data.Id);
            // Hiding first keeps icons left over from a longer previous recipe switched off, since
            // ShowIcons only re-enables as many as it needs.
            HideIcons();
            ShowIcons(data);
        }

        private void HideIcons()
        {
            foreach (var i in icons)
            {
                i.gameObject.SetActive(false);
            }
        }

        private void ShowIcons(SubItemData data)
        {
            int num = 0;
            foreach (var needItem in data.ProduceNeedItem)
            {
                // Reuses pooled icons by position and instantiates new ones only once the pool
                // runs out.
                if (icons.Count > num)
                {
                    icons[num].SetData(needItem.Key, needItem.Value);
                    icons[num].gameObject.SetActive(true);
                }
                else
                {
                    SubBuildItemIcon i = Instantiate(IconPrefab, IconTr).GetComponent<SubBuildItemIcon>();
                    i.SetData(needItem.Key, needItem.Value);
                    icons.Add(i);
                }
                num++;
            }
        }
    }
}
