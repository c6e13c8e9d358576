/*
 * Runs import systems on a timer and provides a base class for import-system components. The
 * scheduler keeps a locked list of entries, each with its own next due time. One one-shot timer is
 * always re-armed for the earliest due entry. When it fires, the entry's system is called under a
 * temporary "system" role, then the entry's next due time is computed and the timer is re-armed.
 * The component base class builds and starts a localized parameter-editor client interface around
 * the base component's lifecycle.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Collections;
using LanvoTo;
using LanvoTo.Import;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Component.Import
{
	public static class ImportSystemScheduler
	{
	    #region Implementation details

	    /// <summary>
	    /// One registration: the system to call, the state object passed back to it, and its
	    /// timing. NextCallback is the due time the timer is armed against.
	    /// </summary>
	    private class SchedulerState
	    {
	        internal IImportSystem System { get; set; }
	        internal DateTime Start { get; set; }
	        internal TimeSpan Interval { get; set; }
	        internal TimeSpan? Offset { get; set; }
	        internal DateTime NextCallback { get; set; }
	        internal Object State { get; set; }
	    }

	    /// <summary>
	    /// Replaced whenever the list or any due time changes, so at most one timer is live; it is
	    /// only touched while holding the lock on systems.
	    /// </summary>
	    private static Timer timer;
        private static List<SchedulerState> systems = new List<SchedulerState>();

        #endregion


        /// <summary>
        /// A start in the past is moved to now. Without an offset, the first call is due one
        /// interval after start; with an offset, it is due at the next time-of-day slot.
        /// </summary>
        public static void Schedule(DateTime start, TimeSpan interval, TimeSpan? offset, IImportSystem importSystem, object importState)
        {
            DateTime current = DateTime.Now;
            start = (start > current) ? start : current;

            var s = new SchedulerState()
                { 
                    System = importSystem, 
                    Start = start, 
                    Interval = interval, 
                    State = importState, 
                    Offset = offset,
                    NextCallback = GetNextCallback(start, interval, offset)
                };

            lock (systems)
            {
                systems.Add(s);
                EnsureTimer();
            }
        }

        public static void Unschedule(IImportSystem importSystem, object importState)
        {
            lock (systems)
            {
                // Matches on system Id plus Object.Equals of the state, so one system can hold
                // several entries with different states. Only the first match is removed, and
                // nothing happens if there is none.
                var match = systems.Where(s => s.System.Id == importSystem.Id && Object.Equals(importState, s.State)).FirstOrNull();
                if (match != null)
                {
                    systems.Remove(match);
                    EnsureTimer();
                }
            }
        }


        /// <summary>
        /// The timer's state argument is the entry it was armed for. ScheduledCallback runs while
        /// the lock is held, so Schedule and Unschedule block until it returns.
        /// </summary>
        private static void OnTimerCallback(Object state)
        {
            using (Principal.ImpersonateSystem())
            {
                lock (systems)
                {
                    var s = (SchedulerState)state;
                    // A capped delay can wake the timer before the entry is due; it is then only re-armed.
                    if (s.NextCallback <= DateTime.Now)
                    {
                        s.System.ScheduledCallback(s.State);
                        // The next due time is measured from the moment the callback finished, not
                        // from the previous due time.
                        s.NextCallback = GetNextCallback(DateTime.Now, s.Interval, s.Offset);
                    }
                    EnsureTimer();
                }
            }
        }

        /// <summary>
        /// With an offset, the result is the first slot at or after now in the series start's date
        /// minus one day, plus the offset, then plus whole intervals. Example: offset 26h gives 2h;
        /// start today, now 14:00, interval one day: yesterday 02:00, then today 02:00, both before
        /// now, so tomorrow 02:00.
        /// </summary>
        private static DateTime GetNextCallback(DateTime start, TimeSpan interval, TimeSpan? offset)
        {
            if (offset == null)
            {
                return start.Add(interval);
            }

            // Only the offset's time of day is kept, since the offset is taken modulo one day.
            var off = new TimeSpan(offset.Value.Ticks % TimeSpan.TicksPerDay);

            if (interval == TimeSpan.Zero)
            {
                // A zero interval with an offset would never advance in the loop below, so the
                // entry is given a due time that never arrives.
                return DateTime.MaxValue;
            }

            var current = DateTime.Now;

            var next = start.Date.AddDays(-1).Add(off);
            while (next < current)
            {
                next += interval;
            }

            return next;
        }

        private static void EnsureTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
            }

            if (systems.Count > 0)
            {
                // Picks the entry with the earliest NextCallback and hands it to the timer as its
                // state.
                var s = systems.OrderBy((a, b) => a.NextCallback.CompareTo(b.NextCallback)).FirstOrNull();
                // An overdue entry gets a zero delay, so it fires at once.
                var t = new[] { s.NextCallback - DateTime.Now, TimeSpan.Zero }.Max();
                // Delays beyond the timer's range are capped; the callback re-arms until the entry is due.
                t = new[] { t, TimeSpan.FromMilliseconds(int.MaxValue) }.Min();

                // A period of -1 ms makes the timer fire once; each callback arms the next timer.
                timer = new Timer(OnTimerCallback, s, t, TimeSpan.FromMilliseconds(-1));
            }
        }
    }

    public abstract class ImportSystemBase : ComponentBaseSimpleClient, IComponentControl, IImportSystemControl
    {
        private ImportSystemEditorHelper editorHelper;
        protected SimpleClientEditor simpleClientImportSystemEditor;
        protected SimpleClientInterface clientInterfaceImportSystemEditor;

        public abstract ImportSystemTypeIdentifier GetIdentifier();

        public abstract IImportSystem CreateImportSystem(WebTime.Bocif.ImportSystem importSystem);

        public abstract void StopImportSystem(IImportSystem system);

        public string UriEditor { get; set; }
        public string Menu { get; set; }
        public string MenuTextId { get; set; }
        public string Caption { get; set; }
        public string CaptionTextId { get; set; }
        public string ToolTipTextId { get; set; }
        public SimpleClientEditor ParameterEditor { get; set; }
        public SimpleClientInterface ParameterInterface { get; set; }

        protected ImportSystemBase(string name)
            : base(name, ComponentBase.Type.None, 0u, 0u)
        {
        }

        /// <summary>
        /// Order matters: the editor needs the subclass identifier and the editor properties set
        /// before setup, and the client interface is set up only after it is registered.
        /// </summary>
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);

            editorHelper = new ImportSystemEditorHelper(GetIdentifier());
            simpleClientImportSystemEditor = editorHelper.Create(
                UriEditor,
                Menu,
                MenuTextId,
                Caption,
                CaptionTextId,
                ToolTipTextId,
                ParameterEditor,
                CustomActions);

            simpleClientImportSystemEditor.DefaultTextDomain = ImportSystemBaseTxt.ResourceManager.BaseName;

            this.AddLocalizedClientInterface(clientInterfaceImportSystemEditor = new SimpleClientInterface(master, simpleClientImportSystemEditor));

            clientInterfaceImportSystemEditor.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Both languages are served from the same resource manager, which resolves text by
        /// culture.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            yield return new LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = ImportSystemBaseTxt.ResourceManager,
            };

            yield return new LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = ImportSystemBaseTxt.ResourceManager,
            };
        }
        
        

        /// <summary>
        /// Fails before anything starts if no IImportSystemManager component is registered; the
        /// editor interface starts after the base component.
        /// </summary>
        public override void start()
        {
            var svc = m_cm.getComponents<IImportSystemManager>().FirstOrNull();
            if(svc == null)
                throw new ArgumentException("Could not find service for type " + typeof(IImportSystemManager).Name);

            base.start();
            this.clientInterfaceImportSystemEditor.start();
        }

        /// <summary>
        /// Stops in reverse order of start: the editor interface first, then the base component.
        /// </summary>
        public override void stop(bool forced)
        {
            this.clientInterfaceImportSystemEditor.stop(forced);
            base.stop(forced);
        }

        

        /// <summary>
        /// Empty by default; overriding classes can yield actions that setup passes to the editor
        /// helper.
        /// </summary>
        protected virtual IEnumerable<ImportSystemCustomAction> CustomActions
        {
            get
            {
                yield break;
            }
        }        
    }

    public static class Principal
    {
        /// <summary>
        /// Keeps the current identity but replaces its roles with "system". Dispose the returned
        /// scope to put the previous principal back on the current thread.
        /// </summary>
        public static IDisposable ImpersonateSystem()
        {
            var scope = new PrincipalScope()
                {
                    Previous = System.Threading.Thread.CurrentPrincipal,
                };

            System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(System.Threading.Thread.CurrentPrincipal.Identity, new[] { "system" });

            return scope;
        }

        private class PrincipalScope : IDisposable
        {
            internal System.Security.Principal.IPrincipal Previous;

            void IDisposable.Dispose()
            {
                System.Threading.Thread.CurrentPrincipal = this.Previous;
            }
        }
    }
}
