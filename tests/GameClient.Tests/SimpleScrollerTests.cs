using System.Collections.Generic;
using OSA;
using UnityEngine;
using Xunit;

namespace GameClient.Tests
{
    [Collection("Engine")]
    public class SimpleScrollerTests : System.IDisposable
    {
        private readonly TestClient _client = new TestClient();

        public void Dispose()
        {
            _client.Dispose();
        }

        [Fact]
        public void SetDatas_ShowsOneCellPerItem_EachFilledWithItsItem()
        {
            // The flag list of map 1 (the shipped Flag: the default flag 1, then 2 and 3), the player's flag 2 marked.
            var go = new GameObject("List", typeof(RectTransform));
            var scroller = go.AddComponent<SimpleScroller>();
            var cell = EngineHost.Build("Flag", "UnityEngine.RectTransform", "UI.ItemFlag");
            cell.transform.SetParent(go.transform, false);
            scroller.Parameters.grid.cellPrefab = cell.GetComponent<RectTransform>();
            Client.Ins.Player.Me.Flag = 2;

            scroller.SetDatas(Client.Ins.Flag.GetFlagDatas());

            var marked = new List<bool>();
            foreach (var flag in scroller.Content.GetComponentsInChildren<UI.ItemFlag>())
            {
                marked.Add(flag.selected.activeSelf);
            }
            Assert.Equal(new[] { false, true, false }, marked);
            Assert.Equal(3, scroller.GetItemsCount());
            Assert.Same(scroller.Data[1], Client.Ins.Flag[2]);
            Object.DestroyImmediate(go);
        }
    }
}
