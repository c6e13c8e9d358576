/*
 * Holds a system name, a version and a list of license object descriptions, all behind public
 * read/write properties and with a parameterless constructor. IsValid asks each object to verify
 * itself and writes the name of each failing one to the console.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.License
{
    /// <summary>
    /// The descriptions of all licensable objects of one system, saved as DescriptionLicensedObjects.xml.
    /// </summary>
    public class DescriptionLicenseSystemContainer
    {
        private String                         systemName;
        private TSVersion                      version;
        private List<DescriptionLicenseObject> list;

        /// <summary>
        /// Leaves the name empty and the version set to a new TSVersion.
        /// </summary>
        public DescriptionLicenseSystemContainer()
            : this(String.Empty, new TSVersion())
        {
        }

        public DescriptionLicenseSystemContainer(string systemName, TSVersion version)
        {
            this.systemName = systemName;
            this.version    = version;
            list            = new List<DescriptionLicenseObject>();
        }

        public String SystemName
        {
            get { return systemName; }
            set { systemName = value; }
        }

        public TSVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        public List<DescriptionLicenseObject> List
        {
            get { return list; }
            // The setter replaces the list object itself. A null value makes Add and IsValid
            // throw.
            set { list = value; }
        }

        public void Add(DescriptionLicenseObject descriptionLicenseObject)
        {
            list.Add(descriptionLicenseObject);
        }

        /// <summary>
        /// Valid when every object verifies without discrepancies.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;
            for (int i = 0; i < list.Count; i++)
            {
                // Any nonzero result from Verify counts as a failure. The loop does not stop at
                // the first failure, so every invalid object gets its own console line, and an
                // empty list is valid.
                if (list[i].Verify() != 0)
                {
                    Console.WriteLine("License object {0} not valid.", list[i].Name);
                    valid = false;
                }
            }
            return valid;
        }
    }
}
