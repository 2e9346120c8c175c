/*
 * Drives the dialog stack from the main screen that is left once the first guide ends. Overlay
 * adds a group to the current page, Cover pushes a new page, and Back or BackTo closes groups from
 * the newest down. Pages is a stack of pages, and each page is a linked list of groups whose Last
 * is the top one. Every test opens the same VipAreaLockDialog, so its Ins shows whether an
 * instance is alive.
 */
using Game;
using UI;
using XUI;
using Xunit;

namespace GameClient.Tests
{
    /// <summary>The dialog stack (ModMenu) of the started client, at its main screen, with the shipped dialogs.</summary>
    [Collection("Engine")]
    public class UIStackTests : System.IDisposable
    {
        private readonly JobsAWorld _w = new JobsAWorld();
        private readonly ModMenu _stack = ModMenu.Ins;
        private readonly UIGroup _main;

        public UIStackTests()
        {
            _w.EndFirstGuide();
            // The main group is the last entry of the only page, captured before any dialog opens,
            // and later tests compare against it.
            _main = _stack.Pages.Peek().Last.Value;
        }

        public void Dispose()
        {
            _w.Dispose();
        }

        private static UIGroup Lock()
        {
            return ModMenu.Ins.Overlay(new[] { "UI/VipArea/VipAreaLockDialog" }, 990);
        }

        [Fact]
        public void Overlay_StacksGroupsOnOnePageAndShowsAtOnce()
        {
            Assert.Equal(1, _stack.PagesCount);
            var dialog = Lock();

            Assert.Equal(1, _stack.PagesCount);
            Assert.Equal(2, _stack.Pages.Peek().Count);
            Assert.Same(dialog, _stack.Pages.Peek().Last.Value);
            Assert.True(_stack.IsOverlayMainDialog());
            Assert.True(VipAreaLockDialog.Ins.gameObject.activeSelf);
            // Overlay leaves the main dialog active beneath the new one.
            Assert.True(MainDialog.Ins.gameObject.activeSelf);
        }

        private static UIGroup Page()
        {
            // Unlike Overlay, Cover starts a new page on top of the current one.
            return ModMenu.Ins.Cover(new[] { "UI/VipArea/VipAreaLockDialog" }, false, 990);
        }

        [Fact]
        public void Cover_OpensANewPageAndBackUncoversTheOldOne()
        {
            Page();
            Assert.Equal(2, _stack.PagesCount);
            Assert.True(VipAreaLockDialog.Ins.gameObject.activeSelf);

            _stack.Back();
            Assert.Equal(1, _stack.PagesCount);
            Assert.False(_stack.IsOverlayMainDialog());
            Assert.Same(_main, _stack.Pages.Peek().Last.Value);
        }

        [Fact]
        public void Back_ClosesTheNewestGroupAndResumesTheOneBelow()
        {
            Lock();
            _stack.Back(true);

            // The test compares with == rather than Assert.Null because a destroyed Unity object
            // equals null only through its overloaded operator.
            Assert.True(VipAreaLockDialog.Ins == null);
            Assert.Single(_stack.Pages.Peek());
            Assert.Same(_main, _stack.Pages.Peek().Last.Value);
        }

        [Fact]
        public void BackTo_ClosesInOrderDownToTheGroupAndResumesItOnce()
        {
            Lock();
            Page();
            Lock();
            // The four groups are main and a lock on the first page, then the covered lock with a
            // second lock overlaid on the new page.
            Assert.Equal(4, System.Linq.Enumerable.Sum(_stack.Pages, p => p.Count));

            _stack.BackTo(_main, true);

            Assert.Same(_main, _stack.Pages.Peek().Last.Value);
            Assert.Equal(1, System.Linq.Enumerable.Sum(_stack.Pages, p => p.Count));
            Assert.True(VipAreaLockDialog.Ins == null);
        }

        [Fact]
        public void BackTo_NullClosesEverything()
        {
            Page();

            _stack.BackTo(null, true);

            // A null target closes every page, the main screen's included.
            Assert.Equal(0, _stack.PagesCount);
        }

        [Fact]
        public void Back_DestroysTheInstance_TheNextOpenIsAFreshOne()
        {
            var first = System.Linq.Enumerable.First(Lock()).gameObject;
            _stack.Back();
            // Back without true only deactivates the old object, and its destruction comes later,
            // which the pump at the end waits for.
            Assert.False(first.activeSelf);

            var second = System.Linq.Enumerable.First(Lock()).gameObject;

            Assert.NotSame(first, second);
            Assert.True(second.activeSelf);
            // The fresh instance is parented under the stack's own transform.
            Assert.Same(_stack.transform, second.transform.parent);
            TestClient.Pump(() => first == null);
        }
    }
}
