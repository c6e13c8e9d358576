namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// The read and delete steps the services share, run inside the caller's query context: the resource
	/// named by its handler, filtered by one identifier, as the generic resource service does it.
	/// </summary>
	internal static class ServiceResourceCalls
	{
		/// <summary>Deletes what the identifier names of the resource.</summary>
		public static void DeleteByIdentifier(IEntityHandler handler, Identifier id)
		{
			var node = AddFiltered(handler, id);
			QueryContext.ViewFilter.Current = node;
			node.EntityHandler.DeleteCollection();
		}

		/// <summary>Reads the resources the identifiers name (all of them when there are none).</summary>
		public static T[] GetByIdentifiers<T>(IEntityHandler handler, Identifier[] ids, string include)
		{
			var result = new System.Collections.Generic.List<T>();
			foreach (var id in (ids == null || ids.Length == 0) ? new Identifier[] { null } : ids)
			{
				var node = AddFiltered(handler, id);
				node.AddFromString(include);
				QueryContext.ViewFilter.Current = node;
				foreach (T item in node.EntityHandler.GetQuery().GetResults())
					result.Add(item);
				QueryContext.ViewFilter.Clear();
			}
			return result.ToArray();
		}

		private static ViewFilterNode AddFiltered(IEntityHandler handler, Identifier id)
		{
			var node = QueryContext.ViewFilter.Root.AddResourceName(Resource.GetByType(handler.GetType()).Name);
			if (!object.ReferenceEquals(id, null))
				node.EntityHandler.ApplyFilter(id.ToString());
			return node;
		}
	}
}
