/*
 * Marks a class as a licensed feature with a name, numeric id, description, version and a list of
 * parameter attributes, and turns that into a DescriptionLicenseObject. Every shorter constructor
 * chains into the six-argument one and fills missing version parts from LicenseConstants, except
 * minor, which falls back to 0. The parameter list can be sorted by parameter id, and
 * GetDescriptionLicenseObject asks each parameter attribute to produce its own description object.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.License
{
    /// <summary>
    ///     Summary description for License.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class LicenseAttribute : Attribute
    {
        #region class variables

        private String    name;
        private String    description;
        private TSVersion version;
        private int       licenseId;
        private List<LicenseParameterAttribute> paramList;

        #endregion

        #region Ctor

        public LicenseAttribute()
            : this(String.Empty, 0)
        {
        }

        public LicenseAttribute(string name, int licenseId)
            : this(name, licenseId, LicenseConstants.defMajor, 0, LicenseConstants.defBuild, LicenseConstants.defRevision)
        {
        }

        public LicenseAttribute(string name, int licenseId, uint major)
            : this(name, licenseId, major, 0, LicenseConstants.defBuild, LicenseConstants.defRevision)
        {
        }

        public LicenseAttribute(string name, int licenseId, uint major, uint minor)
            : this(name, licenseId, major, minor, LicenseConstants.defBuild, LicenseConstants.defRevision)
        {
        }

        public LicenseAttribute(string name, int licenseId, uint major, uint minor, uint build)
            : this(name, licenseId, major, minor, build, LicenseConstants.defRevision)
        {
        }

        public LicenseAttribute(string name, int licenseId, uint major, uint minor, uint build, uint revision)
        {
            this.name = name;
            this.licenseId = licenseId;
            description = "";
            version = new TSVersion(major, minor, build, revision);
            paramList = new List<LicenseParameterAttribute>();
        }

        #endregion

        #region Properties

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Id and LicenseId read the same field, one as an int and one as its decimal text.
        /// </summary>
        public int Id
        {
            get { return licenseId; }
        }

        public String LicenseId
        {
            get { return licenseId.ToString(); }
            // int.Parse throws on text that is not an integer or lies outside Int32 range, and the
            // old id stays in place.
            set { licenseId = int.Parse(value); }
        }

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        public TSVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        public List<LicenseParameterAttribute> ParamList
        {
            get { return paramList; }
            set { paramList = value; }
        }

        #endregion

        #region Methods

        public void Add(LicenseParameterAttribute paramAttribute)
        {
            paramList.Add(paramAttribute);
        }

        public void SortParameterList()
        {
            // Uses LicenseParameterAttribute.CompareTo, so parameters end up in ascending id
            // order; List.Sort is unstable, so entries with equal ids may change places.
            paramList.Sort();
        }

        public void ShowInfo()
        {
            Console.WriteLine("Licensename: {0}", Name);
            Console.WriteLine("Description: {0}", Description);
            Console.WriteLine("Version: {0}", Version.ToString());
            Console.WriteLine("ID: {0}", LicenseId);
            foreach (LicenseParameterAttribute p in ParamList)
            {
                p.ShowInfo();
            }
        }

        public DescriptionLicenseObject GetDescriptionLicenseObject()
        {
            DescriptionLicenseObject d = new DescriptionLicenseObject();
            d.Description = description;
            d.LicenseId = licenseId;
            d.Name = name;
            // The description object gets the same TSVersion instance, so a later change to one
            // version shows through the other.
            d.Version = version;
            foreach (LicenseParameterAttribute p in paramList)
            {
                // The call is virtual, so the numeric and enum subclasses each build their own
                // description type.
                DescriptionLicenseParameter dp = p.GetLicenseParameter();
                d.AddParam(dp);
            }
            return d;
        }

        #endregion
    }
}
