/*
 * Keeps one helper per thread around a named date set. Create with a set stores a new helper in a
 * thread-static field, and the parameterless Create returns that stored helper, so the first call
 * must come earlier on the same thread.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
    public class DateSetHelperSingleton : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so a helper created on one thread is null
        /// on another.
        /// </summary>
        [ThreadStatic]
        private static DateSetHelperSingleton dateSetHelper;

        private INamedDateSet namedDateSet;
        private bool isDisposed;
        
        private DateSetHelperSingleton(INamedDateSet namedDateSet)
        {
            this.namedDateSet = namedDateSet;
        }
        
        public static DateSetHelperSingleton Create(INamedDateSet namedDateSet)
        {
            // Passing null clears this thread's helper, so later parameterless calls throw.
            if (namedDateSet == null)
            {
                dateSetHelper = null;
            }
            else
            {
                dateSetHelper = new DateSetHelperSingleton(namedDateSet);
            }
            return dateSetHelper;
        }

        public static DateSetHelperSingleton Create()
        {
            if (dateSetHelper == null)
            {
                throw new InvalidOperationException();
            }
            return dateSetHelper;
        }

        public INamedDateSet NamedDateSet
        {
            get
            {
                return namedDateSet;
            }
        }

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call has effect. It drops the set reference, so NamedDateSet then returns
        /// null, but the thread's stored helper stays in place.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    namedDateSet = null;
                }
                isDisposed = true;
            }
        }

    }

}
