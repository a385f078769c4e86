// Stand-in for Firebase.Extensions: task continuations that run on the engine's thread at the start of the next frame.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation) =>
            OnMainThread(task, () => continuation(task));

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            OnMainThread(task, () => continuation(task));

        // The returned task completes after the continuation ran, and faults if it threw (the error is also logged).
        static Task OnMainThread(Task task, Action run)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action post = () => Engine.Post(() =>
            {
                try { run(); done.SetResult(true); }
                catch (Exception e) { Debug.LogError(e); done.SetException(e); }
            });
            if (task.IsCompleted) post();
            else task.ContinueWith(_ => post(), TaskScheduler.Default);
            return done.Task;
        }
    }
}
