/*
 * Contract for running an export, saving and restoring its details, and raising status events.
 */
namespace LanvoTo.Export.File
{
	using System;

	public interface IFileExport
	{
		void RunExport();
		void SerializeDetails();
		void DeserializeDetails();
		event Action<ExportStatusEventArgs> ExportStatus;
	}
}
