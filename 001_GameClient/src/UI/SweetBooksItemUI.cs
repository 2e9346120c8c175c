/*
 * Fills one row of the book grid. The cell's data is an integer book index, and each
 * SweetBookItemUI slot receives the item at the same position.
 */
using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using DG.Tweening;
using GameClient;
using NaughtyAttributes;
using OSA;
using TMPro;
using UnityEngine;

namespace UI
{
    public class SweetBooksItemUI : SimpleCellView
    {
        [ReorderableList] public SweetBookItemUI[] Books;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            int type = (int) data;
            List<SweetItemData> datas = Client.Ins.SweetInvention.GetItemDatasInBookIndex(type);
            // Extra slots are hidden. With four Books and three items, the first three are
            // initialised and the fourth is deactivated.
            for (int i = 0; i < Books.Length; i++)
            {
                Books[i].gameObject.SetActive(datas.Count > i);
                if (datas.Count > i)
                {
                    Books[i].Init(datas[i]);
                }
            }
        }
    }
}
