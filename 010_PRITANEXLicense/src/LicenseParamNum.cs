using System;
using System.Xml.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    /// This class is used to hold date that are licensed in the licencefile (license.xml)
    /// </summary>
    [Serializable]
    public class LicenseParamNum : LicenseParam
    {
        /// <summary>
        /// Held as a string, so any numeric parsing happens outside this class.
        /// </summary>
        private string value;

        /// <summary>
        /// Initializes a new instance of the LicenseParamNum class
        /// </summary>
        public LicenseParamNum() : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LicenseParamNum class
        /// </summary>
        /// <param name="v">The number for this parameter</param>
        public LicenseParamNum(string v)
        {
            value = v;
        }

        /// <summary>
        /// Gets or sets the number for this parameter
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
            // For example, Name "Users", ParameterId 2 and Value "10" give "Parameter Users (2) =
            // 10".
            return string.Format("Parameter {0} ({1}) = {2}", Name, ParameterId, Value);
        }
    }
}
