using System;
using System.Collections.Generic;

namespace GameClient
{
    public static class ListAsyncExtensions
    {
        /// <summary>
        /// Runs action on the items one after another: each gets a callback to call when it is
        /// done, and the next item starts only then. onDone runs once, after the last item's
        /// callback (at once for an empty list). A second call of one callback is ignored. The
        /// list is copied first, so changing it meanwhile does not change the run.
        /// </summary>
        public static void ForEachAsync<T>(this List<T> list, Action<T, Action> action, Action onDone)
        {
            var items = new List<T>(list);
            int index = 0;
            bool inLoop = false;
            bool advance = false;
            bool finished = false;
            Action next = null;
            next = () =>
            {
                advance = true;
                // A callback made inside its own action is taken by the running loop, so a long
                // list of quick items does not deepen the stack.
                if (inLoop) return;
                inLoop = true;
                try
                {
                    while (advance)
                    {
                        advance = false;
                        if (index >= items.Count)
                        {
                            if (!finished)
                            {
                                finished = true;
                                onDone?.Invoke();
                            }
                            return;
                        }
                        var item = items[index++];
                        bool called = false;
                        action(item, () =>
                        {
                            if (called) return;
                            called = true;
                            next();
                        });
                    }
                }
                finally
                {
                    inLoop = false;
                }
            };
            next();
        }
    }
}
