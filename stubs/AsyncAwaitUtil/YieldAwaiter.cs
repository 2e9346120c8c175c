// Stand-in for the async/await helper plug-in that makes Unity yield instructions awaitable (outside library,
// not served by NuGet): only `await new WaitUntil(...)`, which the project calls. The wait runs as a coroutine
// on a hidden object (made on first use, kept across scenes), so the code after the await resumes on the
// player loop once the instruction stops waiting.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class IEnumeratorAwaitExtensions
{
    public static YieldInstructionAwaiter GetAwaiter(this WaitUntil instruction)
    {
        return new YieldInstructionAwaiter(instruction);
    }
}

public sealed class YieldInstructionAwaiter : INotifyCompletion
{
    readonly object _instruction;
    bool _done;

    public YieldInstructionAwaiter(object instruction) { _instruction = instruction; }

    public bool IsCompleted { get { return _done; } }

    public void GetResult() { }

    public void OnCompleted(Action continuation)
    {
        AwaitRunner.Ins.StartCoroutine(Wait(continuation));
    }

    IEnumerator Wait(Action continuation)
    {
        yield return _instruction;
        _done = true;
        continuation();
    }

    sealed class AwaitRunner : MonoBehaviour
    {
        static AwaitRunner s_Ins;

        public static AwaitRunner Ins
        {
            get
            {
                if (s_Ins == null)
                {
                    var go = new GameObject("[AsyncAwait]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_Ins = go.AddComponent<AwaitRunner>();
                }
                return s_Ins;
            }
        }
    }
}
