/*
 * Carries the id and name of a named date set flushed from the cache, set once in the constructor
 * and read-only afterwards.
 */
using System;

namespace LanvoTo.WebTime.Bocif
{
	public class NamedDateSetUpdatedEventArgs : EventArgs
	{
		#region Id

		public int Id
		{
			get;
			private set;
		}

		#endregion

		#region Name

		public string Name
		{
			get;
			private set;
		}

		#endregion

		#region Construction

		public NamedDateSetUpdatedEventArgs(int id, string name)
		{
			Id = id;
			Name = name;
		}

		#endregion
	}
}
