/*
 * Looks up date sets by id or name, lets callers invalidate one by id, and raises
 * NamedDateSetUpdated through the handler delegate declared beside it.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
	public interface INamedDateSetProvider
	{
		PRITANEX.Shared.DateSet.DateSet GetDateSet(Int32 dateSetId);

		PRITANEX.Shared.DateSet.DateSet GetDateSetByName(string dateSetName);

		void InvalidateDateSet(Int32 id);

		event NamedDateSetUpdatedEventHandler NamedDateSetUpdated;
	}

	public delegate void NamedDateSetUpdatedEventHandler(object sender, NamedDateSetUpdatedEventArgs args);
}
