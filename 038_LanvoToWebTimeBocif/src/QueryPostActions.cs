using System;
using System.Collections.Generic;
using PRITANEX.Logger;
using PRITANEX.Collections;
namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Collection of post actions to be performed after query has been committed.
	/// <para />
	/// Usually single post-save actions are easiest added with "Add()". For bulk methods you might need something more
	/// flexible, as they might perform several formulas with a bit of overlap. By adding keys you manage to squeeze these
	/// actions, parameterize them and then add more to the set and make them merge both into one execution afterwards.
	/// </summary>
	public class QueryPostActions
	{
		static Log log = LogHandler.CreateLogger("query.postaction");
		// The key-value pair is in reverse order to make lookups faster and currently needed.
		// This is because we use it to place key objects with actions, that some actions can identify.
		LinkedList<KeyValuePair<object, Action>> preCommitActions;
		LinkedList<KeyValuePair<object, Action>> postCommitActions;
		/// <summary>
		/// Maps each key to its queued action; a key stays here until its action has run, which
		/// blocks or merges later adds with an equal key.
		/// </summary>
		Dictionary<object, Action> keys;
		// For cumulative progress reporting

		int total = 0;
		int completed = 0;

		/// <summary>
		/// Add an anonymous action.
		/// </summary>
		public void Add(Action action)
		{
			Add(action, null, false, true);
		}

		/// <summary>
		/// Add an action with a key identifier, so it can be replaced or merged.
		/// </summary>
		public void Add(Action action, object key)
		{
			Add(action, key, false, true);
		}

		/// <summary>
		/// Add an action that has the IMergeableAction interface.
		/// </summary>
		public void Add(IMergeableAction action)
		{
			Add(action.Execute, action, false, true);
		}
		/// <summary>
		/// Add a mergeable action that gets executed first.
		/// </summary>
		public void AddFirst(Action action, object key)
		{
			Add(action, key, false, false);
		}

		/// <summary>
		/// Add a mergeable action that gets executed first.
		/// </summary>
		public void AddFirst(IMergeableAction action)
		{
			Add(action.Execute, action, false, false);
		}

		/// <summary>
		/// Add a mergeable post-commit action.
		/// </summary>
		public void AddPostCommit(Action action, object key)
		{
			Add(action, key, true, true);
		}

		/// <summary>
		/// Add a mergeable post-commit action.
		/// </summary>
		public void AddLastPostCommit(IMergeableAction action)
		{
			Add(action.Execute, action, true, true);
		}

		/// <summary>
		/// Internal add method.
		/// </summary>
		public void Add(Action action, object key, bool postCommit, bool atTail)
		{
			EnsureCollections();

			// If the key is a mergeable action, we should merge with previous actions for
			// the same key, so we won't have to execute for every saved entity.
			if (key is IMergeableAction && keys.ContainsKey(key))
			{
				// The stored key instance that equals the new one absorbs it through Merge; the
				// new action itself is never queued.
				IMergeableAction first = (IMergeableAction)keys.Keys.Where(k => k.Equals(key)).FirstOrNull();

				// Merge the existing action with the new action.
				first.Merge((IMergeableAction)key);
			}
			// If the key is not contained, then add it!
			else if (key == null || !keys.ContainsKey(key))
			{
				// Add the new action to the action list.
				LinkedList<KeyValuePair<object, Action>> actions = postCommit ? postCommitActions : preCommitActions;

				// Reaching here with a non-null key means the key is new; a plain key already
				// present is ignored and the first action wins.
				if (atTail)
					actions.AddLast(KeyValuePair.New(key, action));
				else
					actions.AddFirst(KeyValuePair.New(key, action));

				if (key != null)
					keys.Add(key, action);
				// For cumulative progress reporting
				if (!postCommit)
				{
					// Only pre-commit actions count toward progress, and total is never reset, so
					// it accumulates across commits of the same instance.
					total++;
				}
			}
		}

		/// <summary>
		/// Execute actions.
		/// </summary>
		internal void ExecutePreCommit()
		{
			Execute(preCommitActions);
		}

		/// <summary>
		/// Execute actions.
		/// </summary>
		internal void ExecutePostCommit()
		{
			Execute(postCommitActions);
		}

		/// <summary>
		/// Execute actions.
		/// </summary>
		void Execute(LinkedList<KeyValuePair<object, Action>> actions)
		{
			if (actions != null)
			{
				try
				{
					// Count is re-read on every pass, so actions added by a running action are
					// also executed in the same call.
					while (actions.Count > 0)
					{
						// For cumulative progress reporting
						if (actions == preCommitActions)
						{
							// Progress is reported before each action with the value before
							// increment; with 3 actions this gives 0/3, 1/3, 2/3, then 3/3 from
							// the finally block.
							QueryContext.NotifyProgress(completed++, total);
						}
						KeyValuePair<object, Action> action = actions.First.Value;
						actions.RemoveFirst();

						try
						{
							action.Value.Invoke();
						}
						catch (Exception ex)
						{
							log.Warn("Post action {0} failed.", action.Key ?? "<anonymous>", ex);
							// The exception propagates and the remaining actions stay queued; the
							// failed action's key is released, so a later add with an equal key
							// is queued again.
							if (action.Key != null)
								keys.Remove(action.Key);
							throw;
						}

						// The key is removed after the run, which allows the same
						// key to be queued again later.
						if (action.Key != null)
							keys.Remove(action.Key);
					}
				}
				finally
				{
					if (actions == preCommitActions && total > 0)
					{
						// Runs even when an action throws, so the final notice is total/total also
						// on failure.
						QueryContext.NotifyProgress(total, total); //done
					}
				}
			}
		}

		/// <summary>
		/// Make sure collections exist before putting stuff in them.
		/// </summary>
		void EnsureCollections()
		{
			// Collections are created lazily on the first add; Execute tolerates them still being
			// null.
			if (preCommitActions == null)
				preCommitActions = new LinkedList<KeyValuePair<object, Action>>();

			if (postCommitActions == null)
				postCommitActions = new LinkedList<KeyValuePair<object, Action>>();

			if (keys == null)
				keys = new Dictionary<object, Action>();
		}
	}
}
