using System.Collections.Generic;
using UnityEngine;
using XUI;
using Xunit;

namespace GameClient.Tests
{
    public class TestStack : UIMod<TestStack>
    {
    }

    /// <summary>
    /// Writes every stack event it gets into the test's log as "name:event".
    /// </summary>
    public class StackRecorder : XUI.UIBehaviour
    {
        public static readonly List<string> Log = new List<string>();

        private string Name
        {
            get { return gameObject.name.Replace("(Clone)", ""); }
        }

        public override void OnUIShow(params object[] args)
        {
            Log.Add(Name + ":show" + (args.Length > 0 ? "(" + args[0] + ")" : ""));
        }

        public override void OnUIClose()
        {
            Log.Add(Name + ":close");
        }

        public override void OnUIPause(bool cover)
        {
            Log.Add(Name + (cover ? ":covered" : ":paused"));
        }

        public override void OnUIResume(bool fromCover)
        {
            Log.Add(Name + (fromCover ? ":uncovered" : ":resumed"));
        }
    }

    [Collection("Engine")]
    public class UIStackTests : System.IDisposable
    {
        private readonly TestStack _stack;
        private readonly GameObject _root;

        public UIStackTests()
        {
            StackRecorder.Log.Clear();
            // The stack's UIPool is made beside it, under the same root.
            _root = new GameObject("StackRoot");
            _stack = new GameObject("Stack").AddComponent<TestStack>();
            _stack.transform.SetParent(_root.transform, false);
        }

        public void Dispose()
        {
            Object.DestroyImmediate(_root);
        }

        private List<GameObject> Prefabs(params string[] names)
        {
            var list = new List<GameObject>();
            foreach (var name in names)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                go.AddComponent<StackRecorder>();
                go.transform.SetParent(_root.transform, false);
                list.Add(go);
            }
            return list;
        }

        [Fact]
        public void Overlay_StacksGroupsOnOnePageAndShowsAtOnce()
        {
            var main = _stack.Overlay(Prefabs("Main"), 1);
            var dialog = _stack.Overlay(Prefabs("Dialog"));

            Assert.Equal(new[] { "Main:show(1)", "Main:paused", "Dialog:show" }, StackRecorder.Log);
            Assert.Equal(1, _stack.PagesCount);
            Assert.Equal(2, _stack.Pages.Peek().Count);
            Assert.Same(dialog, _stack.Pages.Peek().Last.Value);
            Assert.True(_stack.IsOverlayMainDialog());
            Assert.Equal(2, _stack.transform.childCount);
            Assert.NotSame(main, dialog);
        }

        [Fact]
        public void Cover_OpensANewPageAndBackUncoversTheOldOne()
        {
            _stack.Overlay(Prefabs("Main"));
            _stack.Cover(Prefabs("Board"), false, "x");
            Assert.Equal(2, _stack.PagesCount);
            Assert.Equal(new[] { "Main:show", "Main:covered", "Board:show(x)" }, StackRecorder.Log);

            StackRecorder.Log.Clear();
            _stack.Back();
            Assert.Equal(new[] { "Board:close", "Main:uncovered" }, StackRecorder.Log);
            Assert.Equal(1, _stack.PagesCount);
            Assert.False(_stack.IsOverlayMainDialog());
        }

        [Fact]
        public void Back_ClosesTheNewestGroupAndResumesTheOneBelow()
        {
            _stack.Overlay(Prefabs("Main"));
            _stack.Overlay(Prefabs("A", "B"));
            StackRecorder.Log.Clear();

            _stack.Back(true);

            Assert.Equal(new[] { "A:close", "B:close", "Main:resumed" }, StackRecorder.Log);
            Assert.Single(_stack.Pages.Peek());
        }

        [Fact]
        public void BackTo_ClosesInOrderDownToTheGroupAndResumesItOnce()
        {
            var main = _stack.Overlay(Prefabs("Main"));
            _stack.Overlay(Prefabs("Dialog"));
            _stack.Cover(Prefabs("Board"));
            _stack.Overlay(Prefabs("Tip"));
            StackRecorder.Log.Clear();

            _stack.BackTo(main, true);

            Assert.Equal(new[] { "Tip:close", "Board:close", "Dialog:close", "Main:uncovered" }, StackRecorder.Log);
            Assert.Same(main, _stack.Pages.Peek().Last.Value);
            Assert.Equal(1, System.Linq.Enumerable.Sum(_stack.Pages, p => p.Count));
        }

        [Fact]
        public void BackTo_NullClosesEverything()
        {
            _stack.Overlay(Prefabs("Main"));
            _stack.Cover(Prefabs("Board"));

            _stack.BackTo(null, true);

            Assert.Equal(0, _stack.PagesCount);
            Assert.Contains("Main:close", StackRecorder.Log);
        }

        [Fact]
        public void Back_KeepsTheInstanceInThePoolForTheNextOpen()
        {
            var prefab = Prefabs("Dialog");
            var first = System.Linq.Enumerable.First(_stack.Overlay(prefab)).gameObject;
            _stack.Back();
            Assert.False(first.activeSelf);

            var second = System.Linq.Enumerable.First(_stack.Overlay(prefab)).gameObject;

            Assert.Same(first, second);
            Assert.True(second.activeSelf);
            Assert.Same(_stack.transform, second.transform.parent);
        }
    }
}
