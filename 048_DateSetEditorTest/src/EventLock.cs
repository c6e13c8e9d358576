/*
 * Blocks re-entry: Take runs the worker only when none is running through this instance, skips
 * nested calls, and clears the flag even if the worker throws.
 */
namespace DateSetEditorTest {
    public delegate void EventWorker();

    public class EventLock {
        private bool taken;

        public void Take(EventWorker worker) {
            if (!taken) {
                try {
                    taken = true;
                    worker();
                }
                finally {
                    taken = false;
                }
            }
        }
    }
}
