// Stand-in for the UniTask package (Cysharp.Threading.Tasks): the awaitable waits the game uses. A wait
// is checked once a frame by Engine's frame loop, from the frame after it began; WaitForSeconds counts
// scaled time, so it stalls while Time.timeScale is 0.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        private static List<(Func<bool> due, Action continuation, int frame)> waiting = new List<(Func<bool>, Action, int)>();

        private readonly Func<bool> due;

        private UniTask(Func<bool> due) => this.due = due;

        public static UniTask Yield() => new UniTask(() => true);

        public static UniTask WaitUntil(Func<bool> predicate) => new UniTask(predicate);

        public static UniTask WaitForSeconds(float duration)
        {
            float left = duration;
            // The small margin absorbs float rounding in the sum of frame times.
            return new UniTask(() => (left -= Time.deltaTime) <= 1e-4f);
        }

        public Awaiter GetAwaiter() => new Awaiter(due);

        internal static void RunDue()
        {
            var checking = waiting;
            waiting = new List<(Func<bool>, Action, int)>();
            foreach (var wait in checking)
            {
                if (wait.frame < Engine.FrameCount && wait.due())
                    wait.continuation();
                else
                    waiting.Add(wait);
            }
        }

        internal static void Reset() => waiting.Clear();

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly Func<bool> due;

            internal Awaiter(Func<bool> due) => this.due = due;

            public bool IsCompleted => false;

            public void GetResult() { }

            public void OnCompleted(Action continuation) => waiting.Add((due, continuation, Engine.FrameCount));
        }
    }
}
