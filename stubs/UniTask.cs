// Small working replacement for UniTask (Cysharp.Threading.Tasks): an awaitable task type for async
// methods, and waits that the stand-in frame loop checks once a frame.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks;

[AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
public readonly struct UniTask
{
    readonly Task task;

    internal UniTask(Task task) => this.task = task;

    public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

    public static UniTask WaitUntil(Func<bool> predicate)
    {
        var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Engine.hooks.Add(() =>
        {
            if (!predicate())
            {
                return true;
            }
            done.SetResult(true);
            return false;
        });
        return new UniTask(done.Task);
    }

    public static UniTask WaitForSeconds(float duration)
    {
        float end = Time.time + duration;
        return WaitUntil(() => Time.time >= end - 1e-4f);
    }
}

/// <summary>Lets <c>async UniTask</c> methods build on the framework's task builder.</summary>
public struct UniTaskMethodBuilder
{
    AsyncTaskMethodBuilder builder;

    public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
    public UniTask Task => new UniTask(builder.Task);
    public void Start<T>(ref T machine) where T : IAsyncStateMachine => builder.Start(ref machine);
    public void SetStateMachine(IAsyncStateMachine machine) => builder.SetStateMachine(machine);
    public void SetResult() => builder.SetResult();
    public void SetException(Exception exception) => builder.SetException(exception);

    public void AwaitOnCompleted<A, T>(ref A awaiter, ref T machine) where A : INotifyCompletion where T : IAsyncStateMachine =>
        builder.AwaitOnCompleted(ref awaiter, ref machine);

    public void AwaitUnsafeOnCompleted<A, T>(ref A awaiter, ref T machine) where A : ICriticalNotifyCompletion where T : IAsyncStateMachine =>
        builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
}

public static class UnityAsyncExtensions
{
    /// <summary>The stand-in loads a scene at once, so the operation is already complete.</summary>
    public static TaskAwaiter GetAwaiter(this AsyncOperation operation) => Task.CompletedTask.GetAwaiter();
}
