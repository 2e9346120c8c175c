/*
 * Serializes game dialogs so they open one at a time when the UI is free. Enqueue records each
 * request by name and reorders the whole queue by DialogType. TryDequeue then shows the head only
 * when loading is not in progress and no task page or stacked menu page is open. Further attempts
 * come from TryDequeue itself, DelayCheckDialogQueue or the gudieTask setter. The module saves no
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Google.Protobuf;
using UI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// One pending dialog: the name used for duplicate checks, its priority type, and the callback
    /// that opens it.
    /// </summary>
    public struct DialogAction
    {
        public string name;
        public DialogType type;
        public Action cb;

        public DialogAction(string name, Action cb, DialogType type)
        {
            this.name = name;
            this.type = type;
            this.cb = cb;
        }

        public void Show()
        {
            cb();
        }
    }

    public class DialogQueueModule : BaseModule
    {
        /// <summary>
        /// Names of queued dialogs, kept alongside dialogQueue for the openOne check. The same name
        /// can appear more than once.
        /// </summary>
        List<string> _dialogList = new List<string>();
        Queue<DialogAction> dialogQueue = new Queue<DialogAction>();
        private bool _gudieTask;
        public void InitJson(JObject json)
        {
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            cb?.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
            _dialogList.Clear();
            dialogQueue.Clear();
        }

        /// <summary>
        /// Setting true runs one TryDequeue and then resets the flag at once, so reading it
        /// afterwards gives false. Setting false does nothing else.
        /// </summary>
        public bool gudieTask
        {
            get => _gudieTask;
            set
            {
                _gudieTask = value;
                if (_gudieTask)
                {
                    TryDequeue();
                    _gudieTask = false;
                }
            }
        }

        public int queueCount => dialogQueue.Count;

        /// <summary>
        /// With openOne set, a request is dropped if a dialog of the same name is already queued.
        /// Without it, duplicates are queued.
        /// </summary>
        public void Enqueue(Action cb, DialogType type = DialogType.First, string dialogName = "Default", bool openOne = false)
        {
            if (openOne && _dialogList.Contains(dialogName)) return;
            _dialogList.Add(dialogName);
            var action = new DialogAction(dialogName, cb, type);
            dialogQueue.Enqueue(action);
            Sort(action);
            TryDequeue();
        }

        public void TryDequeue()
        {
            // While loading is in progress, the attempt is retried through Utility.Delay with a
            // delay of 1, and keeps retrying until loading ends.
            if (Client.IsLoadingInited)
            {
                Utility.Ins.Delay(() => { TryDequeue(); }, 1);
            }
            else
            {
                if (queueCount > 0)
                {
                    var peak = dialogQueue.Peek();

                    // At most one dialog is shown per call; the next one waits for another
                    // TryDequeue.
                    if (CheckExist())
                    {
                        var next = dialogQueue.Dequeue();
                        next.Show();
                        // Removes one occurrence of the name, so the openOne check lets that name
                        // through again.
                        _dialogList.Remove(next.name);
                    }
                }
            }
        }

        public void DelayCheckDialogQueue()
        {
            Client.Ins.StartCoroutine(CheckDialogQueue());
        }

        IEnumerator CheckDialogQueue()
        {
            // Waits one frame before trying, so UI changes made in the current frame take effect
            // first.
            yield return 0;
            TryDequeue();
        }

        /// <summary>
        /// Rebuilds the queue in the order GrowUp, then First, then Second, then Guide. Each bucket
        /// keeps arrival order, so queued [Second A, First B, GrowUp C] becomes [C, B, A].
        /// </summary>
        public void Sort(DialogAction dialogAction)
        {
            var queue0 = new Queue<DialogAction>();
            var queue1 = new Queue<DialogAction>();
            var queue2 = new Queue<DialogAction>();
            var queue3 = new Queue<DialogAction>();
            for (int i = dialogQueue.Count - 1; i >= 0; i--)
            {
                var item = dialogQueue.Dequeue();
                if (item.type == DialogType.Guide)
                {
                    queue2.Enqueue(item);
                }
                else if (item.type == DialogType.First)
                {
                    queue0.Enqueue(item);
                }
                else if (item.type == DialogType.Second)
                {
                    queue1.Enqueue(item);
                }
                else if (item.type == DialogType.GrowUp)
                {
                    queue3.Enqueue(item);
                }
            }

            for (int i = queue3.Count - 1; i >= 0; i--)
            {
                dialogQueue.Enqueue(queue3.Dequeue());
            }

            for (int i = queue0.Count - 1; i >= 0; i--)
            {
                dialogQueue.Enqueue(queue0.Dequeue());
            }

            for (int i = queue1.Count - 1; i >= 0; i--)
            {
                dialogQueue.Enqueue(queue1.Dequeue());
            }

            for (int i = queue2.Count - 1; i >= 0; i--)
            {
                dialogQueue.Enqueue(queue2.Dequeue());
            }
        }

        /// <summary>
        /// The head may open only when no ModTask UI is present, the top entry on the ModMenu page
        /// stack holds at most one page, and the stack holds at most one entry.
        /// </summary>
        private bool CheckExist()
        {
            if (XUI.UIMod<ModTask>.Ins.Count > 0 || XUI.UIMod<ModMenu>.Ins.Pages.Peek().Count > 1 || XUI.UIMod<ModMenu>.Ins.Pages.Count > 1)
            {
                return false;
            }

            return true;
        }
    }
}
