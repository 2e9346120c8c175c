using System;
using System.Collections.Generic;
using Xunit;

namespace GameClient.Tests
{
    public class ForEachAsyncTests
    {
        [Fact]
        public void Finishes_OnlyAfterEveryItemsCallback_InOrder()
        {
            var pending = new List<Action>();
            var started = new List<int>();
            bool done = false;

            new List<int> { 1, 2, 3 }.ForEachAsync((item, fin) =>
            {
                started.Add(item);
                pending.Add(fin);
            }, () => done = true);

            // The next item starts only when the current one calls back.
            Assert.Equal(new[] { 1 }, started);
            pending[0]();
            pending[1]();
            Assert.Equal(new[] { 1, 2, 3 }, started);
            Assert.False(done);

            pending[2]();
            Assert.True(done);
        }

        [Fact]
        public void ItemsThatFinishAtOnce_AndTheEmptyList_CallOnDoneOnce()
        {
            int doneCount = 0;
            var list = new List<int>();
            for (int i = 0; i < 10000; i++) list.Add(i);
            int sum = 0;

            list.ForEachAsync((item, fin) => { sum += item; fin(); fin(); }, () => doneCount++);
            new List<string>().ForEachAsync((item, fin) => fin(), () => doneCount++);

            Assert.Equal(49995000, sum);
            Assert.Equal(2, doneCount);
        }
    }
}
