/*
 * Batches asynchronous item queries so that several callers share one server round trip. Each
 * request starts with one predicate, and TryMerge folds a compatible later request into this one,
 * up to 15 predicates. Execute then makes one batched call, keeps the per-predicate results and
 * hands delivery to the scope's InvokeCallback. Delivery runs between scope.Enter and scope.Leave
 * and calls each merged caller's callback with that caller's own state. Leave runs even if a
 * callback throws.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public abstract class InvocationRequest
	{
		/// <summary>
		/// The base callback holds only the first caller's callback. The subclasses keep every
		/// merged caller's callback in their own lists.
		/// </summary>
		protected IInvocationScope scope;
		protected InvocationResultCallback callback;

		public abstract void Execute();

		public abstract bool TryMerge(InvocationRequest request);

		protected InvocationRequest(
			IInvocationScope scope,
			InvocationResultCallback callback)
		{
			this.scope = scope;
			this.callback = callback;
		}
	}

	public class GetReferenceItemCountAsyncRequest : InvocationRequest
	{
		private static readonly int PredicateLimit = 15;

		/// <summary>
		/// Holds one entry per source item, with the predicates from every merged request in merge
		/// order. itemSources holds one list per merged request and runs parallel to callbacks and
		/// states.
		/// </summary>
		private List<KeyValuePair<IItem, List<PredicateItem>>> items =
			new List<KeyValuePair<IItem, List<PredicateItem>>>();

		private List<List<AsyncItemSource>> itemSources = new List<List<AsyncItemSource>>();
		private List<InvocationResultCallback> callbacks = new List<InvocationResultCallback>();
		private List<object> states = new List<object>();
		private int predicateCount = 1;

		public GetReferenceItemCountAsyncRequest(
			IInvocationScope scope,
			InvocationResultCallback callback,
			object state,
			List<AsyncItemSource> itemSources) : base(scope, callback)
		{
			foreach (AsyncItemSource itemSource in itemSources)
			{
				List<PredicateItem> predicates = new List<PredicateItem>();
				predicates.Add(itemSource.Predicate);
				items.Add(new KeyValuePair<IItem, List<PredicateItem>>(itemSource.IItem, predicates));
			}
			this.itemSources.Add(itemSources);
			this.callbacks.Add(callback);
			states.Add(state);
		}

		public override bool TryMerge(InvocationRequest request)
		{
			if (predicateCount == PredicateLimit)
			{
				return false;
			}

			GetReferenceItemCountAsyncRequest r = request as GetReferenceItemCountAsyncRequest;
			// Merging needs the same scope and the same number of items. The items of the two
			// requests are paired by position.
			if (r != null && r.scope == scope && r.items.Count == items.Count &&
				predicateCount + r.predicateCount <= PredicateLimit)
			{
				for (int i = 0; i < r.items.Count; i++)
				{
                    KeyValuePair<IItem, List<PredicateItem>> item = items[i];
                    // KeyValuePair is a copy, but its Value is the shared list, so AddRange
                    // extends the list stored in items.
                    item.Value.AddRange(r.items[i].Value);
				}
                itemSources.AddRange(r.itemSources);
				callbacks.AddRange(r.callbacks);
				states.AddRange(r.states);
				predicateCount += r.predicateCount;
				return true;
			}

			return false;
		}

		public override void Execute()
		{
			using (Logger.WriteTime("IItem.GetItemsCount({0} IItem, {1} predicates)", items.Count, predicateCount))
			{
				for (int itemNum = 0; itemNum < items.Count; itemNum++)
				{
					KeyValuePair<IItem, List<PredicateItem>> itemSource = items[itemNum];
					// counts must hold one value per predicate, in the order the predicates were
					// sent. Example: two merged requests over three items give each item two
					// predicates, and counts[1] for item 0 goes to itemSources[1][0], the second
					// request's first source.
					List<int> counts = itemSource.Key.GetItemsCount(itemSource.Value);
					for (int i = 0; i < predicateCount; i++)
					{
						itemSources[i][itemNum].Result = counts[i];
					}
				}
			}
			scope.InvokeCallback((Action)delegate { InvokeResult(); });
		}

		private void InvokeResult()
		{
			try
			{
				scope.Enter();
				for (int i = 0; i < predicateCount; i++)
				{
					foreach (AsyncItemSource source in itemSources[i])
					{
						callbacks[i](states[i], source.ResultIndex, source.ResultCount, source.Result);
					}
				}
			}
			finally
			{
				scope.Leave();
			}
		}
	}

	public class GetItemNameWithPredicateAsyncRequest : InvocationRequest
	{
		private static readonly int PredicateLimit = 15;
		private IItem itemSource;
		private List<List<Item>> results;
		private List<PredicateItem> predicates = new List<PredicateItem>();
		private List<InvocationResultCallback> callbacks = new List<InvocationResultCallback>();
		private List<object> states = new List<object>();

		public GetItemNameWithPredicateAsyncRequest(
			IInvocationScope scope,
			InvocationResultCallback callback,
			object state,
			IItem itemSource,
			PredicateItem predicate) : base(scope, callback)
		{
			this.itemSource = itemSource;
			this.predicates.Add(predicate);
			this.callbacks.Add(callback);
			states.Add(state);
		}

		public override bool TryMerge(InvocationRequest request)
		{
			if (predicates.Count == PredicateLimit)
			{
				return false;
			}

			GetItemNameWithPredicateAsyncRequest r = request as GetItemNameWithPredicateAsyncRequest;
			// Only requests on the same IItem reference and the same scope merge, so one GetItems
			// call serves all of them.
			if (r != null && r.scope == scope && r.itemSource == itemSource &&
				predicates.Count + r.predicates.Count <= PredicateLimit)
			{
				predicates.AddRange(r.predicates);
				callbacks.AddRange(r.callbacks);
				states.AddRange(r.states);
				return true;
			}

			return false;
		}

		public override void Execute()
		{
			using (Logger.WriteTime("IItem.GetItems({0} predicates)", predicates.Count))
			{
				// results[i] must answer predicates[i], because it is matched to callbacks[i] and
				// states[i] below.
				results = itemSource.GetItems(predicates);
			}
			scope.InvokeCallback((Action)delegate
				{
					try
					{
						scope.Enter();
						for (int i = 0; i < callbacks.Count; i++)
						{
							List<Item> list = results[i];
							// Only the name of the first match is reported. An empty result, a
							// missing name and a null name value give an empty string, and each
							// call reports index 0 of a count of 1.
							if (list.Count > 0)
							{
								callbacks[i](states[i], 0, 1, (ReferenceEquals(list[0].Name, null) == false && list[0].Name.IsNull == false) ? list[0].Name.ToString() : string.Empty);
							}
							else
							{
								callbacks[i](states[i], 0, 1, string.Empty);
							}
						}
					}
					finally
					{
						scope.Leave();
					}
				});
		}
	}
}
