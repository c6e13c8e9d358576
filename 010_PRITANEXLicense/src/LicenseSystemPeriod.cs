using System;
using System.Xml.Serialization;
using PRITANEX.License;

namespace PRITANEX.License
{
    /// <summary>
    /// This class is used to render date-period
    /// </summary>
    [Serializable]
    public class LicenseSystemPeriod
    {
        /// <summary>
        /// Stored as text and never parsed or range-checked here; either field may be null if
        /// absent from the file.
        /// </summary>
        private string validFrom;
        private string validTo;
        private LicenseMode licenseMode;

        /// <summary>
        /// Initializes a new instance of the LicenseSystemPeriod class
        /// </summary>
        public LicenseSystemPeriod()
        {
            // A period that is never assigned a mode reports LM_NOLICENSE, so the default is
            // unlicensed.
            this.licenseMode = LicenseMode.LM_NOLICENSE;
        }

        /// <summary>
        /// Gets or sets yyyyMMdd as a string
        /// </summary>
        public string ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }

        /// <summary>
        /// Gets or sets yyyyMMdd as a string
        /// </summary>
        public string ValidTo
        {
            get { return validTo; }
            set { validTo = value; }
        }

        /// <summary>
        /// Gets or set if the system is license, using the some limit
        /// by default or without any limitation 
        /// </summary>
        public PRITANEX.License.LicenseMode LicenseMode
        {
            get { return this.licenseMode; }
            set { this.licenseMode = value; }
        }

        /// <summary>
        /// Gives a string representing this period
        /// </summary>
        /// <returns>A string representing this period</returns>
        public override string ToString()
        {
            // Null dates print as empty text, for example "Valid:  -  License mode: LM_NOLICENSE".
            return string.Format("Valid: {0} - {1} License mode: {2}", ValidFrom, ValidTo, this.LicenseMode.ToString());
        }
    }
}
