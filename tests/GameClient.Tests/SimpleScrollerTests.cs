using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    public class LabelCell : SimpleCellView
    {
        public object Shown;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            Shown = data;
        }
    }

    [Collection("Engine")]
    public class SimpleScrollerTests
    {
        [Fact]
        public void SetDatas_ShowsOneCellPerItem_EachFilledWithItsItem()
        {
            var go = new GameObject("List", typeof(RectTransform));
            var scroller = go.AddComponent<SimpleScroller>();
            var cell = new GameObject("Cell", typeof(RectTransform));
            cell.AddComponent<LabelCell>();
            cell.transform.SetParent(go.transform, false);
            scroller.Parameters.grid.cellPrefab = cell.GetComponent<RectTransform>();

            scroller.SetDatas(new List<string> { "a", "b", "c" });

            var shown = new List<object>();
            foreach (var label in scroller.Content.GetComponentsInChildren<LabelCell>())
            {
                shown.Add(label.Shown);
            }
            Assert.Equal(new object[] { "a", "b", "c" }, shown);
            Assert.Equal(3, scroller.GetItemsCount());
            Assert.Same(scroller.Data[1], scroller.GetCellViewsHolder(1).root.GetComponent<LabelCell>().Shown);
            Object.DestroyImmediate(go);
        }
    }
}
