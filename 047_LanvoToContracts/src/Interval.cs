/*
 * Wraps one IWorkPass entry and forwards Start and End to it, so reads and writes act on the entry
 * itself. AccountTime, TransactionTime and IsEmptyWorkday only answer when the entry is an
 * IContractWorkpassProvider, taking its AccountTime and IsEmptyWorkday.
 */
using System;

namespace LanvoTo.Contracts {
    #region Interval<T> class
    /// <summary>
    /// A generic class wrapping a kind of work, which has start and end time.
    /// </summary>
    public class Interval<T> : IWorkPass where T : IWorkPass {
        /// <summary>
        /// entry has no setter, so an instance built here keeps default(T) as its entry for life.
        /// </summary>
        public Interval() { }
        public Interval(T entry) {
            this.entry = entry;
        }
        public bool IsEmptyWorkday {
            get {
                if(this.entry is IContractWorkpassProvider) {
                    return (this.entry as IContractWorkpassProvider).IsEmptyWorkday;
                } else {
                    throw new NotImplementedException();
                }
            }
        }
        public DateTime AccountTime {
            get {
                return this.TransactionTime;
            }
        }
        private T entry;
        public T Entry {
            get { return this.entry; }
        }

        public DateTime Start {
            get {
                return entry.Start;
            }
            set {
                entry.Start = value;
            }
        }

        public DateTime End {
            get {
                return entry.End;
            }
            set {
                entry.End = value;
            }
        }

        public DateTime TransactionTime {
            get {
                if(this.entry is IContractWorkpassProvider) {
                    return (this.entry as IContractWorkpassProvider).AccountTime;
                } else {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// The cast returns the same object as Entry, so (T)interval and interval.Entry are
        /// interchangeable.
        /// </summary>
        public static explicit operator T(Interval<T> i) {
            return i.Entry;
        }
    }
    #endregion
}
