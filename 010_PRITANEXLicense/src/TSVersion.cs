using System;

namespace PRITANEX.License
{
    [Serializable]
    public class TSVersion
    {
        #region class variables

        // member data
        private uint major;
        private uint minor;
        private uint build;
        private uint revision;

        #endregion

        #region Ctor

        /// <summary>
        ///     Public default constructor
        /// </summary>
        public TSVersion()
        {
            major    = LicenseConstants.defMajor;
            minor    = LicenseConstants.defMinor;
            build    = LicenseConstants.defBuild;
            revision = LicenseConstants.defRevision;
        }

        public TSVersion(uint major, uint minor, uint build, uint revision)
        {
            // No part is checked, so any uint, including 0, is accepted.
            this.major    = major;
            this.minor    = minor;
            this.build    = build;
            this.revision = revision;
        }

        #endregion

        #region Properties

        public uint Major
        {
            get { return major; }
            set { major = value; }
        }

        public uint Minor
        {
            get { return minor; }
            set { minor = value; }
        }

        public uint Build
        {
            get { return build; }
            set { build = value; }
        }

        public uint Revision
        {
            get { return revision; }
            set { revision = value; }
        }

        public override String ToString()
        {
            return Major + "." + Minor + "." + Build + "." + Revision;
        }

        #endregion
    }
}
