using System;
using System.Xml.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    /// This class is used to hold date that are licensed in the licencefile (license.xml)
    /// </summary>
    [Serializable]
    public class LicenseParamEnum : LicenseParam
    {
        /// <summary>
        /// Held as a plain string; nothing here limits it to a fixed set of names.
        /// </summary>
        private string value;

        /// <summary>
        /// Initializes a new instance of the LicenseParamEnum class
        /// </summary>
        public LicenseParamEnum() : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LicenseParamEnum class
        /// </summary>
        /// <param name="v">The value for this parameter</param>
        public LicenseParamEnum(string v)
        {
            value = v;
        }

        /// <summary>
        /// Gets or sets the value for this parameter
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
        
        /// <summary>
        /// Gives a string representing this parameter with value
        /// </summary>
        /// <returns>A string representing this parameter with value</returns>
        public override string ToString()
        {
            // The format matches LicenseParamNum, so both kinds print the same way in lists.
            return string.Format("Parameter {0} ({1}) = {2}", Name, ParameterId, Value);
        }
    }
}
