// Stand-in for Microsoft.Phone.Scheduler: ScheduledActionService keeps the tasks the app adds, so
// the host can invoke the agent the app registered, as the OS does; ScheduledTaskAgent gets
// OnInvoke and reports NotifyComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneStandIn;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Description { get; set; }
        public DateTime ExpirationTime { get; set; } = DateTime.Now.AddDays(14);
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }
    }

    public sealed class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }

    public static class ScheduledActionService
    {
        static readonly List<ScheduledAction> actions = new List<ScheduledAction>();

        public static ScheduledAction Find(string name)
        {
            lock (actions) { return actions.FirstOrDefault(a => a.Name == name); }
        }

        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            lock (actions) { return actions.OfType<T>().ToList(); }
        }

        public static void Add(ScheduledAction action)
        {
            if (string.IsNullOrEmpty(action.Description) && action is PeriodicTask)
            {
                throw new ArgumentException("BNS Error: The action's Description is missing");
            }
            lock (actions)
            {
                if (actions.Any(a => a.Name == action.Name))
                {
                    throw new InvalidOperationException("BNS Error: The action name is already used");
                }
                actions.Add(action);
            }
        }

        public static void Remove(string name)
        {
            lock (actions)
            {
                if (actions.RemoveAll(a => a.Name == name) == 0)
                {
                    throw new InvalidOperationException("BNS Error: The action is not found");
                }
            }
        }

        internal static void Reset()
        {
            lock (actions) { actions.Clear(); }
        }
    }

    public abstract class BackgroundAgent
    {
        /// <summary>Set once the agent reports it is done (no such member on a phone).</summary>
        public bool IsComplete { get; private set; }

        protected void NotifyComplete()
        {
            IsComplete = true;
            Emulator.Show("Agent", "NotifyComplete");
        }

        /// <summary>
        /// In this stub Abort only marks the agent as done. On the phone it also stops the OS from
        /// scheduling the task again until the app adds it anew.
        /// </summary>
        protected void Abort()
        {
            IsComplete = true;
            Emulator.Show("Agent", "Abort");
        }
    }

    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected abstract void OnInvoke(ScheduledTask task);

        internal void Invoke(ScheduledTask task)
        {
            OnInvoke(task);
        }
    }
}
