// Stand-in for Silverlight's UI thread (System.Windows.Threading): one dedicated thread runs every
// BeginInvoke, DispatcherTimer tick and (through its SynchronizationContext) WebClient completion,
// as on the phone. An exception that escapes goes to Application.UnhandledException; when no
// handler marks it handled, the app is ended, as the phone ends it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PhoneStandIn;

namespace System.Windows.Threading
{
    public class DispatcherOperation
    {
    }

    public class Dispatcher
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        readonly Thread thread;
        readonly Stopwatch clock = Stopwatch.StartNew();
        int outstanding;
        bool running;

        internal Dispatcher()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            thread.Start();
        }

        internal TimeSpan Now
        {
            get { return clock.Elapsed; }
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            Post(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            Post(() => d.DynamicInvoke(args));
            return new DispatcherOperation();
        }

        internal void Post(Action a)
        {
            lock (gate)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs test or host code on the UI thread and hands its result or exception back.</summary>
        internal T Invoke<T>(Func<T> f)
        {
            if (CheckAccess())
            {
                return f();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = f(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new AggregateException(error.Message, error);
            }
            return result;
        }

        /// <summary>True when nothing is queued, nothing runs and no WebClient request is pending.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    return queue.Count == 0 && !running && outstanding == 0;
                }
            }
        }

        /// <summary>Drops every queued call and timer (a new app starts with none).</summary>
        internal void Clear()
        {
            lock (gate)
            {
                queue.Clear();
                foreach (var t in timers)
                {
                    t.Forget();
                }
                timers.Clear();
            }
        }

        internal void OperationStarted()
        {
            Interlocked.Increment(ref outstanding);
        }

        internal void OperationCompleted()
        {
            Interlocked.Decrement(ref outstanding);
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (gate)
            {
                if (!timers.Contains(timer))
                {
                    timers.Add(timer);
                }
                Monitor.PulseAll(gate);
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (gate)
            {
                timers.Remove(timer);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (next == null)
                    {
                        if (queue.Count > 0)
                        {
                            next = queue.Dequeue();
                            break;
                        }
                        TimeSpan wait = TimeSpan.FromMilliseconds(200);
                        foreach (var t in timers)
                        {
                            TimeSpan left = t.Due - Now;
                            if (left <= TimeSpan.Zero)
                            {
                                var due = t;
                                next = () => due.Fire();
                                break;
                            }
                            if (left < wait)
                            {
                                wait = left;
                            }
                        }
                        if (next == null)
                        {
                            Monitor.Wait(gate, wait);
                        }
                    }
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Emulator.Unhandled(ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                    }
                }
            }
        }
    }

    sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            dispatcher.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            dispatcher.Invoke<object>(() => { d(state); return null; });
        }

        public override void OperationStarted()
        {
            dispatcher.OperationStarted();
        }

        public override void OperationCompleted()
        {
            dispatcher.OperationCompleted();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        internal TimeSpan Due { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            var dispatcher = Deployment.Current.Dispatcher;
            Due = dispatcher.Now + Interval;
            IsEnabled = true;
            dispatcher.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Deployment.Current.Dispatcher.RemoveTimer(this);
        }

        internal void Forget()
        {
            IsEnabled = false;
        }

        internal void Fire()
        {
            Due = Deployment.Current.Dispatcher.Now + Interval;
            if (IsEnabled && Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}
