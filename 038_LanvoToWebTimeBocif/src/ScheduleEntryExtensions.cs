/*
 * Builds a TimeEntry from the XML text in a schedule entry's Schedule property by scanning for
 * Start and End elements anywhere in it; a later element of the same name overwrites an earlier
 * one, and if either is missing a default TimeEntry is returned.
 */
using System;
using System.IO;
using System.Xml;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	public static class ScheduleEntryExtensions
	{
		public static PRITANEX.Shared.DateSet.TimeEntry ToTimeEntry(this ScheduleEntry entry)
		{
			DateTime? start = null;
			DateTime? end = null;
			var reader = XmlReader.Create(new StringReader(entry.GetValue<string>(ScheduleEntry.Op.Schedule.PropertyIndex)));
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "Start")
					{
						start = reader.ReadElementContentAsDateTime();
						// ReadElementContentAsDateTime already moves past the element, so calling
						// Read here would skip the next node.
						continue;
					}
					else if (reader.Name == "End")
					{
						end = reader.ReadElementContentAsDateTime();
						continue;
					}
				}
				reader.Read();
			}

			if (start.HasValue && end.HasValue)
			{
				return new PRITANEX.Shared.DateSet.TimeEntry(start.Value, end.Value);
			}

			return new PRITANEX.Shared.DateSet.TimeEntry();
		}
	}
}
