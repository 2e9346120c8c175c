/*
 * Builds one IntroItem for each position in an entry's text index list and picture index list.
 */
using System;
using GameClient;
using TMPro;
using UnityEngine;

namespace UI
{
    public class IntroView : MonoBehaviour
    {
        public Transform TransContent;
        public IntroItem PrefabIntroItem;
        private bool _isInited;
        public bool IsInited => _isInited;
        public void Init(FeatureManualData introData)
        {
            var list1 = introData.ContentIndexList;
            var list2 = introData.PictureIndexList;
            // The two lists are paired by position, so differing lengths log an error and leave
            // the view uninitialized with no items.
            if (list1.Count != list2.Count)
            {
                Debug.LogError($"{introData.ID}号文本数据与资源图数据数量不一致，无法使用");
                return;
            }

            for (int i = 0; i < list1.Count; i++)
            {
                var introItem = Instantiate(PrefabIntroItem, TransContent);
                introItem.Init(list1[i],list2[i]);
            }
            // IsInited becomes true only after every item has been created.
            _isInited = true;
        }
    }
}
