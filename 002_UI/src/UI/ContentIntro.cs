/*
 * Builds one tab button and one intro view for each feature manual entry of the set Type, ordered
 * by SequenceIndex. Tapping a tab shows only its paired view. Each view is filled the first time
 * it is shown, and the first tab opens by itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using System.Linq;

namespace UI
{
    public class ContentIntro : MonoBehaviour
    {
        public IntroTabBtn PrefabTabBtn;
        public Transform TransTabContent;

        public IntroView PrefabIntroView;
        public Transform TransContent;

        public FeatureType Type;

        List<IntroTabBtn> _allTabBtn = new List<IntroTabBtn>();
        List<IntroView> _allContent = new List<IntroView>();

        List<FeatureManualData> _allIntroData = new List<FeatureManualData>();

        private void Start()
        {
            _allIntroData = Client.Ins.FeatureManual.GetDataByType(Type);
            // Sorts ascending by SequenceIndex, so the entry with the smallest index becomes the
            // first tab.
            _allIntroData.Sort((data1, data2) => { return data1.SequenceIndex.CompareTo(data2.SequenceIndex); });

            Init();
        }

        private void Init()
        {
            foreach (var introData in _allIntroData)
            {
                var tabBtn = Instantiate(PrefabTabBtn, TransTabContent);
                _allTabBtn.Add(tabBtn);

                // A TitleIndex of -1 logs an error and labels the tab "-1" instead of building a
                // FeatureManual_Title_ key.
                if (introData.TitleIndex == -1)
                {
                    Debug.LogError(string.Format("{0}号标题数据出错，无法使用", introData.ID));
                    tabBtn.Init("-1");
                }
                else
                {
                    tabBtn.Init(string.Format("FeatureManual_Title_{0}", introData.TitleIndex).T());
                }

                var introView = Instantiate(PrefabIntroView, TransContent);
                _allContent.Add(introView);

                // The lambda captures this iteration's button, view and data. foreach gives each
                // pass its own variable, so every tab opens its own view.
                tabBtn.BtnCtrl.onClick.AddListener(() =>
                {
                    CancelSelectAllTabBtn();
                    tabBtn.Select();
                    HideAllContent();
                    introView.gameObject.SetActive(true);
                    // IsInited lets a view skip Init when it is shown again.
                    if (!introView.IsInited)
                    {
                        introView.Init(introData);
                    }
                });
            }

            CancelSelectAllTabBtn();
            // Requires at least one entry; with an empty list, index 0 throws
            // ArgumentOutOfRangeException.
            _allTabBtn[0].Select();
            HideAllContent();
            _allContent[0].gameObject.SetActive(true);
            if (!_allContent[0].IsInited)
            {
                _allContent[0].Init(_allIntroData[0]);
            }
        }

        public void CancelSelectAllTabBtn()
        {
            foreach (var btn in _allTabBtn)
            {
                btn.CanCelSelect();
            }
        }

        public void HideAllContent()
        {
            foreach (var content in _allContent)
            {
                content.gameObject.SetActive(false);
            }
        }
    }
}
