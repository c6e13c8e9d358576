using System;
using System.Collections.Generic;
using System.Threading;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Queue guarded by a lock on the inner queue, with an auto-reset event so a blocked reader
    /// wakes when an item arrives or the queue is cancelled.
    /// </summary>
    public class ConcurrentQueue<T> : IDisposable
    {
        Queue<T> queue;
        AutoResetEvent evt;
        bool isCancelled = false;
        /// <summary>
        /// Minus one millisecond makes the wait in TryDequeue unbounded unless a timeout is passed
        /// in.
        /// </summary>
        TimeSpan readTimeout = TimeSpan.FromMilliseconds(-1);
        
        public ConcurrentQueue()
        {
            queue = new Queue<T>();
            evt = new AutoResetEvent(false);
        }

        public ConcurrentQueue(TimeSpan readTimeout)
            : this()
        {
            this.readTimeout = readTimeout;
        }

        public void Enqueue(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                // Setting the event inside the lock keeps the signal paired with the item it
                // announces.
                evt.Set();
            }
        }

        /// <summary>
        /// Returns false on timeout, on cancel, or when another reader took the signalled item
        /// first.
        /// </summary>
        public bool TryDequeue(out T item)
        {
            // Attempt to dequeue item immediately.
            if (TryDequeueNoWait(out item)) return true;
            
            // Otherwise wait for item to be availibe.
            evt.WaitOne(readTimeout);

            // Don't attempt to dequeue after the wait if the queue has been cancled. The wake is
            // passed on to the next reader unless Dispose has already closed the event.
            if (isCancelled) { try { evt.Set(); } catch (ObjectDisposedException) { } return false; }
            
            return TryDequeueNoWait(out item);
        }

        bool TryDequeueNoWait(out T item)
        {
            item = default(T);
            var success = false;
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    item = queue.Dequeue();
                    success = true;
                    if (queue.Count == 0 && !isCancelled) evt.Reset();
                }
            }

            return success;
        }

        public bool IsCancelled { get { return isCancelled;} }

        public void Cancel()
        {
            isCancelled = true;
            // Wakes a waiting reader, which passes the wake on to the next, so each sees the cancel flag and returns false.
            if (evt != null) evt.Set();
        }

        void IDisposable.Dispose()
        {
            Cancel();
            if (evt != null) evt.Dispose();
        }
    }
}
