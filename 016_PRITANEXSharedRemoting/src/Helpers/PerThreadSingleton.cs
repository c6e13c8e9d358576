/*
 * Lazily creates one T for each calling thread through the supplied delegate, and returns that
 * same T on later calls from the same thread. A single lock guards the thread-keyed dictionary, so
 * concurrent first calls are serialized.
 */
using System.Collections.Generic;
using System.Threading;

namespace PRITANEX.Shared.Remoting.Helpers {
	public class PerThreadSingleton<T> {
		public delegate T ConstructorHandler();

		private ConstructorHandler constructor;
		private Dictionary<Thread, T> items = new Dictionary<Thread, T>();

		public PerThreadSingleton(ConstructorHandler constructor) {
			this.constructor = constructor;
		}

		public T Get() {
			T item;

			lock (items) {
				if (!items.TryGetValue(Thread.CurrentThread, out item)) {
					item = this.constructor();

					items.Add(Thread.CurrentThread, item);
				}
			}

			return item;
		}
	}
}
