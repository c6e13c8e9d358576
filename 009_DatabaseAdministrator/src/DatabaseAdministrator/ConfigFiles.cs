/*
 * Works out the full paths of the configuration and export files, all inside a "config" subfolder
 * of a base folder. Setting BaseFolder, which the constructor does, recomputes all four paths
 * through SetFilePaths. Three of the paths can then be overridden one at a time through their
 * setters, but any later change of BaseFolder overwrites those overrides. The database parameters
 * export path can only be read.
 */
using System;
using System.IO;

namespace DatabaseAdministrator
{

	/// <summary>
	/// Utitity holder for various configuration file path names.
	/// </summary>
	/// <remarks>
	/// When DBA Utility changes, you will have to update all filenames and directories
	/// here, when publishing a new DBA Utility version.
	/// </remarks>
	public class ConfigFiles {

		private const string m_subdirConfig = "config";
		private const string m_filenameDbParams = "db_params.xml";
		private const string m_filenameDbParamsExport = "db_params.export.xml";
		private const string m_filenameMetadataExport = "metadata.export.xml";
		private const string m_filenameMetadata = "metadata.xml";
		private string m_baseFolder;
		private string m_filepathDatbaseParameters;
		private string m_filepathMetadata;
		private string m_exportFilePath;

		//
		// Import and export file paths.
		//

		private string m_dbParamsExportFilePath;

		public string BaseFolder {
			get { return m_baseFolder; }
			set {
				// A null base folder falls back to the process's current directory as it is at the
				// moment of assignment.
				if (value == null) {
					value = Environment.CurrentDirectory;
				}
				m_baseFolder = value;
				// Must run after m_baseFolder is assigned, because SetFilePaths reads BaseFolder;
				// it also discards any paths set earlier through the individual setters.
				SetFilePaths();
			}
		}


		public string FilepathDatbaseParameters {
			get { return m_filepathDatbaseParameters; }
			set {
				m_filepathDatbaseParameters = value;
			}
		}

		public string FilepathMetadataSource {
			get { return m_filepathMetadata; }
			set { m_filepathMetadata = value; }
		}

		public string ExportFilePath {
			get { return m_exportFilePath; }
			set { m_exportFilePath = value; }
		}

		public string DbParamsExportFilePath {
			get { return m_dbParamsExportFilePath; }
		}

		public ConfigFiles(string baseFolder) {
			BaseFolder = baseFolder;
		}

		#region Private methods



		private void SetFilePaths() {

			// On Windows, a base of C:\app gives C:\app\config, and so a database parameters path
			// of C:\app\config\db_params.xml.
			string pathConfig = Path.Combine(BaseFolder, m_subdirConfig);

			m_filepathDatbaseParameters = Path.Combine(pathConfig, m_filenameDbParams);
			m_filepathMetadata = Path.Combine(pathConfig, m_filenameMetadata);

			m_exportFilePath = Path.Combine(pathConfig, m_filenameMetadataExport);
			m_dbParamsExportFilePath = Path.Combine(pathConfig, m_filenameDbParamsExport);

		}

		#endregion Private methods

	}

}
