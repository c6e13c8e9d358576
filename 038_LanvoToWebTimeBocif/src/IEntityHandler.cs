/*
 * A generic delegate turns a filter object into a ResourceFilterExpression. IEntityHandler takes
 * filter and parameter strings, creates, updates and deletes untyped resources singly or in bulk,
 * and returns an IEntityQuery whose results come back as an object array.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace LanvoTo.WebTime.Bocif
{
	public delegate ResourceFilterExpression ResourceFilter<F>(F resourceFilter);

	public interface IEntityHandler {
		Type ResourceType { get; }

		void ApplyFilter(string filter);

		void ApplyParameters(string[] parameter);
		ResourceFilter Filter { get; }

		int Create(Object resource);
		int CreateActivity(Object resource);
		int CreateOrUpdate(Object resource);
		int Update(Object resource);
		void Delete(Object resource);

		void CreateOrUpdateCollection(IEnumerable resources);
		void DeleteCollection();

		IEntityQuery GetQuery();
	}

	public interface IEntityQuery {
		Object[] GetResults();
	}

	public interface IEnumEntityHandler {
		void Preload();
	}
}
