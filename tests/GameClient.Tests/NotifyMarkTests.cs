using System.Collections.Generic;
using Xunit;

namespace GameClient.Tests
{
    public class NotifyMarkTests
    {
        [Fact]
        public void ParentIsOnWhileAnyChildIsOn()
        {
            var parent = new NotifyMark();
            var a = new NotifyMark();
            var b = new NotifyMark();
            a.SetParentNotify(parent);
            b.SetParentNotify(parent);

            a.ChangeNotify(true);
            b.ChangeNotify(true);
            Assert.True(parent);
            a.ChangeNotify(false);
            Assert.True(parent);
            b.ChangeNotify(false);
            Assert.False(parent);
        }

        [Fact]
        public void ChangeTravelsUpEveryLevel_AndOnChangeFiresOnlyOnAChange()
        {
            var root = new NotifyMark();
            var mid = new NotifyMark();
            var leaf = new NotifyMark();
            mid.SetParentNotify(root);
            leaf.SetParentNotify(mid);
            var seen = new List<bool>();
            root.OnChange += seen.Add;

            leaf.ChangeNotify(true);
            leaf.ChangeNotify(true);
            leaf.ChangeNotify(false);

            Assert.Equal(new[] { true, false }, seen);
        }

        [Fact]
        public void MovingALitChildMovesItsRedPoint()
        {
            var oldParent = new NotifyMark();
            var newParent = new NotifyMark();
            var child = new NotifyMark();
            child.SetParentNotify(oldParent);
            child.ChangeNotify(true);

            child.SetParentNotify(newParent);
            Assert.False(oldParent);
            Assert.True(newParent);

            child.SetParentNotify(null);
            Assert.False(newParent);
            Assert.True(child);
        }
    }
}
