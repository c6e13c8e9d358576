/*
 * Holds a file name plus start and end timestamps for an export.
 */
namespace LanvoTo.Export.File
{
	using System;

	internal interface IFileExportDetails
	{
		string FileName { get; set; }
		DateTime Start { get; set; }
		DateTime End { get; set; }
	}
}
