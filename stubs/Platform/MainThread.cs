// Part of the stand-in for the phone platform: the one UI thread, with the SynchronizationContext that
// Device.BeginInvokeOnMainThread, Device.StartTimer and TaskScheduler.FromCurrentSynchronizationContext use.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StubPlatform
{
    public sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "Main thread" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // An exception that escaped a callback (an async void handler's, for one); a phone would crash.
                    Console.Error.WriteLine("Unhandled on the main thread: " + e);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => { d(state); return 0; });
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the function on the main thread and waits for its result.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();

            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException("Failed on the main thread: " + error.Message, error);
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke(() => { action(); return 0; });
        }
    }
}
