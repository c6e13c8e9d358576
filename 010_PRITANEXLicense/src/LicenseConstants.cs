namespace PRITANEX.License
{
    /// <summary>
    ///     Defines the version and revision numbers for this application
    /// </summary>
    public class LicenseConstants
    {
        /// <summary>
        ///     The one and only version number for all LanvoTo 3 applications
        /// </summary>
        public const uint defMajor = 0;

        public const uint defMinor = 1;

        public const uint defBuild = 0;

        public const uint defRevision = 0;
    }
}
