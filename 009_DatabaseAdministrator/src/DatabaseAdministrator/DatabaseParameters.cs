using System;
using System.IO;
using System.Text;
using System.Xml;

namespace DatabaseAdministrator
{
	/// <summary>
	/// Contains a combination of database settings necessary to establish a connection with a database
	/// </summary>
	public class DatabaseParameters
	{
		/// <summary>
		/// Name of the provider invariant.
		/// </summary>
		/// <value>The name of the provider invariant.</value>
		public string ProviderInvariantName
		{
			get { return providerInvariantName; }
			set { providerInvariantName = value; }
		}

		/// <summary>
		/// Name of the computer hosting the database.
		/// </summary>
		/// <value>The name of the computer.</value>
		public string ComputerName
		{
			get { return computerName; }
			set { computerName = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not to connect to this database using a user instance.
		/// </summary>
		/// <value><c>true</c> if [user instance]; otherwise, <c>false</c>.</value>
		public bool UserInstance
		{
			get { return userInstance; }
			set { userInstance = value; }
		}

		/// <summary>
		/// Gets or sets the server instance.
		/// </summary>
		/// <value>The server instance.</value>
		public string ServerInstance
		{
			get { return serverInstance; }
			set { serverInstance = value; }
		}

		/// <summary>
		/// Gets or sets the catalog.
		/// </summary>
		/// <value>The catalog.</value>
		public string Catalog
		{
			get { return catalog; }
			set { catalog = value; }
		}

		/// <summary>
		/// Gets or sets the schema.
		/// </summary>
		/// <value>The schema.</value>
		public string Schema
		{
			get { return schema; }
			set { schema = value; }
		}

		/// <summary>
		/// Gets or sets the integrated security.
		/// </summary>
		/// <value>The integrated security.</value>
		public bool IntegratedSecurity
		{
			get { return integratedSecurity; }
			set { integratedSecurity = value; }
		}

		/// <summary>
		/// Gets or sets the user.
		/// </summary>
		/// <value>The user.</value>
		public string User
		{
			get { return user; }
			set { user = value; }
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		// ============
        // Type members
        // ============
		public readonly string m_AttachDBFilename = @"C:\home\Projects\Vendor\Databaser\Vendor-kunder\Retailer\LabRetailer.mdf";

		// ===============
        // Private members
        // ===============

		private const string XmlElementProviderInvariantName = "ProviderInvariantName";
		private const string XmlElementComputer = "computer";
		private const string XmlElementUserInstance = "UserInstance";
		private const string XmlElementServerInstance = "ServerInstance";
		private const string XmlElementCatalog = "catalog";
		private const string XmlElementSchema = "schema";
		private const string XmlElementIntegratedSecurity = "IntegratedSecurity";
		private const string XmlElementUser = "user";
		private const string XmlElementPasswordPlaintext = "password_plaintext";

		private string providerInvariantName;
		private string computerName;
		private bool userInstance;
		private string serverInstance;
		private string catalog;
		private string schema;
		private bool integratedSecurity;
		private string user;
		private string password;

		#region -- Ctor, Factory --
		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseParameters"/> class.
		/// </summary>
		public DatabaseParameters ()
		{
			// A new instance assumes a local server until a file or caller sets another computer
			// name.
			computerName = "(local)";
		}

		/// <summary>
		/// Try to read a new instance of the <see cref="DatabaseParameters"/> class from an XML file
		/// and return it.
		/// </summary>
		public static DatabaseParameters GetInstance (string filePath)
		{
			DatabaseParameters instance = new DatabaseParameters ();
			// A read failure surfaces as an exception from ReadXmlData, so in the shown code the
			// null branch is not reached and callers see the exception rather than null.
			if (ReadXmlData (filePath, instance) == false)
				instance = null;
			return instance;
		}
		#endregion

		private static bool ReadXmlData (string filePath, DatabaseParameters instance)
		{
			bool rc = false;

			XmlTextReader reader = null;
			try {
				reader = new XmlTextReader (filePath);
				// DTDs are refused, so a file carrying a DOCTYPE fails to load and is reported
				// through the wrapping exception below.
				reader.DtdProcessing = DtdProcessing.Prohibit;

				// Elements are matched by local name only, in any order; unknown elements are
				// skipped and a repeated element overwrites the earlier value.
				while (reader.Read ()) {
					if (reader.NodeType != XmlNodeType.Element)
						continue;

					string elName, elValue;
					// ReadElementString leaves the reader on the node after the element, so the
					// next Read can skip one sibling; handled elements depend on whitespace or
					// other nodes lying between them.
					switch (elName = reader.LocalName) {

					case "DatabaseParameters":
						break;
					case XmlElementProviderInvariantName:
						instance.ProviderInvariantName = reader.ReadElementString ();
						break;
					case XmlElementComputer:
						instance.ComputerName = reader.ReadElementString ();
						break;
					case XmlElementUserInstance:
						elValue = reader.ReadElementString ();
						// Only the exact text "True" sets the flag, matching bool.ToString on
						// write; "true" or "1" read as false.
						instance.UserInstance = elValue.Equals ("True");
						break;
					case XmlElementServerInstance:
						instance.ServerInstance = reader.ReadElementString ();
						break;
					case XmlElementCatalog:
						instance.Catalog = reader.ReadElementString ();
						// An empty catalog element is stored as null so callers can treat absent
						// and empty alike.
						if (instance.Catalog.Equals ("") == true)
							instance.Catalog = null;
						break;
					case XmlElementSchema:
						instance.Schema = reader.ReadElementString ();
						// An empty schema element becomes null, as for catalog.
						if (instance.Schema.Equals ("") == true)
							instance.Schema = null;
						break;
					case XmlElementIntegratedSecurity:
						elValue = reader.ReadElementString ();
						instance.IntegratedSecurity = elValue.Equals ("True");
						break;
					case XmlElementUser:
						instance.User = reader.ReadElementString ();
						break;
					case XmlElementPasswordPlaintext:
						instance.Password = reader.ReadElementString ();
						break;
					default:
						break;
					}	// end switch
				}	// end while reader.Read ()

				rc = true;
			}
			catch (Exception x) {
				// Every failure, including a missing file or malformed XML, is rethrown wrapped
				// with the file path; the method never returns false.
				throw new Exception ("Database parameters file '" + filePath + "' could not be opened.", x);
			} finally {
				if (reader != null)
					reader.Close ();
			}

			return rc;
		}

		/// <summary>
		/// Writes all settings properties to file in xml format
		/// </summary>
		/// <returns>True if successful</returns>
		private bool WriteAsXml (string filePath)
		{
			bool rc = false;

			XmlTextWriter writer = null;
			try {
				// An existing file is overwritten.
				writer = new XmlTextWriter (filePath, System.Text.Encoding.UTF8);

				writer.Formatting = System.Xml.Formatting.Indented;
				writer.Indentation = 2;
				// Writes standalone="yes" in the XML declaration.
				writer.WriteStartDocument (true);

				writer.WriteComment ("Edited by: " + this.GetType ().ToString ());
				writer.WriteStartElement ("DatabaseParameters");	// Console(?)DatabaseParameters

				// The export dates are written for reference only; ReadXmlData ignores them.
				writer.WriteElementString ("export_date_local",
					System.DateTime.Now.ToString ());
				writer.WriteElementString ("export_date_utc",
					System.DateTime.Now.ToUniversalTime ().ToString ());
				
				writer.WriteElementString (XmlElementProviderInvariantName, this.ProviderInvariantName);
				writer.WriteElementString (XmlElementComputer, this.ComputerName);
				writer.WriteElementString (XmlElementUserInstance, this.UserInstance.ToString ());
				writer.WriteElementString (XmlElementServerInstance, this.ServerInstance);
				// A null catalog or schema is written as an empty element, which ReadXmlData turns
				// back into null.
				writer.WriteElementString (XmlElementCatalog, this.Catalog);
				writer.WriteElementString (XmlElementSchema, this.Schema);
				writer.WriteElementString (XmlElementIntegratedSecurity, this.IntegratedSecurity.ToString ());
				writer.WriteElementString (XmlElementUser, this.User);
				// The password is stored as plain text under this element name and read back
				// unchanged.
				writer.WriteElementString (XmlElementPasswordPlaintext, this.Password);

				writer.WriteEndElement ();

				writer.WriteEndDocument ();

				rc = true;
		    }
			catch (System.SystemException x) {
				FileInfo fi = new FileInfo (filePath);
				// A read-only target file is reported as an ArgumentException with a Swedish
				// message; any other system exception is rethrown as is.
				if (fi.Exists && fi.IsReadOnly == true)
					throw new ArgumentException ("Filen är skrivskyddad.", x);
				throw;
			}
			finally {
				if (writer != null) {
					// Flush and Close also run after an exception, so a partly written file may
					// remain on disk.
					writer.Flush ();
					writer.Close ();
				}
			}	// end finally

			return rc;
		}
        
		public bool SaveAs (string filePath)
		{
			return WriteAsXml (filePath);
		}
	}
}
