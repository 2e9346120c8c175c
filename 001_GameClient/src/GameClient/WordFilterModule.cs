/*
 * Holds two client modules built on BaseModule. WordFilterModule loads a list with one word per
 * line from the "WordFilter" text resource when Ready runs. Filter then uses that list to find or
 * mask words whose letters appear in order in a text, with at most filter_deep characters between
 * neighbouring letters. WorkerModule keeps a queue of idle Worker objects capped by GetWorkerNum,
 * plus a separate queue of fast workers. Callers take workers with UseWorker or EmployFastWorker,
 * and the add, remove, init and use methods announce queue changes through the static
 * WorkerOnChangeEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net.WebSockets;
using TMPro;
using Google.Protobuf;
using System.Security.Cryptography;
using XPlugin.Data.Json;
using System.Linq;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Update;
using Debug = UnityEngine.Debug;

namespace GameClient
{
    using Game;

    public class WordFilterModule : BaseModule
    {
        /// <summary>
        /// This stays null until the Ready load callback has run, and Filter returns false without
        /// matching while it is null.
        /// </summary>
        private string[] filterWords;

     

        const string txtName = "WordFilter";

        /// <summary>
        /// Invokes the callback at once, and a null callback is allowed.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {

            cb?.Invoke();
        }



        public void InitJson(JObject json)
        {

        }

        public void InitProtobuf(ByteString msg)
        {

        }

        public void Ready()
        {
            // The load completes asynchronously, so Filter can run before the list is set. Only
            // "\r\n" separates entries, and blank lines become empty entries that Filter skips.
            UResources.LoadAsync<TextAsset>(txtName, txtObj =>
            {
                TextAsset ta = txtObj;
                if (ta != null)
                {
                    string content = ta.text;
                    string[] words = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    filterWords = words;
                }
            });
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
        }

        /// <summary>
        /// 检测敏感词
        /// </summary>
        /// <param name="content"></param>
        /// <param name="result_str"></param>
        /// <param name="filter_deep">过滤深度</param>
        /// <param name="check_only">是否只检查</param>
        /// <param name="bTrim">是否掐头去尾</param>
        /// <param name="replace_str">替换字符</param>
        /// <returns></returns>
        public bool Filter(string content, out string result_str, int filter_deep = 1, bool check_only = false, bool bTrim = false, string replace_str = "*")
        {
            // Matches each word as an in-order sequence of letters in the text, ignoring case,
            // with at most filter_deep characters between consecutive matched letters. For
            // example, with filter_deep 1 the word "ab" matches "a-b" (indices 0 and 2), masking
            // all three characters to "***", but it does not match "a--b". Returns true if any
            // word matched, and with check_only it returns at the first match without masking.
            string[] words = filterWords;
            string cache_str = content;
            if (bTrim)
                cache_str = cache_str.Trim();
            // This is set before the null check, so callers get the input, trimmed if bTrim is
            // set, when no list is loaded.
            result_str = cache_str;
            if (words == null)
            {
                return false;
            }
            bool return_value = false;
            foreach (var filter_word in words)
            {
                // Occurrences of replace_str are removed from the list entry first, and entries
                // left empty are skipped.
                string org_filter_word = filter_word.Replace(replace_str, "");
                if (org_filter_word.Length == 0)
                    continue;

                bool enable = true;
                int search_start = 0;
                while (enable)
                {
                    int first_index = -1;
                    // Starting one before search_start makes the first IndexOf begin exactly at
                    // search_start.
                    int last_index = search_start - 1;
                    bool retry = false;
                    for (int j = 0; j < org_filter_word.Length; j++)
                    {
                        string filter_letter = org_filter_word.Substring(j, 1);
                        if (filter_letter == replace_str)
                            continue;
                        // Stops this word when no characters remain after the last matched letter.
                        if (last_index + 1 >= cache_str.Length)
                        {
                            enable = false;
                            break;
                        }
                        int index = cache_str.IndexOf(filter_letter, last_index + 1, StringComparison.OrdinalIgnoreCase);
                        if (index == -1)
                        {
                            enable = false;
                            break;
                        }
                        else
                        {
                            // The first letter has no gap limit. For example, with filter_deep 1,
                            // a previous letter at 3 and a next letter at 6 give 6 - 3 = 3 > 2, so
                            // the word is retried from one character after its first matched
                            // letter.
                            if (j > 0 && index - last_index > filter_deep + 1)
                            {
                                retry = true;
                                break;
                            }
                            last_index = index;
                            if (first_index == -1)
                                first_index = index;
                        }
                    }
                    if (retry)
                    {
                        search_start = first_index + 1;
                        continue;
                    }
                    if (enable)
                    {
                        if (check_only)
                            return true;
                        // After masking, the scan restarts from the start of the updated text, so
                        // each later occurrence of the same word is masked too.
                        search_start = 0;
                        return_value = true;
                        string first_str = cache_str.Substring(0, first_index);
                        string end_str = "";
                        // Appends one replace_str per masked character, so a replace_str longer
                        // than one character makes the result longer than the input.
                        for (int l = first_index; l <= last_index; l++)
                        {
                            first_str += replace_str;
                        }
                        end_str = cache_str.Substring(last_index + 1);
                        cache_str = first_str + end_str;
                    }
                }

            }
            result_str = cache_str;
            return return_value;
        }
    }



    /// <summary>
    /// 工人管理类
    /// </summary>
    public class WorkerModule : BaseModule
    {
        //当前最大生产工人数量
        public int WORKERDEFNUM = 2;

        //工人队列
        public Queue<Worker> worksQuene = new Queue<Worker>();

        /// <summary>
        /// Fast workers are kept apart from the idle queue, and no cap is applied to them here.
        /// </summary>
        public Queue<Worker> fastWorksQuene = new Queue<Worker>();

        public bool CanUseWorker()
        {
            // Reads the queue of the Client.Ins.Worker instance rather than this object's own
            // field.
            return Client.Ins.Worker.worksQuene.Count > 0;
        }

        public int GetWorkerNum()
        {
            // Capacity is WORKERDEFNUM plus one while the shop reports the month card as open, for
            // example 2 + 1 = 3.
            int workerNum = WORKERDEFNUM;

            if (Client.Ins.Shop.GetMonthBCardIsOpen())
            {
                workerNum += 1;
            }

            return workerNum;
        }

        /// <summary>
        /// 初始化工人队列
        /// </summary>
        public void InitWokers()
        {
            {
                // Resetting the static OutWorkerNum first means the cap check in WorkerEnQuene
                // counts only queued workers during the fill.
                OutWorkerNum = 0;
                int num = GetWorkerNum();
                if (worksQuene.Count < num)
                {
                    for (int i = worksQuene.Count; i < num; i++)
                    {
                        Worker worker = new Worker();

                        WorkerEnQuene(worker);
                    }
                }
                else if (worksQuene.Count > num)
                {
                    // Dequeues Count - num workers from the front. For example, 4 queued with a
                    // capacity of 2 removes two.
                    for (int i = worksQuene.Count; i > num; i--)
                    {
                        worksQuene.Dequeue();
                    }
                }

                WorkerOnChangeEvent?.Trigger();
            }

        }

        public static readonly ClientEvent WorkerOnChangeEvent = new ClientEvent();

        public void FreshWorker()
        {
            WorkerOnChangeEvent?.Trigger();
        }

        //入队
        public void WorkerEnQuene(Worker worker)
        {
            worksQuene.Enqueue(worker);

            // Keeps OutWorkerNum plus the queued workers within GetWorkerNum by dropping the
            // oldest queued worker, removing at most one per call. For example, with capacity 3,
            // OutWorkerNum 1 and 3 queued after the enqueue, 4 > 3, so one is removed.
            if (OutWorkerNum + worksQuene.Count > GetWorkerNum())
            {
                worksQuene.Dequeue();
            }
        }

        public static bool AxIsUse = false;

        //出队
        public Worker WorkerDeQuene()
        {
            // Queue.Dequeue throws InvalidOperationException on an empty queue, so the queue must
            // hold a worker, and UseWorker checks Count first.
            return worksQuene.Dequeue();
        }

        //快速队列
        public void FastWorkEnQuene(Worker worker)
        {
            fastWorksQuene.Enqueue(worker);
        }



        public Worker FastWorkerDeQuene()
        {
            return fastWorksQuene.Dequeue();
        }

        /// <summary>
        /// 增加工人
        /// </summary>
        public void AddWoker(int amount = 1)
        {
            for (int i = 0; i < amount; i++)
            {
                Worker worker = new Worker();

                WorkerEnQuene(worker);
            }
            WorkerOnChangeEvent?.Trigger();

        }

        /// <summary>
        /// 减少工人
        /// </summary>
        public void RecWoker(int amount = 1)
        {
            // The floor is WORKERDEFNUM, not GetWorkerNum, and only the count before removal is
            // checked. So amount must not exceed the queued count, or WorkerDeQuene throws.
            if (Client.Ins.Worker.worksQuene.Count <= Client.Ins.Worker.WORKERDEFNUM)
            {
                Debug.Log("当前无法减少工人");
                return;
            }

            for (int i = 0; i < amount; i++)
            {
                WorkerDeQuene();
            }

            WorkerOnChangeEvent?.Trigger();
        }


        /// <summary>
        /// 使用工人
        /// </summary>
        public Worker UseWorker()
        {
            // Returns null when no worker is idle. Otherwise the change event fires first, then
            // every ongoing UseWorker task ID from the task module is notified, then
            // EventOnUseWorker2.
            if (worksQuene.Count > 0)
            {
                Worker worker = WorkerDeQuene();

                WorkerOnChangeEvent?.Trigger();
                var taskIds = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.UseWorker);
                for (int i = 0; i < taskIds.Count; i++)
                {
                    TaskEvent.EventOnUseWorker.Trigger(taskIds[i]);
                }

                TaskEvent.EventOnUseWorker2.Trigger();

                return worker;
            }

            return null;
        }


        /// <summary>
        /// This count is static, so all instances share it, and both capacity checks add it to the
        /// queue size.
        /// </summary>
        public static int OutWorkerNum = 0;

        /// <summary>
        /// 使用工人
        /// </summary>
        public Worker UseWorker(Vector3 pos, bool isHideWorker, int sortOrder, Transform target = null, bool isBuild = false)
        {
            if (worksQuene.Count > 0)
            {
                // Trims one queued worker if the total exceeds capacity, for example after
                // GetWorkerNum has dropped. This trim can empty the queue, which is why Count is
                // checked again below.
                if (OutWorkerNum + worksQuene.Count > GetWorkerNum())
                {
                    worksQuene.Dequeue();
                }
            }

            if (worksQuene.Count > 0)
            {

                Worker worker = WorkerDeQuene();
                worker.Work(pos, isHideWorker, sortOrder, target, isBuild);


                WorkerOnChangeEvent?.Trigger();
                var taskIds = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.UseWorker);
                for (int i = 0; i < taskIds.Count; i++)
                {
                    TaskEvent.EventOnUseWorker.Trigger(taskIds[i]);
                }

                TaskEvent.EventOnUseWorker2.Trigger();

                return worker;
            }

            return null;
        }


        /// <summary>
        /// 雇佣工人
        /// </summary>
        public Worker EmployFastWorker(Vector3 v3, Transform parent, int sortOrder)
        {
            // Throws InvalidOperationException when the fast queue is empty. The local game data
            // is saved only after the worker has been set up.
            Worker worker = fastWorksQuene.Dequeue();
            worker.EmployFastWorker(v3, sortOrder, parent);

            Client.Ins.SaveLocalGameData(false);

            return worker;
        }


        /// <summary>
        /// Invokes the callback at once, and a null callback is allowed.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {

            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {

        }

        public void InitProtobuf(ByteString msg)
        {

        }

        public void Ready()
        {
           
        }

        public void Destroy()
        {

        }

        public string ToJsonKey()
        {
            return "";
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
        }
    }
}
