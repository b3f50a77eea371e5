// Stand-in for Android.OS.Looper / Handler: the one main-thread message queue of the device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// The main thread's message queue. <see cref="PrepareMainLooper"/> makes the calling thread the
    /// main thread and installs a SynchronizationContext that posts to this queue.
    /// </summary>
    public sealed class Looper
    {
        static Looper s_main;
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly List<Timer> _timers = new List<Timer>();
        long _lastActivity;
        bool _quit;

        Looper(Thread thread)
        {
            Thread = thread;
        }

        public static Looper MainLooper => s_main;

        public Thread Thread { get; }

        internal bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary>Milliseconds since an item was last posted or run.</summary>
        internal long IdleMs => _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastActivity);

        internal int Pending
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>Called when a posted item throws; Android would end the process.</summary>
        internal static Action<Exception> UnhandledException;

        /// <summary>
        /// Makes the calling thread the main thread with a fresh, empty queue; the previous looper's
        /// items and timers are dropped.
        /// </summary>
        public static void PrepareMainLooper()
        {
            var old = s_main;
            if (old != null)
            {
                old.Quit();
                lock (old._timers)
                {
                    old._timers.ForEach(t => t.Dispose());
                    old._timers.Clear();
                }
            }
            s_main = new Looper(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(s_main));
        }

        public static Looper MyLooper() => s_main != null && s_main.IsCurrentThread ? s_main : null;

        /// <summary>Posts the action to the main queue; runs it now while there is no main thread.</summary>
        internal static void Run(Action action)
        {
            var main = s_main;
            if (main != null)
            {
                main.Post(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>Runs the queue on the main thread until <see cref="Quit"/>.</summary>
        public static void Loop()
        {
            var looper = MyLooper() ?? throw new InvalidOperationException("Loop must run on the main thread");
            while (!looper._quit)
            {
                looper.RunOne(100);
            }
        }

        public void Quit()
        {
            _quit = true;
            lock (_queue)
            {
                _queue.Clear();
                Monitor.PulseAll(_queue);
            }
        }

        internal void Post(Action action)
        {
            lock (_queue)
            {
                if (_quit)
                {
                    return;
                }
                _queue.Enqueue(action);
                Interlocked.Exchange(ref _lastActivity, _clock.ElapsedMilliseconds);
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>Posts after a delay (a real timer); dropped if this looper has quit by then.</summary>
        internal void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_timers)
                {
                    _timers.Remove(timer);
                }
                timer.Dispose();
                Post(action);
            });
            lock (_timers)
            {
                _timers.Add(timer);
            }
            var ms = (long)Math.Max(0, delay.TotalMilliseconds);
            timer.Change(ms, Timeout.Infinite);
        }

        /// <summary>Counts as activity now (a command just ran outside the queue).</summary>
        internal void Touch() => Interlocked.Exchange(ref _lastActivity, _clock.ElapsedMilliseconds);

        /// <summary>Runs one queued item, waiting up to <paramref name="waitMs"/> for one.</summary>
        internal bool RunOne(int waitMs)
        {
            Action action;
            lock (_queue)
            {
                if (_queue.Count == 0 && waitMs > 0 && !_quit)
                {
                    Monitor.Wait(_queue, waitMs);
                }
                if (_queue.Count == 0)
                {
                    return false;
                }
                action = _queue.Dequeue();
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (UnhandledException != null)
                {
                    UnhandledException(ex);
                }
                else
                {
                    Console.Error.WriteLine(ex);
                }
            }
            Interlocked.Exchange(ref _lastActivity, _clock.ElapsedMilliseconds);
            AfterItem?.Invoke();
            return true;
        }

        /// <summary>Runs after every item (the platform syncs page appearance here).</summary>
        internal static Action AfterItem;
    }

    /// <summary>Posts work to a looper, as Android's Handler does.</summary>
    public class Handler
    {
        readonly Looper _looper;

        public Handler(Looper looper)
        {
            _looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.PostDelayed(action, TimeSpan.FromMilliseconds(delayMillis));
            return true;
        }
    }

    /// <summary>
    /// SynchronizationContext of the main thread: continuations go back to the queue. It counts
    /// running async-void operations so the screen can wait for them to finish.
    /// </summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly Looper _looper;
        int _operations;

        public MainThreadContext(Looper looper)
        {
            _looper = looper;
        }

        public int Operations => Volatile.Read(ref _operations);

        public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                _looper.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
                if (error != null)
                {
                    throw new System.Reflection.TargetInvocationException(error);
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>Installs a fresh context (own operation count) on the main thread.</summary>
        internal static MainThreadContext Renew()
        {
            var context = new MainThreadContext(Looper.MainLooper);
            SynchronizationContext.SetSynchronizationContext(context);
            return context;
        }
    }
}
