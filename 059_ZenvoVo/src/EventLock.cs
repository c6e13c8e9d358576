/*
 * Take runs a worker unless one is already running on this instance, in which case the call is
 * skipped. The finally block clears the flag even when the worker throws.
 */
namespace ZenvoVo
{
    public class EventLock
    {
        bool taken;

        public void Take(EventWorker worker)
        {
            if (!taken)
            {
                try
                {
                    taken = true;

                    worker();
                }
                finally
                {
                    taken = false;
                }
            }
        }
    }

    public delegate void EventWorker();
}
