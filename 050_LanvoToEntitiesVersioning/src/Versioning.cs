/*
 * Builds a version-keyed dictionary of upgrade metadata from XML resources embedded in this
 * assembly. EnumerateResource opens a stream for each matching resource, and CreateMetadataTable
 * parses each stream into a DatabaseAdministrator.Metadata and prints its version.
 * DataBaseMetadataDictionary fills in missing metadata versions and indexes the results by
 * VersionInfo.version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
	public class Versioning
	{
		public static Dictionary<string, DatabaseAdministrator.Metadata> DataBaseMetadataDictionary()
		{
			Dictionary<string, DatabaseAdministrator.Metadata> metadataList = new Dictionary<string, DatabaseAdministrator.Metadata>();
			List<DatabaseAdministrator.Metadata> metalist = CreateMetadataTable(EnumerateResource());
			foreach (DatabaseAdministrator.Metadata metadata in metalist)
			{
				// In case MetadataVersion isn't set, populate from VersionInfoVersion.
				if (metadata.MetadataVersion == null || metadata.MetadataVersion.ToString().Equals("0.0"))
					metadata.MetadataVersion = new Version(metadata.VersionInfoVersion);
				// Dictionary.Add throws ArgumentException when two resources carry the same
				// version string.
				metadataList.Add(metadata.VersionInfo.version, metadata);
			}
			return metadataList;
		}

		private static Stream[] EnumerateResource()
		{
			//Use reflection to find out if there are any manifest resources in this assembly.
			System.Collections.Generic.List<Stream> retList = new List<Stream>();
			
			string[] manifestResources = typeof(Versioning).Assembly.GetManifestResourceNames();
			foreach (String resource in manifestResources)
			{
				// Only names with the TS_Metadata prefix and an .xml ending are opened, and no
				// match gives an empty array.
				if (resource.EndsWith(".xml") && resource.StartsWith("LanvoTo.Entities.Versioning.MetaData.TS_Metadata-"))
				{
					retList.Add(typeof(Versioning).Assembly.GetManifestResourceStream(resource));
				}
			}
			return retList.ToArray();
		}


		//Creating Metadata tables
		private static List<DatabaseAdministrator.Metadata> CreateMetadataTable(Stream[] metadataStreams)
		{
			List<DatabaseAdministrator.Metadata> metalist = new List<DatabaseAdministrator.Metadata>();
			// EnumerateResource always returns an array, so from that caller this branch is not
			// taken and an empty array yields an empty list.
			if (metadataStreams == null)
			{
				return null;
			}
			else
			{
				DatabaseAdministrator.Metadata metadata;
				foreach (Stream metadataStream in metadataStreams)
				{
					metadata = new DatabaseAdministrator.Metadata(metadataStream);
					Console.WriteLine("Metadata version: {0}", metadata.VersionInfo.version);
					metalist.Add(metadata);
				}
				return metalist;
			}
		}
	}
}
