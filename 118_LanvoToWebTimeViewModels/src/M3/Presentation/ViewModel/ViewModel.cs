using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Base of the clients' view models: property change notification, a parent model, and
    /// background work whose results come back on the dispatcher. A model that inherits its
    /// parent's worker shares the parent's busy state and error.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private static Dispatcher dispatcher;
        private Worker worker;

        public ViewModel()
            : this(null)
        {
        }

        public ViewModel(ViewModel parent)
            : this(parent, false)
        {
        }

        public ViewModel(ViewModel parent, bool inheritWorker)
        {
            ParentModel = parent;
            worker = inheritWorker && parent != null ? parent.worker : new Worker(this);
            ClearExceptionCommand = new DelegateCommand(() => worker.SetException(null));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// From now on this model's background work counts in the other model's busy state and error.
        /// </summary>
        public void UseWorkerFrom(ViewModel other)
        {
            worker = other.worker;
            RaisePropertyChangedEvent("IsBusy", "Exception", "HasException");
        }

        /// <summary>
        /// The dispatcher results of background work are sent to.
        /// </summary>
        public static void SetDispatcher(Dispatcher value)
        {
            dispatcher = value;
        }

        public ViewModel ParentModel { get; protected set; }

        /// <summary>
        /// The dispatcher of the thread the model was made on (the UI thread).
        /// </summary>
        public Dispatcher ModelDispatcher
        {
            get { return dispatcher ?? modelDispatcher; }
        }

        private readonly Dispatcher modelDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Marks the model busy for work that runs outside DoAsyncWork; each call is ended by one
        /// RemoveLatentLoadingActivity.
        /// </summary>
        public void AddLatentLoadingActivity()
        {
            worker.Begin();
        }

        public void RemoveLatentLoadingActivity()
        {
            if (worker.Count > 0)
                worker.End();
        }

        /// <summary>
        /// Shows the other model busy until this model's work in progress is done.
        /// </summary>
        protected void AddDiscardableLinkedLoadingView(ViewModel other)
        {
            if (other == null || other == this || !IsBusy)
                return;
            other.AddLatentLoadingActivity();
            PropertyChangedEventHandler handler = null;
            handler = (s, e) =>
            {
                if (e.PropertyName == "IsBusy" && !IsBusy)
                {
                    PropertyChanged -= handler;
                    other.RemoveLatentLoadingActivity();
                }
            };
            PropertyChanged += handler;
        }

        public bool IsBusy
        {
            get { return worker.Count > 0 || isBusy; }
        }

        /// <summary>
        /// The last failure of background work that had no handler of its own.
        /// </summary>
        public Exception Exception
        {
            get { return worker.Exception; }
        }

        public bool HasException
        {
            get { return worker.Exception != null; }
        }

        public ICommand ClearExceptionCommand { get; private set; }

        protected void RaisePropertyChangedEvent(params string[] propertyNames)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;
            foreach (var name in propertyNames)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Raises the change of the property the expression reads, e.g. () => this.Name.
        /// </summary>
        protected void RaisePropertyChangedEvent<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            RaisePropertyChangedEvent(((MemberExpression)body).Member.Name);
        }

        private bool isBusy;

        /// <summary>
        /// Marks the model busy (or no longer) besides its background work.
        /// </summary>
        public void SetIsBusy(bool value)
        {
            isBusy = value;
            RaisePropertyChangedEvent("IsBusy");
        }

        protected void DoAsyncWork(Action work)
        {
            DoAsyncWork(work, null);
        }

        protected void DoAsyncWork(Action work, Action completed)
        {
            DoAsyncWork<object>(() => { work(); return null; }, completed == null ? (Action<object>)null : o => completed(), null, null);
        }

        protected void DoAsyncWork(Action work, Action completed, Action<Exception> failed)
        {
            DoAsyncWork<object>(() => { work(); return null; }, completed == null ? (Action<object>)null : o => completed(), null, failed);
        }

        protected void DoAsyncWork<T>(Func<T> work, Action<T> completed)
        {
            DoAsyncWork(work, completed, null, null);
        }

        protected void DoAsyncWork<T>(Func<T> work, Action<T> completed, Action finished)
        {
            DoAsyncWork(work, completed, finished, null);
        }

        /// <summary>
        /// As DoAsyncWork: the work on the thread pool, its result back in the model's context.
        /// </summary>
        protected void DoAsyncWork2<T>(Func<T> work, Action<T> completed)
        {
            DoAsyncWork(work, completed, null, null);
        }

        /// <summary>
        /// Runs work on the thread pool, then completed with its result (or failed with its
        /// exception, or else the exception is kept on the model), then finished, on the dispatcher.
        /// </summary>
        protected void DoAsyncWork<T>(Func<T> work, Action<T> completed, Action finished, Action<Exception> failed)
        {
            var context = SynchronizationContext.Current;
            worker.Begin();
            ThreadPool.QueueUserWorkItem(state =>
            {
                T result = default(T);
                Exception error = null;
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    error = e;
                }
                Invoke(context, () =>
                {
                    try
                    {
                        if (error == null)
                        {
                            if (completed != null)
                                completed(result);
                        }
                        else if (failed != null)
                            failed(error);
                        else
                            worker.SetException(error);
                        if (finished != null)
                            finished();
                    }
                    finally
                    {
                        worker.End();
                    }
                });
            });
        }

        /// <summary>
        /// On the dispatcher set by SetDispatcher, else in the context the work was started from
        /// (the UI thread's), else on the worker thread.
        /// </summary>
        private static void Invoke(SynchronizationContext context, Action action)
        {
            var d = dispatcher;
            if (d != null)
                d.BeginInvoke(action);
            else if (context != null)
                context.Post(state => action(), null);
            else
                action();
        }

        private sealed class Worker
        {
            private readonly ViewModel owner;
            private int count;

            public Worker(ViewModel owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get { return count; }
            }

            public Exception Exception { get; private set; }

            public void Begin()
            {
                Interlocked.Increment(ref count);
                owner.RaisePropertyChangedEvent("IsBusy");
            }

            public void End()
            {
                Interlocked.Decrement(ref count);
                owner.RaisePropertyChangedEvent("IsBusy");
            }

            public void SetException(Exception value)
            {
                Exception = value;
                owner.RaisePropertyChangedEvent("Exception", "HasException");
            }
        }
    }
}
